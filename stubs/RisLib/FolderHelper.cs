// Stand-in for the RIS library's folder helper and enum extension: the RIS root folder comes from
// the environment variable RIS_DIRECTORY (the current directory when unset).
using System;
using System.IO;

namespace Velneto.RISr2.Lib.util
{
    public static class FolderHelper
    {
        public enum RISFolders
        {
            Webservice,
            WCF,
            RISClient,
            Auth,
            Log
        }

        /// <summary>
        /// The RIS root folder, then the folder's name, then a separator.
        /// </summary>
        public static string getRISDirectoryPath(RISFolders folder)
        {
            string root = Environment.GetEnvironmentVariable("RIS_DIRECTORY");
            if (String.IsNullOrEmpty(root))
            {
                root = Directory.GetCurrentDirectory();
            }
            return Path.Combine(root, folder.ToString()) + Path.DirectorySeparatorChar;
        }
    }

    public static class EnumExtensions
    {
        public static string DisplayName(this Enum value)
        {
            return value.ToString();
        }
    }
}
