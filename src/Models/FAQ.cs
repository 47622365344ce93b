namespace DalvoVel.Models
{
    /// <summary>
    /// Displays a single FAQ with an Question and it's Answer
    /// </summary>
    public class FAQ
    {
        /// <summary>
        /// FAQ ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// FAQ question
        /// </summary>
        public string Question { get; set; }

        /// <summary>
        /// FAQ Answer
        /// </summary>
        public string Answer { get; set; }
    }
}
