namespace DalvoVel.Models
{
    /// <summary>
    /// Represents the request to set a new password
    /// </summary>
    public class ResetPassword
    {
    }
}
