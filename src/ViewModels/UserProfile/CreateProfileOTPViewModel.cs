/*
 * Third screen of profile creation, where the pin is checked against the server and a new pin can
 * be requested. The pin is read from CurrentUserProfile.Token, not from a property of its own. On
 * a valid pin it navigates to the password page with the same profile. Failed calls show a dialog,
 * while exceptions are only sent to analytics.
 */
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.UserProfile;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.UserProfile
{
    public class CreateProfileOTPViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly ICreateProfileApiDataService _createProfileApiDataService;

        public CreateProfileOTPViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            ICreateProfileApiDataService createProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: CreateProfileOTP");
            Title = "Create profile";

            SubmitOTPCommand = new DelegateCommand(OnSubmitOTPCommandAsync, () => !IsBusy);
            // The resend command has no can-execute check, so it stays available while IsBusy is
            // set.
            ReSendOTPCommand = new DelegateCommand(OnReSendOTPCommandAsync);

            _dialogService = dialogService;
            _createProfileApiDataService = createProfileApiDataService;
        }

        public DelegateCommand SubmitOTPCommand { get; }
        public DelegateCommand ReSendOTPCommand { get; }

        DalvoVel.Models.UserProfile _userProfile;
        public DalvoVel.Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set => SetProperty(ref _userProfile, value);
        }

        private async void OnSubmitOTPCommandAsync()
        {
            try
            {
                IsBusy = true;

                // A null or empty Token does nothing: no request and no dialog, and IsBusy still
                // resets in finally.
                if (!string.IsNullOrEmpty(CurrentUserProfile.Token))
                {
                    var result = await _createProfileApiDataService.ValidateOTPToken(CurrentUserProfile);
                    if (!result.Success)
                    {
                        await _dialogService.DisplayAlertAsync("Create profile", result.Message ?? Resources.MyProfile_OTPFailure, "OK");
                        return;
                    }

                    var param = new NavigationParameters
                    {
                        {"UserProfile", CurrentUserProfile}
                    };
                    // The profile passed on still holds the validated Token.
                    await NavigationService.NavigateAsync("CreateProfilePasswordPage", param);
                }
            }
            catch (Exception ex)
            {
                // Exceptions show no dialog; only analytics records them.
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CreateProfileOTPViewModel.OnSubmitOTPCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnReSendOTPCommandAsync()
        {
            try
            {
                IsBusy = true;

                // Resends through the same call as the previous screen, so the channel is
                // whichever contact field that screen left set.
                var result = await _createProfileApiDataService.SendOTPToken(CurrentUserProfile);
                if (result.Success)
                {
                    await _dialogService.DisplayAlertAsync("Create profile", "A new One-Time-Pin has been sent.", "OK");
                }
                else
                {
                    // The fallback is chosen by field rather than by a flag: a null EmailAddress
                    // means the cellphone was used, matching how the previous screen clears the
                    // field not chosen.
                    await _dialogService.DisplayAlertAsync("Create profile", result.Message ?? (CurrentUserProfile.EmailAddress == null ? Resources.MyProfile_PhoneNumberOTPFailure : Resources.MyProfile_EmailAddressOTPFailure), "OK");
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CreateProfileOTPViewModel.OnReSendOTPCommandAsync()" } });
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
