/*
 * Opens the election results pages and checks that each view model's ReportHtml is a results
 * address on the test server. It then fetches the national page with HttpClient to check its
 * heading and one party row.
 */
using System.Net.Http;
using DalvoVel.ViewModels.ElectionResults;
using Xunit;

namespace DalvoVel.Tests
{
    public class ResultsTests
    {
        [Fact]
        public void ResultsPagesShowTheNationalAndTheLocalResultsAddresses()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                app.Steps("set SelectedMenuItem @MenuItems[5]", "tap NavigateCommand").At("ElectionResultsPage");
                app.Steps("tap LoadNPEResultsCommand").At("NPEResultsPage");
                Assert.Equal(app.Server.BaseUrl + "results/npe", app.ViewModel<NPEResultsViewModel>().ReportHtml);
                // 3505735 of the national ballot's 12883547 seeded votes
                var page = new HttpClient().GetStringAsync(app.ViewModel<NPEResultsViewModel>().ReportHtml).Result;
                // The expected share traces as 3505735 / 12883547 ≈ 0.27211, which shows with two
                // decimals as 27.21%.
                Assert.Contains("<h1>2024 National and Provincial Elections</h1>", page);
                Assert.Contains("<tr><td>Democratic Alliance</td><td>3505735</td><td>27.21%</td></tr>", page);
                // Going back returns to the results menu, whose LGE command opens the local
                // results page with its own address.
                app.Steps("back", "tap LoadLGEResultsCommand").At("LGEResultsPage");
                Assert.Equal(app.Server.BaseUrl + "results/lge", app.ViewModel<LGEResultsViewModel>().ReportHtml);
            }
        }
    }
}
