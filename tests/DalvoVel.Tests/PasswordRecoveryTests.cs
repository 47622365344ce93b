/*
 * Tests password recovery by cellphone OTP, by e-mail OTP and by security answer, each ending in a
 * new password that must then sign in. ToMethodSelection opens the login page from menu item 1,
 * taps NavigateCommand again to reach the ID page and submits an ID; callers check where that
 * lands. IssuedOtp reads the pin the server stored for the fixed IdNumber profile, so a test can
 * enter either the correct pin or one chosen to differ. SetNewPasswordAndSignIn proves the change
 * by signing in with the new password and reaching MyProfilePage.
 */
using System.Linq;
using DalvoVel.ViewModels.PasswordRecovery;
using Xunit;

namespace DalvoVel.Tests
{
    public class PasswordRecoveryTests
    {
        const string IdNumber = "8001015009087";

        /// <summary>
        /// The first NavigateCommand reaches the login page, as in ProfileTests, and the second,
        /// tapped there, reaches ForgotPasswordIdPage. No At follows the ID submit because success
        /// and refusal land on different pages.
        /// </summary>
        static AppSession ToMethodSelection(AppSession app, string idNumber)
            => app.Steps("set SelectedMenuItem @MenuItems[1]", "tap NavigateCommand", "tap NavigateCommand").At("ForgotPasswordIdPage")
                .Steps($"set IDNumber {idNumber}", "tap NextCommand");

        /// <summary>
        /// Always reads the profile of IdNumber, not of the ID a test submitted, so it serves only
        /// flows started with IdNumber.
        /// </summary>
        static string IssuedOtp(AppSession app) => (string)app.Stored("profiles").Single(p => (string)p["IDNumber"] == IdNumber)["Otp"];

        /// <summary>
        /// Password and ConfirmPassword get the same value. Signing in with that value afterwards
        /// and reaching MyProfilePage shows that the new password was stored.
        /// </summary>
        static AppSession SetNewPasswordAndSignIn(AppSession app, string password)
            => app.At("ChangePasswordRecoveryPage").Steps($"set Password {password}", $"set ConfirmPassword {password}", "tap ConfirmCommand")
                .At("LoginPage").Steps($"set IDNumber {IdNumber}", $"set Password {password}", "tap SignInCommand").At("MyProfilePage");

        [Fact]
        public void CellphoneOtpSetsANewPassword()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                ToMethodSelection(app, IdNumber).At("VerificationMethodSelectionPage")
                    .Steps("set CellPhoneSelected true", "tap NextCommand", "set CellphoneNumber 0821234567", "tap NextCommand").At("PasswordRecoveryOTPPage");
                Assert.Contains("Fax", app.Phone.Do("set VerificationType Fax"));
                // IssuedOtp is read after the OTP page is reached, so it returns the pin stored by
                // then.
                app.Steps($"set CurrentUserProfile.Token {IssuedOtp(app)}", "tap SubmitOTPCommand");
                SetNewPasswordAndSignIn(app, "Recovered#1");
            }
        }

        [Fact]
        public void WrongEmailOtpIsRefusedAndTheRightOneIsTaken()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                // The second NextCommand is tapped with no address entered, which raises the
                // invalid e-mail alert and keeps the flow on the e-mail page.
                ToMethodSelection(app, IdNumber).Steps("set EmailSelected true", "tap NextCommand", "tap NextCommand").At("EmailVerificationPage");
                Assert.Contains("e-mail address is invalid", app.Phone.Log.Last());
                app.Steps("set EmailAddress sipho.dlamini@example.co.za", "tap NextCommand").At("PasswordRecoveryOTPPage");
                var otp = IssuedOtp(app);
                // Sends a pin certain to differ from the issued one: an issued 000000 gets 111111,
                // and any other pin gets 000000. The flow stays on the OTP page.
                app.Steps($"set CurrentUserProfile.Token {(otp == "000000" ? "111111" : "000000")}", "tap SubmitOTPCommand").At("PasswordRecoveryOTPPage");
                Assert.Contains("One-Time-Pin is incorrect", app.Phone.Log.Last());

                // After a refusal, the same OTP page still takes the correct pin.
                app.Steps($"set CurrentUserProfile.Token {otp}", "tap SubmitOTPCommand");
                SetNewPasswordAndSignIn(app, "Recovered#2");
            }
        }

        [Fact]
        public void WrongSecurityAnswerIsRefusedAndTheRightOneIsTaken()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                ToMethodSelection(app, IdNumber).Steps("set SecurityQuestionSelected true", "tap NextCommand", "set SecurityAnswer Rondebosch", "tap NextCommand")
                    .At("QuestionVerificationPage");
                Assert.Contains("does not match the answer", app.Phone.Log.Last());
                // After a wrong answer, the view model's profile still holds no answer.
                Assert.Null(app.ViewModel<QuestionVerificationViewModel>().CurrentUserProfile.PasswordAnswer);

                app.Steps("set SecurityAnswer zonnebloem primary", "tap NextCommand");
                SetNewPasswordAndSignIn(app, "Recovered#3");
            }
        }

        [Fact]
        public void AProfileWithoutAnAnswerTakesNoEmptyAnswer()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                // The profile is edited under the store's Sync lock, as each direct store edit in
                // these tests is. Only the second ID is changed, because it is the one submitted
                // below.
                lock (app.Server.Store.Sync)
                    app.Server.Store["profiles"].Single(p => (string)p["IDNumber"] == "9205120453085")["PasswordAnswer"] = null;
                // No answer is ever set, so the empty answer meets a null stored answer and is
                // refused.
                ToMethodSelection(app, "9205120453085").Steps("set SecurityQuestionSelected true", "tap NextCommand", "tap NextCommand")
                    .At("QuestionVerificationPage");
                Assert.Contains("does not match the answer", app.Phone.Log.Last());
            }
        }

        [Fact]
        public void IdWithNoProfileIsRefused()
        {
            using (var app = new AppSession(savedIdNumber: IdNumber))
            {
                // An ID without a profile keeps the flow on the ID page.
                ToMethodSelection(app, "9901015000086").At("ForgotPasswordIdPage");
                Assert.Contains("no My SYTERIA profile", app.Phone.Log.Last());
            }
        }
    }
}
