namespace DalvoVel.Models
{
    /// <summary>
    /// My SYTERIA user profile
    /// </summary>
    public class UserProfile
    {
        public string UserId { get; set; }
        public string IDNumber { get; set; }
        public string FirstNames { get; set; }
        public string Surname { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// The Confirmed flags are separate values; changing EmailAddress does not clear
        /// EmailConfirmed here.
        /// </summary>
        public bool EmailConfirmed { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        /// <summary>
        /// Password and PasswordAnswer travel with the profile, so serializing an instance includes
        /// them in plain text.
        /// </summary>
        public string Password { get; set; }
        public string PasswordQuestion { get; set; }
        public string PasswordAnswer { get; set; }
        public string PasswordReminder { get; set; }
        public bool PasswordQuestionConfirmed { get; set; }
        /// <summary>
        /// One-Time-Pin, or the security answer, entered by the user
        /// </summary>
        public string Token { get; set; }
    }
}
