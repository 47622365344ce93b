/*
 * Wraps the special votes endpoints of the REST API: application status, submitting an
 * application, upcoming special votes, application reasons, voting dates and whether capture is
 * open. Each method uses the Client and Token inherited from BaseHttpService, sends one request
 * and deserializes the JSON body. The GET methods first reset the default headers to a single
 * bearer Authorization header; the POST sets none and uses whatever Client already carries. Each
 * method starts from a default value (an empty list, 0 or false) and returns it unchanged on a
 * non-success status or an exception, and exceptions are reported to analytics.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.SpecialVotes
{
    class SpecialVotesApiDataService : BaseHttpService, ISpecialVotesApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public SpecialVotesApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        public async Task<List<SpecialVotesStatusResponse>> GetSpecialVotesStatusAsync(string idNumber, int EEID)
        {
            var responseData = new List<SpecialVotesStatusResponse>();
            try
            {
                // Both values go into the path, so event 5 gives
                // api/SpecialVotes/ApplicationStatus/IDNumber/{idNumber}/ElectoralEventID/5 with
                // the ID number inserted as given.
                var uri = new Uri(baseUri, $"api/SpecialVotes/ApplicationStatus/IDNumber/{idNumber}/ElectoralEventID/{EEID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    responseData = JsonConvert.DeserializeObject<List<SpecialVotesStatusResponse>>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "SpecialVotesApiDataService.GetSpecialVotesStatusAsync()" } });
            }
            return responseData;
        }
        /// <summary>
        /// Returns the integer the server sends in the response body, or 0 when the request fails,
        /// so a server answer of 0 looks the same as a failed submission.
        /// </summary>
        public async Task<int> ApplyForSpecialVotesAsync(SpecialVotesApplyRequest specialVotesApplyRequest)
        {
            var result = 0;
            try
            {
                var uri = new Uri(baseUri, "api/SpecialVotes/Apply");
                // The request object is serialized with Newtonsoft's default settings and sent as
                // UTF-8 JSON.
                string json = JsonConvert.SerializeObject(specialVotesApplyRequest);
                var jsonContent = new StringContent(json, Encoding.UTF8, "application/json");
                // No headers are set before this POST, so it goes out with whatever default
                // headers Client holds at that moment, such as an Authorization header added by an
                // earlier GET.
                var response = await Client.PostAsync(uri, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<int>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "SpecialVotesApiDataService.ApplyForSpecialVotesAsync()" } });
            }
            return result;
        }
        public async Task<List<UpComingSpecialVote>> GetUpComingSpecialVotesAsync()
        {
            var items = new List<UpComingSpecialVote>();
            try
            {
                var uri = new Uri(baseUri, "api/SpecialVotes/UpComingSpecialVotes");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    items = JsonConvert.DeserializeObject<List<UpComingSpecialVote>>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "SpecialVotesApiDataService.GetActiveElectoralEventsAsync()" } });
            }
            return items;
        }

        public async Task<List<SpecialVoteApplicationReason>> GetSpecialVotesApplicationReasonAsync(int EETypeID)
        {
            var items = new List<SpecialVoteApplicationReason>();
            try
            {
                // The event type ID is a path segment; for example, type 2 gives
                // api/SpecialVotes/ApplicationReasons/EETypeID/2.
                var uri = new Uri(baseUri, $"api/SpecialVotes/ApplicationReasons/EETypeID/{EETypeID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    items = JsonConvert.DeserializeObject<List<SpecialVoteApplicationReason>>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "SpecialVotesApiDataService.GetSpecialVotesApplicationReasonAsync()" } });
            }
            return items;
        }
        public async Task<List<SpecialVoteDate>> GetSpecialVoteDatesAsync(int EEID, int ApplicationTypeID)
        {
            var items = new List<SpecialVoteDate>();
            try
            {
                // This route sits outside api/SpecialVotes and puts the application type before
                // the event, so EEID 7 with type 2 gives
                // api/GetSpecialVoteDates/ApplicationTypeId/2/EEID/7.
                var uri = new Uri(baseUri, $"api/GetSpecialVoteDates/ApplicationTypeId/{ApplicationTypeID}/EEID/{EEID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    items = JsonConvert.DeserializeObject<List<SpecialVoteDate>>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "SpecialVotesApiDataService.GetSpecialVoteDatesAsync()" } });
            }
            return items;
        }

        /// <summary>
        /// Returns false both when the server answers false and when the request fails, so callers
        /// see a failed check as capture being closed.
        /// </summary>
        public async Task<bool> IsSpecialVotePWCaptureOpen(int EEID)
        {
            bool results = false;
            try
            {
                var uri = new Uri(baseUri, $"api/SpecialVotes/IsSpecialVotePWCaptureOpen/lEEID/{EEID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON boolean such as true; anything else throws and is
                    // caught, which leaves false.
                    results = JsonConvert.DeserializeObject<bool>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "SpecialVotesApiDataService.GetSpecialVotesPWCaptureDatesAsync()" } });
            }
            return results;
        }
    }
}
