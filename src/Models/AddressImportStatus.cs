namespace DalvoVel.Models
{
    /// <summary>
    /// Status of a voters' roll address captured online (VoterRollAddress.OnlineAddressStatusID)
    /// </summary>
    public enum AddressImportStatus
    {
        /// <summary>
        /// These numbers are stored on VoterRollAddress.OnlineAddressStatusID. No member has 2, so
        /// a cast can yield an unnamed value.
        /// </summary>
        AddressStatusVoterUknown = 0,
        AddressStatusVoterVDSameAsAddress = 1,
        AddressStatusVoterAcceptedSection12 = 3,
        AddressStatusVoterRejectedSection12 = 4,
        AddressStatusSection12NotProcessed = 5
    }
}
