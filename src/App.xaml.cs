/*
 * Sets up and starts the mobile app on Prism with the DryIoc container. Prism first calls
 * RegisterTypes, which maps service interfaces to their classes and pages to their view models
 * under navigation keys. It then calls OnInitialized, which loads the XAML resources, selects the
 * production API environment and opens the landing page inside a navigation page. When the
 * platform later reports that the app has started, OnStart turns on App Center analytics and crash
 * reporting and asks once for the device position, storing it in Settings as latitude and
 * longitude. State shared with the rest of the app lives in Settings and in the two singleton
 * services.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Ioc;
using DalvoVel.ViewModels;
using DalvoVel.Views;
using DalvoVel.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.DryIoc;
using Xamarin.Essentials;
using DalvoVel.Helpers;
using DalvoVel.ViewModels.Address;
using DalvoVel.ViewModels.CheckHomeAddress;
using DalvoVel.ViewModels.ElectionCandidates;
using DalvoVel.ViewModels.ElectionResults;
using DalvoVel.ViewModels.FAQs;
using DalvoVel.ViewModels.FindUs;
using DalvoVel.ViewModels.FindUsViewModel;
using DalvoVel.ViewModels.NewsViewModel;
using DalvoVel.ViewModels.OnBoarding;
using DalvoVel.ViewModels.PasswordRecovery;
using DalvoVel.ViewModels.SYTERIAAppSettings;
using DalvoVel.ViewModels.UserProfile;
using DalvoVel.ViewModels.VoterAddress;
using DalvoVel.ViewModels.VoterRegistration;
using DalvoVel.Views.CheckHomeAddress;
using DalvoVel.Views.ElectionCandidates;
using DalvoVel.Views.ElectionResults;
using DalvoVel.Views.FindUs;
using DalvoVel.Views.OnBoarding;
using DalvoVel.Views.PasswordRecovery;
using DalvoVel.Views.SYTERIAAppSettingsPage;
using DalvoVel.Views.SpecialVotes;
using DalvoVel.Views.UserProfile;
using DalvoVel.Views.VoterAddress;
using DalvoVel.Views.VoterRegistration;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.AuthService;
using DalvoVel.Services.ElectoralEvents;
using DalvoVel.Services.FAQs;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using DalvoVel.Services.MEoffices;
using DalvoVel.Services.NewsService;
using DalvoVel.Services.PersistentUser;
using DalvoVel.Services.SpecialVotes;
using DalvoVel.Services.VoterAddress;
using DalvoVel.Views.FAQs;
using DalvoVel.Services.ElectionCandidates;
using DalvoVel.Services.UserProfile;
using DalvoVel.Services.Delimitation;
using DalvoVel.Services.VoterService;

namespace DalvoVel
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Parameterless entry point. Passing null means no platform-specific types are added to
        /// the container alongside the ones in RegisterTypes.
        /// </summary>
        public App() : this(null)
        {
        }

        /// <summary>
        /// Platform projects that need their own registrations pass an initializer here. Prism uses
        /// it while building the container, together with this class's RegisterTypes.
        /// </summary>
        public App (IPlatformInitializer initializer)
            : base(initializer)
        {
        }

        /// <summary>
        /// Prism runs this once, after RegisterTypes has filled the container. Because it is async
        /// void, the caller does not wait for it: control returns at the first await, and the
        /// landing page is shown when NavigateAsync completes.
        /// </summary>
        protected override async void OnInitialized()
        {

            // Loads the resources declared in App.xaml. It comes before navigation so that pages
            // looking up application-level resources can find them.
            InitializeComponent();

            // Set ahead of the first navigation, so anything created for LandingPage that reads
            // Settings.EnvironmentAPI already gets the production value.
            Settings.EnvironmentAPI = APIEnvironment.Production;
            // The path has two segments. "Navigation" resolves to the NavigationPage registered
            // under that key, and "LandingPage" resolves to the page registered by its class name.
            // LandingPage therefore becomes the root of a navigation stack that later pages can be
            // pushed onto. Renaming either registration breaks this string, and the break shows
            // only at run time.
            await NavigationService.NavigateAsync("Navigation/LandingPage");
        }
        /// <summary>
        /// Every key used in a navigation path has to be registered here. Navigating to a missing
        /// or misspelled key fails only when the app runs, not when it compiles.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singletons: the container hands the same instance to every view model that asks, so
            // any state held in these two services is shared across all pages for the app's
            // lifetime.
            containerRegistry.RegisterSingleton<IAnalyticsService, AnalyticsService>();
            containerRegistry.RegisterSingleton<IPersistentUserService, PersistentUserService>();
            // Register without Singleton is transient in Prism. Each resolution, such as each new
            // view model that asks for the service, gets a fresh instance, so no instance state
            // carries over from one page to the next.
            containerRegistry.Register<ILocationService, LocationService>();
            // the HTTP services read the sign-in token when they are built: a new one for each page
            containerRegistry.Register<IWebApiSignIn, WebApiSignIn>();
            containerRegistry.Register<INewsApiDataService, NewsApiDataService>();
            containerRegistry.Register<IFAQApiDataService, FAQApiDataService>();
            containerRegistry.Register<IMEofficeApiDataService, MEofficeApiDataService>();
            containerRegistry.Register<IElectoralEvent, ElectoralEventApiDataService>();
            containerRegistry.Register<ISpecialVotesApiDataService, SpecialVotesApiDataService>();
            containerRegistry.Register<IGISMapProviderService, GISMapProviderService>();
            containerRegistry.Register<IVoterAddressApiDataService, VoterAddressApiDataService>();
            containerRegistry.Register<ILGEBallotResultsApiDataService, LGEBallotResultsApiDataService>();
            containerRegistry.Register<ILGECandidates, LGECandidatesApiDataService>();
            containerRegistry.Register<ICreateProfileApiDataService, CreateProfileApiDataService>();
            containerRegistry.Register<INPEBallotResultsApiDataService, NPEBallotResultsApiDataService>();
            containerRegistry.Register<INPECandidates, NPECandidatesApiDataService>();
            containerRegistry.Register<ILoginApiDataService, LoginApiDataService>();
            containerRegistry.Register<IManageProfileApiDataService, ManageProfileApiDataService>();
            containerRegistry.Register<IForgotPasswordApiDataService, ForgotPasswordApiDataService>();
            containerRegistry.Register<IDelimitation, DelimitationApiDataService>();
            containerRegistry.Register<IVoterApiDataServices, VoterApiDataServices>();

            // Registered under the explicit key "Navigation" rather than its class name. That key
            // is the first segment OnInitialized navigates to.
            containerRegistry.RegisterForNavigation<NavigationPage>("Navigation");
            // MainPage is reached with the key "Index", not "MainPage"; a path using its class
            // name would not resolve.
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>("Index");
            // With no name argument, the key is the page's class name, here "LandingPage". The
            // second type argument pairs the page with its view model. Prism builds that view
            // model with constructor injection from the services registered above and sets it as
            // the page's BindingContext.
            containerRegistry.RegisterForNavigation<LandingPage, LandingViewModel>();
            containerRegistry.RegisterForNavigation<MaintenancePage, MaintenanceViewModel>();
            containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>();
            containerRegistry.RegisterForNavigation<OnBoardingCarouselPage, OnBoardingCarouselViewModel>();
            containerRegistry.RegisterForNavigation<VoterIDNumberPage, VoterIDNumberViewModel>();
            containerRegistry.RegisterForNavigation<CheckHomeAddressAccessPage, CheckHomeAddressAccessViewModel>();
            containerRegistry.RegisterForNavigation<CheckHomeAddressLocationPage, CheckHomeAddressLocationViewModel>();
            containerRegistry.RegisterForNavigation<CheckHomeAddressDetailsPage, CheckHomeAddressDetailsViewModel>();
            containerRegistry.RegisterForNavigation<CheckHomeAddressDetailsINonPage, CheckHomeAddressDetailsNonViewModel>();
            containerRegistry.RegisterForNavigation<FindUsInfoPage, FindUsInfoViewModel>();
            containerRegistry.RegisterForNavigation<LocalIECofficePage, LocalIECofficeVIewModel>();
            containerRegistry.RegisterForNavigation<MEofficeInfoIdPage, MEofficeInfoIdViewModel>();
            containerRegistry.RegisterForNavigation<FindYourVotingStationPage, FindYourVotingStationViewModel>();
            containerRegistry.RegisterForNavigation<SYTERIAAppSettingsPage, SYTERIAAppSettingsViewModel>();
            containerRegistry.RegisterForNavigation<SYTERIAAppSettingsUpdatePage, SYTERIAAppSettingsUpdateViewModel>();
            containerRegistry.RegisterForNavigation<ElectionCandidatesPage, ElectionCandidatesViewModel>();
            containerRegistry.RegisterForNavigation<ViewBallotsByIDPage, ViewBallotsByIDViewModel>();
            containerRegistry.RegisterForNavigation<NPECandidatesPage, NPECandidatesViewModel>();
            containerRegistry.RegisterForNavigation<NPEBallotNationalPartyListPage, NPEBallotNationalPartyListViewModel>();
            containerRegistry.RegisterForNavigation<NPEBallotProvincialPartyListPage, NPEBallotProvincialPartyListViewModel>();
            containerRegistry.RegisterForNavigation<NPENationalPartyCandidatePage, NPENationalPartyCandidateViewModel>();
            containerRegistry.RegisterForNavigation<NPEProvincialPartyCandidatePage, NPEProvincialPartyCandidateViewModel>();
            containerRegistry.RegisterForNavigation<LGECandidatesPage, LGECandidatesViewModel>();
            containerRegistry.RegisterForNavigation<LGEMunicipalPartyCandidatePage, LGEMunicipalPartyCandidateViewModel>();
            containerRegistry.RegisterForNavigation<LGEDistrictPartyCandidatePage, LGEDistrictPartyCandidateViewModel>();
            containerRegistry.RegisterForNavigation<LGEProvincialPartyCandidatePage, LGEProvincialPartyCandidateViewModel>();
            containerRegistry.RegisterForNavigation<ByElectionsPage, ByElectionsViewModel>();
            containerRegistry.RegisterForNavigation<ByElectionsLCWardPartyPage, ByElectionsLCWardPartyPageViewModel>();
            containerRegistry.RegisterForNavigation<ElectionResultsPage, ElectionResultsViewModel>();
            containerRegistry.RegisterForNavigation<NPEResultsPage, NPEResultsViewModel>();
            containerRegistry.RegisterForNavigation<LGEResultsPage, LGEResultsViewModel>();
            containerRegistry.RegisterForNavigation<SpecialVotesLandingPage, SpecialVotesLandingPageViewModel>();
            containerRegistry.RegisterForNavigation<ApplyOrCheckStatusPage, ApplyOrCheckStatusPageViewModel>();
            containerRegistry.RegisterForNavigation<SpecialVotesIDPage, SpecialVotesIDPageViewModel>();
            containerRegistry.RegisterForNavigation<SpecialVotesReasonsPage, SpecialVotesReasonsPageViewModel>();
            containerRegistry.RegisterForNavigation<ContactMethodPage, ContactMethodPageViewModel>();
            containerRegistry.RegisterForNavigation<HomeVisitAddressSearchPage, HomeVisitAddressSearchViewModel>();
            containerRegistry.RegisterForNavigation<ProvinceAndMunicipalitySelectionPage, ProvinceAndMunicipalitySelectionViewModel>();
            containerRegistry.RegisterForNavigation<ConfirmHomeVisitAddressPage, ConfirmHomeVisitAddressPageViewModel>();
            containerRegistry.RegisterForNavigation<DeclarationPage, DeclarationPageViewModel>();
            containerRegistry.RegisterForNavigation<HomeVisitDeclinedPage, HomeVisitDeclinedPageViewModel>();
            containerRegistry.RegisterForNavigation<NoEventOrCaptureAvailablePage, NoEventOrCaptureAvailableViewModel>();
            containerRegistry.RegisterForNavigation<SpecialVotesResultsPage, SpecialVotesResultsPageViewModel>();
            containerRegistry.RegisterForNavigation<ViewStatusEventSelectionPage, ViewStatusEventSelectionPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<MyProfilePage, MyProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<PersonalInfromationPage, PersonalInfromationViewModel>();
            containerRegistry.RegisterForNavigation<EditCellphonePage, EditCellphoneViewModel>();
            containerRegistry.RegisterForNavigation<EditEmailPage, EditEmailViewModel>();
            containerRegistry.RegisterForNavigation<ChangePasswordPage, ChangePasswordViewModel>();
            containerRegistry.RegisterForNavigation<UpdateSecurityQuestionsPage, UpdateSecurityQuestionViewModel>();
            containerRegistry.RegisterForNavigation<CreateProfilePage, CreateProfileViewModel>();
            containerRegistry.RegisterForNavigation<CreateProfileConfirmationPage, CreateProfileConfirmationViewModel>();
            containerRegistry.RegisterForNavigation<CreateProfileOTPPage, CreateProfileOTPViewModel>();
            containerRegistry.RegisterForNavigation<CreateProfilePasswordPage, CreateProfilePasswordViewModel>();
            containerRegistry.RegisterForNavigation<ForgotPasswordIdPage, ForgotPasswordIdViewModel>();
            containerRegistry.RegisterForNavigation<VerificationMethodSelectionPage, VerificationMethodSelectionViewModel>();
            containerRegistry.RegisterForNavigation<PhoneVerificationPage, PhoneVerificationViewModel>();
            containerRegistry.RegisterForNavigation<EmailVerificationPage, EmailVerificationViewModel>();
            containerRegistry.RegisterForNavigation<QuestionVerificationPage, QuestionVerificationViewModel>();
            containerRegistry.RegisterForNavigation<ChangePasswordRecoveryPage, ChangePasswordRecoveryViewModel>();
            containerRegistry.RegisterForNavigation<VoterRollAddressDetailsPage, VoterRollAddressDetailsViewModel>();
            containerRegistry.RegisterForNavigation<MainAddressSearchPage, MainAddressSearchViewModel>();
            containerRegistry.RegisterForNavigation<LocationAddressSearchPage, LocationAddressSearchViewModel>();
            containerRegistry.RegisterForNavigation<LocationAddressSearchNonLevelPage, LocationAddressSearchNonLevelViewModel>();
            containerRegistry.RegisterForNavigation<ConfirmAddressDetailsPage, ConfirmAddressDetailsViewModel>();
            containerRegistry.RegisterForNavigation<LocationChangeNoticePage, LocationChangeNoticeViewModel>();
            containerRegistry.RegisterForNavigation<ContactAccountOTPPage, ContactAccountOTPViewModel>();
            containerRegistry.RegisterForNavigation<PasswordRecoveryOTPPage, PasswordRecoveryOTPViewModel>();
            containerRegistry.RegisterForNavigation<StationVisitAvailabilityPage, StationVisitAvailabilityPageViewModel>();
            containerRegistry.RegisterForNavigation<AmIRegisteredPage, AmIRegisteredViewModel>();
            containerRegistry.RegisterForNavigation<AmIRegisteredInvalidPage, AmIRegisteredInvalidViewModel>();
            containerRegistry.RegisterForNavigation<VotingStationAddressDetailsPage, VotingStationAddressDetailsViewModel>();
            containerRegistry.RegisterForNavigation<FAQPage, FAQViewModel>();
            containerRegistry.RegisterForNavigation<FAQInfoPage, FAQInfoViewModel>();
            containerRegistry.RegisterForNavigation<NewsPage, NewsViewModel>();
            containerRegistry.RegisterForNavigation<NewsDetailsPage, NewsDetailsViewModel>();
            containerRegistry.RegisterForNavigation<SYTERIAAppSettingsWelcomePage, SYTERIAAppSettingsWelcomeViewModel>();
            containerRegistry.RegisterForNavigation<LGEBallotMunicipalityPartyListPage, LGEBallotMunicipalityPartyListViewModel>();
            containerRegistry.RegisterForNavigation<LGEBallotDistrictPartyListPage, LGEBallotDistrictPartyListViewModel>();
            containerRegistry.RegisterForNavigation<LGEBallotWardPartyListPage, LGEBallotWardPartyListViewModel>();
            containerRegistry.RegisterForNavigation<ByElectionsPRPartyPage, ByElectionsPRPartyPageViewModel>();
            containerRegistry.RegisterForNavigation<ByElectionsDCPartyPage, ByElectionsDCPartyPageViewModel>();
            containerRegistry.RegisterForNavigation<ByElectionsPRPartyCandidatesPage, ByElectionsPRPartyCandidatesPageViewModel>();
            containerRegistry.RegisterForNavigation<ByElectionsDCPartyCandidatesPage, ByElectionsDCPartyCandidatesPageViewModel>();
        }

        /// <summary>
        /// Xamarin.Forms calls this when the app starts, after construction has already begun the
        /// first navigation. Like OnInitialized it is async void, so the location lookup below
        /// keeps running after this method hands control back to the platform.
        /// </summary>
        protected override async void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("ios={ios-app-secret};android={android-app-secret};",
                  typeof(Analytics), typeof(Crashes));

           // Awaited after App Center has been started. Since the platform does not wait on
           // OnStart, a slow or refused location request holds up nothing else during startup.
           await GetGpsLocation();
        }

        /// <summary>
        /// Nothing is saved or stopped when the app goes to the background.
        /// </summary>
        protected override void OnSleep()
        {
          
        }
        /// <summary>
        /// This class reads the position only in OnStart, so returning from the background does not
        /// refresh Settings.Latitude or Settings.Longitude here.
        /// </summary>
        protected override void OnResume()
        {
           
        }

        /// <summary>
        /// Asks once for the current position and copies it into Settings. It does not throw,
        /// because its whole body is inside the try block. If the lookup fails, times out or
        /// returns nothing, Settings keep whatever they held before, so readers must cope with a
        /// missing or stale position.
        /// </summary>
        async Task GetGpsLocation()
        {
            try
            {
                // Medium accuracy with a 10-second timeout gives up some precision for a quicker
                // fix. Only a single reading is requested, not a continuous stream of updates.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                // Xamarin.Essentials requests location permission here if it has not been granted
                // yet. A refusal, disabled location services or an unsupported device surface as
                // exceptions caught below.
                var location = await Geolocation.GetLocationAsync(request);

                // A null result means no position was available. Both Settings values are then
                // left as they were rather than cleared.
                if (location != null)
                {
                 
                    // Latitude and longitude come from the same reading, so together they describe
                    // one point.
                    Settings.Latitude = location.Latitude;
                    Settings.Longitude = location.Longitude;
                }
            }
            catch (Exception ex)
            {
                // Debug.WriteLine shows only in a debug build's output. The user sees no message,
                // and startup carries on as if no location had been found.
                Debug.WriteLine(ex);
            }
        }
    }
}
