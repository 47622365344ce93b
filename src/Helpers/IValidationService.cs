using System.Threading.Tasks;

namespace DalvoVel.Helpers
{
    /// <summary>
    /// Async checks of a South African ID number and an e-mail address, each resolving to true when
    /// the input is valid.
    /// </summary>
    public interface IValidationService
    {
        Task<bool> SouthAfricanIDValidAsync(string idNumber);

        Task<bool> EmailValidAsync(string email);
    }
}
