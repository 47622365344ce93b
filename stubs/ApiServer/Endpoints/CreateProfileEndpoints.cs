// Part of the stand-in for the SYTERIA Web API: creating a My SYTERIA profile (ICreateProfileApiDataService) into the
// "profiles" collection; the OTP of a profile still being created is kept in "profileRequests" until it is confirmed.
using Newtonsoft.Json.Linq;
using static DalvoVel.ApiServer.ProfileEndpoints;

namespace DalvoVel.ApiServer
{
    public static class CreateProfileEndpoints
    {
        const string WrongOtp = "The One-Time-Pin is incorrect or has expired. Please try again.";

        public static void Map(WebApplication app, Store store)
        {
            // an OTP to the chosen cellphone number or e-mail address
            app.MapPost("api/CreateProfile/SendOTPToken", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (string.IsNullOrEmpty(Contact(body)))
                    return Refuse("Enter a cellphone number or an e-mail address to receive the One-Time-Pin.");
                lock (store.Sync)
                {
                    var pending = Pending(store, body);
                    if (pending == null)
                        store["profileRequests"].Add(pending = new JObject { ["IDNumber"] = body["IDNumber"] });
                    SendOtp(pending, Contact(body));
                    return Results.Ok();
                }
            });

            app.MapPost("api/CreateProfile/ValidateOTPToken", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                    return OtpGiven(store, body) ? Results.Ok() : Refuse(WrongOtp);
            });

            // stores the profile (contact not yet confirmed), one for each ID number
            app.MapPost("api/CreateProfile/Register", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    if (Find(store, "IDNumber", (string)body["IDNumber"]) != null)
                        return Refuse("A My SYTERIA profile already exists for this ID number.");
                    if (!OtpGiven(store, body))
                        return Refuse(WrongOtp);
                    store["profiles"].Add(new JObject
                    {
                        ["UserId"] = Guid.NewGuid().ToString(),
                        ["IDNumber"] = body["IDNumber"],
                        ["FirstNames"] = body["FirstNames"],
                        ["Surname"] = body["Surname"],
                        ["EmailAddress"] = body["EmailAddress"],
                        ["EmailConfirmed"] = false,
                        ["PhoneNumber"] = body["PhoneNumber"],
                        ["PhoneNumberConfirmed"] = false,
                        ["Password"] = body["Password"],
                        ["PasswordQuestion"] = null,
                        ["PasswordAnswer"] = null,
                        ["PasswordReminder"] = null,
                        ["PasswordQuestionConfirmed"] = false,
                        ["Otp"] = null,
                        ["OtpContact"] = null
                    });
                    return Results.Ok();
                }
            });

            // confirms the contact that the OTP was sent to
            app.MapPost("api/CreateProfile/Confirm", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "IDNumber", (string)body["IDNumber"]);
                    if (profile == null || !OtpGiven(store, body))
                        return Refuse(WrongOtp);
                    profile[string.IsNullOrEmpty((string)body["PhoneNumber"]) ? "EmailConfirmed" : "PhoneNumberConfirmed"] = true;
                    Pending(store, body).Remove();
                    return Results.Ok();
                }
            });

            app.MapGet("api/CreateProfile/TermsAndConditions", () =>
            {
                lock (store.Sync)
                {
                    var terms = store["termsAndConditions"].FirstOrDefault();
                    return terms == null ? Reply.Nothing() : Reply.Json(terms);
                }
            });
        }

        static string Contact(JObject body) =>
            string.IsNullOrEmpty((string)body["PhoneNumber"]) ? (string)body["EmailAddress"] : (string)body["PhoneNumber"];

        static JToken Pending(Store store, JObject body) =>
            store["profileRequests"].FirstOrDefault(p => (string)p["IDNumber"] == (string)body["IDNumber"]);

        // the OTP last sent for this ID number, to the same contact
        static bool OtpGiven(Store store, JObject body)
        {
            var pending = Pending(store, body);
            return pending != null && OtpMatches(pending, (string)body["Token"], Contact(body));
        }
    }
}
