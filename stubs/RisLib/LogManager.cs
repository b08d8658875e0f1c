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
        private static readonly ConcurrentDictionary<string, ILog> loggers = new ConcurrentDictionary<string, ILog>();
        private static bool configured;
        #endregion

        #region Public methods
        public static ILog GetCachedLogger(string name)
        {
            if (!configured)
            {
                configured = true;
                Configure(log4net.LogManager.GetRepository(repositoryAssembly));
            }
            return loggers.GetOrAdd(name, n => log4net.LogManager.GetLogger(repositoryAssembly, n));
        }

        /// <summary>
        /// Drops the loaded configuration and loads RISLog.config again.
        /// </summary>
        public static void ResetRepositoryConfiguration()
        {
            ILoggerRepository repository = log4net.LogManager.GetRepository(repositoryAssembly);
            repository.ResetConfiguration();
            Configure(repository);
            configured = true;
        }
        #endregion

        #region Private methods
        private static void Configure(ILoggerRepository repository)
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
