/*
 * Handles account creation through the web API. Four operations post the whole user profile as
 * JSON to different CreateProfile routes, and one fetches the terms and conditions. The posts
 * share PostUserProfileAsync, which sets the bearer header, sends the profile and turns the
 * response into a StatusMessage through the base class's GetResponseResultAsync. A caught
 * exception instead yields a StatusMessage with Success false.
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
    public class CreateProfileApiDataService : BaseHttpService, ICreateProfileApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public CreateProfileApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Each expression-bodied method only picks the route and the analytics label; all request
        /// logic is in PostUserProfileAsync.
        /// </summary>
        public Task<StatusMessage> SendOTPToken(DalvoVel.Models.UserProfile userProfile)
            => PostUserProfileAsync("api/CreateProfile/SendOTPToken", userProfile, "CreateProfileApiDataService.SendOTPToken()");

        public Task<StatusMessage> ValidateOTPToken(DalvoVel.Models.UserProfile userProfile)
            => PostUserProfileAsync("api/CreateProfile/ValidateOTPToken", userProfile, "CreateProfileApiDataService.ValidateOTPToken()");

        public Task<StatusMessage> RegisterUserProfile(DalvoVel.Models.UserProfile userProfile)
            => PostUserProfileAsync("api/CreateProfile/Register", userProfile, "CreateProfileApiDataService.RegisterUserProfile()");

        public Task<StatusMessage> ConfirmUserProfile(DalvoVel.Models.UserProfile userProfile)
            => PostUserProfileAsync("api/CreateProfile/Confirm", userProfile, "CreateProfileApiDataService.ConfirmUserProfile()");

        /// <summary>
        /// Returns null when the status is not a success or when fetching or parsing throws.
        /// </summary>
        public async Task<TermsAndConditions> GetTermsAndConditionsAsync()
        {
            TermsAndConditions termsAndConditions = null;
            try
            {
                var uri = new Uri(baseUri, "api/CreateProfile/TermsAndConditions");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    termsAndConditions = JsonConvert.DeserializeObject<TermsAndConditions>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "CreateProfileApiDataService.GetTermsAndConditionsAsync()" } });
            }
            return termsAndConditions;
        }

        /// <summary>
        /// The method argument is the label sent to analytics, so each public caller keeps its own
        /// name in error reports.
        /// </summary>
        async Task<StatusMessage> PostUserProfileAsync(string path, DalvoVel.Models.UserProfile userProfile, string method)
        {
            // This default is returned if anything in the try throws before result is reassigned.
            var result = new StatusMessage { Success = false };
            try
            {
                var uri = new Uri(baseUri, path);
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                // The whole profile is serialized with Newtonsoft's default settings, so every
                // public property, including nulls, is sent to each route.
                string json = JsonConvert.SerializeObject(userProfile);
                var jsonContent = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await Client.PostAsync(uri, jsonContent);
                // Status handling is left to GetResponseResultAsync; unlike the terms GET, no
                // IsSuccessStatusCode check happens here.
                result = await GetResponseResultAsync(response);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", method } });
            }
            return result;
        }
    }
}
