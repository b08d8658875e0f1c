/*
 * Checks shared library behaviour against a temporary RIS folder: role-to-folder mapping,
 * age-based log cleanup, reading RISVersion.xml with placeholder values on failure, and switching
 * SpeechMagic log ini files from level templates. Each test writes its files with WriteFile
 * relative to Root. The base class has already pointed RIS_DIRECTORY there and set the role to
 * VoiceRecognitionWCF, so lookups for the current role land in WCF.
 */
using System.IO;
using CentralManagement.Common.Enums;
using CentralManagement.CommonLogic.RisVersion;
using Xunit;

namespace CentralManagement.CommonLogic.Tests
{
    public class ComponentTests : RisFolderTest
    {
        [Fact]
        public void RolesMapToTheirInstallFolders()
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            // ADSWS maps to Webservice, HIEAdapterWCF to WCF, RISClient to RISClient and
            // AuthServerWCF to Auth, and each path keeps its trailing separator.
            Assert.Equal(Path.Combine(Root, "Webservice") + sep, ComponentHelper.getFilePathByComponent(ComponentRolesEnum.ADSWS));
            Assert.Equal(Path.Combine(Root, "WCF") + sep, ComponentHelper.getFilePathByComponent(ComponentRolesEnum.HIEAdapterWCF));
            Assert.Equal(Path.Combine(Root, "RISClient") + sep, ComponentHelper.getFilePathByComponent(ComponentRolesEnum.RISClient));
            Assert.Equal(Path.Combine(Root, "Auth") + sep, ComponentHelper.getFilePathByComponent(ComponentRolesEnum.AuthServerWCF));
        }

        [Fact]
        public void CleanUpDeletesOlderFilesInLogAndItsSubfolders()
        {
            // These files were created five days ago, past the two-day limit, so they must go,
            // from log and from its core subfolder alike. The one-day-old recent.log must stay.
            string old = WriteFile("WCF/log/old.log", "a", 5);
            string oldInCore = WriteFile("WCF/log/core/old.log", "b", 5);
            string recent = WriteFile("WCF/log/core/recent.log", "c", 1);
            // One file that can't be deleted, like the active log, leaves the rest to be cleaned.
            Lock(WriteFile("WCF/log/active.log", "d", 5));

            ComponentLogDirectoryLogic.cleanUpLogDirectory(2);

            Assert.False(File.Exists(old));
            Assert.False(File.Exists(oldInCore));
            Assert.True(File.Exists(recent));
        }

        [Fact]
        public void VersionsAreReadFromTheRoleAndClientFolders()
        {
            // The upgrade date is written 05/03/2020 and expected as 5 March 2020 14:30, so it is
            // read day first.
            WriteFile("WCF/RISVersion.xml", "<RISServerVersion><CommercializedVersion>8.1</CommercializedVersion><InternalVersion>8.1.0.12</InternalVersion>"
                + "<VersionUpgradeDate>05/03/2020 14:30:00</VersionUpgradeDate><EnvironmentName>Prod</EnvironmentName></RISServerVersion>");
            WriteFile("RISClient/RISVersion.xml", "<RISClientVersion><CommercializedVersion>7.2</CommercializedVersion></RISClientVersion>");

            // getInstance reads RISVersion.xml from the current role's folder, which is WCF here.
            RISServerVersion server = RISServerVersion.getInstance();
            Assert.Equal("8.1", server.CommercializedVersion);
            Assert.Equal("8.1.0.12", server.InternalVersion);
            Assert.Equal("Prod", server.EnvironmentName);
            Assert.Equal(new System.DateTime(2020, 3, 5, 14, 30, 0), server.VersionUpgradeDate);
            Assert.Equal("7.2", RISClientVersion.getInstance().CommercializedVersion);

            // The Auth copy is made immutable, and the load still succeeds, so reading needs no
            // write or delete access.
            string readOnly = WriteFile("Auth/RISVersion.xml", "<RISServerVersion><CommercializedVersion>8.2</CommercializedVersion></RISServerVersion>");
            Lock(readOnly);
            Assert.Equal("8.2", RISVersion.Load(typeof(RISServerVersion), ComponentRolesEnum.AuthServerWCF).CommercializedVersion);
        }

        [Fact]
        public void MissingOrMalformedVersionFileGivesThePlaceholder()
        {
            // OrderSyncWCF's folder has no RISVersion.xml. Both fields come back as placeholder
            // text, and the two expected strings differ only by the final period.
            RISServerVersion missing = (RISServerVersion)RISVersion.Load(typeof(RISServerVersion), ComponentRolesEnum.OrderSyncWCF);
            Assert.Equal("Unable to read the file", missing.EnvironmentName);
            Assert.Equal("Unable to read the file.", missing.CommercializedVersion);

            // The element is left unclosed, so the XML is malformed. The load still returns a
            // RISClientVersion with placeholder fields instead of throwing.
            WriteFile("RISClient/RISVersion.xml", "<RISClientVersion><Comments>");
            RISVersion malformed = RISVersion.Load(typeof(RISClientVersion), ComponentRolesEnum.RISClient);
            Assert.IsType<RISClientVersion>(malformed);
            Assert.Equal("Unable to read the file", malformed.InstallerVersion);
        }

        [Fact]
        public void SpeechMagicIniFilesTakeTheDebugOrOffTemplates()
        {
            // The library builds these paths with backslashes, which stay in the names on Linux.
            string ini = WriteFile("Log/\\SpeechMagic.Interactive\\SpeechMagic.InterActive.log.ini", "current");
            string netIni = WriteFile("Log/\\SpeechMagic.Interactive\\SpeechMagic.InterActive.Net.log.ini", "current");
            // Each live ini file gets a .Debug and a .Off sibling, and UpdateSMLogs is expected to
            // copy the matching one over the live file.
            foreach (string level in new[] { "Debug", "Off" })
            {
                File.WriteAllText(ini + "." + level, "ini " + level);
                File.WriteAllText(netIni + "." + level, "net " + level);
            }

            new SpeechMagicLogsLogic().UpdateSMLogs(LogLevelsEnum.debug);
            Assert.Equal("ini Debug", File.ReadAllText(ini));
            Assert.Equal("net Debug", File.ReadAllText(netIni));

            new SpeechMagicLogsLogic().UpdateSMLogs(LogLevelsEnum.off);
            Assert.Equal("ini Off", File.ReadAllText(ini));
            Assert.Equal("net Off", File.ReadAllText(netIni));
        }
    }
}
