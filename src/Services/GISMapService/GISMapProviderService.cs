/*
 * Queries a GIS map web service for address lookups, place autocomplete suggestions and voting
 * district details. Each method builds a query-string URL against the GIS base URL, sends a GET
 * with the Client inherited from BaseHttpService and deserializes the JSON body into a root
 * response object. It sets no Authorization header, so requests carry whatever default headers
 * Client already holds. On a non-success status or an exception, the empty response object
 * constructed at the start is returned, and exceptions are reported to analytics with the method
 * name.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using DalvoVel.Services.AnalyticsService;
using Newtonsoft.Json;

namespace DalvoVel.Services.GISMapService
{
    public class GISMapProviderService : BaseHttpService, IGISMapProviderService
    {
        /// <summary>
        /// RelativeOrAbsolute lets the constant parse either way, but combining it with a relative
        /// route still needs an absolute base; otherwise the Uri constructor throws inside the try
        /// and the empty result is returned.
        /// </summary>
        readonly Uri baseUri = new Uri(Constants.GISMapBaseURL, UriKind.RelativeOrAbsolute);

        public GISMapProviderService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        public async Task<RootAddressInformation> GetAddressInfo(Models.Location position)
        {
            var addressInfo = new RootAddressInformation();
            try
            {
                // double.ToString() follows the current culture, so on a device that uses a comma
                // decimal separator -26,2041 becomes -26.2041 before it is sent.
                var uri = new Uri(baseUri, "GetAddress?latitude=" + position.Latitude.ToString().Replace(',', '.') + "&longitude=" + position.Longitude.ToString().Replace(',', '.'));
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    addressInfo = JsonConvert.DeserializeObject<RootAddressInformation>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Method", "GISMapProviderService.GetAddressInfo()" } });
            }
            return addressInfo;
        }

        public async Task<PlaceAutoComplete> GetAutoCompleteInfo(string input, bool levelOneOnly = false)
        {
            var addressInfo = new PlaceAutoComplete();
            try
            {
                // EscapeDataString encodes spaces and reserved characters, so "12 Main St" becomes
                // 12%20Main%20St; a null input throws here and yields the empty result.
                var parameter = "input=" + Uri.EscapeDataString(input);
                if (levelOneOnly)
                    parameter += "&types=address";
                // A new GUID on each call makes every autocomplete URL distinct, even for repeated
                // input.
                var uri = new Uri(baseUri, $"autocomplete?{parameter}&guid={Guid.NewGuid()}");

                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    addressInfo = JsonConvert.DeserializeObject<PlaceAutoComplete>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Method", "GISMapProviderService.GetAutoCompleteInfo()" } });
            }
            return addressInfo;
        }

        /// <summary>
        /// Overload that looks up an address by place ID instead of coordinates; the ID is inserted
        /// into the query as given.
        /// </summary>
        public async Task<RootAddressInformation> GetAddressInfo(string placeID)
        {
            var addressInfo = new RootAddressInformation();
            try
            {
                var uri = new Uri(baseUri, $"places?placeid={placeID}&guid={Guid.NewGuid()}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    addressInfo = JsonConvert.DeserializeObject<RootAddressInformation>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Method", "GISMapProviderService.GetAddressInfo()" } });
            }
            return addressInfo;
        }

        public async Task<RootVotingDistrictAddress> GetVotingStation(string votingDistrictNumber, bool returnGeometry = false)
        {
            var addressInfo = new RootVotingDistrictAddress();
            try
            {
                // A bool interpolates as True or False, so the default sends returnGeom=False.
                var uri = new Uri(baseUri, $"VotingDistrict?vdnumber={votingDistrictNumber}&returnGeom={returnGeometry}");

                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    addressInfo = JsonConvert.DeserializeObject<RootVotingDistrictAddress>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Method", "GISMapProviderService.GetVotingStation()" } });
            }
            return addressInfo;
        }

        public async Task<RootVotingDistrictAddress> GetVotingStationByGeo(string latitude, string longitude, bool returnGeometry = false)
        {
            var addressInfo = new RootVotingDistrictAddress();
            try
            {
                // Coordinates arrive as strings and get the same comma-to-period replacement as
                // GetAddressInfo; a null string throws and returns the empty result.
                var uri = new Uri(baseUri, $"VotingDistrict?latitude={latitude.Replace(',', '.')}&longitude={longitude.Replace(',', '.')}&returnGeom={returnGeometry}");

                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    addressInfo = JsonConvert.DeserializeObject<RootVotingDistrictAddress>(content);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Method", "GISMapProviderService.GetVotingStationByGeo()" } });
            }
            return addressInfo;
        }

    }
}
