/*
 * Shows a message received as the Message navigation parameter and offers an exit command that
 * resets navigation to the home page. Construction records a module analytics event and sets the
 * title; the message is read only on New or Back navigation.
 */
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using System;
namespace DalvoVel.ViewModels
{
    public class NoEventOrCaptureAvailableViewModel : BaseViewModel
    {
        private string _message = string.Empty;

        public NoEventOrCaptureAvailableViewModel(INavigationService navigationService,
            IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: NoEventOrCaptureAvailable");
            Title = "Special votes";
            ExitCommand = new DelegateCommand(OnExitCommandAsync);
        }

        public DelegateCommand ExitCommand
        {
            get;
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetProperty(ref _message, value);
            }
        }

        public async void OnExitCommandAsync()
        {
            // Absolute navigation, because of the leading '/', replaces the stack instead of
            // pushing onto it.
            await NavigationService.NavigateAsync($"/Index/Navigation/HomePage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Other navigation modes keep the message already shown.
            if (parameters.GetNavigationMode() is Prism.Navigation.NavigationMode.New or Prism.Navigation.NavigationMode.Back)
            {
                // The parameter value is converted with ToString, so whatever object was passed is
                // shown in its string form.
                Message = parameters["Message"].ToString();
            }
        }
    }
}
