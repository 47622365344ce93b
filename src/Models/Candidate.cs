/*
 * Ranked candidate with an ID and separately stored first name and surname.
 */
namespace DalvoVel.Models
{
    public class Candidate
    {
        public int Rank { get; set; }
        public int ID { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
    }
}
