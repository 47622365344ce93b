/*
 * Walks a new user from the menu to the by-election chooser. It checks which ballots show for a
 * municipality and what the party and candidate pages list. OpenMunicipality picks the first
 * electoral event of each kind and then the province and municipality by name.
 */
using System.Linq;
using DalvoVel.ViewModels;
using DalvoVel.ViewModels.ElectionCandidates;
using Xunit;

namespace DalvoVel.Tests
{
    public class ByElectionsTests
    {
        // By-elections of 15 March 2023 (under LGE 2021), then the province and municipality named.
        static ByElectionsViewModel OpenMunicipality(AppSession app, string province, string municipality)
        {
            app.Steps("tap SkipCommand", "set SelectedMenuItem @MenuItems[4]", "tap NavigateCommand", "tap LoadByElectionsCommand",
                "set SelectedLocalElectoralEventID @ElectoralEventList[0]", "set SelectedByElectionElectoralEventID @ByElectionselectoralEventList[0]").At("ByElectionsPage");
            var byElections = app.ViewModel<ByElectionsViewModel>();
            // Indexes are looked up by name, so the steps don't depend on list order.
            // MunicipalityList is read only after the province step, from the list as it stands
            // then.
            app.Steps($"set SelectedProvince @ProvinceList[{byElections.ProvinceList.ToList().FindIndex(p => p.Province == province)}]");
            app.Steps($"set SelectedMunicipality @MunicipalityList[{byElections.MunicipalityList.ToList().FindIndex(m => m.Municipality == municipality)}]");
            return byElections;
        }

        [Fact]
        public void PlaceWithAPRByElectionShowsItsBallotAndAPartyItsCandidates()
        {
            using (var app = new AppSession())
            {
                var byElections = OpenMunicipality(app, "Western Cape", "Drakenstein");
                Assert.Equal("MC PR Ballot: Drakenstein", byElections.DisplayMunicipality);
                Assert.True(byElections.IsMunicipalVisible);
                Assert.False(byElections.IsDistrictVisible);

                // Only the municipal PR ballot is visible for this place, so its party ballot
                // opens. The parties must come in the asserted order.
                app.Steps("tap GetByElectionsPartyBallot").At("ByElectionsPRPartyPage");
                var parties = app.ViewModel<ByElectionsPRPartyPageViewModel>().PRByElectionsBallotPartyList.ToList();
                Assert.Equal(new[] { "ANC", "DA", "FF PLUS", "PA" }, parties.Select(p => p.PartyAbbr));

                app.Steps($"tap PartyItemSelectedCommand @PRByElectionsBallotPartyList[{parties.FindIndex(p => p.PartyAbbr == "DA")}]").At("ByElectionsPRPartyCandidatesPage");
                Assert.Equal(new[] { "Stephan Rabie", "Elma Rabie" }, app.ViewModel<ByElectionsPRPartyCandidatesPageViewModel>().PartyCandidateList.Select(c => c.CandidateName));
            }
        }

        [Fact]
        public void PlaceWithoutAByElectionShowsNoBallotAndNoError()
        {
            using (var app = new AppSession())
            {
                var byElections = OpenMunicipality(app, "Gauteng", "City of Tshwane");
                app.Steps("set SelectedWard @WardList[0]");
                // With no by-election here, no ballot flag is set. The empty result must not log a
                // tracked error either.
                Assert.False(byElections.IsMunicipalVisible || byElections.IsDistrictVisible || byElections.IsWardVisible);
                Assert.DoesNotContain(app.Phone.Log, entry => entry.StartsWith("Error tracked"));
            }
        }
    }
}
