/*
 * Switches the two interactive log ini files in a subfolder of the log folder between template
 * variants chosen by a log level. For debug, UpdateSMLogs copies the ".Debug" templates over the
 * active files; for off, it copies the ".Off" templates; other levels change nothing. Each switch
 * clears the active file's read-only flag and then overwrites it. The first failure stops the
 * switch and is logged, so the first file may be switched while the second keeps its old content.
 */
using CentralManagement.Common.Enums;

using System;
using System.IO;
using System.Xml.Serialization;

using Velneto.RISr2.Lib.LogWriter;
using Velneto.RISr2.Lib.util;

namespace CentralManagement.CommonLogic
{
    public class SpeechMagicLogsLogic
    {
        /// <summary>
        /// Built once per instance when the object is created, using backslash separators.
        /// </summary>
        String SMdirectory = FolderHelper.getRISDirectoryPath(FolderHelper.RISFolders.Log) + "\\SpeechMagic.Interactive";

        public void UpdateSMLogs(LogLevelsEnum level)
        {
            switch (level)
            {
                case LogLevelsEnum.debug: SetDebugLogs(); break;
                case LogLevelsEnum.off: TurnOffLogs(); break;
            }

        }

        private void SetDebugLogs()
        {
            try
            {
                // The active ini file is overwritten by a copy of its .Debug template, so a missing
                // template leaves it in place. The read-only flag is cleared first so the copy can
                // overwrite it.
                FileInfo file = new FileInfo(SMdirectory + "\\SpeechMagic.InterActive.log.ini");
                file.IsReadOnly = false;
                File.Copy(SMdirectory + "\\SpeechMagic.InterActive.log.ini.Debug", SMdirectory + "\\SpeechMagic.InterActive.log.ini", true);
                LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Debug("Update \"SpeechMagic.InterActive.log.ini\" to debug succeeded");

                file = new FileInfo(SMdirectory + "\\SpeechMagic.InterActive.Net.log.ini");
                file.IsReadOnly = false;
                File.Copy(SMdirectory + "\\SpeechMagic.InterActive.Net.log.ini.Debug", SMdirectory + "\\SpeechMagic.InterActive.Net.log.ini", true);
                LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Debug("Update \"SpeechMagic.InterActive.Net.log.ini\" to debug succeeded");
            }
            catch (Exception e)
            {
                LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Error("Update Speech Magic logs to debug fails. Check that all the SM log files are in RIS folder. More details: " + e.ToString());
            }

        }

        private void TurnOffLogs()
        {
            try
            {
                // Uses the same steps as SetDebugLogs with the .Off templates. If the active file
                // itself is missing, clearing its read-only flag throws before any copy is made.
                FileInfo file = new FileInfo(SMdirectory + "\\SpeechMagic.InterActive.log.ini");
                file.IsReadOnly = false;
                File.Copy(SMdirectory + "\\SpeechMagic.InterActive.log.ini.Off", SMdirectory + "\\SpeechMagic.InterActive.log.ini", true);
                LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Debug("Update \"SpeechMagic.InterActive.log.ini\" to Off succeeded");

                file = new FileInfo(SMdirectory + "\\SpeechMagic.InterActive.Net.log.ini");
                file.IsReadOnly = false;
                File.Copy(SMdirectory + "\\SpeechMagic.InterActive.Net.log.ini.Off", SMdirectory + "\\SpeechMagic.InterActive.Net.log.ini", true);
                LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Debug("Update \"SpeechMagic.InterActive.Net.log.ini\" to Off succeeded");
            }
            catch (Exception e)
            {
                LogManager.GetCachedLogger(CMLoggers.Client.DisplayName()).Error("Update Speech Magic logs to Off fails. Check that all the SM logs files are in RIS folder. More details: " + e.ToString());
            }

        }
    }
}
