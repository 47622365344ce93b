/*
 * Handles the one-time-pin step of password recovery. OnNavigatedTo must run first: it takes the
 * user profile and the recovery channel from navigation parameters and builds the prompt text.
 * Resend asks the recovery API to send a new pin over that channel and reports the result in an
 * alert. Submit checks the Token held on the profile with the API and, on success, forwards the
 * profile and channel to the change-password page. Errors in either path are logged, reset OTPSent
 * and show no alert.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.UserProfile;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.PasswordRecovery
{
    public class PasswordRecoveryOTPViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IForgotPasswordApiDataService _forgotPasswordApiDataService;
        private string _stepIcon;
        private string _verificationMessage;
        private Models.UserProfile _userProfile;
        private AccountRecoveryType _verificationType;
        /// <summary>
        /// Starts false and is reset to false whenever a request or submission throws.
        /// </summary>
        private bool _OTPSent = false;
        public bool OTPSent
        {
            get => _OTPSent;
            set
            {
                SetProperty(ref _OTPSent, value);
            }
        }

        public PasswordRecoveryOTPViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPageDialogService dialogService, IForgotPasswordApiDataService forgotPasswordApiDataService)
           : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: PasswordRecoveryOTP");
            Title = "Recover password";
            _dialogService = dialogService;
            _forgotPasswordApiDataService = forgotPasswordApiDataService;
            // Resend has no IsBusy guard, unlike Submit.
            ReSendOTPCommand = new DelegateCommand(OnReSendOTPCommandExecuted);
            SubmitOTPCommand = new DelegateCommand(OnSubmitOTPCommandExecuted, () => !IsBusy);
        }

        public DelegateCommand ReSendOTPCommand { get; }
        public DelegateCommand SubmitOTPCommand { get; }

        public string StepIcon
        {
            get => _stepIcon;
            set
            {
                SetProperty(ref _stepIcon, value);
            }
        }

        public string VerificationMessage
        {
            get => _verificationMessage;
            set
            {
                SetProperty(ref _verificationMessage, value);
            }
        }

        public Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set
            {
                SetProperty(ref _userProfile, value);
            }
        }

        public AccountRecoveryType VerificationType
        {
            get => _verificationType;
            set
            {
                SetProperty(ref _verificationType, value);
            }
        }

        /// <summary>
        /// Builds the request from the profile's UserId and the integer value of the chosen
        /// channel. The enum's ToString gives the member name, so the Cellphone channel produces
        /// "sent to your Cellphone".
        /// </summary>
        private async void OnRequestOTPCommandExecuted()
        {
            try
            {
                IsBusy = true;
                var passwordRecoveryOTP = new RequestRecoveryByOneTimePin
                {
                    UserId = CurrentUserProfile.UserId,
                    VerificationMethod = (int)VerificationType
                };
                var result = await _forgotPasswordApiDataService.ForgotPasswordRequestOTP(passwordRecoveryOTP);
                if (result.Success)
                {
                    await _dialogService.DisplayAlertAsync("Password recovery", $"One-Time-Pin has been sent to your {VerificationType.ToString()}", "Ok");
                }
                else
                {
                    // A message from the server takes precedence; the resource text is used only
                    // when it is null.
                    await _dialogService.DisplayAlertAsync("Password recovery", result.Message ?? Resources.PasswordRecovery_PhoneNumberOTPFailure, "Ok");
                }
            }
            catch (Exception e)
            {
                OTPSent = false;
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "PasswordRecoveryOTPViewModel.OnRequestOTPCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Starts the async void request and returns at once; that method handles its own errors.
        /// </summary>
        private void OnReSendOTPCommandExecuted()
        {
            OnRequestOTPCommandExecuted();
        }

        private async void OnSubmitOTPCommandExecuted()
        {
            try
            {
                IsBusy = true;

                // A null or empty Token skips validation and navigation without any message, and
                // finally still clears IsBusy.
                if (!string.IsNullOrEmpty(CurrentUserProfile.Token))
                {
                    // The profile's PhoneNumber is sent with the check whichever channel was
                    // chosen.
                    var confirmToken = await _forgotPasswordApiDataService.IsOTPValidAsync(CurrentUserProfile.UserId, CurrentUserProfile.Token, CurrentUserProfile.PhoneNumber);
                    if (!confirmToken.Success)
                    {
                        await _dialogService.DisplayAlertAsync("Password recovery", confirmToken.Message ?? Resources.PasswordRecovery_ValidateOTPFailure, "Ok");
                        return;
                    }
                    // Uses the same "VerficationType" key spelling that OnNavigatedTo reads.
                    var param = new NavigationParameters
                    {
                        {"UserProfile", CurrentUserProfile},
                        {"VerficationType", VerificationType}
                    };
                    await NavigationService.NavigateAsync("ChangePasswordRecoveryPage", param);
                }
            }
            catch (Exception e)
            {
                OTPSent = false;
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "PasswordRecoveryOTPViewModel.OnSubmitOTPCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The profile and channel are read only when a "UserProfile" key is present.
            if (parameters != null && parameters.ContainsKey("UserProfile"))
            {
                CurrentUserProfile = parameters["UserProfile"] as Models.UserProfile;
                // The incoming value is turned into text and parsed back by name; if parsing
                // fails, the out variable holds the enum's default value, and that value is used.
                Enum.TryParse((parameters["VerficationType"])?.ToString(), out AccountRecoveryType verificationType);
                VerificationType = verificationType;
                // Uses the enum member name, e.g. "Please enter your OTP sent to your Cellphone to
                // proceed".
                VerificationMessage = "Please enter your OTP sent to your " + VerificationType.ToString() + " to proceed";
            }
        }
    }
}
