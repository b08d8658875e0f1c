namespace CentralManagement.Models.LoggerConfiguration
{
    public class AppenderDTO
    {
        public string AppenderName { get; set; }
        /// <summary>
        /// The appender's whole log4net XML element.
        /// </summary>
        public string AppenderImplementation { get; set; }
    }
}
