/*
 * Offers the two special-votes entry choices: apply, or view an application's status. Both choices
 * open the same landing page and differ only in the SelectedOption query value and the localized
 * heading passed along. Back pops the navigation stack. Each handler is async void, so the
 * DelegateCommand starts it without awaiting it.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using DalvoVel.Services.AnalyticsService;

namespace DalvoVel.ViewModels
{
    public class ApplyOrCheckStatusPageViewModel : BaseViewModel
    {
        public DelegateCommand ApplyForSpecialVotesCommand { get; private set; }
        public DelegateCommand ViewSpecialVotesStatusCommand { get; private set; }
        public DelegateCommand BackCommand { get; private set; }

        public ApplyOrCheckStatusPageViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService
            )
              : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ApplyOrCheckStatus");

            Title = "Special votes";

            ApplyForSpecialVotesCommand = new DelegateCommand(OnApplyForSpecialVotesCommandAsync);
            ViewSpecialVotesStatusCommand = new DelegateCommand(OnViewSpecialVotesStatusCommandAsync);
            BackCommand = new DelegateCommand(OnBackCommandAsync);
        }

        public async void OnApplyForSpecialVotesCommandAsync()
        {
            var heading = Resources.ApplyOrCheckStatus_ApplyHeading;

            // The landing page reads its mode from the query string. Here SelectedOption is Apply
            // and the event dropdown is shown, and the heading resource text is appended as it is,
            // as the last parameter.
            await NavigationService.NavigateAsync("SpecialVotesLandingPage?SelectedOption=Apply&IsEventDropdownVisible=true&Heading=" + heading);
        }

        public async void OnViewSpecialVotesStatusCommandAsync()
        {
            var heading = Resources.ApplyOrCheckStatus_ViewStatusHeading;

            await NavigationService.NavigateAsync("SpecialVotesLandingPage?SelectedOption=ViewStatus&IsEventDropdownVisible=true&Heading=" + heading);
        }

        public async void OnBackCommandAsync()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
