/*
 * Tests special vote applications and status lookups against the events held in the server store.
 * AtReasonsOrStatus builds a session with a saved ID and moves event 1101's capture window and
 * election dates relative to today. It lets a test change the event further through withEvent,
 * then walks from the special votes tile through the chosen option and event to the ID entry. The
 * apply tests continue through the station visit or home visit details to the results page and
 * then read the stored application. The status tests land on the results page for a single
 * application or on a selection list for several, and the last test empties the events list to
 * reach the notice page.
 */
using System;
using System.Linq;
using DalvoVel.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalvoVel.Tests
{
    public class SpecialVotesTests
    {
        // From Home: the special votes tile, Apply or View status, the 2029 national and provincial elections (EEID 1101), the ID.
        static AppSession AtReasonsOrStatus(string option, string idNumber, Action<JToken> withEvent = null)
        {
            // Every store edit here happens inside the Sync lock and before the first step, so the
            // landing page later reads event 1101 with the shifted dates and any withEvent
            // changes.
            var app = new AppSession(savedIdNumber: "8001015009087");
            lock (app.Server.Store.Sync)
            {
                // applications open now, the election a month away, whatever today is
                var npeEvent = app.Server.Store["specialVoteEvents"].Single(e => (int)e["EEID"] == 1101);
                (npeEvent["PWCaptureStartDate"], npeEvent["PWCaptureEndDate"]) = (DateTime.Today.AddDays(-7), DateTime.Today.AddDays(7));
                (npeEvent["dtStartDate"], npeEvent["dtEndDate"]) = (DateTime.Today.AddDays(30), DateTime.Today.AddDays(32));
                // withEvent runs after the dates are set, so it can override them or change any
                // other field of the event.
                withEvent?.Invoke(npeEvent);
            }
            // The option is the name of the landing command to tap; these tests use
            // ApplyForSpecialVotesCommand or ViewSpecialVotesStatusCommand.
            app.Steps("tap SpecialVotesCommand", "tap NextCommand", $"tap {option}");
            var landing = app.ViewModel<SpecialVotesLandingPageViewModel>();
            // The event is picked by EEID, not by position, so the order of EventsList does not
            // matter.
            var npe = landing.EventsList.ToList().FindIndex(e => e.EEID == 1101);
            app.Steps($"set SelectedEvent @EventsList[{npe}]");
            // Only the apply path checks the note, which depends on the capture window set above.
            if (option == "ApplyForSpecialVotesCommand")
                Assert.Equal("Applications open", landing.DateNote);
            // No At follows because the page reached depends on the option and the ID, so each
            // test checks it.
            return app.Steps("tap NextCommand", $"set IDNumber {idNumber}", "tap NextCommand");
        }

        /// <summary>
        /// Single fails the test unless exactly one application for the ID is stored.
        /// </summary>
        static JToken StoredApplication(AppSession app, string idNumber) =>
            app.Stored("specialVoteApplications").Single(a => (string)a["sIDNumber"] == idNumber);

        [Fact]
        public void StationVisitApplicationIsStoredAndItsStatusShown()
        {
            using (var app = AtReasonsOrStatus("ApplyForSpecialVotesCommand", "8001015009087"))
            {
                // Do returns the outcome of a single step. Before a reason is chosen, the Next
                // command reports that it is disabled.
                Assert.Equal("NextCommand is disabled", app.At("SpecialVotesReasonsPage").Phone.Do("tap NextCommand"));
                app.Steps("set SelectedReason @ReasonsList[2]", "tap NextCommand").At("StationVisitAvailabilityPage");
                Assert.Equal("29 May 2029 (Tuesday)", app.ViewModel<StationVisitAvailabilityPageViewModel>().Date1);
                // The route goes No, back, back, then Next again without choosing a reason, and it
                // still reaches the availability page, so the chosen reason survives the round
                // trip.
                app.Steps("tap NoCommand").At("HomeVisitDeclinedPage").Steps("back").At("StationVisitAvailabilityPage")
                    .Steps("back").At("SpecialVotesReasonsPage").Steps("tap NextCommand").At("StationVisitAvailabilityPage");

                // Yes keeps the station visit route. The contact number entered here is the
                // sMobileNumber checked in the stored record.
                app.Steps("tap YesCommand", "set ContactNumber 0821234567", "tap NextCommand", "tap SubmitCommand").At("SpecialVotesResultsPage");
                var results = app.ViewModel<SpecialVotesResultsPageViewModel>();
                Assert.Equal(("Pending", "Station Visit", "29 May 2029 (Tuesday)"), (results.ApplicationStatus, results.ApplicationTypeValue, results.FormattedDate));
                var stored = StoredApplication(app, "8001015009087");
                // The stored fields are compared as one tuple, so a single assert reports all
                // four.
                Assert.Equal((2, 11013, 11, "0821234567"), ((int)stored["ApplicationTypeID"], (int)stored["SpecialVotesDateID"], (int)stored["ApplicationReasonID"], (string)stored["sMobileNumber"]));
            }
        }

        [Fact]
        public void AnApplicationForAnIdNotOnTheRollIsRefused()
        {
            using (var app = AtReasonsOrStatus("ApplyForSpecialVotesCommand", "7509101234089"))
            {
                // The same station visit route is taken for an ID that is not on the roll. The
                // submit fails and the flow stays on DeclarationPage.
                app.Steps("set SelectedReason @ReasonsList[2]", "tap NextCommand", "tap YesCommand", "set ContactNumber 0821234567", "tap NextCommand", "tap SubmitCommand")
                    .At("DeclarationPage");
                // The alert is found anywhere in the log by its opening words, and the store must
                // then hold no record for the ID.
                Assert.Contains(app.Phone.Log, line => line.StartsWith("Alert: An error occurred"));
                Assert.DoesNotContain(app.Stored("specialVoteApplications"), a => (string)a["sIDNumber"] == "7509101234089");
            }
        }

        [Fact]
        public void HomeVisitApplicationStoresTheFoundAddressAndTheHomeVisitDates()
        {
            using (var app = AtReasonsOrStatus("ApplyForSpecialVotesCommand", "8001015009087"))
            {
                // Reason 0 leads to the home visit route: an e-mail, an address search by
                // suggestion, and a confirm page before the submit.
                app.Steps("set SelectedReason @ReasonsList[0]", "tap NextCommand", "set Email voter@example.africa", "tap NextCommand")
                    .At("HomeVisitAddressSearchPage")
                    .Steps("set SearchKeyword 12 Long Street", "tap TextChangedCommand", "set SelectedPredictionItem @PredictionList[0]",
                        "tap ItemSelectedCommand @PredictionList[0]", "tap LoadLocationAddressCommand")
                    .At("ConfirmHomeVisitAddressPage").Steps("tap ConfirmCommand", "tap SubmitCommand").At("SpecialVotesResultsPage");

                var results = app.ViewModel<SpecialVotesResultsPageViewModel>();
                // For a home visit the date shows both seeded visit days joined by OR, where a
                // station visit shows a single day.
                Assert.Equal(("Home Visit", "28 OR 29 May 2029 (Tuesday)"), (results.ApplicationTypeValue, results.FormattedDate));
                var stored = StoredApplication(app, "8001015009087");
                var address = stored["SpecialVotesApplicationAddress"];
                Assert.Equal((1, 11011, 97090420, "Long Street"), ((int)stored["ApplicationTypeID"], (int)stored["SpecialVotesDateID"], (int)stored["VDNumber"], (string)address["sStreetName"]));
                // The coordinates are rounded to two decimals, so a stored latitude such as
                // -33.9213 still compares as -33.92.
                Assert.Equal((-33.92, 18.42), (System.Math.Round((double)address["fLatitude"], 2), System.Math.Round((double)address["fLongitude"], 2)));
            }
        }

        [Fact]
        public void HomeVisitFromTheDeviceLocationIsStoredAndVotingDayFollowsTheMonthsLastVisit()
        {
            // home visits on the last two days of May: voting day is the 1st of June
            using (var app = AtReasonsOrStatus("ApplyForSpecialVotesCommand", "8001015009087", npeEvent =>
            {
                // Only the display strings of the first two visit dates change. AtReasonsOrStatus
                // applies them inside the store lock before the app reads the event.
                npeEvent["SpecialVoteDates"][0]["dtSpecialVotesDate"] = "30 May 2029 (Wednesday)";
                npeEvent["SpecialVoteDates"][1]["dtSpecialVotesDate"] = "31 May 2029 (Thursday)";
            }))
            {
                // A keyword is typed, but the device fix is switched on before loading, so the
                // address comes from the fix and not from a suggestion.
                app.Steps("set SelectedReason @ReasonsList[0]", "tap NextCommand", "set Email voter@example.org", "tap NextCommand",
                        "set SearchKeyword 12 Long Street", "tap TextChangedCommand", "gps -33.921 18.42", "set UseCurrentLocation true",
                        "tap SwitchSelectedCommand", "tap LoadLocationAddressCommand")
                    .At("ConfirmHomeVisitAddressPage").Steps("tap ConfirmCommand", "tap SubmitCommand").At("SpecialVotesResultsPage");

                Assert.Contains("on the 1st of June 2029", app.ViewModel<SpecialVotesResultsPageViewModel>().Note);
                var stored = StoredApplication(app, "8001015009087");
                // The fix finds the same district as the suggestion search, and
                // bAddressCaptureManual stays false because the address came from the fix.
                Assert.Equal((97090420, false), ((int)stored["VDNumber"], (bool)stored["bAddressCaptureManual"]));
            }
        }

        [Fact]
        public void HomeVisitAddressNotFoundForANationalElectionTakesTheChosenMunicipality()
        {
            using (var app = AtReasonsOrStatus("ApplyForSpecialVotesCommand", "8001015009087"))
            {
                app.Steps("set SelectedReason @ReasonsList[0]", "tap NextCommand", "set Email voter@example.org", "tap NextCommand",
                        "set SearchKeyword 7 Nowhere Lane", "tap TextChangedCommand", "tap LoadLocationAddressCommand", "yes")
                    .At("ProvinceAndMunicipalitySelectionPage")
                    .Steps("set SelectedProvince @ProvinceList[8]", "set SelectedMunicipality @MunicipalityList[0]", "tap NextCommand",
                        "set Surburb Woodstock", "set Town Cape Town", "tap ConfirmCommand", "tap SubmitCommand")
                    .At("SpecialVotesResultsPage");

                var stored = StoredApplication(app, "8001015009087");
                // ProvinceList[8] stores ProvinceID 9, as in the candidate tests. The manual entry
                // sets bAddressCaptureManual and keeps the typed suburb.
                Assert.Equal((9, 191, true, "Woodstock"), ((int)stored["ProvinceID"], (int)stored["MunicipalityID"], (bool)stored["bAddressCaptureManual"], (string)stored["SpecialVotesApplicationAddress"]["sSuburb"]));
            }
        }

        [Fact]
        public void StatusOfTheOnlyApplicationIsShown()
        {
            // This ID has one stored application, so no selection list comes first.
            using (var app = AtReasonsOrStatus("ViewSpecialVotesStatusCommand", "8803150124088"))
            {
                var results = app.At("SpecialVotesResultsPage").ViewModel<SpecialVotesResultsPageViewModel>();
                Assert.Equal("National and Provincial Elections Approved", results.ApplicationStatus);
                Assert.StartsWith("Observatory Community Hall", results.FormattedAddress);
            }
        }

        [Fact]
        public void SeveralApplicationsAreListedAndNoneGetsTheMessage()
        {
            using (var app = AtReasonsOrStatus("ViewSpecialVotesStatusCommand", "9205120453085"))
            {
                var list = app.At("ViewStatusEventSelectionPage").ViewModel<ViewStatusEventSelectionPageViewModel>().SpecialVotesStatusList;
                // The list holds the applications in the order asserted, and opening the second
                // one shows its own status.
                Assert.Equal(new[] { "Pending", "Declined" }, list.Select(s => s.ApplicationStatus));
                app.Steps("tap ItemSelectedCommand @SpecialVotesStatusList[1]").At("SpecialVotesResultsPage");
                Assert.Equal("Declined", app.ViewModel<SpecialVotesResultsPageViewModel>().ApplicationStatus);

                // Two backs return to the ID page, where an ID with no application stays with an
                // alert.
                app.Steps("back", "back", "set IDNumber 7509101234089", "tap NextCommand").At("SpecialVotesIDPage");
                Assert.Contains(app.Phone.Log, line => line.StartsWith("Alert: No special vote application"));
            }
        }

        [Fact]
        public void NoUpcomingSpecialVoteShowsTheNotice()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // With the events list emptied under the lock, the tile opens the notice page
                // instead of the landing page.
                lock (app.Server.Store.Sync) app.Server.Store["specialVoteEvents"].Clear();
                app.Steps("tap SpecialVotesCommand").At("NoEventOrCaptureAvailablePage");
                Assert.StartsWith("There is no upcoming election with special votes", app.ViewModel<NoEventOrCaptureAvailableViewModel>().Message);
            }
        }
    }
}
