/*
 * Declares plain data classes for election results at four levels, special-vote applications and
 * their dates, voter details, voter-roll and registration addresses, and office contacts. Only
 * PersistentVoter carries SQLite attributes, so it alone is shaped as a local table. Apart from
 * VoterRollAddress and VoterRegAddress, the classes have no JSON key mappings, so any JSON binding
 * uses their property names as keys. Result classes nest NPEBallotPartyResult lists, a
 * special-vote request nests an address, and VoterAllDetails groups a Voter, a WardCouncilor and a
 * SpecialVote. The only logic is property defaults and two computed address strings.
 */
using System;
using System.Collections.Generic;
using SQLite;
namespace DalvoVel.Models
{
    /// <summary>
    /// IsPersistenceDependant starts as true, so a new instance counts as dependent unless it is
    /// set to false; AlternatePage stays null until assigned.
    /// </summary>
    public class PersistenceDependency
    {
        public string AlternatePage { get; set; }
        public bool IsPersistenceDependant { get; set; } = true;
    }
    /// <summary>
    /// Each icon property starts with a fixed image file name, so a new instance can be displayed
    /// without any assignment.
    /// </summary>
    public class SocialMediaItem
    {
        public string FacebookIcon { get; set; } = "Menu_Facebook.png";
        public string TwitterIcon { get; set; } = "Menu_Twitter.png";
        public string InstagramIcon { get; set; } = "Menu_Instagram.png";
    }
    /// <summary>
    /// Longitude and Latitude are strings here, so callers must parse them before any numeric use,
    /// unlike the double coordinates in VotingStation.
    /// </summary>
    public class MEoffice
    {
        public string ContactSiteID { get; set; }
        public string ContactSiteName { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string WorkPhysStreet { get; set; }
        public string WorkPhysSuburb { get; set; }
        public string WorkPhysCity { get; set; }
        public string TelWork { get; set; }
        public string FaxNumber { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }
    }
    /// <summary>
    /// Nothing here derives PercOfVotes from ValidVotes; both are independently settable, so
    /// whoever fills the object keeps them consistent.
    /// </summary>
    public class NPEBallotPartyResult
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ValidVotes { get; set; }
        public double PercOfVotes { get; set; }
        public string PartyIconUrl { get; set; }
        public string PartyAbbr { get; set; }
    }

    /// <summary>
    /// The four result classes repeat the same vote counters and differ only in the location keys
    /// they add: none here, then province, then municipality, then ward and voting district.
    /// </summary>
    public class NPEBallotElectoralElectionResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int Section24AVotes { get; set; }
        public int SpecialVotes { get; set; }
        //Calculated Data - part of service response from Server
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }

        /// <summary>
        /// No initializer creates this list, so it is null unless assigned or filled by
        /// deserialization; check for null before iterating.
        /// </summary>
        public List<NPEBallotPartyResult> PartyBallotResults { get; set; }
    }

    public class NPEBallotProvinceResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int Section24AVotes { get; set; }
        public int SpecialVotes { get; set; }
        //Calculated Data - part of service response from Server
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public List<NPEBallotPartyResult> PartyBallotResults { get; set; }
    }

    public class NPEBallotMunicipalityResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int Section24AVotes { get; set; }
        public int SpecialVotes { get; set; }
        //Calculated Data - part of service response from Server
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public List<NPEBallotPartyResult> PartyBallotResults { get; set; }
    }

    public class NPEBallotVotingDistrictResult
    {
        public int ElectoralEventID { get; set; }
        public string ElectoralEvent { get; set; }
        public int ProvinceID { get; set; }
        public string Province { get; set; }
        public int MunicipalityID { get; set; }
        public string Municipality { get; set; }
        public int WardID { get; set; }
        /// <summary>
        /// VDNumber is an int here but a string in RootVotingDistrictAddress and
        /// RootAddressInformation, so values must be converted when passed between them.
        /// </summary>
        public int VDNumber { get; set; }
        public int RegisteredVoters { get; set; }
        public int SpoiltVotes { get; set; }
        public int Section24AVotes { get; set; }
        public int SpecialVotes { get; set; }
        //Calculated Data - part of service response from Server
        public double PercVoterTurnout { get; set; }
        public int TotalVotesCast { get; set; }
        public int TotalValidVotes { get; set; }
        public int VDCount { get; set; }
        public int VDWithResultsCaptured { get; set; }
        public bool bResultsComplete { get; set; }
        public List<NPEBallotPartyResult> PartyBallotResults { get; set; }
    }

    /// <summary>
    /// SQLite maps this class to a table named PersistentUser, not PersistentVoter, so raw queries
    /// must use the attribute's name.
    /// </summary>
    [Table("PersistentUser")]
    public class PersistentVoter
    {
        /// <summary>
        /// AutoIncrement lets SQLite assign this key on insert, so new rows need no id from the
        /// caller.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int lVoterId { get; set; }
        /// <summary>
        /// Unique makes an insert of a second row with the same sIDNumber fail. MaxLength(13) only
        /// declares the column size, which SQLite itself does not enforce.
        /// </summary>
        [MaxLength(13), Unique]
        public string sIDNumber { get; set; }
    }

    /// <summary>
    /// Has the same fields as SpecialVotesStatusResponse plus IsOpen; no conversion between the two
    /// exists here, so copying means assigning each field.
    /// </summary>
    public class SpecialVote
    {
        public string SpecialVotesStatus { get; set; }
        public string ApplicationStatus { get; set; }
        public bool IsOpen { get; set; }
        public int ApplicationStatusID { get; set; }
        public int EEID { get; set; }
        public string EEDescription { get; set; }
        public int ApplicationTypeID { get; set; }
        public string ApplicationTypeDescription { get; set; }
    }
    public class SpecialVotesStatusResponse
    {
        public string SpecialVotesStatus { get; set; }
        public string ApplicationStatus { get; set; }
        public int ApplicationStatusID { get; set; }
        public int EEID { get; set; }
        public string EEDescription { get; set; }
        public int ApplicationTypeID { get; set; }
        public string ApplicationTypeDescription { get; set; }
    }

    public class SpecialVoteApplicationReason
    {
        public int lApplicationReasonID { get; set; }
        public string sDescription { get; set; }
        public string sNote { get; set; }
    }
    public class ActiveElectoralEvent
    {
        public int fklEEID { get; set; }
        public string sDescription { get; set; }
        public DateTime dtStartDate { get; set; }
        public int fklEETypeID { get; set; }
    }
    /// <summary>
    /// fklEEID is long here while other classes use an int EEID, so narrowing it needs an explicit
    /// cast.
    /// </summary>
    public class PWCaptureDate
    {
        public long fklEEID { get; set; }
        public DateTime dtStartDate { get; set; }
        public DateTime dtEndDate { get; set; }
        public string sValue { get; set; }
    }
    public class SpecialVoteDate
    {
        public int SpecialVotesDateID { get; set; }
        public int EEID { get; set; }
        public int ApplicationTypeID { get; set; }
        /// <summary>
        /// Despite the dt prefix, this is a string, so any date comparison needs parsing first.
        /// </summary>
        public string dtSpecialVotesDate { get; set; }
    }
    public class UpComingSpecialVote
    {
        public int EEID { get; set; }
        public string sEEDescription { get; set; }
        public DateTime dtStartDate { get; set; }
        public DateTime dtEndDate { get; set; }
        public int lEETypeID { get; set; }
        public DateTime PWCaptureStartDate { get; set; }
        public DateTime PWCaptureEndDate { get; set; }
        /// <summary>
        /// Each SpecialVoteDate carries its own EEID and ApplicationTypeID, so one list can mix
        /// application types. The list is null unless it is set.
        /// </summary>
        public List<SpecialVoteDate> SpecialVoteDates { get; set; }
    }
    public class SpecialVotesApplicationAddress
    {
        public string sTown { get; set; }
        public string sSuburb { get; set; }
        public string sHouseNumber { get; set; }
        public string sTribalAuthority { get; set; }
        public string sStreetName { get; set; }
        public string sStreetNumber { get; set; }
        public string sFarmName { get; set; }
        public string sFarmNumber { get; set; }
        public string sLocation { get; set; }
        public bool bAddressVerified { get; set; }
        public string sComment { get; set; }
        /// <summary>
        /// Coordinates are doubles here, unlike the string coordinates of VoterRollAddress and
        /// MEoffice.
        /// </summary>
        public double fLongitude { get; set; }
        public double fLatitude { get; set; }

    }
    /// <summary>
    /// Combines the ids of the selected event, date, reason and location with contact data and a
    /// nested address. bAddressCaptureManual and the address object are independent, so nothing
    /// here requires one to accompany the other.
    /// </summary>
    public class SpecialVotesApplyRequest
    {
        public int ApplicationTypeID { get; set; }
        public int SpecialVotesDateID { get; set; }
        public int EEID { get; set; }
        public int EETypeID { get; set; }
        public int ApplicationReasonID { get; set; }
        public string sIDNumber { get; set; }
        public string sEmail { get; set; }
        public string sMobileNumber { get; set; }
        public int VDNumber { get; set; }
        public int MunicipalityID { get; set; }
        public int ProvinceID { get; set; }
        public bool bAddressCaptureManual { get; set; }
        public bool bCapturedOnBehalf { get; set; }

        public SpecialVotesApplicationAddress SpecialVotesApplicationAddress { get; set; }

    }
    public class StatusMessage
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// ModelState maps each field key to an array of messages, so one key can carry several errors;
    /// it is null when the payload omits it.
    /// </summary>
    public class APIResultResponse
    {
        public string Message { get; set; }
        public Dictionary<string, string[]> ModelState { get; set; }
    }
    public class TermsAndConditions
    {
        public string TermsDescription { get; set; }
    }
}
namespace DalvoVel.Models
{
    /// <summary>
    /// Id is a string and VoterId is a long; they are separate values, and neither is derived from
    /// the other here.
    /// </summary>
    public class Voter
    {
        public string Id { get; set; }
        public string VoterStatus { get; set; }
        public long VoterStatusID { get; set; }
        public bool bRegistered { get; set; }
        public VotingStation VotingStation { get; set; }
        public long VoterId { get; set; }
    }
    public class VoterAllDetails
    {
        public Voter Voter { get; set; }
        public WardCouncilor WardCouncilor { get; set; }
        public SpecialVote SpecialVoter { get; set; }
    }
    /// <summary>
    /// JsonProperty names map the prefixed wire keys onto shorter property names, so payloads must
    /// use the exact keys shown, including fNADLongtitude as written.
    /// </summary>
    public class VoterRollAddress
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "sIDNumber")]
        public string IDNumber { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sName_1")]
        public string Name1 { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sName_2")]
        public string Name2 { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sName_3")]
        public string Name_3 { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sSurname")]
        public string Surname { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sDisabilityDetails")]
        public string DisabilityDetails { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sCellphone")]
        public string Cellphone { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sEmailAddress_1")]
        public string EmailAddress_1 { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sEmailAddress_2")]
        public string EmailAddress_2 { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sUrban_Flat_House_Number")]

        public string FlatHouseNumber { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sUrban_Flat_Complex_Name")]
        public string ComplexName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sUrban_StreetNumber")]
        public string StreetNumber { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sUrban_StreetName")]
        public string StreetName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sRural_TribalAuthority_AdminArea")]
        public string TribalAuthorityAdminArea { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sUrban_Town")]
        public string Town { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sUrban_Suburb")]
        public string Suburb { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sUrban_PostalCode")]
        public string PostalCode { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sRural_Village_Farm_Name")]
        public string VillageName { get; set; }


        [Newtonsoft.Json.JsonProperty(PropertyName = "fklNADVDNumber")]
        public long MapVDNumber { get; set; }


        [Newtonsoft.Json.JsonProperty(PropertyName = "fklNADWardNumber")]
        public long MapWardNumber { get; set; }


        /// <summary>
        /// Coordinates are kept as strings, so they must be parsed before any distance or map use.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "fNADLatitude")]
        public string Latitude { get; set; }


        [Newtonsoft.Json.JsonProperty(PropertyName = "fNADLongtitude")]
        public string Longitude { get; set; }


        [Newtonsoft.Json.JsonProperty(PropertyName = "bConfirmSection12Move")]
        public bool ConfirmSection12Move { get; set; }


        /// <summary>
        /// NullValueHandling.Ignore skips a JSON null when reading, so this non-nullable DateTime
        /// keeps its default of DateTime.MinValue instead of causing an error.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "dtConfirmSection12Move", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime DateConfirmSection12Move { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "dtConfirmDate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime ConfirmDate { get; set; }

        /// <summary>
        /// DateTime.Now is evaluated in local time when each instance is constructed, and a value
        /// read from JSON overwrites it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "dtCreated")]
        public DateTime DateCreated { get; set; } = DateTime.Now;


        [Newtonsoft.Json.JsonProperty(PropertyName = "dtDOB")]
        public DateTime DateOfBirth { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "iPWOnlineCapture")]
        public int OnlineCapture { get; set; } = 2; // From Mobile Device

        [Newtonsoft.Json.JsonProperty(PropertyName = "iPWOnlineAddressStatusID")]
        public int AddressStatusID { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "fklOnlineAddressStatusId")]
        public int OnlineAddressStatusID { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "fklPWImportAddressStatusId")]
        public int ImportAddressStatus { get; set; }

        /// <summary>
        /// The false initializer matches the bool default and is stated only for clarity.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "bGIS_FollowUp")]
        public bool GIS_FollowUp { get; set; } = false;

        [Newtonsoft.Json.JsonProperty(PropertyName = "bConfirmAddress")]
        public bool ConfirmAddress { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so it is serialized under its own name and starts as true
        /// for every new instance.
        /// </summary>
        public bool CapturedUsingMobile { get; set; } = true;

        /// <summary>
        /// Each ?. turns a null part into an empty string during concatenation. With StreetNumber
        /// null and StreetName "Main", the result is " Main" with a leading space; with both null,
        /// it is a single space.
        /// </summary>
        public string FullStreetName => StreetNumber?.Trim() + " " + StreetName?.Trim();
        /// <summary>
        /// Follows the same pattern: FlatHouseNumber "12" and ComplexName " Oak Court " give "12
        /// Oak Court" after trimming.
        /// </summary>
        public string FullComplexName => FlatHouseNumber?.Trim() + " " + ComplexName?.Trim();
    }
    /// <summary>
    /// The JsonProperty keys here use the s prefix, while the C# names drop it.
    /// </summary>
    public class VoterRegAddress
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "sStreetNumber")]
        public string StreetNumber { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sStreetName")]
        public string StreetName { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sPlaceName")]
        public string PlaceName { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sHouseNumber")]
        public string HouseNumber { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sLocation")]
        public string Location { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sSuburb")]
        public string Suburb { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "sTown")]
        public string Town { get; set; }
    }
    /// <summary>
    /// Holds both a Location object and separate Latitude and Longitude doubles; the class keeps no
    /// link between them, so the caller must set them consistently.
    /// </summary>
    public class VotingStation
    {
        public string Name { get; set; }
        public Delimitation Delimitation { get; set; }
        public VotingStationLocation Location { get; set; }
        public string StreetName { get; set; }
        public string Suburb { get; set; }
        public string Town { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
    public class WardCouncilor
    {
        public string Name { get; set; }
        public Delimitation Delimitation { get; set; }
        public PartyDetail PartyDetail { get; set; }
        public Municipality Municipality { get; set; }
    }
    /// <summary>
    /// ID is an int, matching MunicipalityID in the result classes but not the string
    /// MunicipalityID of RootVotingDistrictAddress.
    /// </summary>
    public class Municipality
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public ContactDetails ContactDetails { get; set; }
    }
}
