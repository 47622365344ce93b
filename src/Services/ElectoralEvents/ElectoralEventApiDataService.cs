/*
 * Retrieves lists of electoral events from the app's REST API, using the Client and Token
 * inherited from BaseHttpService. Both methods follow the same path: they build a route under the
 * base URL, replace the client's default headers with a single bearer Authorization header, send a
 * GET and deserialize the JSON body into a list. A non-success status or any exception leaves the
 * empty list created at the start as the result, so callers get an empty list instead of an error.
 * Exceptions are reported through the analytics service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.ElectoralEvents
{
    public class ElectoralEventApiDataService : BaseHttpService, IElectoralEvent
    {
        /// <summary>
        /// Relative routes below are resolved against this with System.Uri combining rules, so a
        /// base URL whose path does not end in a slash has its last segment replaced.
        /// </summary>
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public ElectoralEventApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Both IDs become path segments; for type 3 and parent 12 the request goes to
        /// api/ElectoralEvent/ElectoralEventTypeID/3/ParentEventID/12.
        /// </summary>
        public async Task<List<ElectoralEvent>> GetAllByElectionsElectoralEventsAsync(int ByElectionsElectoralEventTypeID, int ParentEventID)
        {
            List<ElectoralEvent> Items = new List<ElectoralEvent>();
            try
            {
                var uri = new Uri(baseUri, $"api/ElectoralEvent/ElectoralEventTypeID/{ByElectionsElectoralEventTypeID}/ParentEventID/{ParentEventID}");
                // Default headers stay on the client between requests, so clearing first keeps
                // exactly one Authorization value instead of adding another on each call.
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<ElectoralEvent>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "ElectoralEventApiDataService.GetAllElectoralEventsAsync()" } });
            }

            return Items;
        }

        public async Task<List<ElectoralEvent>> GetAllElectoralEventsAsync(int ElectoralEventTypeID)
        {
            List<ElectoralEvent> Items = new List<ElectoralEvent>();
            try
            {
                // Filters only by event type; for example, type 1 gives
                // api/ElectoralEvent/ElectoralEventTypeID/1.
                var uri = new Uri(baseUri, $"api/ElectoralEvent/ElectoralEventTypeID/{ElectoralEventTypeID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<ElectoralEvent>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "ElectoralEventApiDataService.GetAllElectoralEventsAsync()" } });
            }

            return Items;
        }
    }
}
