/*
 * Shapes the ballots offered in a municipality: each LGEBallot or LGEWardBallot carries a list of
 * party rows, and LGEVotingBallots bundles two LGEBallot instances with one ward ballot. Each row
 * exposes a read-only display label built from its abbreviation and name.
 */
using System.Collections.Generic;


namespace DalvoVel.Models
{
    public class Ballot
    {
        public int BallotOrder { get; set; }
        public int PartyID { get; set; }
        public string PartyAbbr { get; set; }
        public string PartyName { get; set; }
        public string PartyIconUrl { get; set; }

        /// <summary>
        /// Built on each read as PartyAbbr, a spaced dash, then PartyName, so "ABC" and "Alpha"
        /// give "ABC - Alpha", and a null part becomes empty, giving "ABC - ". The empty setter
        /// discards any assigned value; DisplayWardyBallotParty follows the same pattern.
        /// </summary>
        public string DisplayMunicipalityBallotParty { get { return this.PartyAbbr + " - " + this.PartyName; } set { } }
    }

    public class LGEBallot
    {
        public string BallotColor { get; set; }
        public string BallotDescription { get; set; }
        public int MunicipalityID { get; set; }
        public string MunicDescription { get; set; }
        /// <summary>
        /// Not initialised, so a new instance holds null here until a list is assigned.
        /// </summary>
        public List<Ballot> ListParty { get; set; }
    }

    public class WardBallot
    {
        public int BallotOrder { get; set; }
        public int PartyID { get; set; }
        public string PartyAbbr { get; set; }
        public string PartyName { get; set; }
        public int CandidateID { get; set; }
        public string CandidateName { get; set; }
        public string PartyIconUrl { get; set; }
        public string DisplayWardyBallotParty
        {
            get
            {
                return PartyAbbr + " - " + PartyName;
            }
            set { }
        }
    }

    public class LGEWardBallot
    {
        public string BallotColor { get; set; }
        public string BallotDescription { get; set; }
        public int MunicipalityID { get; set; }
        public string MunicDescription { get; set; }
        public int WardID { get; set; }
        public string WardDescription { get; set; }
        public List<WardBallot> ListParty { get; set; }
    }

    public class LGEVotingBallots
    {
        public LGEBallot PRBallot { get; set; }
        public LGEBallot DCBallot { get; set; }
        public LGEWardBallot WardBallot { get; set; }
    }
}
