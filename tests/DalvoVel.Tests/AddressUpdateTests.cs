/*
 * Drives the app through a signed-in voter's address change and checks both the details page and
 * the server's stored voters'-roll record afterwards. Each test opens its own session with
 * AtMyAddress and changes the address, either by search or by device location and a map tap. It
 * then reads the record for the one ID through StoredAddress. A move within the voting district is
 * stored directly. A move out of it passes the location change notice, where accept, reject and
 * cancel each leave a different status.
 */
using System.Linq;
using DalvoVel.ViewModels.Address;
using DalvoVel.ViewModels.VoterAddress;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalvoVel.Tests
{
    public class AddressUpdateTests
    {
        // Signs in the voter of the seed (VD 97090420, Cape Town) and opens the voters'-roll address.
        static AppSession AtMyAddress()
        {
            // The session has no saved ID, so the steps skip the onboarding and sign in with the
            // ID and password the seed holds. The caller owns the returned session and must
            // dispose it.
            var app = new AppSession();
            app.Steps("tap SkipCommand", "set SelectedMenuItem @MenuItems[1]", "tap NavigateCommand",
                "set IDNumber 8001015009087", "set Password Secret#2024", "tap SignInCommand", "tap AddressCommand");
            return app.At("VoterRollAddressDetailsPage");
        }

        static void SearchAndConfirm(AppSession app, string keyword)
        {
            // Always takes the first prediction for the keyword, both setting it and passing it to
            // ItemSelectedCommand. No page is checked at the end, so each caller asserts where the
            // flow stopped.
            app.Steps("tap ConfirmAddressCommand", $"set SearchKeyword {keyword}", "tap TextChangedCommand",
                "set SelectedPredictionItem @PredictionList[0]", "tap ItemSelectedCommand @PredictionList[0]",
                "tap LoadLocationAddressCommand", "tap SubmitCommand", "tap ConfirmCommand");
        }

        /// <summary>
        /// Single throws unless exactly one stored record carries the ID, so a change that added a
        /// second record instead of updating the first fails the test.
        /// </summary>
        static JToken StoredAddress(AppSession app) =>
            app.Stored("voterRollAddresses").Single(a => (string)a["sIDNumber"] == "8001015009087");

        [Fact]
        public void AnAddressInTheSameDistrictIsStoredAndShown()
        {
            using (var app = AtMyAddress())
            {
                Assert.Equal("Buitenkant street", app.ViewModel<VoterRollAddressDetailsViewModel>().VoterAddress.StreetName);

                SearchAndConfirm(app, "12 Long");

                var shown = app.At("VoterRollAddressDetailsPage").ViewModel<VoterRollAddressDetailsViewModel>().VoterAddress;
                Assert.Equal("12 Long Street", shown.FullStreetName);
                var stored = StoredAddress(app);
                // Same district: the street changes, while the stored district number stays the
                // seed's and the status is 1.
                Assert.Equal(("Long Street", 97090420L, 1), ((string)stored["sUrban_StreetName"], (long)stored["fklNADVDNumber"], (int)stored["fklOnlineAddressStatusId"]));
            }
        }

        [Fact]
        public void AMoveToAnotherDistrictFromTheDeviceLocationThenAMapTapIsStoredWhenTheNoticeIsAccepted()
        {
            using (var app = AtMyAddress())
            {
                // The GPS fix is set before the location switch is turned on, so loading the
                // location address resolves from it and gives the district checked next.
                app.Steps("tap ConfirmAddressCommand", "gps -26.1935 28.034", "set UseCurrentLocation true", "tap SwitchSelectedCommand",
                    "tap LoadLocationAddressCommand");
                Assert.Equal("32862358", app.At("LocationAddressSearchNonLevelPage").ViewModel<LocationAddressSearchNonLevelViewModel>().VDNumber);

                // A map tap replaces the GPS position, and the district number follows the tapped
                // point.
                app.Steps("maptap -33.9375 18.47");
                Assert.Equal("97091016", app.ViewModel<LocationAddressSearchNonLevelViewModel>().VDNumber);
                app.Steps("tap SubmitCommand",
                    "set StreetNumber 23", "set StreetName Lower Main Road", "set Surburb Observatory", "set Town Cape Town", "tap ConfirmCommand");

                // Leaving the district brings up the notice, and "yes" answers the confirmation
                // shown after accepting.
                app.At("LocationChangeNoticePage").Steps("tap AcceptCommand", "yes").At("VoterRollAddressDetailsPage");
                var stored = StoredAddress(app);
                Assert.Equal(("Lower Main Road", 97091016L, 3), ((string)stored["sUrban_StreetName"], (long)stored["fklNADVDNumber"], (int)stored["fklOnlineAddressStatusId"]));
            }
        }

        [Theory]
        [InlineData("RejectCommand", 4, false)]
        [InlineData("CancelCommand", 5, true)]
        public void ARejectedOrCancelledMoveLeavesTheStoredAddress(string command, int status, bool toFinalise)
        {
            using (var app = AtMyAddress())
            {
                SearchAndConfirm(app, "120 Jorissen");

                app.At("LocationChangeNoticePage").Steps($"tap {command}", "yes").At("VoterRollAddressDetailsPage");
                var stored = StoredAddress(app);
                // Reject (status 4) and cancel (status 5) both keep the original street and
                // district; only cancel sets IsSection12NotFinalized.
                Assert.Equal(("Buitenkant Street", 97090420L, status), ((string)stored["sUrban_StreetName"], (long)stored["fklNADVDNumber"], (int)stored["fklOnlineAddressStatusId"]));
                Assert.Equal(toFinalise, app.ViewModel<VoterRollAddressDetailsViewModel>().IsSection12NotFinalized);
            }
        }

        [Theory]
        [InlineData("RejectCommand")]
        [InlineData("CancelCommand")]
        public void ARejectOrCancelThatFailsStaysOnTheNotice(string command)
        {
            using (var app = AtMyAddress())
            {
                SearchAndConfirm(app, "120 Jorissen");

                app.At("LocationChangeNoticePage").Steps($"tap {command}");
                // The server is closed after the tap but before the confirming "yes", so the
                // update request itself fails and the app stays on the notice with the failure
                // logged.
                app.Server.Dispose();
                app.Steps("yes").At("LocationChangeNoticePage");
                Assert.Contains("Failed to update address", app.Phone.Log.Last());
            }
        }
    }
}
