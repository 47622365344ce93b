/*
 * Declares asynchronous profile-creation calls that each take a UserProfile and return a
 * StatusMessage. These send and validate an OTP token and register and confirm the profile, and a
 * further call fetches the terms and conditions.
 */
using DalvoVel.Models;
using System.Threading.Tasks;

namespace DalvoVel.Services.UserProfile
{
    public interface ICreateProfileApiDataService
    {
        Task<StatusMessage> SendOTPToken(DalvoVel.Models.UserProfile userProfile);
        Task<StatusMessage> ValidateOTPToken(DalvoVel.Models.UserProfile userProfile);
        Task<StatusMessage> RegisterUserProfile(DalvoVel.Models.UserProfile userProfile);
        Task<StatusMessage> ConfirmUserProfile(DalvoVel.Models.UserProfile userProfile);
        Task<TermsAndConditions> GetTermsAndConditionsAsync();
    }
}
