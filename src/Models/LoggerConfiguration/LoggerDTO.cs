/*
 * Carries one logger's name, level and appenders into the built RIS log configuration.
 */
using System.Collections.Generic;
using CentralManagement.Common.Enums;

namespace CentralManagement.Models.LoggerConfiguration
{
    public class LoggerDTO
    {
        /// <summary>
        /// "root" stands for log4net's root logger.
        /// </summary>
        public string LoggerName { get; set; }
        /// <summary>
        /// The configuration test sets this on its Orders logger and then finds additivity="false"
        /// in the written RISLog.config.
        /// </summary>
        public bool DefaultAppender { get; set; }
        public LogLevelsEnum LoggerLevel { get; set; }
        public List<AppenderDTO> Appenders { get; set; }
    }
}
