/*
 * Backs a contact page whose commands open the mail composer with a fixed recipient, dial one of
 * two fixed numbers, open a social media link in the external browser, go to the local office
 * list, or return home. Each command works on its own and shares no state with the others, apart
 * from IsBusy during the back navigation.
 */
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace DalvoVel.ViewModels.FindUsViewModel
{
    public class FindUsInfoViewModel : BaseViewModel
    {
        public DelegateCommand LoadLocalIECofficeCommand { get; }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand NationalPhoneCommand { get; }
        public DelegateCommand ContactCentreCommand { get; }
        public DelegateCommand SendEmailCommand { get; }
        public DelegateCommand LocalSYTERIAOfficeCommand { get; }
        public DelegateCommand<string> SocialMediaCommand { get; }

        public FindUsInfoViewModel(INavigationService navigationservice, IAnalyticsService analyticsService) : base(navigationservice, analyticsService)
        {
            Title = "Find us";
            LoadLocalIECofficeCommand = new DelegateCommand(OnLoadLocalIECofficeCommand);
            BackCommand = new DelegateCommand(OnBackCommandExecutedAsync);
            NationalPhoneCommand = new DelegateCommand(OnNationalPhoneCommand);
            ContactCentreCommand = new DelegateCommand(OnContantCentrePhoneCommand);
            SendEmailCommand = new DelegateCommand(OnSendEmailCommand);
            SocialMediaCommand = new DelegateCommand<string>(NavigateToSocialMedia);
        }

        /// <summary>
        /// Builds a one-recipient message and hands it to the platform composer. An exception from
        /// the composer is logged rather than thrown, since nothing awaits this async void method.
        /// </summary>
        public async void OnSendEmailCommand()
        {
            List<string> recipients = new List<string>();
            recipients.Add("info@contact.example");

            try
            {
                var message = new EmailMessage
                {
                    To = recipients
                };
                await Email.ComposeAsync(message);
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "FindUsInfoViewModel.OnSendEmailCommand()" } });
            }
        }

        /// <summary>
        /// Opens the dialer with a fixed number; any exception from the dialer is logged.
        /// </summary>
        void OnNationalPhoneCommand()
        {
            try
            {
                PhoneDialer.Open("0120000000");
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "FindUsInfoViewModel.OnPhoneCommand2()" } });
            }
        }

        void OnContantCentrePhoneCommand()
        {
            try
            {
                PhoneDialer.Open("080000000");
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "FindUsInfoViewModel.OnPhoneCommand2()" } });
            }
        }

        /// <summary>
        /// The link comes from the command parameter, and External mode opens it in the system
        /// browser instead of inside the app. An exception here is not caught.
        /// </summary>
        async void NavigateToSocialMedia(string socialMediaUrl)
        {
            await Browser.OpenAsync(socialMediaUrl, BrowserLaunchMode.External);
        }

        async void OnLoadLocalIECofficeCommand()
        {
            await NavigationService.NavigateAsync("LocalIECofficePage");
        }

        /// <summary>
        /// The leading slash makes this an absolute navigation that rebuilds the stack as Index,
        /// then Navigation, then HomePage, instead of pushing onto the current stack. IsBusy is
        /// cleared in finally whether or not navigation fails.
        /// </summary>
        public async void OnBackCommandExecutedAsync()
        {
            IsBusy = true;
            try
            {
                await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "FindUsInfoViewModel.OnBackCommandExecutedAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
