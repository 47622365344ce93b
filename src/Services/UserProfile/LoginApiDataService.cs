/*
 * Checks an ID number and password against the web API with one authenticated POST and returns the
 * server's boolean answer.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.UserProfile
{
    public class LoginApiDataService : BaseHttpService, ILoginApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public LoginApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        public async Task<bool> AuthenticateUserAsync(string idNumber, string password)
        {
            bool result = false;
            try
            {
                var uri = new Uri(baseUri, "api/UserProfile/Authenticate");
                // Newtonsoft keeps the anonymous type's property names, so the body has exactly
                // two keys, IDNumber and Password.
                string json = JsonConvert.SerializeObject(new { IDNumber = idNumber, Password = password });
                var jsonContent = new StringContent(json, Encoding.UTF8, "application/json");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.PostAsync(uri, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    // The response body must be a bare JSON boolean such as true; any other text
                    // throws into the catch.
                    result = JsonConvert.DeserializeObject<bool>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LoginApiDataService.AuthenticateUserAsync()" } });
            }
            // False covers rejected credentials, a non-success status and a caught exception
            // alike, so callers cannot tell these cases apart from the return value.
            return result;
        }
    }
}
