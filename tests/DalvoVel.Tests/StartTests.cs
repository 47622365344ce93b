/*
 * Each test builds an AppSession with chosen start conditions, such as a saved ID number, server
 * maintenance or no network. It then checks which page startup reaches with At and drives later
 * actions through Steps strings. The At and Steps calls chain, so one line can act and then check
 * the resulting page.
 */
using System.Linq;
using DalvoVel.ViewModels;
using Xunit;

namespace DalvoVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void SavedVoterStartsAtHomeWithTheLatestMediaReleases()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                app.At("HomePage");
                var home = app.ViewModel<HomePageViewModel>();
                // Both ID lists are sorted before comparing, so the order of the home news list
                // does not matter; stored IDs are cast to string and view model IDs are turned
                // into strings so the two compare as equals.
                var seeded = app.Stored("news").Select(n => (string)n["ID"]).OrderBy(id => id);
                Assert.Equal(seeded, home.NewsList.Select(n => n.ID.ToString()).OrderBy(id => id));
            }
        }

        [Fact]
        public void NewUserIsOnboardedAndSkipGoesHome()
        {
            using (var app = new AppSession())
            {
                app.At("OnBoardingCarouselPage").Steps("tap SkipCommand").At("HomePage");
            }
        }

        [Fact]
        public void ServerInMaintenanceShowsTheNoticeAndRetryStartsAgain()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087", maintenance: true))
            {
                app.At("MaintenancePage");
                Assert.True(app.ViewModel<MaintenanceViewModel>().IsPerceivedMaintenance);
                // Maintenance is turned off before the retry; otherwise the retry would land on
                // the maintenance page again instead of HomePage.
                app.Server.Maintenance = false;
                app.Steps("tap RetryCommand").At("HomePage");
            }
        }

        [Fact]
        public void AnyOtherSignInFailureShowsTheConnectionProblem()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087", maintenance: true))
            {
                // Disposing the server makes the retry fail for a reason other than maintenance,
                // so the app stays on MaintenancePage with IsPerceivedMaintenance false.
                app.Server.Dispose();
                app.Steps("tap RetryCommand").At("MaintenancePage");
                Assert.False(app.ViewModel<MaintenanceViewModel>().IsPerceivedMaintenance);
            }
        }

        [Fact]
        public void NoNetworkShowsConnectionProblemUntilTheNetworkIsBack()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087", network: false))
            {
                app.At("LandingPage");
                Assert.False(app.ViewModel<LandingViewModel>().ConnectionEstablished);
                app.Steps("network on").At("HomePage");
            }
        }

        [Fact]
        public void MenuOpensItsPages()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // Index 5 of MenuItems is expected to open ElectionResultsPage and index 0
                // HomePage, so reordering the menu breaks this test.
                app.Steps("set SelectedMenuItem @MenuItems[5]", "tap NavigateCommand").At("ElectionResultsPage");
                app.Steps("set SelectedMenuItem @MenuItems[0]", "tap NavigateCommand").At("HomePage");
            }
        }
    }
}
