/*
 * Lets a signed-in user change their password by entering the current one and the new one twice.
 * The profile comes in through navigation. Confirm checks that the new entries match, sends the
 * user id with the current and new passwords to the profile service, and reports the result. On
 * success it resets navigation to the profile page and passes the user's ID number. Three separate
 * toggles switch each password field between hidden and shown, and each raises only its own icon
 * property. IsBusy is set for the request and cleared in finally on every exit.
 */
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
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly IManageProfileApiDataService _manageProfileApiDataService;
        private readonly IPageDialogService _dialogService;

        public ChangePasswordViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IManageProfileApiDataService manageProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ChangePassword");
            Title = "Change password";

            _manageProfileApiDataService = manageProfileApiDataService;
            _dialogService = dialogService;

            ConfirmCommand = new DelegateCommand(OnConfirmCommandExecuted, () => !IsBusy);
            CurrentPasswordConfirmSwitchCommand = new DelegateCommand(() => HideCurrentPasswordText = !HideCurrentPasswordText);
            PasswordSwitchCommand = new DelegateCommand(() => HidePasswordText = !HidePasswordText);
            PasswordConfirmSwitchCommand = new DelegateCommand(() => HideConfirmPasswordText = !HideConfirmPasswordText);
        }

        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand CurrentPasswordConfirmSwitchCommand { get; }
        public DelegateCommand PasswordSwitchCommand { get; }
        public DelegateCommand PasswordConfirmSwitchCommand { get; }

        #region ---- Public properties ----
        /// <summary>
        /// Set only through navigation; it stays null if no profile arrives, and confirm then
        /// throws into its catch.
        /// </summary>
        DalvoVel.Models.UserProfile _userProfile;
        public DalvoVel.Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set => SetProperty(ref _userProfile, value);
        }

        string _currentPassword;
        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        string _password;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        string _confirmPassword;
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        bool _hideCurrentPasswordText = true;
        public bool HideCurrentPasswordText
        {
            get => _hideCurrentPasswordText;
            // Each toggle raises only its own icon, so the three fields switch on their own;
            // hidden (true) shows ShowPassword.png.
            set => SetProperty(ref _hideCurrentPasswordText, value, () => RaisePropertyChanged(nameof(CurrentPasswordSwitchIcon)));
        }

        bool _hidePasswordText = true;
        public bool HidePasswordText
        {
            get => _hidePasswordText;
            set => SetProperty(ref _hidePasswordText, value, () => RaisePropertyChanged(nameof(PasswordSwitchIcon)));
        }

        bool _hideConfirmPasswordText = true;
        public bool HideConfirmPasswordText
        {
            get => _hideConfirmPasswordText;
            set => SetProperty(ref _hideConfirmPasswordText, value, () => RaisePropertyChanged(nameof(PasswordConfirmSwitchIcon)));
        }

        public string CurrentPasswordSwitchIcon => HideCurrentPasswordText ? "ShowPassword.png" : "HidePassword.png";
        public string PasswordSwitchIcon => HidePasswordText ? "ShowPassword.png" : "HidePassword.png";
        public string PasswordConfirmSwitchIcon => HideConfirmPasswordText ? "ShowPassword.png" : "HidePassword.png";
        #endregion

        #region ---- Command functions ----
        private async void OnConfirmCommandExecuted()
        {
            try
            {
                IsBusy = true;

                // Only the new pair is checked here; the current password, even if empty, is left
                // to the server.
                if (string.IsNullOrEmpty(Password) || Password != ConfirmPassword)
                {
                    await _dialogService.DisplayAlertAsync("My profile", Resources.MyProfile_InvalidPassword, "Ok");
                    return;
                }

                // Unlike the recovery flow, this request carries the current password and no
                // token.
                var resetPassword = new ResetPassword
                {
                    UserId = CurrentUserProfile.UserId,
                    CurrentPassword = CurrentPassword,
                    NewPassword = Password
                };
                StatusMessage result = await _manageProfileApiDataService.ChangePassword(resetPassword);

                if (!result.Success)
                {
                    // Server text comes first; the resource text covers a null Message.
                    await _dialogService.DisplayAlertAsync("My profile", result.Message ?? Resources.MyProfile_ChangePasswordFailure, "Ok");
                    return;
                }

                await _dialogService.DisplayAlertAsync("My profile", Resources.MyProfile_PasswordChangeSuccess, "Ok");

                // The profile page receives only the ID number, not the profile object.
                NavigationParameters param = new NavigationParameters();
                param.Add("IDNumber", CurrentUserProfile.IDNumber);

                // The absolute path rebuilds the stack from Index, so back does not return to this
                // form.
                await NavigationService.NavigateAsync("/Index/Navigation/MyProfilePage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "ChangePasswordViewModel.OnConfirmCommandExecuted()" } });
                await _dialogService.DisplayAlertAsync("My profile", Resources.MyProfile_ChangePasswordFailure, "Ok");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region ---- Overrides ----
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Requires a non-null parameters object, since neither a null check nor a try guards
            // this call.
            if (parameters.ContainsKey("UserProfile"))
            {
                CurrentUserProfile = parameters["UserProfile"] as Models.UserProfile;
            }
        }
        #endregion
    }
}
