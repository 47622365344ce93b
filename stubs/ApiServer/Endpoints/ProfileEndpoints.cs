// Part of the stand-in for the SYTERIA Web API: My SYTERIA sign-in and profile management over the "profiles" collection,
// with one-time PINs that are stored with the profile and written to the console (where the phone would receive them).
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvoVel.ApiServer
{
    public static class ProfileEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // true only for the profile's password
            app.MapPost("api/UserProfile/Authenticate", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "IDNumber", (string)body["IDNumber"]);
                    return Reply.Json(profile != null && (string)profile["Password"] == (string)body["Password"]);
                }
            });

            app.MapGet("api/UserProfile/IDNumber/{idNumber}", (string idNumber) =>
            {
                lock (store.Sync)
                {
                    var profile = Find(store, "IDNumber", idNumber);
                    return profile == null ? Reply.Nothing() : Reply.Json(Shown(profile));
                }
            });

            // names and security question (the answer kept when none is given); the contacts change only through their OTP
            app.MapPost("api/UserProfile/Update", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "UserId", (string)body["UserId"]);
                    if (profile == null)
                        return Refuse("There is no My SYTERIA profile for this user.");
                    foreach (var field in new[] { "FirstNames", "Surname", "PasswordQuestion", "PasswordAnswer", "PasswordReminder" })
                        if (field != "PasswordAnswer" || !string.IsNullOrEmpty((string)body[field]))
                            profile[field] = body[field];
                    profile["PasswordQuestionConfirmed"] = !string.IsNullOrEmpty((string)profile["PasswordQuestion"]) && !string.IsNullOrEmpty((string)profile["PasswordAnswer"]);
                    return Results.Ok();
                }
            });

            app.MapPost("api/UserProfile/ChangePassword", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "UserId", (string)body["UserId"]);
                    if (profile == null || (string)profile["Password"] != (string)body["CurrentPassword"])
                        return Refuse("The current password is incorrect.");
                    profile["Password"] = body["NewPassword"];
                    return Results.Ok();
                }
            });

            // an OTP to the new cellphone number or e-mail address (the one that differs from the stored one)
            app.MapPost("api/UserProfile/ContactAccountOTP", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "UserId", (string)body["UserId"]);
                    if (profile == null)
                        return Refuse("There is no My SYTERIA profile for this user.");
                    var field = NewContactField(profile, body);
                    if (field == null)
                        return Refuse("The new cellphone number or e-mail address is the same as the current one.");
                    SendOtp(profile, (string)body[field]);
                    return Results.Ok();
                }
            });

            // stores the new contact when the OTP sent to it is given back
            app.MapPost("api/UserProfile/UpdateContactAccount", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "UserId", (string)body["UserId"]);
                    var field = profile == null ? null : NewContactField(profile, body);
                    if (field == null || !OtpMatches(profile, (string)body["Token"], (string)body[field]))
                        return Refuse("The One-Time-Pin is incorrect or has expired. Please try again.");
                    profile[field] = body[field];
                    profile[field == "PhoneNumber" ? "PhoneNumberConfirmed" : "EmailConfirmed"] = true;
                    profile["Otp"] = null;
                    profile["OtpContact"] = null;
                    return Results.Ok();
                }
            });
        }

        internal static async Task<JObject> Body(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
                return JObject.Parse(await reader.ReadToEndAsync());
        }

        internal static JToken Find(Store store, string key, string value) =>
            value == null ? null : store["profiles"].FirstOrDefault(p => (string)p[key] == value);

        // A refusal as the Web API answers it: 400 with a message.
        internal static IResult Refuse(string message) =>
            Results.Content(JsonConvert.SerializeObject(new JObject { ["Message"] = message }), "application/json", statusCode: StatusCodes.Status400BadRequest);

        // A new random 6-digit OTP, stored with the profile.
        internal static void SendOtp(JToken profile, string contact)
        {
            var otp = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            profile["Otp"] = otp;
            profile["OtpContact"] = contact;
            Console.WriteLine($"OTP for {profile["IDNumber"]} to {contact}: {otp}");
        }

        internal static bool OtpMatches(JToken profile, string otp, string contact) =>
            (string)profile["Otp"] != null && (string)profile["Otp"] == otp?.Trim() && (string)profile["OtpContact"] == contact;

        static string NewContactField(JToken profile, JObject body)
        {
            if (!string.IsNullOrEmpty((string)body["PhoneNumber"]) && (string)body["PhoneNumber"] != (string)profile["PhoneNumber"])
                return "PhoneNumber";
            if (!string.IsNullOrEmpty((string)body["EmailAddress"]) && (string)body["EmailAddress"] != (string)profile["EmailAddress"])
                return "EmailAddress";
            return null;
        }

        // The profile as the app reads it: without the password, the security answer and the OTP.
        static JToken Shown(JToken profile)
        {
            var shown = (JObject)profile.DeepClone();
            shown.Remove("Password");
            shown.Remove("PasswordAnswer");
            shown.Remove("Otp");
            shown.Remove("OtpContact");
            return shown;
        }
    }
}
