using System;

namespace DalvoVel.Services
{
    /// <summary>
    /// Addresses of the SYTERIA Web API and the GIS service, taken from the setting DALVOVEL_API_URL
    /// </summary>
    public static class Constants
    {
        public static string BaseURL
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("DALVOVEL_API_URL");
                // The trailing slash makes relative paths append: a base of host/app resolves
                // "api/x" to host/app/api/x, not host/api/x. The value is read on every access,
                // and the variable must be set or this throws.
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public static string GISMapBaseURL => BaseURL + "gis/";

        public static string LGEResultsURL => BaseURL + "results/lge";

        public static string NPEResultsURL => BaseURL + "results/npe";

        public static string PartyIconUrl => BaseURL + "partyicons/";

        public static string PWSliderURL => BaseURL + "pwslider";
    }
}
