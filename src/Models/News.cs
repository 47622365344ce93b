using System;

namespace DalvoVel.Models
{
    /// <summary>
    /// A media release of the news feed
    /// </summary>
    public class News
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        /// <summary>
        /// Parsed from JSON; its kind and offset depend on the string the service sends.
        /// </summary>
        public DateTime NewsDate { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
    }
}
