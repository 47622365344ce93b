// Part of the stand-in for the GIS map service (base address {BaseUrl}gis/): places from "gisAddresses", voting districts from "votingDistricts".
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class GisEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // The nearest seeded place to the point, within the radius of the place's voting district.
            app.MapGet("gis/GetAddress", (HttpRequest request) =>
            {
                if (!TryPoint(request, out var latitude, out var longitude))
                    return Reply.Json(new JObject { ["status"] = "ZERO_RESULTS" });
                lock (store.Sync)
                {
                    var place = store["gisAddresses"].Select(p => (Place: p, Km: Distance(p, latitude, longitude)))
                        .Where(p => p.Km <= (double)FindDistrict(store, (string)p.Place["VDNumber"])["RadiusKm"])
                        .OrderBy(p => p.Km).FirstOrDefault().Place;
                    return Reply.Json(place == null ? new JObject { ["status"] = "ZERO_RESULTS" } : AddressInformation(place, store));
                }
            });

            // Places whose text contains the input; types=address keeps street addresses only.
            app.MapGet("gis/autocomplete", (HttpRequest request) =>
            {
                string input = request.Query["input"];
                var addressOnly = request.Query["types"] == "address";
                lock (store.Sync)
                {
                    var predictions = new JArray(store["gisAddresses"]
                        .Where(p => ((string)p["Description"]).Contains(input ?? "", StringComparison.OrdinalIgnoreCase))
                        .Where(p => !addressOnly || p["Types"].Values<string>().Contains("street_address"))
                        .Select(p => new JObject { ["description"] = p["Description"], ["placeid"] = p["PlaceId"], ["types"] = p["Types"] }));
                    return Reply.Json(new JObject { ["predictions"] = predictions, ["status"] = predictions.Count > 0 ? "OK" : "ZERO_RESULTS" });
                }
            });

            app.MapGet("gis/places", (HttpRequest request) =>
            {
                string placeId = request.Query["placeid"];
                lock (store.Sync)
                {
                    var place = store["gisAddresses"].FirstOrDefault(p => (string)p["PlaceId"] == placeId);
                    return Reply.Json(place == null ? new JObject { ["status"] = "ZERO_RESULTS" } : AddressInformation(place, store));
                }
            });

            // By number, or the district whose radius around its station holds the point (the nearest such).
            app.MapGet("gis/VotingDistrict", (HttpRequest request) =>
            {
                string number = request.Query["vdnumber"];
                lock (store.Sync)
                {
                    JToken district = null;
                    if (number != null)
                        district = FindDistrict(store, number);
                    else if (TryPoint(request, out var latitude, out var longitude))
                        district = store["votingDistricts"]
                            .Where(d => Distance(d["VotingStation"], latitude, longitude) <= (double)d["RadiusKm"])
                            .OrderBy(d => Distance(d["VotingStation"], latitude, longitude))
                            .FirstOrDefault();
                    if (district == null)
                        return Reply.Json(new JObject { ["Status"] = "ZERO_RESULTS" });

                    var delimitation = district["Delimitation"];
                    var station = district["VotingStation"];
                    return Reply.Json(new JObject
                    {
                        ["Status"] = "OK",
                        ["MunicipalityID"] = (string)delimitation["MunicipalityID"],
                        ["MunicipalityCode"] = district["MunicipalityCode"],
                        ["Municipality"] = delimitation["Municipality"],
                        ["ProvinceID"] = (string)delimitation["ProvinceID"],
                        ["Province"] = delimitation["Province"],
                        ["Ward"] = (string)delimitation["WardID"],
                        ["VDNumber"] = (string)delimitation["VDNumber"],
                        ["VotingStation"] = new JArray(new JObject
                        {
                            ["Name"] = station["Name"],
                            ["StreetName"] = station["StreetName"],
                            ["Suburb"] = station["Suburb"],
                            ["Town"] = station["Town"],
                            ["Latitude"] = station["Latitude"],
                            ["Longitude"] = station["Longitude"]
                        })
                    });
                }
            });
        }

        static JToken FindDistrict(Store store, string number) =>
            store["votingDistricts"].FirstOrDefault(d => (string)d["Delimitation"]["VDNumber"] == number.Trim());

        // A place with the delimitation of its voting district, named as the GIS service names them.
        static JObject AddressInformation(JToken place, Store store)
        {
            var district = FindDistrict(store, (string)place["VDNumber"]);
            var delimitation = district["Delimitation"];
            return new JObject
            {
                ["status"] = "OK",
                ["streetnr"] = place["StreetNr"],
                ["streetname"] = place["StreetName"],
                ["suburb"] = place["Suburb"],
                ["town"] = place["Town"],
                ["formatted_address"] = place["Description"],
                ["types"] = string.Join(",", place["Types"].Values<string>()),
                ["latitude"] = place["Latitude"],
                ["longitude"] = place["Longitude"],
                ["provinceid"] = (string)delimitation["ProvinceID"],
                ["province"] = delimitation["Province"],
                ["municipalityid"] = (string)delimitation["MunicipalityID"],
                ["municipalitycode"] = district["MunicipalityCode"],
                ["municipality"] = delimitation["Municipality"],
                ["ward"] = (string)delimitation["WardID"],
                ["vdnumber"] = (string)delimitation["VDNumber"]
            };
        }

        static bool TryPoint(HttpRequest request, out double latitude, out double longitude)
        {
            longitude = 0;
            return double.TryParse(request.Query["latitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(request.Query["longitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);
        }

        // Kilometres from a point with Latitude and Longitude to the given point (haversine).
        static double Distance(JToken point, double latitude, double longitude)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var dLat = Radians(latitude - (double)point["Latitude"]);
            var dLon = Radians(longitude - (double)point["Longitude"]);
            var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Radians((double)point["Latitude"])) * Math.Cos(Radians(latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }
}
