// Part of the stand-in for the SYTERIA Web API: the media releases (news feed), from the "news" collection.
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class NewsEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // Newest first: the app lists them in the order given.
            app.MapGet("api/NewsFeed/GetNewsFeed", () =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["news"].OrderByDescending(n => (DateTime)n["NewsDate"])));
            });
        }
    }
}
