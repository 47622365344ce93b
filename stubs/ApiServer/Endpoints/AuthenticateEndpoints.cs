// Part of the stand-in for the SYTERIA Web API: the app's sign-in to the API (IWebApiSignIn), which hands out bearer tokens.
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class AuthenticateEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("api/v1/Authenticate/AppToken", (StubServer server) => IssueToken(server, store, "AppToken"));
            app.MapPost("api/v1/Authenticate/WebApiHostToken", (StubServer server) => IssueToken(server, store, "WebApiHostToken"));
        }

        // A new random token for each sign-in, kept in "tokens"; 503 while the server is in maintenance.
        static IResult IssueToken(StubServer server, Store store, string kind)
        {
            if (server.Maintenance)
                return Results.StatusCode(StatusCodes.Status503ServiceUnavailable);

            var userId = Guid.NewGuid().ToString();
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            lock (store.Sync)
                store["tokens"].Add(new JObject { ["Kind"] = kind, ["UserId"] = userId, ["AuthenticationToken"] = token, ["Issued"] = DateTime.Now });

            return Reply.Json(new JObject { ["User"] = new JObject { ["UserId"] = userId }, ["AuthenticationToken"] = token });
        }
    }
}
