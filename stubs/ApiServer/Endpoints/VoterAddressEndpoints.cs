// Part of the stand-in for the SYTERIA Web API: the voters'-roll address update (IVoterAddressApiDataService), from
// "voterRollAddresses" (each voter's address captured online, with its status) and "voterRegAddresses" (the address given at registration).
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class VoterAddressEndpoints
    {
        // fklOnlineAddressStatusId as the app's view models post it (iPWOnlineAddressStatusID): 1 same voting district,
        // 3 section 12 accepted, 4 section 12 rejected, 5 section 12 not finalised (cancelled).
        // fklPWImportAddressStatusId: 0 while the address is not yet taken into the voters' roll, 1 once it is.
        const int Rejected = 4, NotFinalised = 5;

        public static void Map(WebApplication app, Store store)
        {
            // The voter's address; while a section 12 move is not finalised, the new address that waits for it.
            app.MapGet("api/VoterAddress/IDNumber/{idNumber}", (string idNumber) =>
            {
                lock (store.Sync)
                {
                    var address = Find(store["voterRollAddresses"], idNumber);
                    if (address == null)
                        return Reply.Nothing();
                    var shown = (JObject)(address["Pending"] ?? address).DeepClone();
                    shown.Remove("Pending");
                    shown["fklOnlineAddressStatusId"] = address["fklOnlineAddressStatusId"];
                    shown["fklPWImportAddressStatusId"] = address["fklPWImportAddressStatusId"];
                    return Reply.Json(shown);
                }
            });

            app.MapGet("api/VoterAddress/RegistrationAddress/IDNumber/{idNumber}", (string idNumber) =>
            {
                lock (store.Sync)
                {
                    var address = Find(store["voterRegAddresses"], idNumber);
                    return address == null ? Reply.Nothing() : Reply.Json(address);
                }
            });

            // Same district or an accepted move: the posted address becomes the voter's address. A rejected move keeps the
            // address; a move not finalised keeps it too and holds the posted address until the voter finalises it.
            app.MapPost("api/VoterAddress/Update", async (HttpRequest request) =>
            {
                JObject posted;
                using (var reader = new StreamReader(request.Body))
                    posted = JObject.Parse(await reader.ReadToEndAsync());
                var status = (int)posted["iPWOnlineAddressStatusID"];
                lock (store.Sync)
                {
                    var addresses = store["voterRollAddresses"];
                    var address = Find(addresses, (string)posted["sIDNumber"]);
                    if (status == Rejected || status == NotFinalised)
                    {
                        if (address == null)
                            addresses.Add(address = new JObject { ["sIDNumber"] = posted["sIDNumber"] });
                        ((JObject)address).Remove("Pending");
                        if (status == NotFinalised)
                            address["Pending"] = posted;
                    }
                    else
                    {
                        address?.Remove();
                        addresses.Add(address = posted);
                    }
                    address["fklOnlineAddressStatusId"] = status;
                    address["fklPWImportAddressStatusId"] = 0;
                    return Reply.Json(new JObject { ["Success"] = true, ["Message"] = "Address received" });
                }
            });
        }

        static JToken Find(JArray addresses, string idNumber) =>
            addresses.FirstOrDefault(a => (string)a["sIDNumber"] == idNumber);
    }
}
