// Part of the stand-in for the SYTERIA Web API: the FAQs ("faqCategories", "faqs") and the local offices ("meOffices").
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class FaqEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("api/v1/FAQ/GetFAQCategories", () =>
            {
                lock (store.Sync)
                    return Reply.Json(store["faqCategories"]);
            });

            app.MapGet("api/v1/FAQ", () =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["faqs"].Select(Faq)));
            });

            // Category 0 is the app's "General".
            app.MapGet("api/FAQ/CategoryID/{id:int}", (int id) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["faqs"].Where(f => (int)f["CategoryID"] == id).Select(Faq)));
            });

            // The app asks for the offices of a province (lProvinceID; 0 = all).
            app.MapGet("api/FAQ/GetMEOffices", (int? lProvinceID) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["meOffices"]
                        .Where(o => (lProvinceID ?? 0) == 0 || (int)o["ProvinceID"] == lProvinceID)
                        .OrderBy(o => (string)o["ContactSiteName"])));
            });
        }

        static JObject Faq(JToken f) => new JObject { ["Id"] = f["Id"], ["Question"] = f["Question"], ["Answer"] = f["Answer"] };
    }
}
