/*
 * Requests two tokens from the Web API, one for the app and one for the Web API host. Each is
 * stored in its own singleton store when the server answers 200 OK. The status code is returned
 * either way, and exceptions are tracked and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.AuthService
{
    public class WebApiSignIn : BaseHttpService, IWebApiSignIn
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public WebApiSignIn(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        public async Task<HttpStatusCode> AuthorizeUser()
        {
            try
            {
                var uri = new Uri(baseUri, "api/v1/Authenticate/AppToken");
                // POSTs with no body to the app token endpoint under Constants.BaseURL.
                var response = await Client.PostAsync(uri, null);
                // Only a 200 OK stores a token; any other status leaves the stored token unchanged
                // and is left to the caller to handle.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    AccountDetailsStore.Instance.Token = JsonConvert.DeserializeObject<SYTERIAWebApiAuthToken>(data).AuthenticationToken;
                }
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "WebApiSignIn.AuthorizeUser()" } });
                // After tracking, the exception is rethrown, so callers see network and parse
                // failures.
                throw;
            }
        }

        public async Task<HttpStatusCode> AuthorizeWebApiHost()
        {
            try
            {
                var uri = new Uri(baseUri, "api/v1/Authenticate/WebApiHostToken");
                var response = await Client.PostAsync(uri, null);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    // The host token goes to a separate store, so the two sign-ins do not
                    // overwrite each other.
                    WebApiHostAccountDetailsStore.Instance.WebApiHostToken = JsonConvert.DeserializeObject<SYTERIAWebApiAuthToken>(data).AuthenticationToken;
                }
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "WebApiSignIn.AuthorizeWebApiHost()" } });
                throw;
            }
        }
    }
}
