// Part of the stand-in for the election results web site that the results pages show (Constants.NPEResultsURL / LGEResultsURL):
// a plain HTML page per election, computed from "electoralEvents", the ballots' seeded "Votes" (by PartyID) and the parties.
using System.Globalization;
using System.Net;
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class ResultsEndpoints
    {
        // ElectoralEventTypeID of a national and provincial, and of a local government election.
        const int NationalAndProvincial = 1, LocalGovernment = 3;

        public static void Map(WebApplication app, Store store)
        {
            // The latest national and provincial election: its national ballot.
            app.MapGet("results/npe", () =>
            {
                lock (store.Sync)
                {
                    var election = Latest(store, NationalAndProvincial);
                    var ballots = store["npeBallots"].Where(b => (int)b["ElectoralEventID"] == (int)election["ID"] && (int)b["ProvinceID"] == 0);
                    return Page(election, ballots, id => (string)store["npeParties"].First(p => (int)p["ID"] == id)["Name"]);
                }
            });

            // The latest local government election: its PR ballots, added up.
            app.MapGet("results/lge", () =>
            {
                lock (store.Sync)
                {
                    var election = Latest(store, LocalGovernment);
                    var ballots = store["lgeBallots"].Where(b => (int)b["ElectoralEventID"] == (int)election["ID"] && (string)b["Ballot"] == "PR");
                    return Page(election, ballots, id => (string)store["lgeParties"].First(p => (int)p["PartyID"] == id)["PartyName"]);
                }
            });
        }

        // As the app picks it: the last of the type's events by description.
        static JToken Latest(Store store, int type) =>
            store["electoralEvents"].Where(e => (int)e["ElectoralEventTypeID"] == type).OrderBy(e => (string)e["Description"]).Last();

        // The election's name, and each party on its ballots with its votes and its share of the total, most votes first.
        static IResult Page(JToken election, IEnumerable<JToken> ballots, Func<int, string> partyName)
        {
            var votes = ballots.SelectMany(b => b["PartyIDs"].Select(id => (Party: (int)id, Votes: (long)b["Votes"][(string)id])))
                .GroupBy(v => v.Party).Select(g => (g.Key, Votes: g.Sum(v => v.Votes))).OrderByDescending(v => v.Votes).ToList();
            var total = votes.Sum(v => v.Votes);
            var title = WebUtility.HtmlEncode((string)election["Description"]);
            var rows = votes.Select(v => $"<tr><td>{WebUtility.HtmlEncode(partyName(v.Key))}</td><td>{v.Votes}</td>"
                + $"<td>{(100.0 * v.Votes / total).ToString("F2", CultureInfo.InvariantCulture)}%</td></tr>");
            return Results.Content($"<!DOCTYPE html>\n<html><head><title>{title}</title></head><body>\n<h1>{title}</h1>\n<table>\n"
                + $"<tr><th>Party</th><th>Votes</th><th>Share</th></tr>\n{string.Join("\n", rows)}\n</table>\n</body></html>\n", "text/html");
        }
    }
}
