// Part of the stand-in for the SYTERIA Web API: the electoral events (IElectoralEvent), from the "electoralEvents" collection.
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class ElectoralEventEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("api/ElectoralEvent/ElectoralEventTypeID/{type:int}", (int type) => Events(store, type, null));

            // By-elections: the events of the type held under the parent event.
            app.MapGet("api/ElectoralEvent/ElectoralEventTypeID/{type:int}/ParentEventID/{parent:int}", (int type, int parent) => Events(store, type, parent));
        }

        static IResult Events(Store store, int type, int? parent)
        {
            lock (store.Sync)
                return Reply.Json(new JArray(store["electoralEvents"]
                    .Where(e => (int)e["ElectoralEventTypeID"] == type && (parent == null || (int?)e["ParentEventID"] == parent))
                    .Select(e => new JObject { ["ID"] = e["ID"], ["Description"] = e["Description"], ["IsActive"] = e["IsActive"] })));
        }
    }
}
