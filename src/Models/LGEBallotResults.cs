/*
 * Models election results at several levels in two families. The ballot result records run from
 * the whole event down to a single VDNumber. They repeat the same turnout and capture totals, add
 * one location key per level, and each holds a list of per-party vote splits. The leaderboard
 * records form a tree from national to province to municipality, with ward and voting district
 * results in their own types; each level holds party standings and completion counters, and
 * parallel DC types hold a DCResults list per level. Every value is stored as assigned, and no
 * member computes totals, percentages or flags.
 */
using System;
using System.Collections.Generic;

namespace DalvoVel.Models
{
    /// <summary>
    /// One party's valid votes on a ballot, split into ward, PR and DC40Perc parts plus a stored
    /// total. TotalValidVotes is not summed from the parts here, so nothing checks that, say, 120
    /// ward and 80 PR votes sit beside a total of 200.
    /// </summary>
    public class LGEBallotPartyResult
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Ward_ValidVotes { get; set; }
        public int PR_ValidVotes { get; set; }
        public int DC40Perc_ValidVotes { get; set; }
        public int TotalValidVotes { get; set; }
        /// <summary>
        /// A double here, while the leaderboard types use decimal; converting between the two can
        /// change the last digits.
        /// </summary>
        public double PercOfVotes { get; set; }
        public bool IsOnNational { get; set; }
        public string Color { get; set; }
    }
    /// <summary>
    /// Reference data for one party, keyed by ID: short and full name, two colour strings and an
    /// image reference.
    /// </summary>
    public class LGEPartyList
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string PartyFullName { get; set; }
        public string sWebColour { get; set; }
        public string sLeaderBoardColour { get; set; }
        public string PartyImage { get; set; }
    }

    /// <summary>
    /// One party's standing within a leaderboard scope. Vote tallies and voter counts use long and
    /// percentages use decimal, unlike the int and double of LGEBallotPartyResult, so copying
    /// values across converts or narrows them. TotalSeatsWon is stored separately and is not
    /// derived from WardSeatsWon and PRSeatsWon here.
    /// </summary>
    public class LGELeaderBoardPartyResult
    {
        public int ID { get; set; }
        public long TotalValidVotes { get; set; }
        public decimal PercOfVotes { get; set; }
        public int WardSeatsWon { get; set; }
        public int CouncilsWon { get; set; }
        public int MajorityWon { get; set; }
        public int PRSeatsWon { get; set; }
        public int TotalSeatsWon { get; set; }
        public int AvailableSeats { get; set; }
        /// <summary>
        /// The four flags are independent stored values; setting one does not change any of the
        /// others.
        /// </summary>
        public bool IsCouncilWinner { get; set; }
        public bool IsLeadingPartySeats { get; set; }
        public bool IsLeadingPartyVotes { get; set; }
        public bool IsLeadingParty { get; set; }
        /// <summary>
        /// A plain stored long; no ordering is applied here, so sorting a list by it is up to the
        /// reader.
        /// </summary>
        public long IOrder { get; set; }
        public long RegisteredVoters { get; set; }
        public long TotalVotesCast { get; set; }
        public long ValidVotesCast { get; set; }
        public long SpoiltVotes { get; set; }
        public long SpecialVotes { get; set; }
        /// <summary>
        /// Each year is a separate decimal property rather than an entry in a keyed collection.
        /// Adding another year therefore means adding a property here and in the ward and VD
        /// variants.
        /// </summary>
        public decimal Year2000 { get; set; }
        public decimal Year2006 { get; set; }
        public decimal Year2011 { get; set; }
    }

    /// <summary>
    /// Narrower ward-level standing: it keeps votes, share, total seats and two leading flags, adds
    /// CandidateName, and has no council, majority or PR seat counts.
    /// </summary>
    public class LGELeaderBoardPartyResultWard
    {
        public int ID { get; set; }
        public long TotalValidVotes { get; set; }
        public decimal PercOfVotes { get; set; }
        public int TotalSeatsWon { get; set; }
        public bool IsLeadingPartySeats { get; set; }
        public bool IsLeadingPartyVotes { get; set; }
        public string CandidateName { get; set; }
        public long IOrder { get; set; }
        public decimal Year2000 { get; set; }
        public decimal Year2006 { get; set; }
        public decimal Year2011 { get; set; }
    }

    /// <summary>
    /// Voting district standing without any seat fields; IsLeadingPartyVotes is the only leading
    /// flag it keeps.
    /// </summary>
    public class LGELeaderBoardPartyResultVD
    {
        public int ID { get; set; }
        public long TotalValidVotes { get; set; }
        public decimal PercOfVotes { get; set; }
        public bool IsLeadingPartyVotes { get; set; }
        public string CandidateName { get; set; }
        public long IOrder { get; set; }
        public decimal Year2000 { get; set; }
        public decimal Year2006 { get; set; }
        public decimal Year2011 { get; set; }
    }

    /// <summary>
    /// Slim standing carrying only share, majority, seats and leading flags, with no vote tallies
    /// or names.
    /// </summary>
    public class LGELeaderBoardPartyResultForPaintingMap
    {
        public int ID { get; set; }
        public decimal PercOfVotes { get; set; }
        public int MajorityWon { get; set; }
        public int TotalSeatsWon { get; set; }
        public bool IsLeadingPartySeats { get; set; }
        public bool IsLeadingPartyVotes { get; set; }
        public bool IsLeadingParty { get; set; }
    }

    /// <summary>
    /// Result totals for a whole electoral event. The province, municipality, ward and VD result
    /// classes below repeat these fields and each adds its location keys. They share no base class,
    /// so a field added to one must be added to each by hand.
    /// </summary>
    public class LGEBallotElectoralElectionResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int SpecialVotes { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from TotalVotesCast and RegisteredVoters, so
        /// the three can disagree.
        /// </summary>
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        /// <summary>
        /// VDCount, VDWithResultsCaptured and bResultsComplete are set independently, and
        /// bResultsComplete is not computed from the two counts.
        /// </summary>
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public DateTime ReportDate { get; set; }
        /// <summary>
        /// Not initialised, so it is null on a new instance until a list is assigned, and code
        /// reading it must allow for that.
        /// </summary>
        public List<LGEBallotPartyResult> PartyBallotResults { get; set; }
    }

    public class LGEBallotProvinceResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int SpecialVotes { get; set; }
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGEBallotPartyResult> PartyBallotResults { get; set; }
    }

    public class LGEBallotMunicipalityResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int SpecialVotes { get; set; }
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGEBallotPartyResult> PartyBallotResults { get; set; }
    }

    public class LGEBallotWardResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int WardID { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int SpecialVotes { get; set; }
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGEBallotPartyResult> PartyBallotResults { get; set; }
    }

    public class LGEBallotVotingDistrictResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int WardID { get; set; }
        public int VDNumber { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int SpecialVotes { get; set; }
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGEBallotPartyResult> PartyBallotResults { get; set; }
    }

    /// <summary>
    /// Flat row combining one VDNumber's totals with one party's figures. Every value type is
    /// nullable, so an absent value reads as null rather than 0. Arithmetic needs HasValue or ??
    /// first: PartyWard_ValidVotes + PartyPR_ValidVotes is null if either operand is null.
    /// </summary>
    public class LGEPartyBallotVotingDistrictResult
    {
        public int? ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int? ProvinceID { get; set; }
        public string Province { get; set; }
        public int? MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int? WardID { get; set; }
        public int? VDNumber { get; set; }
        public int? RegisteredVoters { get; set; }
        public int? SpoiltVotes { get; set; }
        public int? SpecialVotes { get; set; }
        /// <summary>
        /// Carried alongside PercVoterTurnout; nothing here relates the two.
        /// </summary>
        public int? VoterTurnout { get; set; }
        public int? MEC7Votes { get; set; }
        public double? PercVoterTurnout { get; set; }
        public int? TotalVotesCast { get; set; }
        public int? TotalValidVotes { get; set; }
        public int? VDCount { get; set; }
        public int? VDWithResultsCaptured { get; set; }
        public bool? bResultsComplete { get; set; }
        public DateTime? ReportDate { get; set; }
        public int? PartyID { get; set; }
        public string PartyName { get; set; }
        public int? PartyWard_ValidVotes { get; set; }
        public int? PartyPR_ValidVotes { get; set; }
        public int? PartyTotalValidVotes { get; set; }
        public double? PartyPercOfVotes { get; set; }
    }

    /// <summary>
    /// Root of the leaderboard tree. ProvinceResults holds province entries, each holding
    /// municipality entries, and PartyBallotResults holds the standings for this scope. The
    /// Expected, Complete and Perc_ counters are not derived from each other, so WardsComplete 50
    /// with WardExpected 200 leaves Perc_WardsComplete at whatever was assigned.
    /// </summary>
    public class LGELeaderBoardNationalResult
    {
        public int ElectoralEventID { get; set; }
        public int ProvinceID { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGELeaderBoardProvinceResult> ProvinceResults { get; set; }
        public List<LGELeaderBoardPartyResult> PartyBallotResults { get; set; }
        public int ProvinceExpected { get; set; }
        public int MunicExpected { get; set; }
        public int WardExpected { get; set; }
        public int VDExpected { get; set; }
        public int SeatsExpected { get; set; }
        public int ProvincesComplete { get; set; }
        public int MuncipalitiesComplete { get; set; }
        public int WardsComplete { get; set; }
        public int VDsComplete { get; set; }
        public int SeatsComplete { get; set; }
        public decimal Perc_ProvinceComplete { get; set; }
        public decimal Perc_MunicipalityComplete { get; set; }
        public decimal Perc_WardsComplete { get; set; }
        public decimal Perc_VDsComplete { get; set; }
        public decimal Perc_SeatsComplete { get; set; }
        /// <summary>
        /// The four council counts are stored separately; TotalDrawnCouncils is not computed from
        /// HungCouncils or DeadLockDrawnCouncils here.
        /// </summary>
        public int HungCouncils { get; set; }
        public int DeadLockDrawnCouncils { get; set; }
        public int MajorityCouncils { get; set; }
        public int TotalDrawnCouncils { get; set; }
        public int RegPop { get; set; }
    }

    /// <summary>
    /// Same counters as the national root, scoped to one province, with MunicipalityResults as its
    /// child list.
    /// </summary>
    public class LGELeaderBoardProvinceResult
    {
        public int ElectoralEventID { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGELeaderBoardMunicResult> MunicipalityResults { get; set; }
        public List<LGELeaderBoardPartyResult> PartyBallotResults { get; set; }
        public int ProvinceExpected { get; set; }
        public int MunicExpected { get; set; }
        public int WardExpected { get; set; }
        public int VDExpected { get; set; }
        public int SeatsExpected { get; set; }
        public int ProvincesComplete { get; set; }
        public int MuncipalitiesComplete { get; set; }
        public int WardsComplete { get; set; }
        public int VDsComplete { get; set; }
        public int SeatsComplete { get; set; }
        public decimal Perc_ProvinceComplete { get; set; }
        public decimal Perc_MunicipalityComplete { get; set; }
        public decimal Perc_WardsComplete { get; set; }
        public decimal Perc_VDsComplete { get; set; }
        public decimal Perc_SeatsComplete { get; set; }
        public int HungCouncils { get; set; }
        public int DeadLockDrawnCouncils { get; set; }
        public int MajorityCouncils { get; set; }
        public int TotalDrawnCouncils { get; set; }
        public int RegPop { get; set; }
    }

    public class LGELeaderBoardMunicResult
    {
        public int ElectoralEventID { get; set; }
        public int ProvinceID { get; set; }
        public int MunicipalityID { get; set; }
        public string Province { get; set; }
        public string Municipality { get; set; }
        public DateTime ReportDate { get; set; }
        /// <summary>
        /// Typed as object, so any value can be assigned and nothing here ties it to
        /// LGELeaderBoardWardResult; readers must check and cast what they find.
        /// </summary>
        public object WardResults { get; set; }
        public List<LGELeaderBoardPartyResult> PartyBallotResults { get; set; }
        public int ProvinceExpected { get; set; }
        public int MunicExpected { get; set; }
        public int WardExpected { get; set; }
        public int VDExpected { get; set; }
        public int SeatsExpected { get; set; }
        public int ProvincesComplete { get; set; }
        public int MuncipalitiesComplete { get; set; }
        public int WardsComplete { get; set; }
        public int VDsComplete { get; set; }
        public int SeatsComplete { get; set; }
        public decimal Perc_ProvinceComplete { get; set; }
        public decimal Perc_MunicipalityComplete { get; set; }
        public decimal Perc_WardsComplete { get; set; }
        public decimal Perc_VDsComplete { get; set; }
        public decimal Perc_SeatsComplete { get; set; }
        public int HungCouncils { get; set; }
        public int DeadLockDrawnCouncils { get; set; }
        public int MajorityCouncils { get; set; }
        public int TotalDrawnCouncils { get; set; }
        public int RegPop { get; set; }
    }

    /// <summary>
    /// Ward leaderboard holding child VotingDistrictResults and the ward's standings. Unlike the
    /// wider levels, it has no seat Expected or Complete counters.
    /// </summary>
    public class LGELeaderBoardWardResult
    {
        public int WardID { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGELeaderBoardVotingDistrictResult> VotingDistrictResults { get; set; }
        public List<LGELeaderBoardPartyResultWard> PartyBallotResults { get; set; }
        public int ProvinceExpected { get; set; }
        public int MunicExpected { get; set; }
        public int WardExpected { get; set; }
        public int VDExpected { get; set; }
        public int ProvincesComplete { get; set; }
        public int MuncipalitiesComplete { get; set; }
        public int WardsComplete { get; set; }
        public int VDsComplete { get; set; }
        public decimal Perc_ProvinceComplete { get; set; }
        public decimal Perc_MunicipalityComplete { get; set; }
        public decimal Perc_WardsComplete { get; set; }
        public decimal Perc_VDsComplete { get; set; }
        public int RegPop { get; set; }
    }

    /// <summary>
    /// Ward entry with only its ID, report date and slim standings.
    /// </summary>
    public class LGELeaderBoardWardResultForPaintingMap
    {
        public int WardID { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGELeaderBoardPartyResultForPaintingMap> PartyBallotResults { get; set; }
    }

    /// <summary>
    /// Leaf leaderboard level: VotingDistrictID keys it, and it has no child result list.
    /// </summary>
    public class LGELeaderBoardVotingDistrictResult
    {
        public int VotingDistrictID { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGELeaderBoardPartyResultVD> PartyBallotResults { get; set; }
        public int ProvinceExpected { get; set; }
        public int MunicExpected { get; set; }
        public int WardExpected { get; set; }
        public int VDExpected { get; set; }
        public int ProvincesComplete { get; set; }
        public int MuncipalitiesComplete { get; set; }
        public int WardsComplete { get; set; }
        public int VDsComplete { get; set; }
        public decimal Perc_ProvinceComplete { get; set; }
        public decimal Perc_MunicipalityComplete { get; set; }
        public decimal Perc_WardsComplete { get; set; }
        public decimal Perc_VDsComplete { get; set; }
        public int RegPop { get; set; }
    }

    /// <summary>
    /// Root of the DC tree. ProvinceResults holds province entries, whose MunicipalResults hold
    /// municipality entries, and every level carries its own DCResults list.
    /// </summary>
    public class LGELeaderBoardNationalResultDC
    {
        public int ElectoralEventID { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGELeaderBoardProvinceResultDC> ProvinceResults { get; set; }
        public List<DCResults> DCResults { get; set; }
    }

    public class LGELeaderBoardProvinceResultDC
    {
        public int ElectoralEventID { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public DateTime ReportDate { get; set; }
        public List<LGELeaderBoardMunicResultDC> MunicipalResults { get; set; }
        public List<DCResults> DCResults { get; set; }
    }

    public class LGELeaderBoardMunicResultDC
    {
        public int ElectoralEventID { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        /// <summary>
        /// Named MunicID here, while the other result types use MunicipalityID, so mapping code
        /// must match the name used by each type.
        /// </summary>
        public int MunicID { get; set; }
        public string Municipality { get; set; }
        public DateTime ReportDate { get; set; }
        public List<DCResults> DCResults { get; set; }
    }

    /// <summary>
    /// One party's DC figures within a scope: support as decimal, votes as long, seats as int, and
    /// IOrder as a stored value that is not applied here.
    /// </summary>
    public class DCResults
    {
        public int ID { get; set; }
        public long IOrder { get; set; }
        public decimal DCPartySupport { get; set; }
        public long TotalPartyDCVotes { get; set; }
        public int TotalDCSeatsWon { get; set; }
    }
}
