/*
 * Reads and updates voter address data through the web API. Two GETs load a voter-roll address and
 * a registration address by ID number, and one POST sends an edited voter-roll address. The reads
 * return null on a non-success status or a caught exception. The update returns Success false
 * unless GetResponseResultAsync supplies another result.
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

namespace DalvoVel.Services.VoterAddress
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class VoterAddressApiDataService : BaseHttpService, IVoterAddressApiDataService
    {
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public VoterAddressApiDataService(IAnalyticsService analyticsService) : base(analyticsService)
        {
        }

        /// <summary>
        /// Returns the voter-roll address for an ID number; null means either a non-success status
        /// or a caught exception.
        /// </summary>
        public async Task<VoterRollAddress> GetVoterAddressAsync(string idNumber)
        {
            VoterRollAddress address = null;
            try
            {
                var uri = new Uri(baseUri, $"api/VoterAddress/IDNumber/{idNumber}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    address = JsonConvert.DeserializeObject<VoterRollAddress>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "VoterAddressApiDataService.GetVoterAddressAsync()" } });
            }
            return address;
        }

        /// <summary>
        /// The registration address comes from a separate RegistrationAddress route and is parsed
        /// into VoterRegAddress, a different type from the VoterRollAddress returned above.
        /// </summary>
        public async Task<VoterRegAddress> GetVoterRegAddressAsync(string idNumber)
        {
            VoterRegAddress address = null;
            try
            {
                var uri = new Uri(baseUri, $"api/VoterAddress/RegistrationAddress/IDNumber/{idNumber}");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    address = JsonConvert.DeserializeObject<VoterRegAddress>(data);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "VoterAddressApiDataService.GetVoterRegAddressAsync()" } });
            }
            return address;
        }

        /// <summary>
        /// Only a VoterRollAddress is posted here; the update goes to api/VoterAddress/Update as
        /// JSON.
        /// </summary>
        public async Task<StatusMessage> UpdateVoterAddressAsync(VoterRollAddress address)
        {
            var result = new StatusMessage { Success = false };
            try
            {
                var uri = new Uri(baseUri, "api/VoterAddress/Update");
                string json = JsonConvert.SerializeObject(address);
                var jsonContent = new StringContent(json, Encoding.UTF8, "application/json");
                Client.DefaultRequestHeaders.Clear();
                Client.DefaultRequestHeaders.Add("Authorization", $"Bearer {Token}");
                var response = await Client.PostAsync(uri, jsonContent);
                // The default failure result is overwritten only if the post and
                // GetResponseResultAsync complete without throwing.
                result = await GetResponseResultAsync(response);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string>() { { "Method", "VoterAddressApiDataService.UpdateVoterAddressAsync()" } });
            }
            return result;
        }
    }
}
