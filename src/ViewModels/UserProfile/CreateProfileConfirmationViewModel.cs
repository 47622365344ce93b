/*
 * Second screen of profile creation, where the user chooses whether the one-time pin goes to the
 * cellphone number or to an e-mail address. Before the send request, the profile is shaped so that
 * only the chosen contact field is set. The profile comes from navigation, and the same object
 * goes on to the OTP page when sending succeeds. A phone number cleared when e-mail is chosen is
 * kept in a field, so choosing the cellphone again restores it.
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
    public class CreateProfileConfirmationViewModel : BaseViewModel
    {
        private readonly IValidationService _validationService;
        private readonly IPageDialogService _dialogService;
        private readonly ICreateProfileApiDataService _createProfileApiDataService;

        public CreateProfileConfirmationViewModel(
            INavigationService navigationService,
            ValidationService validationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            ICreateProfileApiDataService createProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: CreateProfileConfirmation");
            Title = "Create profile";

            RequestOTPCommand = new DelegateCommand(OnRequestOTPCommandAsync, () => !IsBusy);

            _validationService = validationService;
            _dialogService = dialogService;
            _createProfileApiDataService = createProfileApiDataService;
        }

        public DelegateCommand RequestOTPCommand { get; }

        bool _cellPhoneSelected = false;
        public bool CellPhoneSelected
        {
            get => _cellPhoneSelected;
            set => SetProperty(ref _cellPhoneSelected, value);
        }

        bool _emailSelected = false;
        public bool EmailSelected
        {
            get => _emailSelected;
            set => SetProperty(ref _emailSelected, value);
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

        // the cellphone number typed before the e-mail address was chosen, for a return to the cellphone
        string _phoneNumber;

        DalvoVel.Models.UserProfile _userProfile;
        public DalvoVel.Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set => SetProperty(ref _userProfile, value);
        }

        private async void OnRequestOTPCommandAsync()
        {
            try
            {
                IsBusy = true;

                // The cellphone wins if both flags are true, because it is tested first.
                if (CellPhoneSelected)
                {
                    // Brings back a number saved by an earlier e-mail choice; e.g. with a phone
                    // set, choosing e-mail saves and clears it, and then choosing cellphone
                    // restores it. Clearing EmailAddress leaves only the phone set.
                    CurrentUserProfile.PhoneNumber = CurrentUserProfile.PhoneNumber ?? _phoneNumber;
                    CurrentUserProfile.EmailAddress = null;
                }
                else if (EmailSelected)
                {
                    // Requires both a valid address and an exact, case-sensitive match with the
                    // confirmation; "A" against "a" fails.
                    if (!await _validationService.EmailValidAsync(EmailAddress) || EmailAddress != ConfirmEmailAddress)
                    {
                        await _dialogService.DisplayAlertAsync("Create profile", Resources.MyProfile_InvalidEmailAddress, "OK");
                        return;
                    }
                    CurrentUserProfile.EmailAddress = EmailAddress;
                    // The ?? keeps an already saved number when PhoneNumber is null, so repeated
                    // e-mail attempts do not lose it.
                    _phoneNumber = CurrentUserProfile.PhoneNumber ?? _phoneNumber;
                    CurrentUserProfile.PhoneNumber = null;
                }
                else
                {
                    // With neither option selected, nothing is sent.
                    await _dialogService.DisplayAlertAsync("Create profile", "Please select a communication option to receive an OTP.", "OK");
                    return;
                }

                var result = await _createProfileApiDataService.SendOTPToken(CurrentUserProfile);
                if (!result.Success)
                {
                    // The fallback text follows the current selection, checking CellPhoneSelected
                    // first.
                    await _dialogService.DisplayAlertAsync("Create profile", result.Message ?? (CellPhoneSelected ? Resources.MyProfile_PhoneNumberOTPFailure : Resources.MyProfile_EmailAddressOTPFailure), "OK");
                    return;
                }

                var param = new NavigationParameters
                {
                    {"UserProfile", CurrentUserProfile}
                };
                // The OTP page gets the same profile object, with only the chosen contact field
                // set.
                await NavigationService.NavigateAsync("CreateProfileOTPPage", param);
            }
            catch (Exception ex)
            {
                // Exceptions are tracked but no dialog is shown, so the page only stops being
                // busy.
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CreateProfileConfirmationViewModel.OnRequestOTPCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("UserProfile"))
            {
                CurrentUserProfile = parameters["UserProfile"] as DalvoVel.Models.UserProfile;
            }
        }
    }
}
