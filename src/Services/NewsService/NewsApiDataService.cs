/*
 * Loads the news feed from the REST API, using the Client and Token inherited from
 * BaseHttpService; the class has no access modifier, so it is internal to its assembly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.NewsService
{
    class NewsApiDataService : BaseHttpService, INewsApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public NewsApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Resets the default headers to a single bearer Authorization header, GETs the feed and
        /// deserializes it; a non-success status or an exception yields the empty list, and the
        /// exception goes to analytics.
        /// </summary>
        public async Task<List<News>> GetNewsAsync()
        {
            var items = new List<News>();
            try
            {
                var uri = new Uri(baseUri, "api/NewsFeed/GetNewsFeed");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    items = JsonConvert.DeserializeObject<List<News>>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "NewsApiDataService.GetNewsAsync()" } });
            }
            return items;
        }
    }
}
