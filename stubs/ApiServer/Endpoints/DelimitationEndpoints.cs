// Part of the stand-in for the SYTERIA Web API: the delimitation (IDelimitation), from "delimProvinces", "delimMunicipalities", "delimWards" and "delimVotingDistricts".
// The same boundaries serve every electoral event here.
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class DelimitationEndpoints
    {
        // MunicTypeID of a municipality: 1 metropolitan, 2 local, 3 district (a district council has no wards).
        const int District = 3;

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("api/Delimitation/Provinces", () => Provinces(store));

            app.MapGet("api/Delimitation/ElectoralEventID/{eeid:int}", (int eeid) => Provinces(store));

            // The type code is the electoral event type the list is for: local government elections (3) and by-elections (4)
            // are held in the municipalities that have wards; any other type lists every municipality of the province.
            app.MapGet("api/Delimitation/ElectoralEventID/{eeid:int}/ProvinceID/{provinceId:int}/TypeCode/{typeCode:int}", (int eeid, int provinceId, int typeCode) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["delimMunicipalities"]
                        .Where(m => (int)m["ProvinceID"] == provinceId)
                        .Where(m => (typeCode != 3 && typeCode != 4) || (int)m["MunicTypeID"] != District)
                        .Select(m => new JObject { ["ProvinceID"] = m["ProvinceID"], ["MunicipalityID"] = m["MunicipalityID"], ["Municipality"] = m["Municipality"], ["MunicTypeID"] = m["MunicTypeID"] })));
            });

            app.MapGet("api/Delimitation/ElectoralEventID/{eeid:int}/ProvinceID/{provinceId:int}/MunicipalityID/{municipalityId:int}", (int eeid, int provinceId, int municipalityId) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["delimWards"]
                        .Where(w => (int)w["ProvinceID"] == provinceId && (int)w["MunicipalityID"] == municipalityId)
                        .OrderBy(w => (int)w["WardID"])));
            });

            app.MapGet("api/Delimitation/ElectoralEventID/{eeid:int}/ProvinceID/{provinceId:int}/MunicipalityID/{municipalityId:int}/WardID/{wardId:int}", (int eeid, int provinceId, int municipalityId, int wardId) =>
            {
                lock (store.Sync)
                    return Reply.Json(new JArray(store["delimVotingDistricts"]
                        .Where(d => (int)d["ProvinceID"] == provinceId && (int)d["MunicipalityID"] == municipalityId && (int)d["WardID"] == wardId)
                        .OrderBy(d => (int)d["VDNumber"])));
            });
        }

        static IResult Provinces(Store store)
        {
            lock (store.Sync)
                return Reply.Json(new JArray(store["delimProvinces"].OrderBy(p => (int)p["ProvinceID"])));
        }
    }
}
