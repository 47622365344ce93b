/*
 * Declares asynchronous account management. It fetches a UserProfile by ID number and offers a
 * password change, a profile update, a contact-account OTP and a contact-account update, each
 * returning a StatusMessage.
 */
using DalvoVel.Models;
using System.Threading.Tasks;

namespace DalvoVel.Services.UserProfile
{
    public interface IManageProfileApiDataService
    {
        Task<DalvoVel.Models.UserProfile> GetUserInfoByIDNumber(string idNumber);
        Task<StatusMessage> ChangePassword(ResetPassword resetPassword);
        Task<StatusMessage> UpdateUserProfile(DalvoVel.Models.UserProfile userProfile);
        Task<StatusMessage> ContactAccountOTP(DalvoVel.Models.UserProfile userProfile);
        Task<StatusMessage> UpdateContactAccount(DalvoVel.Models.UserProfile userProfile);


    }
}
