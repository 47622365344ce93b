/*
 * Checks the national and provincial candidate pages against the seeded server store.
 * OpenNpeCandidates walks from onboarding to the NPE candidates page with the first electoral
 * event chosen. SeededParties rebuilds from the store the party names a ballot should list, so the
 * expected lists follow the seed data instead of being written out. Parties are then picked by
 * abbreviation, not by position, before their candidate lists are checked.
 */
using System.Linq;
using DalvoVel.ViewModels.ElectionCandidates;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalvoVel.Tests
{
    public class NpeCandidatesTests
    {
        static AppSession OpenNpeCandidates(AppSession app) =>
            app.Steps("tap SkipCommand", "set SelectedMenuItem @MenuItems[4]", "tap NavigateCommand", "tap LoadNPECandidatesCommand",
                "set SelectedNationalElectoralEventID @ElectoralEventList[0]").At("NPECandidatesPage");

        /// <summary>
        /// Finds the single ballot for electoral event 1001 and the given province, where 0 is used
        /// for the national ballot. It maps each of the ballot's party IDs to that party's name and
        /// sorts the names. Single throws when no record or more than one matches, so a missing or
        /// duplicated seed fails the test here.
        /// </summary>
        internal static string[] SeededParties(AppSession app, int provinceId)
        {
            var ballot = app.Stored("npeBallots").Single(b => (int)b["ElectoralEventID"] == 1001 && (int)b["ProvinceID"] == provinceId);
            return ballot["PartyIDs"].Values<int>()
                .Select(id => (string)app.Stored("npeParties").Single(p => (int)p["ID"] == id)["Name"]).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void NationalAndProvincialBallotsShowTheirPartiesAndAPartyItsCandidatesInListOrder()
        {
            using (var app = new AppSession())
            {
                OpenNpeCandidates(app).Steps("tap GetNPENationalBallot").At("NPEBallotNationalPartyListPage");
                // Assert.Equal compares the sequences in order, so the page must list the parties
                // sorted by name, as SeededParties does.
                Assert.Equal(SeededParties(app, 0), app.ViewModel<NPEBallotNationalPartyListViewModel>().NationalBallotPartyList.Select(p => p.Name));

                // ProvinceList[8] is checked against province ID 9 in SeededParties, so the list
                // index and the ID differ by one.
                app.Steps("back", "set SelectedProvince @ProvinceList[8]", "tap GetNPEProvincialBallot").At("NPEBallotProvincialPartyListPage");
                var parties = app.ViewModel<NPEBallotProvincialPartyListViewModel>().ProvincialBallotPartyList;
                Assert.Equal(SeededParties(app, 9), parties.Select(p => p.Name));

                // FindIndex gives the party's position in the shown list, and the
                // @ProvincialBallotPartyList[n] step refers to that position, so a change in list
                // order cannot pick the wrong party.
                var da = parties.ToList().FindIndex(p => p.PartyAbbr == "DA");
                app.Steps($"tap PartyItemSelectedCommand @ProvincialBallotPartyList[{da}]").At("NPEProvincialPartyCandidatePage");
                // The expected surnames are not sorted; they follow the list order the page keeps.
                Assert.Equal(new[] { "Jordaan", "Mbeki", "Hendricks" },
                    app.ViewModel<NPEProvincialPartyCandidateViewModel>().PartyCandidateList.Select(c => c.Surname));
            }
        }

        [Fact]
        public void NationalCandidatesAreSplitIntoTheNationalListAndTheRegionalLists()
        {
            using (var app = new AppSession())
            {
                OpenNpeCandidates(app).Steps("tap GetNPENationalBallot");
                var anc = app.ViewModel<NPEBallotNationalPartyListViewModel>().NationalBallotPartyList.ToList().FindIndex(p => p.PartyAbbr == "ANC");
                app.Steps($"tap PartyItemSelectedCommand @NationalBallotPartyList[{anc}]").At("NPENationalPartyCandidatePage");

                var groups = app.ViewModel<NPENationalPartyCandidateViewModel>().NPENationalCandidateList;
                // The national list comes first and the regional lists follow, one group per
                // province heading.
                Assert.Equal(new[] { "National List", "Regional List - Gauteng", "Regional List - Western Cape" }, groups.Select(g => g.Province));
                Assert.Equal(new[] { "Mokoena", "Dlamini", "Nkosi" }, groups[0].Select(c => c.Surname));
                // Every candidate in the second group, the one headed Gauteng, carries ProvinceID
                // 3.
                Assert.All(groups[1], c => Assert.Equal(3, c.ProvinceID));
                Assert.Equal(new[] { "Qwabe" }, groups[2].Select(c => c.Surname));
            }
        }
    }
}
