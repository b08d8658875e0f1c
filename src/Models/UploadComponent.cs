using System;

namespace CentralManagement.Models
{
    public class UploadComponent
    {
        /// <summary>
        /// When the episode's log files were last uploaded; null before the first upload.
        /// </summary>
        public DateTime? LastUploadDate { get; set; }
    }
}
