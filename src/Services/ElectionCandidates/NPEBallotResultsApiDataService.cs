/*
 * Loads NPE ballot results from the web API at two levels, the whole electoral event and one
 * province, through authenticated GETs. Each method returns null when the status is not a success
 * or when an exception is caught during the request or parsing. Caught exceptions are reported to
 * analytics with the method name.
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
    public class NPEBallotResultsApiDataService : BaseHttpService, INPEBallotResultsApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public NPEBallotResultsApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Event-wide result, with ElectoralEventID as the only ID in the path; event 7 gives
        /// api/NPEBallotResults/ElectoralEventID/7.
        /// </summary>
        public async Task<NPEBallotElectoralElectionResult> GetNPEBallotElectoralElectionResultAsync(int ElectoralEventID)
        {
            NPEBallotElectoralElectionResult Item = null;
            try
            {
                var uri = new Uri(baseUri, $"api/NPEBallotResults/ElectoralEventID/{ElectoralEventID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // A parsing failure throws into the catch, so callers see null both for bad
                    // JSON and for a failed status.
                    Item = JsonConvert.DeserializeObject<NPEBallotElectoralElectionResult>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "NPEBallotResultsApiDataService.GetNPEBallotElectoralElectionResultAsync()" } });
            }

            return Item;
        }

        /// <summary>
        /// Province-level variant that adds ProvinceID after the event ID. It returns null on any
        /// failure, so callers must check the result before use.
        /// </summary>
        public async Task<NPEBallotProvinceResult> GetNPEBallotProvinceResultAsync(int ElectoralEventID, int ProvinceID)
        {
            NPEBallotProvinceResult Item = null;
            try
            {
                var uri = new Uri(baseUri, $"api/NPEBallotResults/ElectoralEventID/{ElectoralEventID}/ProvinceID/{ProvinceID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                // Each call reuses the base class's Client after resetting its headers, so only
                // the current bearer token goes out with this request.
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Item = JsonConvert.DeserializeObject<NPEBallotProvinceResult>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "NPEBallotResultsApiDataService.GetNPEBallotProvinceResultAsync()" } });
            }

            return Item;
        }
    }
}
