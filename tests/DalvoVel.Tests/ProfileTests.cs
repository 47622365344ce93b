/*
 * Tests the signed-in profile area: sign-in, editing the names, cellphone and security question,
 * changing the password, and the refusal paths. SignIn opens the login page from menu item 1 and
 * submits IdNumber with a given password, leaving the caller to check the landing page. Stored
 * reads that profile's record from the server store. The tests use it to confirm what was saved
 * and to fetch the OTP the server issued.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalvoVel.Tests
{
    public class ProfileTests
    {
        const string IdNumber = "8001015009087";

        /// <summary>
        /// No At follows SignInCommand, because success lands on MyProfilePage and a refusal stays
        /// on LoginPage.
        /// </summary>
        static AppSession SignIn(AppSession app, string password)
            => app.Steps("set SelectedMenuItem @MenuItems[1]", "tap NavigateCommand").At("LoginPage")
                .Steps($"set IDNumber {IdNumber}", $"set Password {password}", "tap SignInCommand");

        /// <summary>
        /// Single fails the test if the store holds no profile, or more than one, with that ID.
        /// </summary>
        static JToken Stored(AppSession app) => app.Stored("profiles").Single(p => (string)p["IDNumber"] == IdNumber);

        [Fact]
        public void SignInOpensMyProfile()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                SignIn(app, "Secret#2024").At("MyProfilePage");
                Assert.Equal("Sipho Andile Dlamini", app.ViewModel<ViewModels.UserProfile.MyProfilePageViewModel>().FullName);
            }
        }

        [Fact]
        public void NamesCellphoneAndSecurityQuestionAreSavedThenLogout()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                // EditEmailCommand followed by back must return to the details page. The cellphone
                // change finishes only after the OTP issued in the store is entered on
                // ContactAccountOTPPage.
                SignIn(app, "Secret#2024").Steps("tap PersonalInfromationCommand").At("PersonalInfromationPage")
                    .Steps("tap EditEmailCommand", "back").At("PersonalInfromationPage")
                    .Steps("set UserProfile.FirstNames Sipho", "tap UpdateCommand").At("MyProfilePage")
                    .Steps("tap PersonalInfromationCommand", "tap EditCellphoneCommand", "set NewCellphoneNumber 0719998888", "tap NextCommand")
                    .At("ContactAccountOTPPage").Steps($"set OTP {(string)Stored(app)["Otp"]}", "tap ConfirmCommand").At("PersonalInfromationPage");
                Assert.Equal("0719998888", app.ViewModel<ViewModels.UserProfile.PersonalInfromationViewModel>().UserProfile.PhoneNumber);

                // The security question and answer are saved from their own page, which lands on
                // MyProfilePage before the logout.
                app.Steps("back", "tap SecurityQuestionCommand").At("UpdateSecurityQuestionsPage")
                    .Steps("set CurrentUserProfile.PasswordQuestion Favourite team?", "set CurrentUserProfile.PasswordAnswer Ajax", "tap ConfirmCommand")
                    .At("MyProfilePage").Steps("tap LogoutCommand").At("LoginPage");

                // This is read after logout from the server store, so the four values checked are
                // what the server kept, not what the pages show.
                var stored = Stored(app);
                Assert.Equal(("Sipho", "0719998888", "Favourite team?", "Ajax"),
                    ((string)stored["FirstNames"], (string)stored["PhoneNumber"], (string)stored["PasswordQuestion"], (string)stored["PasswordAnswer"]));
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                // This password differs from the right one only in the case of its first letter,
                // and it is still refused.
                SignIn(app, "secret#2024").At("LoginPage");
                Assert.Contains("ID number or password is incorrect", app.Phone.Log.Last());
            }
        }

        [Fact]
        public void OldPasswordIsRefusedAfterAChange()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                // After the change the session logs out and the login page takes the ID again. The
                // old password must then fail and the new one must sign in.
                SignIn(app, "Secret#2024").Steps("tap PasswordCommand").At("ChangePasswordPage")
                    .Steps("set CurrentPassword Secret#2024", "set Password Changed#2025", "set ConfirmPassword Changed#2025", "tap ConfirmCommand")
                    .At("MyProfilePage").Steps("tap LogoutCommand", "set IDNumber 8001015009087", "set Password Secret#2024", "tap SignInCommand").At("LoginPage");
                Assert.Contains("ID number or password is incorrect", app.Phone.Log.Last());

                app.Steps("set Password Changed#2025", "tap SignInCommand").At("MyProfilePage");
            }
        }

        [Fact]
        public void WrongOtpKeepsTheEmailAddress()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                SignIn(app, "Secret#2024").Steps("tap PersonalInfromationCommand", "tap EditEmailCommand",
                    "set EmailAddress sipho@example.org", "set ConfirmEmailAddress sipho@example.org", "tap NextCommand").At("ContactAccountOTPPage");
                var otp = (string)Stored(app)["Otp"];
                // Uses the same pin choice as the recovery tests: 000000, unless that is the
                // issued pin, in which case 111111.
                app.Steps($"set OTP {(otp == "000000" ? "111111" : "000000")}", "tap ConfirmCommand").At("ContactAccountOTPPage");
                Assert.Contains("One-Time-Pin is incorrect", app.Phone.Log.Last());
                // The stored e-mail is still the seeded one, so a refused pin leaves the new
                // address unsaved.
                Assert.Equal("sipho.dlamini@example.co.za", (string)Stored(app)["EmailAddress"]);
            }
        }
    }
}
