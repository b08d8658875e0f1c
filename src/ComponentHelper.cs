/*
 * Maps a component role to the installation folder that holds its files, which is the base for the
 * log folder, logger config and version file paths built elsewhere here. Web-service roles share
 * one folder and the WCF-style roles share another, while the client and auth roles each get their
 * own.
 */
using CentralManagement.Common.Enums;
using Velneto.RISr2.Lib.util;

namespace CentralManagement.CommonLogic
{
    public class ComponentHelper
    {
        public static string getFilePathByComponent(ComponentRolesEnum component)
        {
            string path = "";
            switch (component)
            {
                case ComponentRolesEnum.EnterpriseManagerWS:
                case ComponentRolesEnum.ApplicationServerWS:
                case ComponentRolesEnum.ADSWS:
                    path = FolderHelper.getRISDirectoryPath(FolderHelper.RISFolders.Webservice);
                    break;
                case ComponentRolesEnum.VoiceRecognitionWCF:
                case ComponentRolesEnum.RecordingWCF:
                case ComponentRolesEnum.RadAssignPresenceWCF:
                case ComponentRolesEnum.OrderSyncWCF:
                case ComponentRolesEnum.SpeechIntegratorWCF:
                case ComponentRolesEnum.WorkflowRouterWCF:
                case ComponentRolesEnum.HIEAdapterWCF:
                    path = FolderHelper.getRISDirectoryPath(FolderHelper.RISFolders.WCF);
                    break;
                case ComponentRolesEnum.RISClient:
                    path = FolderHelper.getRISDirectoryPath(FolderHelper.RISFolders.RISClient);
                    break;
                 case ComponentRolesEnum.AuthServerWCF:
                    path = FolderHelper.getRISDirectoryPath(FolderHelper.RISFolders.Auth);
                    break;
                // Any role not listed yields an empty string, so a caller that appends a name such
                // as "log" ends up with a bare relative path.
                default:
                    path = "";
                    break;
            }
            return path;
        }
    }
}
