namespace DalvoVel.Models
{
    /// <summary>
    /// desribes a citizen, wether they are registered or not
    /// </summary>
    public class Citizen
    {
        /// <summary>
        /// IDNumber or SAID
        /// </summary>
        public string IdNumber { get; set; }
        public string FullName { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// StatusID is an int, so a citizen with no status set reads as 0.
        /// </summary>
        public int StatusID { get; set; }
    }
}
