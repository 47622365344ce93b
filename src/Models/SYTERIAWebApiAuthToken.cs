/*
 * Wraps an authentication token string with a user object holding only a UserId.
 */
namespace DalvoVel.Models
{
    public class SYTERIAWebApiUser
    {
        public string UserId { get; set; }
    }

    public class SYTERIAWebApiAuthToken
    {
        public SYTERIAWebApiUser User { get; set; }
        public string AuthenticationToken { get; set; }
    }
}
