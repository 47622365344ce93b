// Part of the stand-in for the SYTERIA Web API: the national and provincial ballots (INPEBallotResultsApiDataService) and candidate lists (INPECandidates),
// from "npeBallots" (ProvinceID 0 = the national ballot), "npeParties" and "npeCandidates" (Ballot "National": ProvinceID 0 = the national list, 1-9 the regional lists).
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class NpeEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("api/NPEBallotResults/ElectoralEventID/{eeid:int}", (int eeid) => Ballot(store, eeid, 0));

            app.MapGet("api/NPEBallotResults/ElectoralEventID/{eeid:int}/ProvinceID/{provinceId:int}", (int eeid, int provinceId) => Ballot(store, eeid, provinceId));

            app.MapGet("api/NPECandidates/National/ElectoralEventID/{eeid:int}/PartyID/{partyId:int}", (int eeid, int partyId) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(Candidates(store, "National", eeid, partyId)
                        .OrderBy(c => (int)c["ProvinceID"]).ThenBy(c => (int)c["Rank"])
                        .Select(c => new JObject
                        {
                            ["Rank"] = c["Rank"], ["ID"] = c["ID"], ["Firstname"] = c["Firstname"], ["Surname"] = c["Surname"],
                            ["ListType"] = (int)c["ProvinceID"] == 0 ? "National" : "Regional",
                            ["ProvinceID"] = c["ProvinceID"], ["Province"] = ProvinceName(store, (int)c["ProvinceID"])
                        })));
            });

            app.MapGet("api/NPECandidates/Provincial/ElectoralEventID/{eeid:int}/ProvinceID/{provinceId:int}/PartyID/{partyId:int}", (int eeid, int provinceId, int partyId) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(Candidates(store, "Provincial", eeid, partyId)
                        .Where(c => (int)c["ProvinceID"] == provinceId)
                        .OrderBy(c => (int)c["Rank"])
                        .Select(c => new JObject { ["Rank"] = c["Rank"], ["ID"] = c["ID"], ["Firstname"] = c["Firstname"], ["Surname"] = c["Surname"] })));
            });
        }

        // The parties on the event's ballot for the province (0: the national ballot), in ballot order; nothing when there is no such ballot.
        static IResult Ballot(Store store, int eeid, int provinceId)
        {
            lock (store.Sync)
            {
                var ballot = store["npeBallots"].FirstOrDefault(b => (int)b["ElectoralEventID"] == eeid && (int)b["ProvinceID"] == provinceId);
                if (ballot == null)
                    return Reply.Nothing();
                var result = new JObject
                {
                    ["ElectoralEventID"] = eeid,
                    ["ElectoralEvent"] = store["electoralEvents"].FirstOrDefault(e => (int)e["ID"] == eeid)?["Description"]
                };
                if (provinceId != 0)
                {
                    result["ProvinceID"] = provinceId;
                    result["Province"] = ProvinceName(store, provinceId);
                }
                result["PartyBallotResults"] = new JArray(ballot["PartyIDs"].Values<int>()
                    .Select(id => store["npeParties"].First(p => (int)p["ID"] == id))
                    .Select(p => new JObject { ["ID"] = p["ID"], ["Name"] = p["Name"], ["PartyAbbr"] = p["PartyAbbr"] }));
                return Reply.Json(result);
            }
        }

        static IEnumerable<JToken> Candidates(Store store, string ballot, int eeid, int partyId) =>
            store["npeCandidates"].Where(c => (string)c["Ballot"] == ballot && (int)c["ElectoralEventID"] == eeid && (int)c["PartyID"] == partyId);

        static string ProvinceName(Store store, int provinceId) =>
            (string)store["delimProvinces"].FirstOrDefault(p => (int)p["ProvinceID"] == provinceId)?["Province"];
    }
}
