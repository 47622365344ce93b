/*
 * Reads delimitation data, provinces down to municipalities, wards and voting districts, from
 * api/Delimitation on the Web API. Each method clears the shared Client's default headers,
 * attaches the inherited Token as a bearer header, then GETs and deserializes the JSON on success.
 * An unsuccessful status or an exception gives an empty list, and exceptions are tracked rather
 * than thrown, so callers cannot tell a failure from no data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.Delimitation
{
    public class DelimitationApiDataService : BaseHttpService, IDelimitation
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public DelimitationApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        public async Task<List<DelimProvince>> GetAllProvincesAsync(int ElectoralEventID)
        {
            // Starts as an empty list, so every path except a successful response returns an empty
            // list.
            List<DelimProvince> Items = new List<DelimProvince>();
            try
            {
                // Route parameters are placed in the path, e.g. event 5 gives
                // "api/Delimitation/ElectoralEventID/5".
                var uri = new Uri(baseUri, $"api/Delimitation/ElectoralEventID/{ElectoralEventID}");
                // Clearing removes every default header the shared Client carried, not only an old
                // Authorization header, before the bearer token is added.
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // The whole response body is read as a JSON array of provinces.
                    Items = JsonConvert.DeserializeObject<List<DelimProvince>>(content);
                }
            }
            catch (Exception ex)
            {
                // The exception is tracked with the method name and not rethrown; the empty list
                // is returned below.
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "DelimitationApiDataService.GetAllProvincesAsync()" } });
            }

            return Items;
        }

        public async Task<List<DelimProvince>> GetProvincesAsync()
        {
            List<DelimProvince> Items = new List<DelimProvince>();
            try
            {
                // Takes no event ID, unlike GetAllProvincesAsync, and calls a fixed route.
                var uri = new Uri(baseUri, "api/Delimitation/Provinces");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<DelimProvince>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "DelimitationApiDataService.GetProvincesAsync()" } });
            }

            return Items;
        }

        public async Task<List<DelimMunicipality>> GetAllMunicipalitiesAsync(int ElectoralEventID, int ProvinceID, int typeCodde)
        {
            List<DelimMunicipality> Items = new List<DelimMunicipality>();
            try
            {
                // The type code is the last path segment, e.g. event 5, province 3, type 2 gives
                // ".../ElectoralEventID/5/ProvinceID/3/TypeCode/2".
                var uri = new Uri(baseUri, $"api/Delimitation/ElectoralEventID/{ElectoralEventID}/ProvinceID/{ProvinceID}/TypeCode/{typeCodde}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // Deserialized as municipalities; a failed request leaves the list empty.
                    Items = JsonConvert.DeserializeObject<List<DelimMunicipality>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "DelimitationApiDataService.GetAllMunicipalitiesAsync()" } });
            }

            return Items;
        }

        public async Task<List<DelimWard>> GetAllWardsAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID)
        {
            List<DelimWard> Items = new List<DelimWard>();
            try
            {
                // Wards are addressed by event, province and municipality together, e.g.
                // ".../ProvinceID/3/MunicipalityID/12".
                var uri = new Uri(baseUri, $"api/Delimitation/ElectoralEventID/{ElectoralEventID}/ProvinceID/{ProvinceID}/MunicipalityID/{MunicipalityID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<DelimWard>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "DelimitationApiDataService.GetAllWardsAsync()" } });
            }

            return Items;
        }

        public async Task<List<DelimVotingDistrict>> GetAllVotingDistrictsAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID, int WardID)
        {
            List<DelimVotingDistrict> Items = new List<DelimVotingDistrict>();
            try
            {
                // Voting districts add the ward to the same path, so all four IDs must match the
                // server's hierarchy.
                var uri = new Uri(baseUri, $"api/Delimitation/ElectoralEventID/{ElectoralEventID}/ProvinceID/{ProvinceID}/MunicipalityID/{MunicipalityID}/WardID/{WardID}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<DelimVotingDistrict>>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "DelimitationApiDataService.GetAllVotingDistrictsAsync()" } });
            }

            // An empty list here can mean either no districts or a failed request.
            return Items;
        }
    }
}
