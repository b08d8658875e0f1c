/*
 * Regenerates the component's log4net configuration from a list of logger settings.
 * BuildandSaveLogFile builds the XML text in memory, writes it over the config file in the role's
 * folder, and then resets the logging repository configuration. Each logger becomes a root or
 * logger element with a level and appender references. The implementation XML of each distinct
 * appender is appended once, after all loggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;
using CentralManagement.Common.Enums;
using log4net;
using Velneto.RISr2.Lib.LogWriter;
using Velneto.RISr2.Lib.util;
using LogManager = Velneto.RISr2.Lib.LogWriter.LogManager;

using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

using CentralManagement.Models.LoggerConfiguration;

namespace CentralManagement.CommonLogic
{
    public static class LoggerConfigurationLogic
    {
        public static readonly ILog log = LogManager.GetCachedLogger(CMLoggers.LoggerConfiguration.DisplayName());
        /// <summary>
        /// Creates the log file according to CM configutation and save it to the right directory
        /// </summary>
        /// <param name="loggers"></param>
        public static void BuildandSaveLogFile(List<LoggerDTO> loggers)
        {
            try
            {
                string loggersXMLConfiguration = BuildXmlLoggerConfigurationFile(loggers);
                saveLoggerConfigurationFile(loggersXMLConfiguration);
                // The reset runs only if building and saving both succeeded, since any exception
                // jumps straight to the catch.
                LogManager.ResetRepositoryConfiguration();
            }
            catch (Exception ex)
            {
                log.Error("BuildandSaveLogFile failed. " + ex.ToString());
            }

        }

        #region PRIVATE METHODS

        /// <summary>
        /// Creates XML string with all  loggers and their Appenders according to the configuration.
        /// </summary>
        /// <param name="loggersList"></param>
        private static string BuildXmlLoggerConfigurationFile(List<LoggerDTO> loggersList)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "\t",
                NewLineOnAttributes = true,
                Encoding = Encoding.UTF8
            };

            // Holds one appender per distinct name across all loggers, in first-seen order, for
            // the raw blocks written after the loggers.
            List<AppenderDTO> appendersWithImplementation = new List<AppenderDTO>();

            using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("configuration");
                // configSections
                xmlWriter.WriteStartElement("configSections");
                // Declares the log4net section handler so the file's log4net element is read as
                // that configuration section.
                writeElement(xmlWriter, "section", new[,] { { "type", "log4net.Config.Log4NetConfigurationSectionHandler, log4net" }, { "name", "log4net" } }, true);
                xmlWriter.WriteEndElement();
                // topLoggerConfig
                xmlWriter.WriteStartElement("log4net");
                foreach (LoggerDTO logger in loggersList)
                {
                    String loggerName = logger.LoggerName;
                    // Logger Name
                    if (loggerName.Equals("root"))
                    {
                        // The name must equal "root" exactly, case-sensitive. The element is left
                        // open so the level and appender-refs nest inside it, and it is closed
                        // after the appender loop.
                        writeElement(xmlWriter, "root", new string[0, 0], false);
                    }
                    else
                    {
                        if (logger.DefaultAppender)
                        {
                            // DefaultAppender adds additivity="false", so in log4net this logger's
                            // events do not also reach its ancestors' appenders.
                            writeElement(xmlWriter, "logger", new[,] { { "name", loggerName }, { "additivity", "false" } }, false);
                        }
                        else
                        {
                            writeElement(xmlWriter, "logger", new[,] { { "name", loggerName } }, false);
                        }
                    }
                    // Logger Level
                    writeElement(xmlWriter, "level", new[,] { { "value", logger.LoggerLevel.ToString() } }, true);

                    // Appenders ref
                    foreach (AppenderDTO appender in logger.Appenders)
                    {
                        // Appender Name
                        writeElement(xmlWriter, "appender-ref", new[,] { { "ref", appender.AppenderName } }, true);
                        // Example: loggers A and B that both reference "File" each get an
                        // appender-ref, but only one implementation block is written, taken from
                        // the first DTO seen.
                        if (appendersWithImplementation.Where(a => a.AppenderName == appender.AppenderName).Count() == 0)
                        {
                            appendersWithImplementation.Add(appender);
                        }

                    }
                    xmlWriter.WriteEndElement();
                }
                // Appenders Implementation after all loggers
                foreach (AppenderDTO appender in appendersWithImplementation)
                {
                    // WriteRaw writes the implementation text without escaping, so that text must
                    // itself be valid XML. The hand-written newline and tabs line the raw blocks
                    // up with the indented output.
                    xmlWriter.WriteRaw("\n\t\t");
                    xmlWriter.WriteRaw(appender.AppenderImplementation);
                }
                xmlWriter.WriteRaw("\n\t");
                // Closes log4net; WriteEndDocument then closes the still-open configuration
                // element.
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
                xmlWriter.Close();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Saves the log4net configuration file under the installation directory
        /// </summary>
        /// <param name="data"></param>
        private static void saveLoggerConfigurationFile(String data)
        {
            // GetAttributes needs the file to exist already; if it doesn't, the exception is
            // logged by BuildandSaveLogFile and nothing is written.
            String filePath = getLoggerConfigurationFilePath(ComponentIdentity.getInstance().ComponentRole);
            log.Debug("saveLoggerConfigurationFile filePath: " + filePath);
            // Clears only the read-only bit and keeps the other attributes, so Save can overwrite
            // the file.
            File.SetAttributes(filePath, File.GetAttributes(filePath) & ~FileAttributes.ReadOnly);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.PreserveWhitespace = true;
            // Parsing the generated text before Save means malformed output throws here and the
            // file's content is left as it was. With no resolver set, no external resources are
            // fetched.
            doc.LoadXml(data);
            doc.Save(filePath);
        }
 

        /// <summary>
        /// Writes an element with name/value pairs taken row by row from an n×2 array. When
        /// endElement is false the element stays open and the caller must close it.
        /// </summary>
        private static void writeElement(XmlWriter xmlWriter, String element, String[,] attributes, bool endElement)
        {
            xmlWriter.WriteStartElement(element);
            for (int i = 0; i < attributes.GetLength(0); i++)
            {
                xmlWriter.WriteAttributeString(attributes[i, 0], attributes[i, 1]);
            }
            if (endElement)
            {
                xmlWriter.WriteEndElement();
            }
        }

        private static String getLoggerConfigurationFilePath(ComponentRolesEnum component)
        {
            return ComponentHelper.getFilePathByComponent(component) + "RISLog.config";
        }
        #endregion
    }
}
