using System;

namespace CentralManagement.Models
{
    public class CurrentEpisode
    {
        /// <summary>
        /// Host and port of the Central Management web service, without the scheme.
        /// </summary>
        public string BaseURL { get; set; }
        public DateTime Start { get; set; }
        /// <summary>
        /// Null while the episode runs.
        /// </summary>
        public DateTime? End { get; set; }
        public string DestinationFolder { get; set; }
    }
}
