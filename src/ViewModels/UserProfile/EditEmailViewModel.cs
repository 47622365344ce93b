/*
 * Changes the account's e-mail address. The profile from navigation is held in a private field,
 * and only its current address is exposed for display. Next requires the new address to pass the
 * validation service and to equal the confirmation. It then asks the service for an OTP on a new
 * UserProfile carrying UserId, IDNumber and the new address. On success it navigates to the OTP
 * page with that object. Leaving the page hands the held profile back.
 */
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.UserProfile;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.UserProfile
{
    public class EditEmailViewModel : BaseViewModel
    {
        private readonly IManageProfileApiDataService _manageProfileApiDataService;
        private readonly IPageDialogService _dialogService;
        private readonly IValidationService _validationService;

        /// <summary>
        /// Kept in a plain field without change notification. The view sees it only through
        /// CurrentEmailAddress, which is copied once in OnNavigatedTo.
        /// </summary>
        private DalvoVel.Models.UserProfile _userProfile;

        public EditEmailViewModel(
            INavigationService navigationService,
            ValidationService validationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IManageProfileApiDataService manageProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: EditEmail");
            Title = "Email address";

            _manageProfileApiDataService = manageProfileApiDataService;
            _dialogService = dialogService;
            _validationService = validationService;

            // The can-execute predicate reads IsBusy whenever the command is queried.
            NextCommand = new DelegateCommand(OnNextCommandExecuted, () => !IsBusy);
        }

        public DelegateCommand NextCommand { get; }

        #region ---- Public properties ----
        string _currentEmailAddress;
        public string CurrentEmailAddress
        {
            get => _currentEmailAddress;
            set => SetProperty(ref _currentEmailAddress, value);
        }

        string _emailAddress;
        public string EmailAddress
        {
            get => _emailAddress;
            set => SetProperty(ref _emailAddress, value);
        }

        string _confirmEmailAddress;
        public string ConfirmEmailAddress
        {
            get => _confirmEmailAddress;
            set => SetProperty(ref _confirmEmailAddress, value);
        }
        #endregion

        #region ---- Command functions ----
        private async void OnNextCommandExecuted()
        {
            try
            {
                IsBusy = true;

                if (!await _validationService.EmailValidAsync(EmailAddress) || EmailAddress != ConfirmEmailAddress)
                {
                    await _dialogService.DisplayAlertAsync("My profile", Resources.MyProfile_InvalidEmailAddress, "Ok");
                    return;
                }

                // A null _userProfile makes this throw, and the exception is only logged by the
                // catch.
                var newContact = new DalvoVel.Models.UserProfile
                {
                    UserId = _userProfile.UserId,
                    IDNumber = _userProfile.IDNumber,
                    EmailAddress = EmailAddress
                };
                StatusMessage result = await _manageProfileApiDataService.ContactAccountOTP(newContact);

                // A null Message falls back to the e-mail OTP failure resource text.
                if (!result.Success)
                {
                    await _dialogService.DisplayAlertAsync("My profile", result.Message ?? Resources.MyProfile_EmailAddressOTPFailure, "Ok");
                    return;
                }

                NavigationParameters param = new NavigationParameters();
                param.Add("UserProfile", newContact);

                await NavigationService.NavigateAsync("ContactAccountOTPPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "EditEmailViewModel.OnNextCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region ---- Overrides ----
        // Back hands the profile to the personal information page again.
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("UserProfile", _userProfile);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("UserProfile"))
            {
                _userProfile = parameters["UserProfile"] as Models.UserProfile;
                // The null-conditional gives a null current address when the key is present but
                // its value is not a UserProfile.
                CurrentEmailAddress = _userProfile?.EmailAddress;
            }
        }
        #endregion
    }
}
