// Plays a RIS component's part: Example <role> <Central Management URL> <destination folder>
using System;
using System.Collections.Generic;
using CentralManagement.Common.Enums;
using CentralManagement.CommonLogic;
using CentralManagement.CommonLogic.RisVersion;
using CentralManagement.Models.LoggerConfiguration;
using Velneto.RISr2.Lib.LogWriter;

// The identity singleton is filled before anything reads the role; Enum.Parse throws when args[0]
// is not a ComponentRolesEnum name.
ComponentIdentity identity = ComponentIdentity.getInstance();
identity.ComponentRole = Enum.Parse<ComponentRolesEnum>(args[0]);
identity.MachineName = Environment.MachineName;

RISServerVersion version = RISServerVersion.getInstance();
Console.WriteLine("RIS version " + version.CommercializedVersion + " (" + version.InternalVersion + ") on " + version.EnvironmentName);

// The file goes into the role's log folder under configured, which the upload tests send with a
// _Configured suffix.
string logFile = ComponentLogDirectoryLogic.getLogFilesDirectoryPath(identity.ComponentRole) + "/configured/example.log";
AppenderDTO appender = new AppenderDTO
{
    AppenderName = "ExampleFile",
    AppenderImplementation = "<appender name=\"ExampleFile\" type=\"log4net.Appender.FileAppender\"><file value=\"" + logFile
        + "\" /><layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%date %logger %level %message%newline\" /></layout></appender>"
};
// A single root logger at info writes through the one file appender, and the Info call below
// already uses this configuration.
LoggerConfigurationLogic.BuildandSaveLogFile(new List<LoggerDTO>
{
    new LoggerDTO { LoggerName = "root", LoggerLevel = LogLevelsEnum.info, Appenders = new List<AppenderDTO> { appender } }
});
LogManager.GetCachedLogger("Example").Info("Logged through the new logger configuration");
Console.WriteLine("Logged to " + logFile);

// Here 30 is an age in days: the cleanup test passes 2, deletes five-day-old files and keeps a
// one-day-old one.
ComponentLogDirectoryLogic.cleanUpLogDirectory(30);
// args[1] is the Central Management URL and args[2] the destination folder; "N" leaves out the
// SpeechMagic logs, as the upload tests show.
await new UploadLogFilesLogic(args[1]).UploadLogFilesAsync(args[2], "N");
Console.WriteLine("Uploaded the log files to " + args[2]);
