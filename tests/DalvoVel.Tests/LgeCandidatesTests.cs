/*
 * Checks the local election candidate pages: which ballots show for a municipality and ward, and
 * which parties and candidates each ballot lists. OpenMunicipality takes a new user through the
 * menu to the first electoral event. It picks the province and municipality by name, reading each
 * list only after the step before it has filled it. A session with a saved registered ID opens
 * that voter's ballots directly instead.
 */
using System.Linq;
using DalvoVel.ViewModels.ElectionCandidates;
using Xunit;

namespace DalvoVel.Tests
{
    public class LgeCandidatesTests
    {
        // LGE 2021, Western Cape, then the municipality named.
        static LGECandidatesViewModel OpenMunicipality(AppSession app, string municipality)
        {
            app.Steps("tap SkipCommand", "set SelectedMenuItem @MenuItems[4]", "tap NavigateCommand", "tap LoadLGECandidatesCommand",
                "set SelectedElectoralEvent @ElectoralEventList[0]").At("LGECandidatesPage");
            var lge = app.ViewModel<LGECandidatesViewModel>();
            app.Steps($"set SelectedProvince @ProvinceList[{lge.ProvinceList.ToList().FindIndex(p => p.Province == "Western Cape")}]");
            app.Steps($"set SelectedMunicipality @MunicipalityList[{lge.MunicipalityList.ToList().FindIndex(m => m.Municipality == municipality)}]");
            return lge;
        }

        [Fact]
        public void LocalMunicipalityWardShowsItsThreeBallotsAndAPartyItsCandidatesInListOrder()
        {
            using (var app = new AppSession())
            {
                var lge = OpenMunicipality(app, "Stellenbosch");
                // Picking a ward makes all three ballots visible for this municipality.
                app.Steps("set SelectedWard @WardList[0]");
                Assert.Equal("PR Ballot - Stellenbosch (WC024)", lge.DisplayMunicipality);
                Assert.Equal("DC 40% Ballot - Cape Winelands (DC2)", lge.DisplayDistrict);
                Assert.True(lge.IsMunicipalVisible && lge.IsDistrictVisible && lge.IsWardVisible);

                app.Steps("tap GetLGEBallotWard").At("LGEBallotWardPartyListPage");
                Assert.Equal(new[] { "Mzukisi Tyali", "Elsabe Louw", "Gerrit Rossouw" },
                    app.ViewModel<LGEBallotWardPartyListViewModel>().WardBallotPartyList.Select(p => p.CandidateName));

                // "back" returns to the candidates page before the next ballot opens. The party is
                // found by abbreviation, not by position.
                app.Steps("back", "tap GetLGEBallotMunicipality").At("LGEBallotMunicipalityPartyListPage");
                var da = app.ViewModel<LGEBallotMunicipalityPartyListViewModel>().MunicipalityBallotPartyList.ToList().FindIndex(p => p.PartyAbbr == "DA");
                app.Steps($"tap PartyItemSelectedCommand @MunicipalityBallotPartyList[{da}]").At("LGEMunicipalPartyCandidatePage");
                // Candidates come in list order, checked by number and by surname together.
                Assert.Equal(new[] { 1, 2 }, app.ViewModel<LGEMunicipalPartyCandidateViewModel>().PartyCandidateList.Select(c => c.ListOrderNo));
                Assert.Equal(new[] { "Visagie", "Malan" }, app.ViewModel<LGEMunicipalPartyCandidateViewModel>().PartyCandidateList.Select(c => c.Surname));

                // the district council's own list (Cape Winelands), not Stellenbosch's
                app.Steps("back", "back", "tap GetLGEBallotDistrict").At("LGEBallotDistrictPartyListPage");
                // The index is looked up again because the district ballot's party list is a
                // separate list.
                da = app.ViewModel<LGEBallotDistrictPartyListViewModel>().DistrictBallotPartyList.ToList().FindIndex(p => p.PartyAbbr == "DA");
                app.Steps($"tap PartyItemSelectedCommand @DistrictBallotPartyList[{da}]").At("LGEDistrictPartyCandidatePage");
                Assert.Equal(new[] { "Adams", "Botha" }, app.ViewModel<LGEDistrictPartyCandidateViewModel>().PartyCandidateList.Select(c => c.Surname));
            }
        }

        [Fact]
        public void MetroWithoutAWardChosenHasNoWardBallotAndNoDistrictBallot()
        {
            using (var app = new AppSession())
            {
                var lge = OpenMunicipality(app, "City of Cape Town");
                Assert.Equal("PR Ballot - City of Cape Town (CPT)", lge.DisplayMunicipality);
                Assert.True(lge.IsMunicipalVisible);
                // With no ward chosen, only the PR ballot shows, and this municipality gets no
                // district ballot.
                Assert.False(lge.IsWardVisible);
                Assert.False(lge.IsDistrictVisible);
            }
        }

        [Fact]
        public void SavedRegisteredIdShowsTheVotersBallotsAndEachOpensItsPartyList()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // With the saved ID, the same menu item opens the voter's ballots, with no event,
                // province or municipality to choose.
                app.Steps("set SelectedMenuItem @MenuItems[4]", "tap NavigateCommand").At("ViewBallotsByIDPage");
                var ballots = app.ViewModel<ViewBallotsByIDViewModel>();
                Assert.Equal("PR Ballot - City of Cape Town (CPT)", ballots.DisplayMunicipality);
                // The voter's municipality is the one opened in the test above, so again there is
                // no district ballot.
                Assert.True(ballots.IsMunicipalVisible && ballots.IsWardVisible);
                Assert.False(ballots.IsDistrictVisible);

                app.Steps("tap GetLGEBallotWard").At("LGEBallotWardPartyListPage");
                Assert.Contains("Thandiwe Mokoena", app.ViewModel<LGEBallotWardPartyListViewModel>().WardBallotPartyList.Select(p => p.CandidateName));

                app.Steps("back", "tap GetLGEBallotMunicipality").At("LGEBallotMunicipalityPartyListPage");
                // The party list is compared with the stored PR ballot for municipality 191 as a
                // set of IDs. Both sides are sorted, because order is not checked.
                var seeded = app.Stored("lgeBallots").Single(b => (string)b["Ballot"] == "PR" && (int)b["MunicipalityID"] == 191)["PartyIDs"].Select(p => (int)p);
                Assert.Equal(seeded.OrderBy(id => id), app.ViewModel<LGEBallotMunicipalityPartyListViewModel>().MunicipalityBallotPartyList.Select(p => p.PartyID).OrderBy(id => id));

                // the national and provincial election's lists: the national ballot, and the voter's province's (Western Cape)
                app.Steps("back", "tap GetNationalBallotList").At("NPEBallotNationalPartyListPage");
                // These lists are compared without sorting, so they must appear in the order
                // SeededParties returns.
                Assert.Equal(NpeCandidatesTests.SeededParties(app, 0), app.ViewModel<NPEBallotNationalPartyListViewModel>().NationalBallotPartyList.Select(p => p.Name));
                app.Steps("back", "tap GetNPEProvincialList").At("NPEBallotProvincialPartyListPage");
                Assert.Equal(NpeCandidatesTests.SeededParties(app, 9), app.ViewModel<NPEBallotProvincialPartyListViewModel>().ProvincialBallotPartyList.Select(p => p.Name));
            }
        }
    }
}
