namespace DalvoVel.Models
{
    /// <summary>
    /// Way in which a user proves who he is to recover the password (see RequestRecoveryByOneTimePin.VerificationMethod: 1= SMS,2=Email)
    /// </summary>
    public enum AccountRecoveryType
    {
        /// <summary>
        /// Values 1 and 2 are sent as numbers; keep them fixed.
        /// </summary>
        Cellphone = 1,
        Email = 2,
        SecuryQuestion = 3
    }
}
