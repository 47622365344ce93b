namespace DalvoVel.Models
{
    /// <summary>
    /// Represents the request to get a OneTimePin for voterInformation
    /// </summary>
    public class RequestRecoveryByOneTimePin
    {
        /// <summary>
        /// Id Number of user requesting info
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 1= SMS,2=Email
        /// </summary>
        public int VerificationMethod { get; set; }
    }
}
