/*
 * Handles password recovery through the web API: requesting a one-time pin, checking it, checking
 * a security answer and confirming the reset. Three calls post a JSON body through the private
 * PostAsync, while the pin check is a GET with escaped query values. All of them return a
 * StatusMessage, with Success false whenever an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.UserProfile
{
    public class ForgotPasswordApiDataService : BaseHttpService, IForgotPasswordApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public ForgotPasswordApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        public Task<StatusMessage> ForgotPasswordRequestOTP(RequestRecoveryByOneTimePin requestRecoveryByOneTimePin)
        {
            return PostAsync("api/ForgotPassword/RequestOTP", requestRecoveryByOneTimePin, "ForgotPasswordApiDataService.ForgotPasswordRequestOTP()");
        }

        /// <summary>
        /// A GET with the three values in the query string, each passed through
        /// Uri.EscapeDataString, so a + becomes %2B and a space becomes %20. A null argument makes
        /// EscapeDataString throw ArgumentNullException, which the catch turns into Success false.
        /// </summary>
        public async Task<StatusMessage> IsOTPValidAsync(string userId, string token, string phoneNumber)
        {
            try
            {
                var uri = new Uri(baseUri, $"api/ForgotPassword/IsOTPValid?userId={Uri.EscapeDataString(userId)}&token={Uri.EscapeDataString(token)}&phoneNumber={Uri.EscapeDataString(phoneNumber)}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                // The base class's GetResponseResultAsync decides the StatusMessage for both
                // success and failure statuses.
                return await GetResponseResultAsync(response);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "ForgotPasswordApiDataService.IsOTPValidAsync()" } });
                return new StatusMessage { Success = false };
            }
        }

        public Task<StatusMessage> IsSecurityAnswerValidAsync(string userId, string answer)
        {
            // The answer is sent in the Token property of a ResetPassword object, next to UserId.
            return PostAsync("api/ForgotPassword/IsSecurityAnswerValid", new ResetPassword { UserId = userId, Token = answer }, "ForgotPasswordApiDataService.IsSecurityAnswerValidAsync()");
        }

        public Task<StatusMessage> ConfirmResetPassword(ResetPassword resetPassword, AccountRecoveryType accountRecoveryType)
        {
            // The recovery type is cast to its integer value and appended as a path segment; an
            // enum member whose value is 2 produces ConfirmResetPassword/2.
            return PostAsync($"api/ForgotPassword/ConfirmResetPassword/{(int)accountRecoveryType}", resetPassword, "ForgotPasswordApiDataService.ConfirmResetPassword()");
        }

        /// <summary>
        /// Serializes the request before touching the headers. Any exception there or during the
        /// post is logged under the method label and returned as Success false.
        /// </summary>
        private async Task<StatusMessage> PostAsync(string path, object request, string method)
        {
            try
            {
                var uri = new Uri(baseUri, path);
                string json = JsonConvert.SerializeObject(request);
                var jsonContent = new StringContent(json, Encoding.UTF8, "application/json");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.PostAsync(uri, jsonContent);
                return await GetResponseResultAsync(response);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", method } });
                return new StatusMessage { Success = false };
            }
        }
    }
}
