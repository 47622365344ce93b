/*
 * Describes who contests a by-election, plus NPE candidate rows. By-election rows are scoped by
 * ByElectionTypeId and MunicipalityId, and the ward rows add WardId. Each row repeats the party's
 * abbreviation, name and icon rather than referring to a shared party object. The NPE rows carry a
 * rank and separate names, and the national one adds a list type and a province.
 */
namespace DalvoVel.Models
{
    public class ByElectionPRContestants
    {
        public int ByElectionTypeId { get; set; }
        /// <summary>
        /// Spelled MunicipalityId here, while several other models use MunicipalityID, so
        /// name-based mapping must follow each spelling.
        /// </summary>
        public int MunicipalityId { get; set; }
        public int PartyID { get; set; }
        public string PartyAbbr { get; set; }
        public string PartyName { get; set; }
        public string PartyIconUrl { get; set; }
    }

    public class ByElectionPRListCandidates
    {
        public int ByElectionTypeId { get; set; }
        public int MunicipalityId { get; set; }
        public int CandidateID { get; set; }
        public int PartyID { get; set; }
        public string PartyAbbr { get; set; }
        public string PartyIconUrl { get; set; }
        public string PartyName { get; set; }
        public string CandidateName { get; set; }
    }

    public class ByElectionWardContestants
    {
        public int ByElectionTypeId { get; set; }
        public int MunicipalityId { get; set; }
        public int WardId { get; set; }
        public int CandidateID { get; set; }
        public int PartyID { get; set; }
        public string PartyAbbr { get; set; }
        public string PartyName { get; set; }
        public string PartyIconUrl { get; set; }
        public string CandidateName { get; set; }
    }

    /// <summary>
    /// Same fields as Candidate but a separate type, so neither converts to the other implicitly.
    /// </summary>
    public class NPEProvincialCandidate
    {
        public int Rank { get; set; }
        public int ID { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
    }

    public class NPENationalCandidate
    {
        public int Rank { get; set; }
        public int ID { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string ListType { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
    }
}
