/*
 * Fetches local-election ballot results, voting-district ballots and by-election contestant lists
 * from the web API, with one GET per method. Each method builds a relative path from its ID
 * arguments and resolves it against the base address. It then resets the base class's Client
 * headers so only a bearer header from the current Token is sent. When the status is a success, it
 * parses the body with Newtonsoft.Json. An exception during the request or parsing is reported to
 * analytics with the method's name instead of being rethrown. In that case the method returns its
 * starting value: null for single results and an empty list for list results.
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
    public class LGEBallotResultsApiDataService : BaseHttpService, ILGEBallotResultsApiDataService
    {
        /// <summary>
        /// Built from Constants.BaseURL and combined with each relative path by Uri's
        /// relative-reference rules. A base ending in a slash keeps its last segment (…/svc/ plus
        /// api/X gives …/svc/api/X), while a base without the slash has that segment replaced.
        /// </summary>
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public LGEBallotResultsApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Returns the municipality-level result, or null when the server answers with a
        /// non-success status or an exception is caught. For ElectoralEventID 1, ProvinceID 2 and
        /// MunicipalityID 3, the path is
        /// api/LGEBallotResults/ElectoralEventID/1/ProvinceID/2/MunicipalityID/3.
        /// </summary>
        public async Task<LGEBallotMunicipalityResult> GetLGEBallotMunicipalityResultAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID)
        {
            LGEBallotMunicipalityResult result = null;
            try
            {
                var uri = new Uri(baseUri, $"api/LGEBallotResults/ElectoralEventID/{ElectoralEventID}/ProvinceID/{ProvinceID}/MunicipalityID/{MunicipalityID}");
                // Clearing removes every default header, not just Authorization, so after the next
                // Add the bearer header is the only default header on Client.
                Client.DefaultRequestHeaders.Clear();
                // Token is read at call time, so a token that changes between calls is picked up
                // by the next request.
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                // A non-success status is not reported to analytics; the caller only sees the
                // initial null.
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // A malformed body makes DeserializeObject throw, which lands in the catch
                    // below and leaves result null.
                    result = JsonConvert.DeserializeObject<LGEBallotMunicipalityResult>(content);
                }
            }
            catch (Exception ex)
            {
                // The label names the method, so the analytics entry shows which endpoint call
                // failed.
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGEBallotResultsApiDataService.GetLGEBallotMunicipalityResultAsync()" } });
            }

            return result;
        }

        /// <summary>
        /// Same flow as the municipality lookup, with WardID appended as one more path segment;
        /// returns null on any failure.
        /// </summary>
        public async Task<LGEBallotWardResult> GetLGEBallotWardResultAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID, int WardID)
        {
            LGEBallotWardResult result = null;
            try
            {
                var uri = new Uri(baseUri, $"api/LGEBallotResults/ElectoralEventID/{ElectoralEventID}/ProvinceID/{ProvinceID}/MunicipalityID/{MunicipalityID}/WardID/{WardID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<LGEBallotWardResult>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGEBallotResultsApiDataService.GetLGEBallotWardResultAsync()" } });
            }

            return result;
        }

        /// <summary>
        /// Unlike the other calls, this one passes its values in the query string rather than as
        /// path segments, which allows MunicipalID and WardID to be null.
        /// </summary>
        public async Task<LGEVotingBallots> GetBallotsForVotingDistrinctAsync(int? MunicipalID, int? WardID, string VDnumber, int EEID)
        {
            LGEVotingBallots ballots = null;
            try
            {
                // C# interpolation writes a null int? as an empty string, so a null MunicipalID
                // with WardID 5 gives MunicipalID=&WardID=5. VDnumber is inserted exactly as
                // passed.
                var uri = new Uri(baseUri, $"api/LGEBallots?MunicipalID={MunicipalID}&WardID={WardID}&VDnumber={VDnumber}&EEID={EEID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    ballots = JsonConvert.DeserializeObject<LGEVotingBallots>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync()" } });
            }

            return ballots;
        }

        /// <summary>
        /// List methods start from an empty list, so a non-success status or a caught exception
        /// yields an empty list rather than null.
        /// </summary>
        public async Task<List<ByElectionPRContestants>> GetByElectionPRContestants(int ElectoralEventID, int MunicipalityID)
        {
            List<ByElectionPRContestants> Items = new List<ByElectionPRContestants>();
            try
            {
                var uri = new Uri(baseUri, $"api/ByElections/PRContestants/ElectoralEventID/{ElectoralEventID}/MunicipalityID/{MunicipalityID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // The parsed list replaces the empty default; a response body of JSON null
                    // would set Items to null.
                    Items = JsonConvert.DeserializeObject<List<ByElectionPRContestants>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGEBallotResultsApiDataService.GetByElectionPRContestants()" } });
            }

            return Items;
        }

        /// <summary>
        /// This two-argument overload calls the MunicWard route with event and municipality only,
        /// and parses ByElectionPRContestants items.
        /// </summary>
        public async Task<List<ByElectionPRContestants>> GetByElectionMunicWard(int ElectoralEventID, int MunicipalityID)
        {
            List<ByElectionPRContestants> Items = new List<ByElectionPRContestants>();
            try
            {
                var uri = new Uri(baseUri, $"api/ByElections/MunicWard/ElectoralEventID/{ElectoralEventID}/MunicipalityID/{MunicipalityID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<ByElectionPRContestants>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGEBallotResultsApiDataService.GetByElectionMunicWard()" } });
            }

            return Items;
        }

        /// <summary>
        /// This three-argument overload uses the same MunicWard route with WardID added and parses
        /// ByElectionWardContestants. The argument count therefore decides both the URL and the
        /// element type.
        /// </summary>
        public async Task<List<ByElectionWardContestants>> GetByElectionMunicWard(int ElectoralEventID, int MunicipalityID, int WardID)
        {
            List<ByElectionWardContestants> Items = new List<ByElectionWardContestants>();
            try
            {
                var uri = new Uri(baseUri, $"api/ByElections/MunicWard/ElectoralEventID/{ElectoralEventID}/MunicipalityID/{MunicipalityID}/WardID/{WardID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<ByElectionWardContestants>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGEBallotResultsApiDataService.GetByElectionMunicWard()" } });
            }

            return Items;
        }

        /// <summary>
        /// Gets ward contestants from the WardContestants route, with the same empty-list fallback
        /// as the other list methods.
        /// </summary>
        public async Task<List<ByElectionWardContestants>> GetByElectionWardContestants(int ElectoralEventID, int MunicipalityID, int WardID)
        {
            List<ByElectionWardContestants> Items = new List<ByElectionWardContestants>();
            try
            {
                var uri = new Uri(baseUri, $"api/ByElections/WardContestants/ElectoralEventID/{ElectoralEventID}/MunicipalityID/{MunicipalityID}/WardID/{WardID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<ByElectionWardContestants>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "LGEBallotResultsApiDataService.GetByElectionWardContestants()" } });
            }

            // Callers cannot tell from an empty list whether the ward had no contestants or the
            // request failed.
            return Items;
        }
    }
}
