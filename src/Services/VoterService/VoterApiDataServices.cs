/*
 * Fetches voter records from the remote API by identity number, as either the basic voter or a
 * fuller details object. Both methods build a path under the configured base URL, reset the
 * default headers of the same Client, add a bearer token, send a GET, and deserialize the JSON
 * body only when the status is a success. Any exception is sent to analytics and not rethrown, so
 * callers get null on failure, on a non-success status, or when the body deserializes to null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.VoterService
{
    public class VoterApiDataServices : BaseHttpService, IVoterApiDataServices
    {
        /// <summary>
        /// Relative paths in both methods are resolved against this, so a base URL without a
        /// trailing slash would drop its last segment under standard Uri rules.
        /// </summary>
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public VoterApiDataServices(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        public async Task<Voter> GetVoterAsync(string voterIdNumber)
        {
            Voter voter = null;
            try
            {
                var uri = new Uri(baseUri, $"api/Voters/IDNumber/{voterIdNumber}");
                // Clearing first means each call sends exactly one Authorization header built from
                // the current Token, even though the same Client serves every call.
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    voter = JsonConvert.DeserializeObject<Voter>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "VoterApiDataServices.GetVoterAsync()" } });
            }
            // Null here covers three cases: the request threw, the status was not a success, or
            // nothing deserialized; the caller cannot tell them apart.
            return voter;
        }

        public async Task<VoterAllDetails> GetVoterAllDetailAsync(string voterIdNumber)
        {
            VoterAllDetails voterAllDetails = null;
            try
            {
                var uri = new Uri(baseUri, $"api/Voters/AllDetails/IDNumber/{voterIdNumber}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    voterAllDetails = JsonConvert.DeserializeObject<VoterAllDetails>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "VoterApiDataServices.GetVoterAllDetailAsync()" } });
            }
            return voterAllDetails;
        }
    }
}
