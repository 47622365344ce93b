/*
 * Confirms identity by asking the user to re-enter the phone number held on their profile, then
 * requests an SMS one-time pin. OnNavigatedTo loads the profile and a masked phone label sent by
 * the method selection page. On Next, a mismatch stops with an alert. A match requests a pin for
 * the Cellphone channel and, on success, opens the OTP page with the profile and that channel.
 * Exceptions are logged only.
 */
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using DalvoVel.Models;
using DalvoVel.Services.UserProfile;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.PasswordRecovery
{
    public class PhoneVerificationViewModel : BaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IForgotPasswordApiDataService _forgotPasswordApiDataService;
        private Models.UserProfile _userProfile;
        private string _cellphoneNumber;

        public DelegateCommand NextCommand { get; }

        /// <summary>
        /// Default label, replaced in OnNavigatedTo by the masked number passed as
        /// "FormattedPhone".
        /// </summary>
        private string _cellphoneFormatedText = "Cell phone";
        public PhoneVerificationViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPageDialogService pageDialogService, IForgotPasswordApiDataService forgotPasswordApiDataService)
           : base(navigationService, analyticsService)
        {
            // Analytics records this page under the same module name as the ID entry page.
            AnalyticsService.TrackEvent("Module: ForgotPasswordId");
            Title = "Recover password";
            NextCommand = new DelegateCommand(OnNextCommandAsync, () => !IsBusy);
            _pageDialogService = pageDialogService;
            _forgotPasswordApiDataService = forgotPasswordApiDataService;
        }
        
        public Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set
            {
                SetProperty(ref _userProfile, value);
            }
        }

        public string CellphoneFormatedText
        {
            get => _cellphoneFormatedText;
            set
            {
                SetProperty(ref _cellphoneFormatedText, value);
            }
        }

        public string CellphoneNumber
        {
            get => _cellphoneNumber;
            set
            {
                SetProperty(ref _cellphoneNumber, value);
            }
        }

        private async void OnNextCommandAsync()
        {
            IsBusy = true;
            try
            {
                // The comparison is ordinal, ignores case, and neither trims nor reformats, so
                // "0821234567" does not match "082 123 4567". A null entry yields null from ?. and
                // null != true, so it also gets the alert.
                if (CellphoneNumber?.Equals(CurrentUserProfile.PhoneNumber, StringComparison.OrdinalIgnoreCase) != true)
                {
                    await _pageDialogService.DisplayAlertAsync("Password recovery", Resources.PasswordRecovery_ValidatePhoneNumberFailure, "OK");
                    return;
                }
                var passwordRecoveryOTP = new RequestRecoveryByOneTimePin
                {
                    UserId = CurrentUserProfile.UserId,
                    VerificationMethod = (int)AccountRecoveryType.Cellphone
                };
                var result = await _forgotPasswordApiDataService.ForgotPasswordRequestOTP(passwordRecoveryOTP);
                if (result.Success)
                {
                    var param = new NavigationParameters
                    {
                        {"UserProfile", this.CurrentUserProfile},
                        {"VerficationType", AccountRecoveryType.Cellphone}
                    };
                    await NavigationService.NavigateAsync("PasswordRecoveryOTPPage", param);
                }
                else
                {
                    // Prefers the server's message and falls back to the resource text when it is
                    // null.
                    await _pageDialogService.DisplayAlertAsync("Password recovery", result.Message ?? Resources.PasswordRecovery_PhoneNumberOTPFailure, "Ok");
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "PhoneVerificationViewModel.OnOnNextCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                if (parameters != null && parameters.ContainsKey("UserProfile"))
                {
                    CurrentUserProfile = parameters["UserProfile"] as Models.UserProfile;
                    // ?.ToString() leaves the label null when the passed value is null.
                    CellphoneFormatedText = (parameters["FormattedPhone"])?.ToString();
                }
            }
            catch (Exception e)
            {
                // On an exception the page keeps whatever values it already had.
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "PhoneVerificationViewModel.OnNavigatedTo()" } });
            }
        }
    }
}
