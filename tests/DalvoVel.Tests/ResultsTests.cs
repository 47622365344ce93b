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
                app.Steps("back", "tap LoadLGEResultsCommand").At("LGEResultsPage");
                Assert.Equal(app.Server.BaseUrl + "results/lge", app.ViewModel<LGEResultsViewModel>().ReportHtml);
            }
        }
    }
}
