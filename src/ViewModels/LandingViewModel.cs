/*
 * Runs the start-up check: it waits for Internet access, then authorises the user and routes by
 * the outcome to the home page, onboarding or a maintenance page. ConnectUser is the single entry
 * point, called from the constructor, the retry command and the connectivity handler. It detaches
 * and reattaches the connectivity handler each time, so at most one is attached.
 */
using System;
using DalvoVel.Services.PersistentUser;
using Xamarin.Forms;
using DalvoVel.Services;
using Xamarin.Essentials;
using System.Net;
using System.Collections.Generic;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.AuthService;
using DalvoVel.Helpers;
using Prism.Commands;
using Prism.Navigation;

namespace DalvoVel.ViewModels
{
    public class LandingViewModel : BaseViewModel
    {
        IPersistentUserService _persistentUserService;
        IWebApiSignIn _webApiSignIn;

        /// <summary>
        /// Starts true so the view shows no offline state until ConnectUser finds no Internet
        /// access.
        /// </summary>
        bool _connectionEstablished = true;
        public LandingViewModel(IPersistentUserService persistentUserService, IWebApiSignIn webApiSignIn, INavigationService navigationService, IAnalyticsService analyticsService)
        : base(navigationService, analyticsService)
        {
            _persistentUserService = persistentUserService;
            _webApiSignIn = webApiSignIn;
            RetryCommand = new DelegateCommand(ConnectUser);
            ConnectUser();
        }

        public bool ConnectionEstablished
        {
            get => _connectionEstablished;
            set
            {
                SetProperty(ref _connectionEstablished, value);
            }
        }

        public DelegateCommand RetryCommand { get; }

        async void ConnectUser()
        {
            try
            {
                // Removing the handler first keeps repeated calls from attaching it twice; it is
                // re-added only on the offline path.
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    ConnectionEstablished = false;
                    Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                }
                else
                {
                    // Stored users are read before authorisation so both results are ready for the
                    // routing below.
                    var persistentUserGet = await _persistentUserService.GetAll();
                    var statusCode = await _webApiSignIn.AuthorizeUser();
                    if (statusCode == HttpStatusCode.OK)
                    {
                        // Any stored voter record sends the user to the home page with
                        // IsLanding=true, which makes HomePageViewModel authorise again; with no
                        // record the user starts onboarding.
                        if (persistentUserGet.Count > 0)
                        {
                            await NavigationService.NavigateAsync("/Index/Navigation/HomePage?IsLanding=true");
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("/Index/Navigation/OnBoardingCarouselPage");
                        }
                    }
                    else if (statusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        // A 503 status is passed on as IsPerceivedMaintenance=true, so the
                        // maintenance page can tell it apart from other failures.
                        await NavigationService.NavigateAsync("/Index/Navigation/MaintenancePage?IsPerceivedMaintenance=true");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/Index/Navigation/MaintenancePage");
                    }

                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LandingViewModel.ConnectUser()" } });
                await NavigationService.NavigateAsync("/Index/Navigation/MaintenancePage");
            }

        }

        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Other network states, such as local-only access, are ignored, and the handler stays
            // attached until Internet access returns.
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                ConnectUser();
            }
        }
    }
}
