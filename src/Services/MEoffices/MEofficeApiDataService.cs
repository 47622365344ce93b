/*
 * Fetches electoral office records from the REST API with an HttpClient that each instance creates
 * and a bearer token copied once from AccountDetailsStore in the constructor. Both overloads use
 * the same route, one with no query string and one with filter parameters. Each resets the
 * Authorization header, sends a GET and returns the deserialized list. On a non-success status or
 * an exception it returns an empty list, and the exception is only written to debug output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using Newtonsoft.Json;

namespace DalvoVel.Services.MEoffices
{
    public class MEofficeApiDataService : IMEofficeApiDataService
    {
        HttpClient client;
        readonly string token;
        readonly Uri baseUri = new Uri(Constants.BaseURL);

        public MEofficeApiDataService()
        {
            token = AccountDetailsStore.Instance.Token;
            client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
        }

        /// <summary>
        /// A call with no arguments binds to this overload, because C# prefers the candidate that
        /// needs no omitted optional parameters, so the filter query string is only sent when at
        /// least one argument is given.
        /// </summary>
        public async Task<List<MEoffice>> GetMEOfficesAsync()
        {
            List<MEoffice> Items = new List<MEoffice>();
            try
            {
                var uri = new Uri(baseUri, $"api/FAQ/GetMEOffices");
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                var response = await client.GetAsync(uri);
                 if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<MEoffice>>(content);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("An error occurred {0}", ex.Message);
            }

            return Items;
        }

        public async Task<List<MEoffice>> GetMEOfficesAsync(int VDnumber = 0, int MunicipalID = 0, int ProvinceID = 0, int ContactSiteID = 0)
        {
            List<MEoffice> Items = new List<MEoffice> (); 
            try
            {
                // Unset filters are sent as 0; for example, VDnumber 5 alone gives
                // ?VDnumber=5&MunicipalID=0&lProvinceID=0&lContactSiteID=0, and the last two keys
                // carry an l prefix that the argument names do not have.
                var uri = new Uri(baseUri, $"api/FAQ/GetMEOffices?VDnumber={VDnumber}&MunicipalID={MunicipalID}&lProvinceID={ProvinceID}&lContactSiteID={ContactSiteID}");
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<MEoffice>>(content);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("An error occurred {0}", ex.Message);
            }

            return Items;
        }
    }
}
