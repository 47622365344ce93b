/*
 * Backs the home screen: on construction it starts loading news items and sets the slider URL, and
 * it exposes commands that open the app's main sections. Most section commands use absolute Prism
 * URIs starting with "/", which rebuild the navigation stack under Index/Navigation. A selected
 * news item is instead pushed onto NewsDetailsPage, with its fields passed as parameters. The
 * check-home-address command picks its target page from the stored voter record. When navigated to
 * with IsLanding set, it authorises the user once per instance through the sign-in service and
 * records success in IsSignIn, with IsBusy shared between news loading and sign-in.
 */
using DalvoVel.Helpers;
using DalvoVel.Models;
using Xamarin.Forms;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.NewsService;
using System.Collections.ObjectModel;
using System;
using DalvoVel.Services.AuthService;
using System.Net;
using System.Collections.Generic;
using DalvoVel.Services.PersistentUser;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace DalvoVel.ViewModels
{
    public class HomePageViewModel : BaseViewModel
    {
        IWebApiSignIn _webApiSignIn;
        INewsApiDataService _newsApiDataService;
        IPersistentUserService _persistentUserService;

        private News _selectedNewsItem;
        private string _pwSlider;

        public DelegateCommand<News> ItemSelectedCommand { get; private set; }
        public DelegateCommand LoadResults { get; private set; }
        public DelegateCommand LoadCheckHomeAddress { get; private set; }
        public DelegateCommand LoadPartiesAndCandidates { get; private set; }
        public DelegateCommand LoadMyRegistrationInfo { get; private set; }

        /// <summary>
        /// Copied into PWSlider by BuildPWSlider, so the view binds to a property that raises
        /// change notification.
        /// </summary>
        private readonly string _pwSliderURL = DalvoVel.Services.Constants.PWSliderURL;

        public HomePageViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            INewsApiDataService newsApiDataService,
            IWebApiSignIn webApiSignIn,
            IPersistentUserService persistentUserService)
            : base(navigationService, analyticsService)
        {
            Title = "Electoral Commission";

            _webApiSignIn = webApiSignIn;
            SpecialVotesCommand = new DelegateCommand(GoToSpecialVotesAsync);
            LoadResults = new DelegateCommand(GoToResultsPage);
            LoadPartiesAndCandidates = new DelegateCommand(GoToLoadPartiesAndCandidates);
            LoadMyRegistrationInfo = new DelegateCommand(GoToLoadMyRegistrationInfo);
            LoadCheckHomeAddress = new DelegateCommand(GoToLoadCheckHomeAddress);
            ItemSelectedCommand = new DelegateCommand<News>(OnItemSelected);
            _newsApiDataService = newsApiDataService;
            _persistentUserService = persistentUserService;
            // LoadNewsAsync is async void, so the constructor does not wait for it: it runs up to
            // its first await and the rest completes later.
            LoadNewsAsync();
            BuildPWSlider();
        }




        public News SelectedNewsItem
        {
            get => _selectedNewsItem;
            set => SetProperty(ref _selectedNewsItem, value);
        }

        public async void GoToLoadPartiesAndCandidates()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/ElectionCandidatesPage");
        }
        public async void GoToLoadMyRegistrationInfo()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/VoterIDNumberPage");
        }
        public async void GoToResultsPage()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/LGEResultsPage");
        }
        public async void GoToLoadCheckHomeAddress()
        {
            List<PersistentVoter> _persistentUser = await _persistentUserService.GetAll();
            // A missing list, a missing first record or a null sIDNumber all fall back to "0", so
            // only a stored ID other than "0" counts as registered. Example: an empty list gives
            // FirstOrDefault null, then "0", so the access page opens; a stored ID of "12345"
            // opens the location page.
            if ((_persistentUser?.FirstOrDefault()?.sIDNumber ?? "0") != "0")
            {
                await NavigationService.NavigateAsync("/Index/Navigation/CheckHomeAddressLocationPage");
            }
            else
            {
                await NavigationService.NavigateAsync("/Index/Navigation/CheckHomeAddressAccessPage");
            }
        }

        public DelegateCommand SpecialVotesCommand { get; }
        public async void GoToSpecialVotesAsync()
        {
            var Heading = Resources.HomePage_SpecialVotesLandingPageHeading;
            // The heading comes from resources and is appended to the query after
            // IsEventDropdownVisible=false, so the landing page receives both as navigation
            // parameters.
            await NavigationService.NavigateAsync("/Index/Navigation/SpecialVotesLandingPage?IsEventDropdownVisible=false&Heading=" + Heading);
        }

        public string PWSlider
        {
            get { return _pwSlider; }
            set
            {
                SetProperty(ref _pwSlider, value);
            }
        }

        private void BuildPWSlider()
        {
            PWSlider = _pwSliderURL;
        }

        public ObservableCollection<News> NewsList { get; set; }
        /// <summary>
        /// Once authorisation returns OK, IsSignIn stays true for the life of this instance, so
        /// later landing navigations skip the sign-in call.
        /// </summary>
        private bool IsSignIn { get; set; }
        private bool IsLanding { get; set; }

        private async void LoadNewsAsync()
        {
            // Returns without loading while another operation holds IsBusy, so a call made then
            // leaves NewsList untouched.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // A new collection replaces the old one before the fetch, so a reload never
                // appends to earlier items.
                this.NewsList = new ObservableCollection<News>();
                var news = await _newsApiDataService.GetNewsAsync();
                foreach (News newsItem in news)
                {
                    // Titles arrive HTML-encoded; decoding turns entities such as &amp; into their
                    // characters before display and before they are passed on as ArticleTitle.
                    newsItem.Title = System.Web.HttpUtility.HtmlDecode(newsItem.Title);
                    NewsList.Add(newsItem);
                }
            }
            catch (Exception e)
            {
                // Failures are only reported to analytics; items added before the exception stay
                // in the list.
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "HomePageViewModel.LoadNewsAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }

        }

        private async void OnItemSelected(News selectedItem)
        {
            // A null selection navigates nowhere.
            if (selectedItem != null)
            {
                var parameters = new NavigationParameters
                {
                    { "ID", selectedItem.ID },
                    { "ArticleTitle", selectedItem.Title },
                    { "Summary", selectedItem.Summary },
                    { "NewsDate",selectedItem.NewsDate},
                    {"Category", selectedItem.Category},
                    {"Description", selectedItem.Description }
                };
                // The relative URI pushes the details page onto the current stack instead of
                // resetting it, so back navigation returns here.
                await NavigationService.NavigateAsync("NewsDetailsPage", parameters);
            }
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;
            try
            {
                // Convert.ToBoolean maps a null value to false and the string "true" from the
                // landing page's query to true; any other text throws and is caught below.
                IsLanding = Convert.ToBoolean(parameters["IsLanding"]);
                if (IsLanding)
                {
                    if (!IsSignIn)
                    {
                        // Only an OK status marks the user signed in; any other status leaves
                        // IsSignIn false, so the next landing navigation tries again.
                        HttpStatusCode statusCode = await _webApiSignIn.AuthorizeUser();
                        if (statusCode == HttpStatusCode.OK)
                        {
                            IsSignIn = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "HomePageViewModel.SignIn()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
