/*
 * Backs a page whose only action is an exit command that resets navigation to the home page;
 * construction records a module analytics event and sets the title.
 */
using DalvoVel.Services.AnalyticsService;
using Prism.Navigation;
using System;
using Prism.Commands;

namespace DalvoVel.ViewModels
{
    public class HomeVisitDeclinedPageViewModel : BaseViewModel
    {
        public HomeVisitDeclinedPageViewModel(INavigationService navigationService,
            IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: HomeVisitDeclined");
            Title = "Special votes";
            ExitCommand = new DelegateCommand(OnExitCommandAsync);
        }

        public DelegateCommand ExitCommand
        {
            get;
        }

        /// <summary>
        /// The leading '/' makes this absolute navigation, which replaces the whole stack.
        /// </summary>
        public async void OnExitCommandAsync()
        {
            await NavigationService.NavigateAsync($"/Index/Navigation/HomePage");
        }
    }
}
