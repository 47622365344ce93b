// Part of the stand-in for the SYTERIA Web API / GIS service: answers written with Newtonsoft, as the app reads them.
using Newtonsoft.Json;

namespace DalvoVel.ApiServer
{
    public static class Reply
    {
        public static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

        // "Nothing found": an empty 200 body, which the app's JsonConvert.DeserializeObject turns into null.
        public static IResult Nothing() => Results.Ok();
    }
}
