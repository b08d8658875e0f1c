namespace CentralManagement.Models
{
    public class CmObjects
    {
        /// <summary>
        /// The object's JSON text, such as a CurrentEpisode.
        /// </summary>
        public object Value { get; set; }
    }
}
