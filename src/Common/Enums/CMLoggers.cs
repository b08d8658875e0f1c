namespace CentralManagement.Common.Enums
{
    /// <summary>
    /// The named loggers of Central Management; DisplayName() gives the logger name.
    /// </summary>
    public enum CMLoggers
    {
        Client,
        LoggerConfiguration,
        UploadComponent,
        ADS
    }
}
