/*
 * Fetches NPE candidate lists for one party, from either the national list or one province's list,
 * through authenticated GETs against the base address. Both methods return an empty list when the
 * status is not a success or an exception is caught. They report caught exceptions to analytics
 * under their own method names.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.ElectionCandidates
{
    public class NPECandidatesApiDataService : BaseHttpService, INPECandidates
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public NPECandidatesApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// The national list needs only event and party; event 7 and party 12 give
        /// …/National/ElectoralEventID/7/PartyID/12.
        /// </summary>
        public async Task<List<NPENationalCandidate>> GetNPECandidates_NationalAsync(int ElectoralEventID, int PartyID)
        {
            List<NPENationalCandidate> Items = new List<NPENationalCandidate>();
            try
            {
                var uri = new Uri(baseUri, $"api/NPECandidates/National/ElectoralEventID/{ElectoralEventID}/PartyID/{PartyID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // On success the parsed list replaces the empty default; a body of JSON null
                    // would replace it with null instead.
                    Items = JsonConvert.DeserializeObject<List<NPENationalCandidate>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "NPECandidatesApiDataService.GetNPECandidates_NationalAsync()" } });
            }

            return Items;
        }

        /// <summary>
        /// Provincial variant in which ProvinceID sits between the event and party segments.
        /// Swapping ProvinceID and PartyID would query a different list without raising any error.
        /// </summary>
        public async Task<List<NPEProvincialCandidate>> GetNPECandidates_ProvincialAsync(int ElectoralEventID, int ProvinceID, int PartyID)
        {
            List<NPEProvincialCandidate> Items = new List<NPEProvincialCandidate>();
            try
            {
                var uri = new Uri(baseUri, $"api/NPECandidates/Provincial/ElectoralEventID/{ElectoralEventID}/ProvinceID/{ProvinceID}/PartyID/{PartyID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<NPEProvincialCandidate>>(content);
                }
            }
            catch (Exception ex)
            {
                // The label keeps national and provincial failures apart in analytics, since both
                // methods share the same structure.
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "NPECandidatesApiDataService.GetNPECandidates_ProvincialAsync()" } });
            }

            return Items;
        }
    }
}
