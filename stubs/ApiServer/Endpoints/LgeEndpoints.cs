// Part of the stand-in for the SYTERIA Web API: the local government ballots (ILGEBallotResultsApiDataService) and PR candidate lists (ILGECandidates),
// and the by-elections held under a local government election, from "lgeParties", "lgeBallots" (Ballot "PR", "DC" — for the voters of its
// LocalMunicipalityIDs — or "Ward"), "lgePRCandidates" and "byElections" (ByElectionTypeId 1 ward, 2 municipal PR, 3 district — for the voters of
// its LocalMunicipalityIDs).
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class LgeEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // The ballots of a place: each null when that ballot is not held there (no ward given: no ward ballot).
            app.MapGet("api/LGEBallots", (int? MunicipalID, int? WardID, int EEID) =>
            {
                lock (store.Sync)
                {
                    var ballots = store["lgeBallots"].Where(b => (int)b["ElectoralEventID"] == EEID).ToList();
                    var pr = ballots.FirstOrDefault(b => (string)b["Ballot"] == "PR" && (int)b["MunicipalityID"] == MunicipalID);
                    var dc = ballots.FirstOrDefault(b => (string)b["Ballot"] == "DC" && b["LocalMunicipalityIDs"].Any(m => (int)m == MunicipalID));
                    var ward = ballots.FirstOrDefault(b => (string)b["Ballot"] == "Ward" && (int)b["MunicipalityID"] == MunicipalID && (int)b["WardID"] == WardID);
                    return Reply.Json(new JObject
                    {
                        ["PRBallot"] = pr == null ? null : PartyBallot(store, pr),
                        ["DCBallot"] = dc == null ? null : PartyBallot(store, dc),
                        ["WardBallot"] = ward == null ? null : new JObject
                        {
                            ["BallotDescription"] = ward["BallotDescription"],
                            ["MunicipalityID"] = ward["MunicipalityID"],
                            ["MunicDescription"] = ward["MunicDescription"],
                            ["WardID"] = ward["WardID"],
                            ["WardDescription"] = ward["WardDescription"],
                            ["ListParty"] = new JArray(ward["Candidates"].Select((c, i) => Party(store, (int)c["PartyID"], i + 1, c)))
                        }
                    });
                }
            });

            // A council's PR lists, party by party in list order.
            app.MapGet("api/LGECandidates/PR/ElectoralEventID/{eeid:int}/MunicipalityID/{municipalityId:int}", (int eeid, int municipalityId) =>
            {
                lock (store.Sync)
                {
                    var candidates = store["lgePRCandidates"]
                        .Where(c => (int)c["ElectoralEventID"] == eeid && (int)c["MunicipalityID"] == municipalityId)
                        .OrderBy(c => (int)c["PartyID"]).ThenBy(c => (int)c["ListOrderNo"])
                        .Select(c => new JObject
                        {
                            ["CandidateID"] = c["CandidateID"], ["ListOrderNo"] = c["ListOrderNo"], ["PartyID"] = c["PartyID"],
                            ["PartyName"] = PartyRecord(store, (int)c["PartyID"])["PartyName"], ["Surname"] = c["Surname"], ["Fullname"] = c["Fullname"]
                        }).ToList();
                    return candidates.Count == 0 ? Reply.Nothing() : Reply.Json(new JArray(candidates));
                }
            });

            // The PR / DC by-elections held for the voters of a municipality; nothing when there is none.
            app.MapGet("api/ByElections/MunicWard/ElectoralEventID/{eeid:int}/MunicipalityID/{municipalityId:int}", (int eeid, int municipalityId) =>
            {
                lock (store.Sync)
                    return List(ByElections(store, eeid, municipalityId)
                        .Select(e => new JObject { ["ByElectionTypeId"] = e["ByElectionTypeId"], ["MunicipalityId"] = e["MunicipalityId"] }));
            });

            // The ward by-election held in a ward; nothing when there is none.
            app.MapGet("api/ByElections/MunicWard/ElectoralEventID/{eeid:int}/MunicipalityID/{municipalityId:int}/WardID/{wardId:int}", (int eeid, int municipalityId, int wardId) =>
            {
                lock (store.Sync)
                    return List(WardByElections(store, eeid, municipalityId, wardId)
                        .Select(e => new JObject { ["ByElectionTypeId"] = e["ByElectionTypeId"], ["MunicipalityId"] = e["MunicipalityId"], ["WardId"] = e["WardId"] }));
            });

            app.MapGet("api/ByElections/WardContestants/ElectoralEventID/{eeid:int}/MunicipalityID/{municipalityId:int}/WardID/{wardId:int}", (int eeid, int municipalityId, int wardId) =>
            {
                lock (store.Sync)
                    return List(WardByElections(store, eeid, municipalityId, wardId)
                        .SelectMany(e => e["Candidates"].Select(c =>
                        {
                            var party = PartyRecord(store, (int)c["PartyID"]);
                            return new JObject
                            {
                                ["ByElectionTypeId"] = e["ByElectionTypeId"], ["MunicipalityId"] = e["MunicipalityId"], ["WardId"] = e["WardId"],
                                ["CandidateID"] = c["CandidateID"], ["PartyID"] = c["PartyID"], ["PartyAbbr"] = party["PartyAbbr"], ["PartyName"] = party["PartyName"],
                                ["CandidateName"] = c["CandidateName"]
                            };
                        })));
            });

            // The parties contesting the PR / DC by-elections held for the voters of a municipality.
            app.MapGet("api/ByElections/PRContestants/ElectoralEventID/{eeid:int}/MunicipalityID/{municipalityId:int}", (int eeid, int municipalityId) =>
            {
                lock (store.Sync)
                    return List(ByElections(store, eeid, municipalityId)
                        .SelectMany(e => e["PartyIDs"].Select(p =>
                        {
                            var party = PartyRecord(store, (int)p);
                            return new JObject
                            {
                                ["ByElectionTypeId"] = e["ByElectionTypeId"], ["MunicipalityId"] = e["MunicipalityId"],
                                ["PartyID"] = party["PartyID"], ["PartyAbbr"] = party["PartyAbbr"], ["PartyName"] = party["PartyName"]
                            };
                        })));
            });

            // A party's list in the PR / DC by-elections held for the voters of a municipality, in list order.
            app.MapGet("api/ByElections/PRListCandidates/ElectoralEventID/{eeid:int}/MunicipalityID/{municipalityId:int}/PartyID/{partyId:int}", (int eeid, int municipalityId, int partyId) =>
            {
                lock (store.Sync)
                {
                    var party = PartyRecord(store, partyId);
                    return List(ByElections(store, eeid, municipalityId)
                        .SelectMany(e => e["Candidates"].Where(c => (int)c["PartyID"] == partyId).Select(c => new JObject
                        {
                            ["ByElectionTypeId"] = e["ByElectionTypeId"], ["MunicipalityId"] = e["MunicipalityId"], ["CandidateID"] = c["CandidateID"],
                            ["PartyID"] = c["PartyID"], ["PartyAbbr"] = party["PartyAbbr"], ["PartyName"] = party["PartyName"], ["CandidateName"] = c["CandidateName"]
                        })));
                }
            });
        }

        static IEnumerable<JToken> ByElections(Store store, int eeid, int municipalityId) => store["byElections"]
            .Where(e => (int)e["ElectoralEventID"] == eeid && (int)e["ByElectionTypeId"] != 1
                && ((int)e["MunicipalityId"] == municipalityId || (e["LocalMunicipalityIDs"]?.Any(m => (int)m == municipalityId) ?? false)));

        static IEnumerable<JToken> WardByElections(Store store, int eeid, int municipalityId, int wardId) => store["byElections"]
            .Where(e => (int)e["ElectoralEventID"] == eeid && (int)e["ByElectionTypeId"] == 1 && (int)e["MunicipalityId"] == municipalityId && (int)e["WardId"] == wardId);

        static IResult List(IEnumerable<JObject> items)
        {
            var list = items.ToList();
            return list.Count == 0 ? Reply.Nothing() : Reply.Json(new JArray(list));
        }

        static JToken PartyRecord(Store store, int partyId) => store["lgeParties"].FirstOrDefault(p => (int)p["PartyID"] == partyId);

        // A PR or DC ballot: its parties in ballot order.
        static JObject PartyBallot(Store store, JToken ballot) => new JObject
        {
            ["BallotDescription"] = ballot["BallotDescription"],
            ["MunicipalityID"] = ballot["MunicipalityID"],
            ["MunicDescription"] = ballot["MunicDescription"],
            ["ListParty"] = new JArray(ballot["PartyIDs"].Select((p, i) => Party(store, (int)p, i + 1, null)))
        };

        // A party's line on a ballot; on a ward ballot, with its candidate.
        static JObject Party(Store store, int partyId, int order, JToken candidate)
        {
            var party = PartyRecord(store, partyId);
            var line = new JObject { ["BallotOrder"] = order, ["PartyID"] = partyId, ["PartyAbbr"] = party["PartyAbbr"], ["PartyName"] = party["PartyName"] };
            if (candidate != null)
            {
                line["CandidateID"] = candidate["CandidateID"];
                line["CandidateName"] = candidate["CandidateName"];
            }
            return line;
        }
    }
}
