/*
 * First step of creating a profile. It collects an ID number, names and an acceptance toggle. On
 * Continue it checks the toggle, then the ID number through the validation service, and only then
 * navigates on. The next page receives a new UserProfile under "UserProfile" carrying just
 * IDNumber, FirstNames and Surname. A second command fetches terms and conditions and shows their
 * description in an alert. Both commands hold IsBusy while running and only log exceptions.
 */
using DalvoVel.Helpers;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.UserProfile;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.UserProfile
{
    public class CreateProfileViewModel : BaseViewModel
    {
        private readonly IValidationService _validationService;
        private readonly IPageDialogService _dialogService;
        private readonly ICreateProfileApiDataService _createProfileApiDataService;

        /// <summary>
        /// The concrete ValidationService is requested but kept behind its IValidationService
        /// interface.
        /// </summary>
        public CreateProfileViewModel(
            INavigationService navigationService,
            ValidationService validationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            ICreateProfileApiDataService createProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: CreateProfile");
            Title = "Create profile";

            TermsAndConditionsCommand = new DelegateCommand(OnTermsAndConditionsCommandAsync);
            ContinueCommand = new DelegateCommand(OnContinueCommandAsync, () => !IsBusy);

            _validationService = validationService;
            _dialogService = dialogService;
            _createProfileApiDataService = createProfileApiDataService;
        }

        public DelegateCommand TermsAndConditionsCommand { get; }
        public DelegateCommand ContinueCommand { get; }

        string _idNumber;
        public string IDNumber
        {
            get => _idNumber;
            set => SetProperty(ref _idNumber, value);
        }

        string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        string _surname;
        public string Surname
        {
            get => _surname;
            set => SetProperty(ref _surname, value);
        }

        /// <summary>
        /// Must be true for Continue to proceed. It is checked before the ID number, so leaving it
        /// off shows the acceptance alert even when the ID is also invalid.
        /// </summary>
        bool _enableReminder;
        public bool EnableReminder
        {
            get => _enableReminder;
            set => SetProperty(ref _enableReminder, value);
        }

        private async void OnTermsAndConditionsCommandAsync()
        {
            try
            {
                IsBusy = true;

                var termsAndConditions = await _createProfileApiDataService.GetTermsAndConditionsAsync();
                // A null result shows no alert, leaving the user where they were.
                if (termsAndConditions != null)
                {
                    await _dialogService.DisplayAlertAsync("Privacy policy", termsAndConditions.TermsDescription, "OK");
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CreateProfileViewModel.OnTermsAndConditionsCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnContinueCommandAsync()
        {
            try
            {
                IsBusy = true;

                if (!EnableReminder)
                {
                    await _dialogService.DisplayAlertAsync("Create profile", Resources.TermsConditions_Acceptance, "OK");
                    return;
                }
                // Name and Surname get no check, so null or empty values pass through into the
                // profile.
                if (!await _validationService.SouthAfricanIDValidAsync(IDNumber))
                {
                    await _dialogService.DisplayAlertAsync("Invalid ID Number", Resources.Invalid_IDNumber, "OK");
                    return;
                }

                // Fields other than these three keep their defaults for later steps to fill.
                var param = new NavigationParameters
                {
                    {"UserProfile", new DalvoVel.Models.UserProfile { IDNumber = IDNumber, FirstNames = Name, Surname = Surname }}
                };
                // A relative name, so the page is pushed onto the current stack.
                await NavigationService.NavigateAsync("CreateProfileConfirmationPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CreateProfileViewModel.OnContinueCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
