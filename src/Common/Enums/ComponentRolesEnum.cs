namespace CentralManagement.Common.Enums
{
    /// <summary>
    /// The RIS component roles; ComponentHelper maps each one to its installation folder.
    /// </summary>
    public enum ComponentRolesEnum
    {
        EnterpriseManagerWS,
        ApplicationServerWS,
        ADSWS,
        VoiceRecognitionWCF,
        RecordingWCF,
        RadAssignPresenceWCF,
        OrderSyncWCF,
        SpeechIntegratorWCF,
        WorkflowRouterWCF,
        HIEAdapterWCF,
        RISClient,
        AuthServerWCF
    }
}
