/*
 * Backs a page that explains why the app cannot go on, either planned maintenance or a connection
 * failure, and lets the user retry. The caller picks the case through the IsPerceivedMaintenance
 * navigation parameter. OnNavigatingTo reads it, so the icon, heading and message are set before
 * the page shows.
 */
using System;
using System.Collections.Generic;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;

namespace DalvoVel.ViewModels
{
    public class MaintenanceViewModel : BaseViewModel
    {
        private bool _isPerceivedMaintenance = false;
        private string _errorIcon = string.Empty;
        private string _headerContentMesage = string.Empty;
        private string _contentMesage = string.Empty;

        public bool IsPerceivedMaintenance
        {
            get { return _isPerceivedMaintenance; }
            set { SetProperty(ref _isPerceivedMaintenance, value); }
        }
        public string ErrorIcon
        {
            get { return _errorIcon; }
            set { SetProperty(ref _errorIcon, value); }
        }
        public string HeaderContentMessage
        {
            get { return _headerContentMesage; }
            set { SetProperty(ref _headerContentMesage, value); }
        }
        public string ContentMessage
        {
            get { return _contentMesage; }
            set { SetProperty(ref _contentMesage, value); }
        }
        public DelegateCommand RetryCommand { get; private set; }
        public MaintenanceViewModel(INavigationService navigationService, IAnalyticsService analyticsService)
           : base(navigationService, analyticsService)
        {
            RetryCommand = new DelegateCommand(RetryCommandExecuted);
            Title = "Maintenance";
        }
        /// <summary>
        /// Retry restarts from the landing page with absolute navigation, clearing the stack rather
        /// than going back to the page that failed.
        /// </summary>
        private async void RetryCommandExecuted()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/LandingPage");
        }
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;
            try
            {
                bool isParsed;
                // Maintenance mode needs the parameter to be present and parse to true. A null
                // value makes TryParse fail, so the connection-problem text is shown, the same as
                // for "false" or any other text.
                IsPerceivedMaintenance = bool.TryParse(parameters["IsPerceivedMaintenance"]?.ToString(), out isParsed) && isParsed;
                if (IsPerceivedMaintenance)
                {
                    ErrorIcon = "maintenance.png";
                    ContentMessage = Resources.Maintenance_NoticeMessage;
                    HeaderContentMessage = "Important notice";
                }
                else
                {
                    ErrorIcon = "Connection.png";
                    ContentMessage = Resources.Landing_ServiceDataError;
                    HeaderContentMessage = "Connection problem";
                }
            }
            catch (Exception exception)
            {
                // On an exception the error is logged, and any field not yet set keeps its empty
                // initial value.
                AnalyticsService.TrackError(exception, new Dictionary<string, string>
                {
                    {"Method", "MaintenanceViewModel.OnNavigatingTo()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
