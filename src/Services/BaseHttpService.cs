/*
 * Wraps an HttpClient for derived services and turns HTTP responses into a StatusMessage. The
 * constructor copies the token from AccountDetailsStore once, so a token changed later is not seen
 * by an existing instance. GetResponseResultAsync reads the body only for success or 400 responses
 * and reduces any other status to a bare failure.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DalvoVel.Models;
using DalvoVel.Helpers;
using DalvoVel.Services.AnalyticsService;
using System.Net;

namespace DalvoVel.Services
{
    public class BaseHttpService
    {
        protected IAnalyticsService AnalyticsService { get; private set; }
        protected HttpClient Client { get; private set; }
        protected string Token { get; }

        public BaseHttpService(IAnalyticsService analyticsService)
        {
            this.AnalyticsService = analyticsService;
            this.Token = AccountDetailsStore.Instance.Token;

            var messageHandler = new HttpClientHandler();

            this.Client = new HttpClient(messageHandler);
            // Buffered response bodies larger than 256000 bytes make reads through this client
            // fail.
            this.Client.MaxResponseContentBufferSize = 256000;
        }

        protected async Task<StatusMessage> GetResponseResultAsync(HttpResponseMessage response)
        {
            try
            {
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    // An empty success body deserializes to null, so a default StatusMessage
                    // marked successful is made instead.
                    StatusMessage mc = JsonConvert.DeserializeObject<StatusMessage>(content);
                    if (mc == null)
                    {
                        mc = new StatusMessage();
                        mc.Success = true;
                    }
                    return mc;
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    var apiResult = JsonConvert.DeserializeObject<APIResultResponse>(content);
                    // Only the first ModelState entry's errors are joined with commas, for example
                    // "Required,Too long"; without ModelState the API's Message is used.
                    var errorModelState = apiResult?.ModelState?.Values?.FirstOrDefault();
                    return new StatusMessage { Success = false, Message = (errorModelState != null ? string.Join(",", errorModelState?.Select(x => x.ToString())) : apiResult?.Message) };
                }

                return new StatusMessage { Success = false };
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
