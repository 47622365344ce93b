/*
 * Final step of creating a profile. A partly filled UserProfile arrives through navigation
 * parameters under "UserProfile". The user types the password twice, and each entry's masking can
 * be toggled on its own. ConfirmCommand then registers the profile, confirms it, and on success
 * resets navigation to the login page. OnNavigatedTo must have set CurrentUserProfile before
 * confirming, because the password is written into that object. IsBusy is raised for the whole
 * confirm and cleared in finally on every path.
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
    public class CreateProfilePasswordViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly ICreateProfileApiDataService _createProfileApiDataService;

        public CreateProfilePasswordViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            ICreateProfileApiDataService createProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: CreateProfilePassword");
            Title = "Create profile";

            PasswordSwitchCommand = new DelegateCommand(OnPasswordSwitchCommand);
            PasswordConfirmSwitchCommand = new DelegateCommand(OnPasswordConfirmSwitchCommand);
            // The can-execute predicate reads IsBusy each time the command is queried, so it
            // reflects the flag at that moment.
            ConfirmCommand = new DelegateCommand(OnConfirmCommandAsync, () => !IsBusy);

            _dialogService = dialogService;
            _createProfileApiDataService = createProfileApiDataService;
        }

        public DelegateCommand PasswordSwitchCommand { get; }
        public DelegateCommand PasswordConfirmSwitchCommand { get; }
        public DelegateCommand ConfirmCommand { get; }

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

        /// <summary>
        /// Starts true so the entry begins masked, matching the initial ShowPassword.png icon set
        /// below.
        /// </summary>
        bool _hidePasswordText = true;
        public bool HidePasswordText
        {
            get => _hidePasswordText;
            set => SetProperty(ref _hidePasswordText, value);
        }

        bool _hideConfirmPasswordText = true;
        public bool HideConfirmPasswordText
        {
            get => _hideConfirmPasswordText;
            set => SetProperty(ref _hideConfirmPasswordText, value);
        }

        /// <summary>
        /// The icon follows the hide flag: true gives ShowPassword.png and false gives
        /// HidePassword.png, as set by the switch commands.
        /// </summary>
        string _passwordSwitchIcon = "ShowPassword.png";
        public string PasswordSwitchIcon
        {
            get => _passwordSwitchIcon;
            set => SetProperty(ref _passwordSwitchIcon, value);
        }

        string _passwordConfirmSwitchIcon = "ShowPassword.png";
        public string PasswordConfirmSwitchIcon
        {
            get => _passwordConfirmSwitchIcon;
            set => SetProperty(ref _passwordConfirmSwitchIcon, value);
        }

        DalvoVel.Models.UserProfile _userProfile;
        public DalvoVel.Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set => SetProperty(ref _userProfile, value);
        }

        /// <summary>
        /// The flag is flipped first and the icon is chosen from the new value. For example, true
        /// becomes false, so the icon becomes HidePassword.png.
        /// </summary>
        private void OnPasswordSwitchCommand()
        {
            HidePasswordText = !HidePasswordText;
            PasswordSwitchIcon = HidePasswordText ? "ShowPassword.png" : "HidePassword.png";
        }

        private void OnPasswordConfirmSwitchCommand()
        {
            HideConfirmPasswordText = !HideConfirmPasswordText;
            PasswordConfirmSwitchIcon = HideConfirmPasswordText ? "ShowPassword.png" : "HidePassword.png";
        }

        /// <summary>
        /// This is async void, so no caller can observe exceptions. The whole body therefore sits
        /// in try/catch, and errors go only to analytics.
        /// </summary>
        private async void OnConfirmCommandAsync()
        {
            try
            {
                IsBusy = true;

                // A null or empty password is rejected before the comparison. For example, "abc"
                // against a null confirmation fails as a mismatch, while "abc" against "abc"
                // passes. The comparison is ordinal and case-sensitive.
                if (string.IsNullOrEmpty(Password) || Password != ConfirmPassword)
                {
                    await _dialogService.DisplayAlertAsync("Create profile", Resources.MyProfile_InvalidPassword, "OK");
                    return;
                }
                // If CurrentUserProfile is null here, this throws, and the catch logs the error
                // without showing an alert.
                CurrentUserProfile.Password = Password;

                // Confirm runs only when Register succeeded. Because result is reused, a failure
                // from either call reaches the same alert with that call's own message.
                var result = await _createProfileApiDataService.RegisterUserProfile(CurrentUserProfile);
                if (result.Success)
                {
                    result = await _createProfileApiDataService.ConfirmUserProfile(CurrentUserProfile);
                }
                if (!result.Success)
                {
                    // A null Message falls back to the generic failure resource text.
                    await _dialogService.DisplayAlertAsync("Create profile", result.Message ?? Resources.MyProfile_CreateFailure, "OK");
                    return;
                }

                await _dialogService.DisplayAlertAsync("Create profile", Resources.MyProfile_CreateSuccess, "OK");
                // The leading "/" makes this an absolute Prism navigation, which replaces the
                // navigation stack instead of pushing onto it.
                await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CreateProfilePasswordViewModel.OnConfirmCommandAsync()" } });
            }
            finally
            {
                // Runs after the early returns as well, so a validation failure also clears
                // IsBusy.
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // If parameters are null or the key is missing, the current profile is kept. If the
            // value is not a UserProfile, the as-cast stores null.
            if (parameters != null && parameters.ContainsKey("UserProfile"))
            {
                CurrentUserProfile = parameters["UserProfile"] as DalvoVel.Models.UserProfile;
            }
        }
    }
}
