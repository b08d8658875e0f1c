/*
 * Deletes old log files under the running component's log folder and its subfolders.
 * cleanUpLogDirectory stores the day limit in a static field that the recursive cleanUp reads. It
 * then takes the folder from the role held by the component identity singleton and walks it,
 * removing files older than the limit by creation time. Errors are logged rather than thrown.
 */
using System;
using System.IO;
using CentralManagement.Common.Enums;
using log4net;
using Velneto.RISr2.Lib.LogWriter;
using Velneto.RISr2.Lib.util;
using LogManager = Velneto.RISr2.Lib.LogWriter.LogManager;

namespace CentralManagement.CommonLogic
{
   public class ComponentLogDirectoryLogic
    {
        private static int daysCleanUpConfiguration;

        /// <summary>
        /// Cleaning up log folder files according to configuration number of dayes.
        /// </summary>
        /// <param name="daysCleanUpConfiguration"></param>
        public static void cleanUpLogDirectory(int daysCleanUpConfiguration)
        {
            ComponentLogDirectoryLogic.daysCleanUpConfiguration = daysCleanUpConfiguration;
            String path = getLogFilesDirectoryPath(ComponentIdentity.getInstance().ComponentRole);
            LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Debug("Starting the clean up at the directory: " + path);
            cleanUp(new DirectoryInfo(path));
        }

        private static void cleanUp(DirectoryInfo directory)
        {
            try
            {
                foreach (FileInfo file in directory.GetFiles())
                {
                    // Example: with a limit of 7, a file created at 10:00 becomes deletable once
                    // now is past 10:00 seven days later; with a limit of 0 or less, every file is
                    // eligible at once.
                    if (DateTime.Now > file.CreationTime.AddDays(daysCleanUpConfiguration))
                    {
                        // A file that can't be deleted, such as the active log, is logged and skipped.
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Error("Failed to delete the log file " + file.FullName + ": " + ex.ToString());
                        }
                    }
                }
                foreach (var subdirectory in directory.GetDirectories())
                {
                    cleanUp(subdirectory);
                }
            }
            catch (Exception ex)
            {
                // A failure to list one directory ends the walk of that directory only, because
                // each recursive call has its own catch and the parent's loop over sibling folders
                // goes on.
                LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Error("Failed to clean up the log folder: " + ex.ToString());
            }
        }

        public static String getLogFilesDirectoryPath(ComponentRolesEnum component)
        {
            return ComponentHelper.getFilePathByComponent(component) + "log";
        }
    }
}
