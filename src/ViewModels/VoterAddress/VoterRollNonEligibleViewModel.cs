/*
 * Shows why a voter is not eligible, using a message passed by navigation, and offers a way back
 * to the home page. StatusKnown is true only when that message is non-empty, so the page can tell
 * a known status from an unknown one.
 */
using Microsoft.AppCenter.Analytics;
using DalvoVel.Services.AnalyticsService;
using Prism.Navigation;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.VoterAddress
{
    public class VoterRollNonEligibleViewModel : BaseViewModel
    {
        #region Constructor 
        public VoterRollNonEligibleViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService
            ) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: MySYTERIA");
            Title = "MySYTERIA";
            ContinueCommand = new Prism.Commands.DelegateCommand(OnContinueCommandExecuted);
        }
        #endregion

        #region Public Properties
        public Prism.Commands.DelegateCommand ContinueCommand { get; }

        private string _nonEligibleStatusMessage;
        public string NonEligibleStatusMessage
        {
            get { return _nonEligibleStatusMessage; }
            set { SetProperty(ref _nonEligibleStatusMessage, value); }
        }

        private bool _statusKnown = false;
        public bool StatusKnown
        {
            get => _statusKnown;
            set
            {
                SetProperty(ref _statusKnown, value);
            }
        }
        #endregion

        #region Override Methods 
        /// <summary>
        /// Reads the message on every navigation; a null or empty value sets StatusKnown to false.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            NonEligibleStatusMessage = parameters["NonEligibleStatusMessage"]?.ToString();
            StatusKnown = !string.IsNullOrEmpty(NonEligibleStatusMessage);
        }
        #endregion 

        private async void OnContinueCommandExecuted()
        {
            IsBusy = true;
            try
            {
                // The absolute URI rebuilds the stack with the home page. Failures are tracked
                // rather than rethrown, since an exception escaping this async void method would
                // have no caller to catch it.
                await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "VoterRollNonEligibleViewModel.OnContinueCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
