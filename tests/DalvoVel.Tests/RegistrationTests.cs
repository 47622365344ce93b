/*
 * Tests the voter registration lookups and the voting station search. The first test reads the
 * app's local SQLite file directly to see which ID onboarding saved. The others drive the
 * AmIRegistered pages and FindYourVotingStationPage through AppSession steps. FindVotingStation
 * starts a fresh session, skips onboarding and opens menu item 8, and Station checks that the
 * details page was reached before handing back its view model. Searches are made by address
 * suggestion, by station number, by a "lat,long" keyword and by the device location, and an
 * unknown number or a distant fix must leave the search page with the no-station alert.
 */
using System.IO;
using System.Linq;
using DalvoVel.Models;
using DalvoVel.ViewModels;
using DalvoVel.ViewModels.VoterRegistration;
using SQLite;
using Xunit;

namespace DalvoVel.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void OnboardingWithAnIdShowsTheRegistrationAndSavesTheId()
        {
            using (var app = new AppSession())
            {
                // A fresh session starts on onboarding, where an entered ID leads to
                // AmIRegisteredPage.
                app.Steps("set IDNumber 8001015009087", "tap ContinueCommand").At("AmIRegisteredPage");
                // Each check opens its own connection to the app's database file and disposes it
                // at once. The table must hold exactly one row, with the saved ID.
                using (var db = new SQLiteConnection(Path.Combine(app.DataFolder, "DalvoVel.db3")))
                    Assert.Equal(new[] { "8001015009087" }, db.Table<PersistentVoter>().Select(v => v.sIDNumber));

                // Going back and skipping leaves one row whose ID reads "0", so skipping replaces
                // the saved ID instead of adding a row.
                app.Steps("back", "tap SkipCommand").At("HomePage");
                using (var db = new SQLiteConnection(Path.Combine(app.DataFolder, "DalvoVel.db3")))
                    Assert.Equal(new[] { "0" }, db.Table<PersistentVoter>().Select(v => v.sIDNumber));
            }
        }

        [Fact]
        public void AmIRegisteredShowsTheVotingStationAndWardCouncillor()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                app.Steps("set SelectedMenuItem @MenuItems[2]", "tap NavigateCommand").At("VoterIDNumberPage");
                // An ID different from the saved one is looked up here, and the page shows that
                // ID's registration.
                var registered = app.Steps("set IDNumber 9205120453085", "tap ContinueCommand").At("AmIRegisteredPage").ViewModel<AmIRegisteredViewModel>();
                Assert.Equal("Braamfontein Recreation Centre", registered.VotingStationName);
                // The delimitation is three comma-joined parts: a number, the municipality and the
                // province.
                Assert.Equal("79800060, City of Johannesburg, Gauteng", registered.VotingStationDelimitation);
                Assert.Equal(("Bongani Khumalo", "African National Congress"), (registered.WardCouncillorName, registered.WardCouncillorAffiliation));
            }
        }

        [Fact]
        public void AnInvalidIdIsRefusedAndAnUnregisteredOneGoesToTheInvalidPage()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // This ID differs from the saved valid one only in its last digit. It is refused
                // as invalid, so the flow stays on the ID page.
                app.Steps("set SelectedMenuItem @MenuItems[2]", "tap NavigateCommand", "set IDNumber 8001015009086", "tap ContinueCommand").At("VoterIDNumberPage");
                Assert.Equal("Alert: Invalid ID Number: The ID number you have entered appears to be invalid. Please re-enter the ID number. [OK]", app.Phone.Log.Last());

                // This ID passes the format check but has no registration. Here it opens the
                // invalid page, while the home-address flow answers the same ID with an alert.
                var invalid = app.Steps("set IDNumber 0102285100081", "tap ContinueCommand").At("AmIRegisteredInvalidPage").ViewModel<AmIRegisteredInvalidViewModel>();
                Assert.Equal("Not registered", invalid.VoterStatus);
            }
        }

        static AppSession FindVotingStation()
        {
            var app = new AppSession();
            // There is no saved ID, so SkipCommand is tapped first. The caller owns and disposes
            // the session.
            return app.Steps("tap SkipCommand", "set SelectedMenuItem @MenuItems[8]", "tap NavigateCommand").At("FindYourVotingStationPage");
        }

        static VotingStationAddressDetailsViewModel Station(AppSession app) => app.At("VotingStationAddressDetailsPage").ViewModel<VotingStationAddressDetailsViewModel>();

        [Fact]
        public void FindVotingStationByAddressSuggestion()
        {
            using (var app = FindVotingStation())
            {
                // The first suggestion is both selected and passed to ItemSelectedCommand before
                // LoadLocationAddressCommand looks the address up.
                app.Steps("set SearchKeyword 1080 Burnett", "tap TextChangedCommand", "set SelectedPredictionItem @PredictionList[0]",
                    "tap ItemSelectedCommand @PredictionList[0]", "tap LoadLocationAddressCommand");
                var station = Station(app);
                Assert.Equal(("Hatfield Community Hall", "Burnett Street", "Hatfield", "Pretoria"),
                    (station.VotingStationName, station.VotingStationLocationStreet, station.VotingStationLocationSuburb, station.VotingStationLocationTown));
                Assert.Equal("79900082, City of Tshwane, Gauteng", station.Ward);
            }
        }

        [Fact]
        public void FindVotingStationByNumberOrPointAndAnUnknownNumberHasNone()
        {
            using (var app = FindVotingStation())
            {
                // An 8-digit keyword is loaded with no suggestion chosen, and the search finds the
                // station by that number.
                app.Steps("set SearchKeyword 97091016", "tap TextChangedCommand", "tap LoadLocationAddressCommand");
                Assert.Equal("Observatory Community Hall", Station(app).VotingStationName);

                // SearchAnother returns to the search page. A keyword of latitude and longitude
                // joined by a comma finds the station at that point.
                app.Steps("tap SearchAnother", "set SearchKeyword -26.19,28.03", "tap TextChangedCommand", "tap LoadLocationAddressCommand");
                Assert.Equal("Braamfontein Recreation Centre", Station(app).VotingStationName);

                // Assert.Contains scans the whole log, so the alert counts even if other lines
                // follow it.
                app.Steps("tap SearchAnother", "set SearchKeyword 12345678", "tap TextChangedCommand", "tap LoadLocationAddressCommand").At("FindYourVotingStationPage");
                Assert.Contains("Alert: Voting Station: There is no voting station in this area. Please search another area or refine your search. [Ok]", app.Phone.Log);
            }
        }

        // No location is stored yet: the station page takes the phone's fix itself; a fix far from every place has none.
        [Fact]
        public void FindVotingStationByTheDeviceLocation()
        {
            using (var app = FindVotingStation())
            {
                app.Steps("gps -26.19 28.03", "set UseCurrentLocation true", "tap LoadLocationAddressCommand");
                Assert.Equal("Braamfontein Recreation Centre", Station(app).VotingStationName);

                // For the second search, the switch is tapped after the new fix. A point far from
                // every place yields the alert and returns to the search page.
                app.Steps("tap SearchAnother", "gps -29.8587 31.0218", "set UseCurrentLocation true", "tap SwitchSelectedCommand", "tap LoadLocationAddressCommand")
                    .At("FindYourVotingStationPage");
                Assert.Contains("Alert: Voting Station: There is no voting station in this area. Please search another area or refine your search. [Ok]", app.Phone.Log);
            }
        }
    }
}
