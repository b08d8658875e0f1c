/*
 * Reads a component's version details from an XML file in its role folder, with server and client
 * subclasses that each cache one loaded instance. Load deserializes the requested subclass. If the
 * file can't be opened or parsed, Load logs the error and returns a placeholder whose text fields
 * say the file could not be read. RISServerVersion resolves its folder from the current component
 * identity, while RISClientVersion uses the client role.
 */
using CentralManagement.Common.Enums;

using System;
using System.IO;
using System.Xml.Serialization;

using Velneto.RISr2.Lib.LogWriter;
using Velneto.RISr2.Lib.util;

namespace CentralManagement.CommonLogic.RisVersion
{
    #region RISVersion
    [Serializable()]
    public abstract class RISVersion
    {
        public String CommercializedVersion { get; set; }
        public String InternalVersion { get; set; }
        public String InstallerVersion { get; set; }
        [XmlIgnore]
        public DateTime VersionUpgradeDate
        {
            get
            {
                // The stored string must match dd/MM/yyyy HH:mm:ss exactly, or a FormatException
                // is thrown. An empty or missing value returns the current time on each read.
                if (!String.IsNullOrEmpty(VersionUpgradeDateString))
                    return DateTime.ParseExact(VersionUpgradeDateString, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                else
                    return DateTime.Now;
                
            }
            // The setter discards its value; the date is serialized only through
            // VersionUpgradeDateString.
            private set { ;}
        }
        [XmlElement("VersionUpgradeDate")]
        public String VersionUpgradeDateString { get; set; }
        public String Comments { get; set; }
 
        #region Methods
        public static RISVersion Load(Type type, ComponentRolesEnum component)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            try
            {
                using (var fileStream = new FileStream(getRISVersionFilePath(component), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    try
                    {
                        return (RISVersion)xmlSerializer.Deserialize(fileStream);
                    }
                    catch (Exception e)
                    {
                        LogManager.GetCachedLogger(CMLoggers.ADS.DisplayName()).Error("Load failed: RISVersion.xml File is in bad format. " + e.Message);
                        // A parse error is logged and rethrown into the outer catch, so a
                        // malformed file logs two errors and still yields the placeholder.
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.GetCachedLogger(CMLoggers.ADS.DisplayName()).Error("RISVersion.xml does not exist in this path: " + getRISVersionFilePath(component) + ". " + e.Message);
                RISVersion rv;
                // The placeholder type is chosen by the requested type's simple name, and only the
                // server placeholder also sets EnvironmentName.
                switch (type.Name)
                {
                    case "RISServerVersion":
                        rv = new RISServerVersion();
                        ((RISServerVersion)rv).EnvironmentName = "Unable to read the file";
                        break;
                    case "RISClientVersion":
                        rv = new RISClientVersion();
                        break;
                    default: rv = new RISServerVersion(); break;
                }
                
                rv.Comments = "Unable to read the file.";
                rv.CommercializedVersion = "Unable to read the file.";
                rv.InternalVersion = "Unable to read the file.";
                rv.InstallerVersion = "Unable to read the file";
                return rv;
            }
        }

        public static String getRISVersionFilePath(ComponentRolesEnum component)
        {
            return ComponentHelper.getFilePathByComponent(component) + "RISVersion.xml";
        }
        #endregion
    }
    #endregion

    #region Configuration (Connect Server)
    [Serializable()]
    public class RISServerVersion : RISVersion
    {
        #region Singleton
        private static RISServerVersion mInstance { get; set; }
        public RISServerVersion() { ;}
        public static RISServerVersion getInstance()
        {
            if (mInstance == null)
            {
                // The folder depends on ComponentIdentity's role, so that role should be set
                // before the first call. A placeholder from a failed read is cached too, and the
                // file is not read again.
                mInstance = (RISServerVersion)RISVersion.Load(typeof(RISServerVersion), ComponentIdentity.getInstance().ComponentRole);
            }
            return mInstance;
        }
        #endregion

        public String EnvironmentName { get; set; }
    }
    #endregion

    #region Configuration (Connect Client)
    [Serializable()]
    public class RISClientVersion : RISVersion
    {
        #region Singleton
        private static RISClientVersion mInstance { get; set; }

        public RISClientVersion() { ;}
        public static RISClientVersion getInstance()
        {
            if (mInstance == null)
            {
                // Reads from the client folder whatever the running component's role is.
                mInstance = (RISClientVersion)RISVersion.Load(typeof(RISClientVersion), ComponentRolesEnum.RISClient);
            }
            return mInstance;
        }
        #endregion
    }
    #endregion
}
