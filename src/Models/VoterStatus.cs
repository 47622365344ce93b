namespace DalvoVel.Models
{
    /// <summary>
    /// Voter registration status (Voter.VoterStatusID)
    /// </summary>
    public enum VoterStatus
    {
        Registered = 2,
        Pending = 9
    }

    /// <summary>
    /// Voter statuses that decide whether the voters' roll address can be updated (Voter.VoterStatusID)
    /// </summary>
    public enum VoterStatusEnum
    {
        /// <summary>
        /// Both enums map Voter.VoterStatusID, so 2 and 9 have a name in each; cast with the
        /// intended one.
        /// </summary>
        UnAllocatedWard = 0,
        RegsiteredWrongAddress = 2,
        WrongAddress = 9
    }
}
