/*
 * Retrieves local-election candidate lists and by-election party lists from the web API, each with
 * one authenticated GET whose JSON body is parsed into a list. Every method starts from an empty
 * list and keeps it when the status is not a success or an exception is caught. Caught exceptions
 * are sent to analytics with the method name.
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
    public class LGECandidatesApiDataService : BaseHttpService, ILGECandidates
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public LGECandidatesApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Ward candidates are selected by event and ward only, with no municipality segment; for
        /// event 4 and ward 10, the path ends ElectoralEventID/4/WardID/10.
        /// </summary>
        public async Task<List<LGEWardCandidate>> GetLGEWardCandidates(int ElectoralEventID, int WardID)
        {
            List<LGEWardCandidate> Items = new List<LGEWardCandidate>();
            try
            {
                var uri = new Uri(baseUri, $"api/LGECandidates/Ward/ElectoralEventID/{ElectoralEventID}/WardID/{WardID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                // The header reset above must happen before this send, or the request would carry
                // whatever headers the previous call left on Client.
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // Replaces the empty default only on success; a JSON null body leaves Items
                    // null.
                    Items = JsonConvert.DeserializeObject<List<LGEWardCandidate>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGECandidatesApiDataService.GetLGEWardCandidates()" } });
            }

            return Items;
        }

        /// <summary>
        /// PR candidates are selected by event and municipality rather than ward; otherwise this
        /// behaves like GetLGEWardCandidates.
        /// </summary>
        public async Task<List<LGEPRCandidate>> GetLGEPRCandidatesAsync(int ElectoralEventID, int MunicipalityID)
        {
            List<LGEPRCandidate> Items = new List<LGEPRCandidate>();
            try
            {
                var uri = new Uri(baseUri, $"api/LGECandidates/PR/ElectoralEventID/{ElectoralEventID}/MunicipalityID/{MunicipalityID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<LGEPRCandidate>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGECandidatesApiDataService.GetLGEPRCandidatesAsync()" } });
            }

            return Items;
        }

        /// <summary>
        /// Party-specific list for a by-election. PartyID is the last path segment, so each party
        /// needs its own request.
        /// </summary>
        public async Task<List<ByElectionPRListCandidates>> GetByElectionPRListCandidates(int ElectoralEventID, int MunicipalityID, int PartyID)
        {
            List<ByElectionPRListCandidates> Items = new List<ByElectionPRListCandidates>();
            try
            {
                var uri = new Uri(baseUri, $"api/ByElections/PRListCandidates/ElectoralEventID/{ElectoralEventID}/MunicipalityID/{MunicipalityID}/PartyID/{PartyID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // If parsing throws, the catch keeps the empty list, so bad JSON and a missing
                    // list look the same to the caller.
                    Items = JsonConvert.DeserializeObject<List<ByElectionPRListCandidates>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGECandidatesApiDataService.GetByElectionPRListCandidates()" } });
            }

            return Items;
        }
    }
}
