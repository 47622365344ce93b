/*
 * Final step of password recovery, where the user enters and confirms a new password. It is sent
 * with the user id and token taken from the profile passed in by navigation. Navigation also
 * supplies the recovery method. Confirm checks that the two entries match, calls the reset service
 * with that method and shows the outcome in a dialog. On success it resets navigation to the login
 * page. IsBusy is set for the whole request and cleared in the finally block on every exit.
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
    public class ChangePasswordRecoveryViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IForgotPasswordApiDataService _forgotPasswordApiDataService;
        private Models.UserProfile _userProfile;
        /// <summary>
        /// Stays at the enum's default value if the navigation parameter is missing or does not
        /// parse.
        /// </summary>
        private AccountRecoveryType _verificationType;

        public ChangePasswordRecoveryViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPageDialogService dialogService, IForgotPasswordApiDataService forgotPasswordApiDataService)
           : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ChangePasswordRecovery");
            Title = "Recover password";
            _dialogService = dialogService;
            _forgotPasswordApiDataService = forgotPasswordApiDataService;
            ConfirmCommand = new DelegateCommand(OnConfirmCommandExecuted, () => !IsBusy);
            PasswordSwitchCommand = new DelegateCommand(() => HidePasswordText = !HidePasswordText);
            PasswordConfirmSwitchCommand = new DelegateCommand(() => HideConfirmPasswordText = !HideConfirmPasswordText);
        }

        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand PasswordSwitchCommand { get; }
        public DelegateCommand PasswordConfirmSwitchCommand { get; }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value);
            }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                SetProperty(ref _confirmPassword, value);
            }
        }

        private bool _hidePasswordText = true;
        public bool HidePasswordText
        {
            get => _hidePasswordText;
            set
            {
                // The callback runs only when the value really changes, and it re-raises the icon
                // so the view follows the toggle; e.g. true to false switches ShowPassword.png to
                // HidePassword.png.
                SetProperty(ref _hidePasswordText, value, () => RaisePropertyChanged(nameof(PasswordSwitchIcon)));
            }
        }

        private bool _hideConfirmPasswordText = true;
        public bool HideConfirmPasswordText
        {
            get => _hideConfirmPasswordText;
            set
            {
                SetProperty(ref _hideConfirmPasswordText, value, () => RaisePropertyChanged(nameof(PasswordConfirmSwitchIcon)));
            }
        }

        public string PasswordSwitchIcon => HidePasswordText ? "ShowPassword.png" : "HidePassword.png";
        public string PasswordConfirmSwitchIcon => HideConfirmPasswordText ? "ShowPassword.png" : "HidePassword.png";

        private async void OnConfirmCommandExecuted()
        {
            try
            {
                IsBusy = true;

                // Rejects an empty password or a mismatch before any network call; e.g. "abc"
                // against "abd" shows the invalid-password alert and returns, with finally still
                // clearing IsBusy.
                if (string.IsNullOrEmpty(Password) || Password != ConfirmPassword)
                {
                    await _dialogService.DisplayAlertAsync("Password recovery", Resources.MyProfile_InvalidPassword, "Ok");
                    return;
                }
                // UserId and Token are read from the profile passed in by navigation; if none
                // arrived, _userProfile is null and the exception falls into the catch below.
                var resetPassword = new ResetPassword
                {
                    UserId = _userProfile.UserId,
                    NewPassword = Password,
                    Token = _userProfile.Token
                };
                var result = await _forgotPasswordApiDataService.ConfirmResetPassword(resetPassword, _verificationType);
                if (!result.Success)
                {
                    // A server message takes priority; the fixed text covers a null Message.
                    await _dialogService.DisplayAlertAsync("Password recovery", result.Message ?? "Failed to reset your password", "Ok");
                    return;
                }
                await _dialogService.DisplayAlertAsync("Password recovery", Resources.MyProfile_PasswordChangeSuccess, "Ok");
                // An absolute path replaces the navigation stack, so back does not lead into the
                // recovery pages again.
                await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "ChangePasswordRecoveryViewModel.OnConfirmCommandExecuted()" } });
                await _dialogService.DisplayAlertAsync("Password recovery", "Failed to reset your password", "Ok");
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
                _userProfile = parameters["UserProfile"] as Models.UserProfile;
                // The key is spelled VerficationType and must match what the sending page adds.
                Enum.TryParse((parameters["VerficationType"])?.ToString(), out _verificationType);
            }
        }
    }
}
