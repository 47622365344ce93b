// Part of the stand-in for the SYTERIA Web API: recovering a forgotten My SYTERIA password over the "profiles" collection
// (an OTP by SMS or e-mail to the profile's confirmed contact, or the answer to the security question).
using Newtonsoft.Json.Linq;
using static DalvoVel.ApiServer.ProfileEndpoints;

namespace DalvoVel.ApiServer
{
    public static class ForgotPasswordEndpoints
    {
        // AccountRecoveryType / RequestRecoveryByOneTimePin.VerificationMethod
        const int Cellphone = 1, Email = 2, SecuryQuestion = 3;
        const string WrongAnswer = "The answer does not match the answer to your security question. Please try again.";

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("api/ForgotPassword/RequestOTP", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "UserId", (string)body["UserId"]);
                    var method = (int?)body["VerificationMethod"];
                    if (profile == null || (method != Cellphone && method != Email))
                        return Refuse("There is no My SYTERIA profile for this user.");
                    var contact = method == Cellphone ? "PhoneNumber" : "EmailAddress";
                    if (!(bool)profile[method == Cellphone ? "PhoneNumberConfirmed" : "EmailConfirmed"])
                        return Refuse("This contact has not been confirmed.");
                    SendOtp(profile, (string)profile[contact]);
                    return Results.Ok();
                }
            });

            // the OTP issued to the user, to the contact it was sent to (whatever phoneNumber the app sends)
            app.MapGet("api/ForgotPassword/IsOTPValid", (string userId, string token) =>
            {
                lock (store.Sync)
                {
                    var profile = Find(store, "UserId", userId);
                    if (profile == null || !OtpMatches(profile, token, (string)profile["OtpContact"]))
                        return Refuse("The One-Time-Pin is incorrect or has expired. Please try again.");
                    return Results.Ok();
                }
            });

            // the answer to the profile's security question (case and outer spaces aside); a profile without an answer takes none
            app.MapPost("api/ForgotPassword/IsSecurityAnswerValid", async (HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                    return AnswerMatches(Find(store, "UserId", (string)body["UserId"]), (string)body["Token"]) ? Results.Ok() : Refuse(WrongAnswer);
            });

            // the new password; on the cellphone and e-mail ways with the OTP that was sent, on the question way with the answer
            app.MapPost("api/ForgotPassword/ConfirmResetPassword/{accountRecoveryType}", async (int accountRecoveryType, HttpRequest request) =>
            {
                var body = await Body(request);
                lock (store.Sync)
                {
                    var profile = Find(store, "UserId", (string)body["UserId"]);
                    if (profile == null)
                        return Refuse("There is no My SYTERIA profile for this user.");
                    if (accountRecoveryType == SecuryQuestion && !AnswerMatches(profile, (string)body["Token"]))
                        return Refuse(WrongAnswer);
                    if (accountRecoveryType != SecuryQuestion
                        && !OtpMatches(profile, (string)body["Token"], (string)profile[accountRecoveryType == Cellphone ? "PhoneNumber" : "EmailAddress"]))
                        return Refuse("The One-Time-Pin is incorrect or has expired. Please try again.");
                    profile["Password"] = body["NewPassword"];
                    profile["Otp"] = null;
                    profile["OtpContact"] = null;
                    return Results.Ok();
                }
            });
        }

        static bool AnswerMatches(JToken profile, string answer) =>
            !string.IsNullOrWhiteSpace((string)profile?["PasswordAnswer"])
            && string.Equals(((string)profile["PasswordAnswer"]).Trim(), answer?.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
