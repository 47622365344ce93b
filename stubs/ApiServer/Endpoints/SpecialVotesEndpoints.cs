// Part of the stand-in for the SYTERIA Web API: special votes (ISpecialVotesApiDataService), from "specialVoteEvents", "specialVoteReasons" and "specialVoteApplications".
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class SpecialVotesEndpoints
    {
        // ApplicationTypeID of an application and of a special-vote date: 1 home visit, 2 voting station visit.
        const int HomeVisit = 1;

        public static void Map(WebApplication app, Store store)
        {
            // The events whose election has not passed yet; none is an empty body, which the app reads as null.
            app.MapGet("api/SpecialVotes/UpComingSpecialVotes", () =>
            {
                lock (store.Sync)
                {
                    var events = store["specialVoteEvents"].Where(e => (DateTime)e["dtEndDate"] >= DateTime.Today).OrderBy(e => (DateTime)e["dtStartDate"]).ToList();
                    return events.Count == 0 ? Reply.Nothing() : Reply.Json(new JArray(events));
                }
            });

            app.MapGet("api/SpecialVotes/ApplicationReasons/EETypeID/{type:int}", (int type) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["specialVoteReasons"]
                        .Where(r => r["EETypeIDs"].Values<int>().Contains(type))
                        .Select(r => new JObject { ["lApplicationReasonID"] = r["lApplicationReasonID"], ["sDescription"] = r["sDescription"], ["sNote"] = r["sNote"] })));
            });

            // The ID's applications for the event, the latest first; none is an empty body.
            app.MapGet("api/SpecialVotes/ApplicationStatus/IDNumber/{idNumber}/ElectoralEventID/{eeid:int}", (string idNumber, int eeid) =>
            {
                lock (store.Sync)
                {
                    var description = store["specialVoteEvents"].FirstOrDefault(e => (int)e["EEID"] == eeid)?["sEEDescription"];
                    var applications = store["specialVoteApplications"].Where(a => (string)a["sIDNumber"] == idNumber && (int)a["EEID"] == eeid).ToList();
                    if (applications.Count == 0)
                        return Reply.Nothing();
                    return Reply.Json(new JArray(applications
                        .OrderByDescending(a => (int)a["ApplicationID"])
                        .Select(a => new JObject
                        {
                            ["SpecialVotesStatus"] = a["SpecialVotesStatus"],
                            ["ApplicationStatus"] = a["ApplicationStatus"],
                            ["ApplicationStatusID"] = a["ApplicationStatusID"],
                            ["EEID"] = a["EEID"],
                            ["EEDescription"] = description,
                            ["ApplicationTypeID"] = a["ApplicationTypeID"],
                            ["ApplicationTypeDescription"] = (int)a["ApplicationTypeID"] == HomeVisit ? "TYPE_HOME_VISIT" : "TYPE_STATION_VISIT"
                        })));
                }
            });

            // Stores the application as pending; answers its new id, or 0 for an ID that is not a registered voter.
            app.MapPost("api/SpecialVotes/Apply", async (HttpRequest request) =>
            {
                var application = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                lock (store.Sync)
                {
                    if (!store["voters"].Any(v => (string)v["IDNumber"] == (string)application["sIDNumber"] && (int)v["VoterStatusID"] == 2))
                        return Reply.Json(0);
                    var applications = store["specialVoteApplications"];
                    var id = applications.Select(a => (int)a["ApplicationID"]).DefaultIfEmpty(0).Max() + 1;
                    application["ApplicationID"] = id;
                    application["ApplicationStatusID"] = 1;
                    application["ApplicationStatus"] = "Pending";
                    application["SpecialVotesStatus"] = "Your application has been received and is being processed.";
                    applications.Add(application);
                    return Reply.Json(id);
                }
            });
        }
    }
}
