/*
 * Reads and updates user profile data through the web API. One GET loads the profile by ID number,
 * and four operations post JSON bodies to UserProfile routes through the private PostAsync. The
 * GET yields null on a non-success status or a caught exception. The posts return the
 * StatusMessage built by GetResponseResultAsync, or Success false after a caught exception.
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
    public class ManageProfileApiDataService : BaseHttpService, IManageProfileApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public ManageProfileApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Returns null for a non-success status and for any exception during the request or
        /// parsing.
        /// </summary>
        public async Task<DalvoVel.Models.UserProfile> GetUserInfoByIDNumber(string idNumber)
        {
            DalvoVel.Models.UserProfile userProfile = null;
            try
            {
                // The ID number goes into the path as its own segment; for 123 the route is
                // api/UserProfile/IDNumber/123.
                var uri = new Uri(baseUri, $"api/UserProfile/IDNumber/{idNumber}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    userProfile = JsonConvert.DeserializeObject<DalvoVel.Models.UserProfile>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "ManageProfileApiDataService.GetUserInfoByIDNumber()" } });
            }
            return userProfile;
        }

        /// <summary>
        /// ChangePassword posts a ResetPassword body, while the other three posts send the whole
        /// profile object.
        /// </summary>
        public Task<StatusMessage> ChangePassword(ResetPassword resetPassword)
        {
            return PostAsync("api/UserProfile/ChangePassword", resetPassword, "ManageProfileApiDataService.ChangePassword()");
        }

        public Task<StatusMessage> UpdateUserProfile(DalvoVel.Models.UserProfile userProfile)
        {
            return PostAsync("api/UserProfile/Update", userProfile, "ManageProfileApiDataService.UpdateUserProfile()");
        }

        public Task<StatusMessage> ContactAccountOTP(DalvoVel.Models.UserProfile userProfile)
        {
            return PostAsync("api/UserProfile/ContactAccountOTP", userProfile, "ManageProfileApiDataService.ContactAccountOTP()");
        }

        public Task<StatusMessage> UpdateContactAccount(DalvoVel.Models.UserProfile userProfile)
        {
            return PostAsync("api/UserProfile/UpdateContactAccount", userProfile, "ManageProfileApiDataService.UpdateContactAccount()");
        }

        /// <summary>
        /// Same shape as the post helper in the password-recovery service: serialize the body,
        /// reset the headers, post, and let GetResponseResultAsync build the StatusMessage.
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
                // A new failure result is created on every call, so no StatusMessage instance is
                // shared between callers.
                return new StatusMessage { Success = false };
            }
        }
    }
}
