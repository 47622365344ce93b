/*
 * First step of password recovery by e-mail. The user retypes the account's e-mail address, and it
 * is compared with the profile passed in by navigation. On a match, a one-time pin is requested
 * for that user by e-mail. On success it navigates to the OTP page and passes the same profile and
 * the Email recovery type onward. A failed request shows a dialog, and exceptions show a dialog
 * and are also sent to analytics.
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
    public class EmailVerificationViewModel : BaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IForgotPasswordApiDataService _forgotPasswordApiDataService;
        private Models.UserProfile _userProfile;
        private string _emailAddress;

        public DelegateCommand NextCommand { get; }

        /// <summary>
        /// Shown until navigation supplies a profile; the FormmattedEmail parameter then replaces
        /// it, and a null value for that key makes it null.
        /// </summary>
        private string _emailFormatedText = "Email";
        public EmailVerificationViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPageDialogService pageDialogService, IForgotPasswordApiDataService forgotPasswordApiDataService)
           : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: EmailVerification");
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

        public string EmailFormatedText
        {
            get => _emailFormatedText;
            set
            {
                SetProperty(ref _emailFormatedText, value);
            }
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                SetProperty(ref _emailAddress, value);
            }
        }

        private async void OnNextCommandAsync()
        {
            IsBusy = true;
            try
            {
                // The != true form treats a null EmailAddress as a mismatch, and the comparison
                // ignores case, so "ABC" and "abc" match; a null CurrentUserProfile throws and
                // lands in the catch.
                if (EmailAddress?.Equals(CurrentUserProfile.EmailAddress, StringComparison.OrdinalIgnoreCase) != true)
                {
                    await _pageDialogService.DisplayAlertAsync("Password recovery", Resources.MyProfile_InvalidEmailAddress, "OK");
                    return;
                }
                // Only the user id and the method go to the server, with the method sent as the
                // enum's integer value.
                var passwordRecoveryOTP = new RequestRecoveryByOneTimePin
                {
                    UserId = CurrentUserProfile.UserId,
                    VerificationMethod = (int)AccountRecoveryType.Email
                };
                var result = await _forgotPasswordApiDataService.ForgotPasswordRequestOTP(passwordRecoveryOTP);
                if (result.Success)
                {
                    // Key names here, spelling included, must match what the receiving pages read;
                    // ChangePasswordRecoveryViewModel reads this same VerficationType key.
                    var param = new NavigationParameters
                    {
                        {"UserProfile", this.CurrentUserProfile},
                        {"VerficationType", AccountRecoveryType.Email}
                    };
                    await NavigationService.NavigateAsync("PasswordRecoveryOTPPage", param);
                }
                else
                {
                    // Server text comes first; the resource text covers a null Message.
                    await _pageDialogService.DisplayAlertAsync("Password recovery", result.Message ?? Resources.PasswordRecovery_EmailAddressOTPFailure, "Ok");
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "EmailVerificationViewModel.OnNextCommandAsync()" } });
                await _pageDialogService.DisplayAlertAsync("Password recovery", Resources.PasswordRecovery_EmailAddressOTPFailure, "Ok");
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
                    EmailFormatedText = (parameters["FormmattedEmail"])?.ToString();
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "EmailVerificationViewModel.OnNavigatedTo()" } });
            }
        }
    }
}
