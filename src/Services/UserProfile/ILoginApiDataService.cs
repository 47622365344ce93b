/*
 * Declares an asynchronous ID-number-and-password check that returns a bool.
 */
using System.Threading.Tasks;

namespace DalvoVel.Services.UserProfile
{
    public interface ILoginApiDataService
    {
        Task<bool> AuthenticateUserAsync(string idNumber, string password);

    }
}
