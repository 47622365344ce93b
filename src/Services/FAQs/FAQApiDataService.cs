/*
 * Reads FAQ entries and FAQ categories from the REST API with an HttpClient owned by each
 * instance. The constructor copies the bearer token from AccountDetailsStore once, so an existing
 * instance does not see a token that changes later. Every method resets the default headers to
 * that token, sends a GET and deserializes the JSON list. On a non-success status or an exception
 * it returns an empty list, and exceptions are only written to debug output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using Newtonsoft.Json;

namespace DalvoVel.Services.FAQs
{
    public class FAQApiDataService : IFAQApiDataService
    {
        HttpClient client;
        readonly string token;
        readonly Uri baseUri = new Uri(Constants.BaseURL);


        public FAQApiDataService()
        {
            // Captured at construction, so the token has to be in the store before this service is
            // created; otherwise requests go out with whatever value the store held at that
            // moment.
            token = AccountDetailsStore.Instance.Token;
            client = new HttpClient();
            // A response larger than 256,000 bytes makes the request throw, and the catch blocks
            // turn that into an empty list.
            client.MaxResponseContentBufferSize = 256000;
        }

        public async Task<List<FAQ>> GetFAQsAsync()
        {
            List<FAQ> Items = new List<FAQ>();
            try
            {
                // The full list and the categories use api/v1 routes, while the by-category query
                // below uses an unversioned route.
                var uri = new Uri(baseUri, $"api/v1/FAQ");
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                var response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<FAQ>>(content);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("An error occurred {0}", ex.Message);
            }

            return Items;
        }
        public async Task<List<FAQCategory>> GetFAQCategoryAsync()
        {
            List<FAQCategory> Items = new List<FAQCategory>();
            try
            {
                var uri = new Uri(baseUri, $"api/v1/FAQ/GetFAQCategories");
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<FAQCategory>>(content);
                }
            }

            catch (Exception ex)
            {
                Debug.WriteLine("An error occurred {0}", ex.Message);
            }

            return Items;
        }
        public async Task<List<FAQ>> GetFAQByIdAsync(int CategoryId)
        {
            List<FAQ> Items = new List<FAQ>();
            try
            {
                // The category ID is a path segment; for example, category 4 gives
                // api/FAQ/CategoryID/4.
                var uri = new Uri(baseUri, $"api/FAQ/CategoryID/{CategoryId}");
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<FAQ>>(content);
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
