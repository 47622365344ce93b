/*
 * Builds the side-menu entries and navigates to the page of the selected entry. An item with a
 * PersistenceDependency switches to its AlternatePage when a stored voter record has an ID other
 * than "0", the same rule the home page uses for its address check. The social-media entry has no
 * PageName; a separate command opens a URL passed to it in the external browser.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.PersistentUser;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace DalvoVel.ViewModels
{
    public class MainPageViewModel : BaseViewModel
    {
        private readonly IPersistentUserService _persistentUserService;
        private string _userName;
        private MenuItem selectedMenuItem;

        public MainPageViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPersistentUserService persistentUserService)
            : base(navigationService, analyticsService)
        {
            _persistentUserService = persistentUserService;
            Title = "Home Page";

            // Items are added in the order the menu lists them.
            MenuItems = new ObservableCollection<MenuItem>();
            MenuItems.Add(new MenuItem { Icon = "Menu_Home.png", PageName = "HomePage", Title = "Home" });
            MenuItems.Add(new MenuItem { Icon = "Menu_Homepage_login.png", PageName = "LoginPage", Title = "My SYTERIA - Update address" });
            MenuItems.Add(new MenuItem
            {
                Icon = "Menu_MyRegInformation.png",
                PageName = "VoterIDNumberPage",
                Title = "My registration details"
            });
            // With a stored voter ID this entry opens CheckHomeAddressLocationPage instead of
            // CheckHomeAddressAccessPage; see PersistentUserCheck.
            MenuItems.Add(new MenuItem {
                Icon = "Menu_HomeAddress.png", PageName = "CheckHomeAddressAccessPage",
                Title = "Moved recently?",
                PersistenceDependency = new PersistenceDependency
                { AlternatePage = "CheckHomeAddressLocationPage" }
            });
            MenuItems.Add(new MenuItem { Icon = "Menu_PartiesAndCandidates.png", PageName = "ElectionCandidatesPage", Title = "Parties and candidates" });
            MenuItems.Add(new MenuItem { Icon = "Menu_Results.png", PageName = "ElectionResultsPage", Title = "Election results" });
            MenuItems.Add(new MenuItem { Icon = "Menu_FAQs.png", PageName = "FAQPage", Title = "FAQs" });
            MenuItems.Add(new MenuItem { Icon = "Menu_News.png", PageName = "NewsPage", Title = "Media releases" });
            MenuItems.Add(new MenuItem { Icon = "Menu_FindUs_Voting.png", PageName = "FindYourVotingStationPage", Title = "Find voting station" });
            MenuItems.Add(new MenuItem { Icon = "Menu_FindUs_Office.png", PageName = "FindUsInfoPage", Title = "Find local SYTERIA office" });
            MenuItems.Add(new MenuItem { Icon = "Menu_Settings.png", PageName = "SYTERIAAppSettingsWelcomePage", Title = "Settings" });
            // Reuses the settings icon, sets its own selection colour and is flagged
            // IsSocialMediaItem; it has no PageName, and SocialMediaCommand opens whatever URL
            // string it is given.
            MenuItems.Add(new MenuItem { Icon = "Menu_Settings.png", Title = "Follow the SYTERIA", ItemSelectColour = "#242E5B", SocialMediaItem = new SocialMediaItem(), IsSocialMediaItem = true });
            NavigateCommand = new DelegateCommand(Navigate);
            SocialMediaCommand = new DelegateCommand<string>(NavigateToSocialMedia);
        }
        public string UserName
        {
            get { return this._userName; }
            set { SetProperty(ref _userName, value); }
        }
        public MenuItem SelectedMenuItem { get => selectedMenuItem; set => SetProperty(ref selectedMenuItem, value); }

        public DelegateCommand NavigateCommand
        {
            get;
            private set;
        }
        public ObservableCollection<MenuItem> MenuItems { get; set; }

        public DelegateCommand<string> SocialMediaCommand { get; private set; }


        async void Navigate()
        {
            // PersistentUserCheck runs only for items with a PersistenceDependency; every other
            // item skips the storage read and uses PageName.
            bool dependencyCheck = SelectedMenuItem.PersistenceDependency == null ? false : await PersistentUserCheck();
            if (dependencyCheck)
            {
                // The target is prefixed with the Navigation segment, the same one that precedes
                // pages in the absolute URIs used elsewhere.
                await NavigationService.NavigateAsync("Navigation/" + SelectedMenuItem.PersistenceDependency.AlternatePage);
            }
            else
            {
                await NavigationService.NavigateAsync("Navigation/" + SelectedMenuItem.PageName);
            }
        }

        async void NavigateToSocialMedia(string socialMediaUrl)
        {
            // External mode hands the URL to the device's default browser instead of an in-app
            // view.
            await Browser.OpenAsync(socialMediaUrl, BrowserLaunchMode.External);
        }

        async System.Threading.Tasks.Task<bool> PersistentUserCheck()
        {
            var _persistentUserGet = await _persistentUserService.GetAll();
            // A null list, an empty list or a null ID all count as "0", so only a real stored ID
            // returns true.
            return (_persistentUserGet?.FirstOrDefault()?.sIDNumber ?? "0") != "0";

        }
    }
}
