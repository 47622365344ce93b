namespace DalvoVel.Models
{
    /// <summary>
    /// Represents the request to set a new password
    /// </summary>
    public class ResetPassword
    {
        /// <summary>
        /// Serialized by property name, so renaming a member changes the request body the server
        /// receives.
        /// </summary>
        public string UserId { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        /// <summary>
        /// One-Time-Pin sent to recover the password (cellphone or e-mail), or the answer to the security question
        /// </summary>
        public string Token { get; set; }
    }
}
