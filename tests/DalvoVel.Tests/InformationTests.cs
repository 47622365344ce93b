/*
 * Checks the menu's information pages: the moved-recently check, FAQs, media releases, local
 * offices and the voter ID settings. NewUserAt skips the onboarding for a session with no saved ID
 * and navigates to a menu item without checking the page, so each test asserts the page itself. A
 * session with a saved voter ID opens the menu directly. Expected values are built from the seeded
 * data read out of the server store.
 */
using System.Linq;
using System.Web;
using DalvoVel.ViewModels;
using DalvoVel.ViewModels.FAQs;
using DalvoVel.ViewModels.FindUs;
using DalvoVel.ViewModels.FindUsViewModel;
using DalvoVel.ViewModels.NewsViewModel;
using DalvoVel.ViewModels.SYTERIAAppSettings;
using Xunit;

namespace DalvoVel.Tests
{
    public class InformationTests
    {
        // A new user: skips the onboarding and opens a menu item.
        static AppSession NewUserAt(int menuItem)
        {
            var app = new AppSession();
            return app.Steps("tap SkipCommand", $"set SelectedMenuItem @MenuItems[{menuItem}]", "tap NavigateCommand");
        }

        [Fact]
        public void MovedRecentlyGoesToTheLocationCheckForASavedVoterAndFollowRuns()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // With a saved ID, the moved-recently item goes straight to the location check;
                // the next test shows a new user getting the ID page instead.
                app.Steps("set SelectedMenuItem @MenuItems[3]", "tap NavigateCommand").At("CheckHomeAddressLocationPage");
                // Steps fails if the host refuses the link or the app crashes. The two navigations
                // after it show that the menu still works once the link has been followed.
                app.Steps("tap SocialMediaCommand https://twitter.com/exampleorg/");
                app.Steps("set SelectedMenuItem @MenuItems[11]", "tap NavigateCommand", "set SelectedMenuItem @MenuItems[6]", "tap NavigateCommand").At("FAQPage");
            }
        }

        [Fact]
        public void MovedRecentlyAsksANewUserForTheID()
        {
            using (var app = NewUserAt(3))
                app.At("CheckHomeAddressAccessPage");
        }

        [Fact]
        public void FaqsShowGeneralQuestionsThenTheChosenCategoryAndAnAnswer()
        {
            using (var app = NewUserAt(6))
            {
                var faqs = app.Stored("faqs");
                var faq = app.At("FAQPage").ViewModel<FAQViewModel>();
                // Before any category is chosen, the list holds the category 0 questions in their
                // stored order.
                Assert.Equal(faqs.Where(f => (int)f["CategoryID"] == 0).Select(f => (string)f["Question"]), faq.FAQList.Select(f => f.Question));

                var voting = faq.FAQCategoryList.ToList().FindIndex(c => c.Description == "Voting");
                // The same view model object is kept, so FAQList is read again after the category
                // changes.
                app.Steps($"set SelectedCategory @FAQCategoryList[{voting}]");
                Assert.Equal(faqs.Where(f => (int)f["CategoryID"] == 2).Select(f => (string)f["Question"]), faq.FAQList.Select(f => f.Question));

                // The item is captured before the tap so the info page can be compared with it.
                var chosen = faq.FAQList[1];
                var info = app.Steps("tap ItemSelectedCommand @FAQList[1]").At("FAQInfoPage").ViewModel<FAQInfoViewModel>();
                Assert.Equal((chosen.Question, chosen.Answer), (info.Question, info.Answer));
            }
        }

        // NewsDetailsViewModel is internal to the app: its values as the page shows them.
        static object Shown(AppSession app, string property) => app.Phone.ViewModel.GetType().GetProperty(property).GetValue(app.Phone.ViewModel);

        [Fact]
        public void AMediaReleaseOpensFromHomeAndFromTheList()
        {
            using (var app = new AppSession(savedIdNumber: "8001015009087"))
            {
                // The seeded title holds an HTML entity, and the detail page must show it decoded.
                // The description is compared as stored.
                var seeded = app.Stored("news").Single(n => ((string)n["Title"]).Contains("&amp;"));
                // The item is found on the home page's list by ID rather than by position.
                var index = app.ViewModel<HomePageViewModel>().NewsList.ToList().FindIndex(n => n.ID == (string)seeded["ID"]);
                app.Steps($"tap ItemSelectedCommand @NewsList[{index}]").At("NewsDetailsPage");
                Assert.Equal(HttpUtility.HtmlDecode((string)seeded["Title"]), Shown(app, "ArticleTitle"));
                Assert.Equal(seeded["Description"].ToString(), Shown(app, "Description"));

                app.Steps("set SelectedMenuItem @MenuItems[7]", "tap NavigateCommand");
                // The latest item is the first on the news page, and its title and date must match
                // the details.
                var latest = app.At("NewsPage").ViewModel<NewsViewModel>().NewsList[0];
                app.Steps("tap ItemSelectedCommand @NewsList[0]").At("NewsDetailsPage");
                Assert.Equal(latest.Title, Shown(app, "ArticleTitle"));
                Assert.Equal(latest.NewsDate, Shown(app, "NewsDate"));
            }
        }

        [Fact]
        public void ALocalOfficeIsFoundByProvinceAndSearchAndCanBeCalledAndMapped()
        {
            using (var app = NewUserAt(9))
            {
                // Province index 2 on the page is the one the store holds as ProvinceID 3, and the
                // page title names it.
                app.At("FindUsInfoPage").Steps("tap LoadLocalIECofficeCommand", "set SelectedProvince @ProvinceList[2]");
                var offices = app.At("LocalIECofficePage").ViewModel<LocalIECofficeVIewModel>();
                Assert.Equal("Gauteng", offices.Title);
                // Names are compared sorted, because the page's order is not what is being
                // checked.
                var provinceOffices = app.Stored("meOffices").Where(o => (int)o["ProvinceID"] == 3).Select(o => (string)o["ContactSiteName"]).OrderBy(n => n).ToList();
                Assert.Equal(provinceOffices, offices.MEofficeList.Select(o => o.ContactSiteName).OrderBy(n => n));

                // The lower-case keyword still finds its office, so the filter ignores case. A
                // partial phrase matches two offices, and an empty keyword restores the full
                // province list.
                app.Steps("set SearchKeyword tshwane", "tap TextChangedCommand");
                Assert.Equal("City of Tshwane local office", Assert.Single(offices.MEofficeList).ContactSiteName);
                app.Steps("set SearchKeyword city of", "tap TextChangedCommand");
                Assert.Equal(2, offices.MEofficeList.Count);
                app.Steps("set SearchKeyword", "tap TextChangedCommand");
                Assert.Equal(provinceOffices, offices.MEofficeList.Select(o => o.ContactSiteName).OrderBy(n => n));
                // Filtered again so that MEofficeList[0] is that office. The call and map taps are
                // checked through the log lines they write.
                app.Steps("set SearchKeyword tshwane", "tap TextChangedCommand");

                app.Steps("tap ItemSelectedCommand @MEofficeList[0]", "tap TelWorkCommand", "tap LocationCommand");
                var office = app.At("MEofficeInfoIdPage").ViewModel<MEofficeInfoIdViewModel>();
                Assert.Equal(("Gauteng - local SYTERIA office", "373 Pretorius Street"), (office.LocalOfficeProvince, office.WorkPhysStreet));
                Assert.Contains("Phone dials 0120000101", app.Phone.Log);
                Assert.Contains("Map opens -25.7461,28.1881 (Driving)", app.Phone.Log);
            }
        }

        [Fact]
        public void ASavedVoterIdIsShownMaskedAndRemovedOnlyWhenConfirmed()
        {
            using (var app = NewUserAt(10))
            {
                app.At("SYTERIAAppSettingsWelcomePage").Steps("tap NextCommand", "set IDNumber 8803150124088", "tap SaveCommand");
                // The saved ID is masked except for its last four digits.
                Assert.Equal("****** *** 4088", app.At("SYTERIAAppSettingsPage").ViewModel<SYTERIAAppSettingsViewModel>().DisplayPersistantUserIDNumber);

                // Answering no keeps the ID. Answering yes removes it and returns home, after
                // which the settings item opens the welcome page again.
                app.Steps("tap RemoveUserCommand", "no").At("SYTERIAAppSettingsPage");
                app.Steps("tap RemoveUserCommand", "yes").At("HomePage");
                app.Steps("set SelectedMenuItem @MenuItems[10]", "tap NavigateCommand").At("SYTERIAAppSettingsWelcomePage");
            }
        }

        [Fact]
        public void AnInvalidIdIsRefusedOnTheSettingsUpdate()
        {
            using (var app = NewUserAt(10))
            {
                // This ID differs from the one accepted above only in its last digit. It is
                // refused with an alert, the field is cleared and the page stays.
                app.Steps("tap NextCommand", "set IDNumber 8803150124089", "tap SaveCommand");
                Assert.Null(app.At("SYTERIAAppSettingsUpdatePage").ViewModel<SYTERIAAppSettingsUpdateViewModel>().IDNumber);
                Assert.Contains(app.Phone.Log, l => l.StartsWith("Alert: Invalid ID Number"));
            }
        }
    }
}
