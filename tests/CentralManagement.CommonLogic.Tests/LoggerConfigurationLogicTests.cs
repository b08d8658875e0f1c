/*
 * Checks that BuildandSaveLogFile writes RISLog.config from logger descriptions and that the new
 * levels take effect at once. It also checks that a failure is logged, not thrown. The config path
 * reaches the log writer through RIS_LOG_CONFIG, and the file sits in WCF, the folder of the base
 * class's role.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CentralManagement.Common.Enums;
using CentralManagement.Models.LoggerConfiguration;
using Velneto.RISr2.Lib.LogWriter;
using Xunit;

namespace CentralManagement.CommonLogic.Tests
{
    public class LoggerConfigurationLogicTests : RisFolderTest
    {
        /// <summary>
        /// Each appender's log file lies in Root under the appender's name. The pattern keeps only
        /// logger, level and message, so the output can be compared exactly.
        /// </summary>
        private AppenderDTO FileAppender(string name)
        {
            return new AppenderDTO
            {
                AppenderName = name,
                AppenderImplementation = "<appender name=\"" + name + "\" type=\"log4net.Appender.FileAppender\"><file value=\"" + Path.Combine(Root, name + ".log")
                    + "\" /><layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%logger %level %message%newline\" /></layout></appender>"
            };
        }

        [Fact]
        public void WritesRISLogConfigAndItsLoggersLogAtOnce()
        {
            string configPath = WriteFile("WCF/RISLog.config", "<configuration />");
            Environment.SetEnvironmentVariable("RIS_LOG_CONFIG", configPath);
            AppenderDTO appender = FileAppender("Main");

            // Both loggers share one appender object, yet the written config must declare it only
            // once, which the single regex match checks.
            LoggerConfigurationLogic.BuildandSaveLogFile(new List<LoggerDTO>
            {
                new LoggerDTO { LoggerName = "root", LoggerLevel = LogLevelsEnum.warn, Appenders = new List<AppenderDTO> { appender } },
                new LoggerDTO { LoggerName = "Orders", DefaultAppender = true, LoggerLevel = LogLevelsEnum.debug, Appenders = new List<AppenderDTO> { appender } }
            });
            LogManager.GetCachedLogger("Orders").Debug("order saved");
            // Other inherits the root level warn, so this Info line is dropped and Main.log holds
            // only the Orders line.
            LogManager.GetCachedLogger("Other").Info("below the root level");

            string config = File.ReadAllText(configPath);
            Assert.Single(Regex.Matches(config, "<appender name=\"Main\""));
            Assert.Contains("additivity=\"false\"", config);
            // With additivity false the line is written once, not again through the root logger.
            Assert.Equal("Orders DEBUG order saved" + Environment.NewLine, File.ReadAllText(Path.Combine(Root, "Main.log")));
        }

        [Fact]
        public void MissingRISLogConfigIsLoggedNotThrown()
        {
            string configPath = WriteFile("WCF/RISLog.config", "<configuration />");
            Environment.SetEnvironmentVariable("RIS_LOG_CONFIG", configPath);
            // This first routes the LoggerConfiguration logger's errors to Errors.log, giving the
            // later failure somewhere to be written.
            LoggerConfigurationLogic.BuildandSaveLogFile(new List<LoggerDTO>
            {
                new LoggerDTO { LoggerName = CMLoggers.LoggerConfiguration.ToString(), LoggerLevel = LogLevelsEnum.error, Appenders = new List<AppenderDTO> { FileAppender("Errors") } }
            });
            // With the role switched to RISClient, the RIS folder has no RISClient/RISLog.config.
            // The rebuild below must not create one and must log "BuildandSaveLogFile failed".
            ComponentIdentity.getInstance().ComponentRole = ComponentRolesEnum.RISClient;

            LoggerConfigurationLogic.BuildandSaveLogFile(new List<LoggerDTO>());

            Assert.False(File.Exists(Path.Combine(Root, "RISClient", "RISLog.config")));
            Assert.Contains("BuildandSaveLogFile failed", File.ReadAllText(Path.Combine(Root, "Errors.log")));
        }
    }
}
