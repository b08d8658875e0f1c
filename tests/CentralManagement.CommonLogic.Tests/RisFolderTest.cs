using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CentralManagement.Common.Enums;
using CentralManagement.CommonLogic;
using Velneto.RISr2.Lib.LogWriter;
using Xunit;

// The library keeps static state (ComponentIdentity, the settings, the shared HttpClient).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CentralManagement.CommonLogic.Tests
{
    /// <summary>
    /// Gives each test its own RIS folder and runs it as the VoiceRecognitionWCF role of machine M1.
    /// </summary>
    public abstract class RisFolderTest : IDisposable
    {
        protected readonly string Root = Directory.CreateTempSubdirectory("ris").FullName;
        private readonly List<string> lockedFiles = new List<string>();

        protected RisFolderTest()
        {
            Environment.SetEnvironmentVariable("RIS_DIRECTORY", Root);
            ComponentIdentity.getInstance().ComponentRole = ComponentRolesEnum.VoiceRecognitionWCF;
            ComponentIdentity.getInstance().MachineName = "M1";
        }

        /// <summary>
        /// Writes a file under the RIS folder, creating its folder, created the given days ago.
        /// </summary>
        protected string WriteFile(string relativePath, string text, int daysAgo = 0)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            File.SetCreationTime(path, DateTime.Now.AddDays(-daysAgo));
            return path;
        }

        /// <summary>
        /// Makes a file immutable (chattr, as root), so that even root can neither write nor delete it.
        /// </summary>
        protected void Lock(string path)
        {
            Chattr("+i", path);
            lockedFiles.Add(path);
        }

        private static void Chattr(string flag, string path)
        {
            using (Process chattr = Process.Start("chattr", new[] { flag, path }))
            {
                chattr.WaitForExit();
                Assert.Equal(0, chattr.ExitCode);
            }
        }

        public void Dispose()
        {
            lockedFiles.ForEach(path => Chattr("-i", path));
            Environment.SetEnvironmentVariable("RIS_LOG_CONFIG", null);
            LogManager.ResetRepositoryConfiguration();
            Directory.Delete(Root, true);
        }
    }
}
