/*
 * Declares the asynchronous steps of password recovery: requesting a one-time PIN, checking that
 * PIN or a security answer for a user, and confirming the reset, each returning a StatusMessage.
 */
using DalvoVel.Models;
using System.Threading.Tasks;

namespace DalvoVel.Services.UserProfile
{
    public interface IForgotPasswordApiDataService
    {
        Task<StatusMessage> ForgotPasswordRequestOTP(RequestRecoveryByOneTimePin requestRecoveryByOneTimePin);
        Task<StatusMessage> IsOTPValidAsync(string userId, string token, string phoneNumber);
        Task<StatusMessage> IsSecurityAnswerValidAsync(string userId, string answer);
        Task<StatusMessage> ConfirmResetPassword(ResetPassword resetPassword, AccountRecoveryType accountRecoveryType);

    }
}
