namespace DalvoVel.Models
{
    /// <summary>
    /// Category for FAQ
    /// </summary>
    public class FAQCategory
    {
        /// <summary>
        /// FAQ category Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// FAQ category description 
        /// </summary>
        public string Description { get; set; }
    }
}
