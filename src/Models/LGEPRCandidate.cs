/*
 * Two candidate shapes tied to a party by PartyID and PartyName; the PR form adds ListOrderNo, and
 * the ward form has no ordering field.
 */
namespace DalvoVel.Models
{
    public class LGEWardCandidate
    {
        public int CandidateID { get; set; }
        public int PartyID { get; set; }
        public string PartyName { get; set; }
        public string Surname { get; set; }
        public string Fullname { get; set; }
    }

    public class LGEPRCandidate
    {
        public int CandidateID { get; set; }
        public int ListOrderNo { get; set; }
        public int PartyID { get; set; }
        public string PartyName { get; set; }
        public string Surname { get; set; }
        public string Fullname { get; set; }
    }
}
