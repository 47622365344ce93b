/*
 * Runs the profile sign-up from the login page: personal details, a choice of cellphone or email
 * for a one-time pin, the pin, and then the password. Tests read the pin the server issued from
 * its stored profile requests. They then check the stored profile, the page each step ends on, and
 * the last log entry when a step is refused. Each session starts with a saved voter ID.
 */
using System.Linq;
using Xunit;

namespace DalvoVel.Tests
{
    public class CreateProfileTests
    {
        // From the menu's LoginPage through the first step, to the choice of the contact.
        static AppSession ToContactStep(AppSession app, string idNumber)
            => app.Steps("set SelectedMenuItem @MenuItems[1]", "tap NavigateCommand").At("LoginPage")
                .Steps("tap ProfileCommand").At("CreateProfilePage")
                .Steps($"set IDNumber {idNumber}", "set Name Thandi", "set Surname Mokoena", "set EnableReminder true", "tap ContinueCommand")
                .At("CreateProfileConfirmationPage");

        // Through the first two steps: the server has sent an OTP to the cellphone.
        static AppSession ToOtpStep(AppSession app, string idNumber)
        {
            // Choosing the cellphone and requesting the pin makes the server record a profile
            // request for the ID, which IssuedOtp reads.
            return ToContactStep(app, idNumber)
                .Steps("set CellPhoneSelected true", "set CurrentUserProfile.PhoneNumber 0825550101", "tap RequestOTPCommand")
                .At("CreateProfileOTPPage");
        }

        /// <summary>
        /// Single throws unless exactly one request is stored for the ID.
        /// </summary>
        static string IssuedOtp(AppSession app, string idNumber)
            => (string)app.Stored("profileRequests").Single(r => (string)r["IDNumber"] == idNumber)["Otp"];

        [Fact]
        public void NewProfileIsStoredWithItsConfirmedCellphoneAndSignsIn()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                ToOtpStep(app, "8803150124088")
                    .Steps($"set CurrentUserProfile.Token {IssuedOtp(app, "8803150124088")}", "tap SubmitOTPCommand").At("CreateProfilePasswordPage")
                    .Steps("set Password Mokoena#88", "set ConfirmPassword Mokoena#88", "tap ConfirmCommand").At("LoginPage");

                // Once the password is confirmed, the profile is stored with the chosen cellphone
                // marked confirmed, and the new credentials sign in.
                var stored = app.Stored("profiles").Single(p => (string)p["IDNumber"] == "8803150124088");
                Assert.Equal(("Thandi", "Mokoena", "0825550101", true), ((string)stored["FirstNames"], (string)stored["Surname"], (string)stored["PhoneNumber"], (bool)stored["PhoneNumberConfirmed"]));

                app.Steps("set IDNumber 8803150124088", "set Password Mokoena#88", "tap SignInCommand").At("MyProfilePage");
            }
        }

        [Fact]
        public void TheCellphoneChosenAgainAfterTheEmailGetsTheOtp()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // The email is chosen first and a pin requested; going back and switching to the
                // cellphone requests the pin again.
                ToContactStep(app, "8803150124088").Steps("set CurrentUserProfile.PhoneNumber 0825550101", "set EmailSelected true",
                        "set EmailAddress thandi@example.co.za", "set ConfirmEmailAddress thandi@example.co.za", "tap RequestOTPCommand").At("CreateProfileOTPPage")
                    .Steps("back", "set EmailSelected false", "set CellPhoneSelected true", "tap RequestOTPCommand").At("CreateProfileOTPPage");
                // Single here also checks that the second request replaced the first rather than
                // adding one, and that its contact is the cellphone.
                Assert.Equal("0825550101", (string)app.Stored("profileRequests").Single(r => (string)r["IDNumber"] == "8803150124088")["OtpContact"]);
            }
        }

        [Fact]
        public void WrongOtpAndMismatchedPasswordsAreRefused()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                var otp = IssuedOtp(ToOtpStep(app, "8803150124088"), "8803150124088");
                // The wrong pin is made to differ from the issued one: 111111 when the server
                // issued 000000, otherwise 000000.
                app.Steps($"set CurrentUserProfile.Token {(otp == "000000" ? "111111" : "000000")}", "tap SubmitOTPCommand").At("CreateProfileOTPPage");
                Assert.Contains("One-Time-Pin is incorrect", app.Phone.Log.Last());

                // Refusals keep the page: a wrong pin stays on the OTP page and mismatched
                // passwords stay on the password page. Nothing is stored.
                app.Steps($"set CurrentUserProfile.Token {otp}", "tap SubmitOTPCommand").At("CreateProfilePasswordPage")
                    .Steps("set Password Mokoena#88", "set ConfirmPassword Mokoena#89", "tap ConfirmCommand").At("CreateProfilePasswordPage");
                Assert.Contains("passwords do not match", app.Phone.Log.Last());
                Assert.DoesNotContain(app.Stored("profiles"), p => (string)p["IDNumber"] == "8803150124088");
            }
        }

        [Fact]
        public void SecondProfileForTheSameIdIsRefused()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // The seed already holds a profile for this ID, yet the pin and password steps go
                // through. The refusal comes only at the final confirm, and the stored password
                // stays the seed's.
                ToOtpStep(app, "8001015009087")
                    .Steps($"set CurrentUserProfile.Token {IssuedOtp(app, "8001015009087")}", "tap SubmitOTPCommand")
                    .Steps("set Password Other#2024", "set ConfirmPassword Other#2024", "tap ConfirmCommand").At("CreateProfilePasswordPage");

                Assert.Contains("already exists", app.Phone.Log.Last());
                var stored = app.Stored("profiles").Single(p => (string)p["IDNumber"] == "8001015009087");
                Assert.Equal("Secret#2024", (string)stored["Password"]);
            }
        }
    }
}
