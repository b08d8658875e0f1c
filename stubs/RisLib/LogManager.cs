// Stand-in for the RIS library's log writer: hands on to log4net, configured from the
// RISLog.config that the environment variable RIS_LOG_CONFIG names.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using log4net.Repository;

namespace Velneto.RISr2.Lib.LogWriter
{
    public static class LogManager
    {
        #region Fields
        private static readonly Assembly repositoryAssembly = typeof(LogManager).Assembly;
        private static readonly ILoggerRepository repository = log4net.LogManager.GetRepository(repositoryAssembly);
        private static readonly ConcurrentDictionary<string, ILog> loggers = new ConcurrentDictionary<string, ILog>();
        #endregion

        #region Ctor
        /// <summary>
        /// Loads RISLog.config on first use.
        /// </summary>
        static LogManager()
        {
            Configure();
        }
        #endregion

        #region Public methods
        public static ILog GetCachedLogger(string name)
        {
            return loggers.GetOrAdd(name, n => log4net.LogManager.GetLogger(repositoryAssembly, n));
        }

        /// <summary>
        /// Drops the loaded configuration and loads RISLog.config again.
        /// </summary>
        public static void ResetRepositoryConfiguration()
        {
            repository.ResetConfiguration();
            Configure();
        }
        #endregion

        #region Private methods
        private static void Configure()
        {
            string configFile = Environment.GetEnvironmentVariable("RIS_LOG_CONFIG");
            if (!String.IsNullOrEmpty(configFile) && File.Exists(configFile))
            {
                XmlConfigurator.Configure(repository, new FileInfo(configFile));
            }
        }
        #endregion
    }
}
