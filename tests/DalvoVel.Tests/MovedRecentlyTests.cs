/*
 * Drives the check-home-address flow end to end through an AppSession, using text steps such as
 * "set", "tap" and "gps" and checking each page reached with At. A session built without a saved
 * ID taps SkipCommand before opening menu item 3, while one built with a saved ID goes straight to
 * the menu. The tests cover an address looked up in another district, a device location in the
 * same district, and two kinds of refused ID, whose alerts are read from the end of the phone log.
 */
using System.Linq;
using DalvoVel.ViewModels.CheckHomeAddress;
using Xunit;

namespace DalvoVel.Tests
{
    public class MovedRecentlyTests
    {
        /// <summary>
        /// Each call makes a new session, which the caller owns and disposes through using.
        /// </summary>
        static AppSession AccessPage()
        {
            var app = new AppSession();
            return app.Steps("tap SkipCommand", "set SelectedMenuItem @MenuItems[3]", "tap NavigateCommand").At("CheckHomeAddressAccessPage");
        }

        [Fact]
        public void AnAddressInAnotherDistrictShowsItsStationThenSignIn()
        {
            using (var app = AccessPage())
            {
                app.Steps("set IDNumber 8001015009087", "tap ContinueCommand").At("CheckHomeAddressLocationPage");
                // The keyword fills PredictionList, and the first suggestion is both selected and
                // passed to ItemSelectedCommand before the address is loaded.
                app.Steps("set SearchKeyword Lower Main", "tap TextChangedCommand", "set SelectedPredictionItem @PredictionList[0]",
                    "tap ItemSelectedCommand @PredictionList[0]", "tap LoadLocationAddressCommand");
                var other = app.At("CheckHomeAddressDetailsINonPage").ViewModel<CheckHomeAddressDetailsNonViewModel>();
                Assert.Equal("Cape Town City Hall", other.VotingStationName);
                // The view model carries two stations: VotingStationName, and the GIS name and
                // street found for the entered address.
                Assert.Equal(("Observatory Community Hall", "Station Road"), (other.GISVotingStationName, other.GISStreet));
                app.Steps("tap ConfirmAddressCommand").At("LoginPage");
            }
        }

        [Fact]
        public void ASavedVoterAtHomeInTheSameDistrictSeesTheirStation()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // No SkipCommand is tapped because the session starts with a saved ID. The gps fix
                // is given before current location is switched on and applied.
                app.Steps("set SelectedMenuItem @MenuItems[3]", "tap NavigateCommand", "gps -33.921 18.42",
                    "set UseCurrentLocation true", "tap SwitchSelectedCommand", "tap LoadLocationAddressCommand");
                var same = app.At("CheckHomeAddressDetailsPage").ViewModel<CheckHomeAddressDetailsViewModel>();
                Assert.Equal(("8001015009087", "Cape Town City Hall"), (same.IDNumber, same.VotingStationName));
            }
        }

        [Fact]
        public void AVoterWhoIsNotRegisteredIsRefused()
        {
            using (var app = AccessPage())
            {
                app.Steps("set IDNumber 0102285100081", "tap ContinueCommand").At("CheckHomeAddressAccessPage");
                // The flow stays on the access page in both cases, so only the alert text, with
                // its button, tells the two refusals apart.
                Assert.Equal("Alert: Voter status: We could not find a voter registration in a voting district for this ID number. [OK]", app.Phone.Log.Last());

                app.Steps("set IDNumber 7509101234089", "tap ContinueCommand").At("CheckHomeAddressAccessPage");
                Assert.Equal("Alert: Invalid Voter: Not registered: your registration was not accepted [OK]", app.Phone.Log.Last());
            }
        }
    }
}
