namespace CentralManagement.Common.Enums
{
    /// <summary>
    /// log4net's levels, written as they are into the level element of RISLog.config.
    /// </summary>
    public enum LogLevelsEnum
    {
        all,
        debug,
        info,
        warn,
        error,
        fatal,
        off
    }
}
