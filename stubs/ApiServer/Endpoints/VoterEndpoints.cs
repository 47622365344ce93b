// Part of the stand-in for the SYTERIA Web API: the voters' roll (IVoterApiDataServices), from "voters", "votingDistricts" and "wardCouncillors".
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class VoterEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("api/Voters/IDNumber/{idNumber}", (string idNumber) =>
            {
                lock (store.Sync)
                    return Reply.Json(Voter(store, idNumber));
            });

            app.MapGet("api/Voters/AllDetails/IDNumber/{idNumber}", (string idNumber) =>
            {
                lock (store.Sync)
                {
                    var voter = Voter(store, idNumber);
                    var delimitation = voter["VotingStation"] is JObject station ? station["Delimitation"] : null;
                    var councillor = delimitation == null ? null
                        : store["wardCouncillors"].FirstOrDefault(c => (long)c["WardID"] == (long)delimitation["WardID"]);
                    return Reply.Json(new JObject
                    {
                        ["Voter"] = voter,
                        ["WardCouncilor"] = councillor == null ? null : new JObject
                        {
                            ["Name"] = councillor["Name"],
                            ["Delimitation"] = new JObject
                            {
                                ["ProvinceID"] = delimitation["ProvinceID"],
                                ["Province"] = delimitation["Province"],
                                ["MunicipalityID"] = delimitation["MunicipalityID"],
                                ["Municipality"] = delimitation["Municipality"],
                                ["WardID"] = delimitation["WardID"]
                            },
                            ["PartyDetail"] = new JObject { ["Name"] = councillor["Party"] },
                            ["Municipality"] = new JObject { ["ID"] = delimitation["MunicipalityID"], ["Name"] = delimitation["Municipality"] }
                        },
                        ["SpecialVoter"] = null
                    });
                }
            });
        }

        // The voter's record with the station of its voting district; an ID that is not on the roll gets status 0 (not registered).
        static JObject Voter(Store store, string idNumber)
        {
            var voter = store["voters"].FirstOrDefault(v => (string)v["IDNumber"] == idNumber);
            if (voter == null)
                return new JObject { ["Id"] = idNumber, ["VoterStatus"] = "Not registered", ["VoterStatusID"] = 0, ["bRegistered"] = false };

            var district = store["votingDistricts"].FirstOrDefault(d => voter["VDNumber"].Type != JTokenType.Null && (long)d["Delimitation"]["VDNumber"] == (long)voter["VDNumber"]);
            var station = district?["VotingStation"];
            return new JObject
            {
                ["Id"] = idNumber,
                ["VoterStatus"] = voter["VoterStatus"],
                ["VoterStatusID"] = voter["VoterStatusID"],
                ["bRegistered"] = (int)voter["VoterStatusID"] == 2,
                ["VoterId"] = voter["VoterId"],
                ["VotingStation"] = station == null ? null : new JObject
                {
                    ["Name"] = station["Name"],
                    ["Delimitation"] = district["Delimitation"].DeepClone(),
                    ["Location"] = new JObject
                    {
                        ["Town"] = station["Town"],
                        ["Suburb"] = station["Suburb"],
                        ["Street"] = station["StreetName"],
                        ["Latitude"] = station["Latitude"],
                        ["Longitude"] = station["Longitude"]
                    },
                    ["StreetName"] = station["StreetName"],
                    ["Suburb"] = station["Suburb"],
                    ["Town"] = station["Town"],
                    ["Latitude"] = station["Latitude"],
                    ["Longitude"] = station["Longitude"]
                }
            };
        }
    }
}
