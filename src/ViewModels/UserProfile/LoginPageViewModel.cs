/*
 * Signs a user in. The ID number is validated first, then the login service authenticates the ID
 * number with the password. On success, navigation is reset to the profile page with the ID number
 * passed under "IDNumber". Two further commands push the forgot-password and create-profile pages,
 * and one flips password masking. PasswordSwitchIcon is computed from HidePasswordText, and the
 * flag's setter raises the icon's change so the two stay in step.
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
    public class LoginPageViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IValidationService _validationService;
        private readonly ILoginApiDataService _loginApiDataService;

        public LoginPageViewModel(
            INavigationService navigationService,
            ValidationService validationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            ILoginApiDataService loginApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: Login");
            Title = "MySYTERIA";

            SignInCommand = new DelegateCommand(OnSignInCommandAsync, () => !IsBusy);
            NavigateCommand = new DelegateCommand(OnNavigateCommandAsync);
            ProfileCommand = new DelegateCommand(OnProfileCommandAsync);
            // Assigning through the property runs its setter, so the icon's change notification is
            // raised too.
            PasswordSwitchCommand = new DelegateCommand(() => HidePasswordText = !HidePasswordText);

            _validationService = validationService;
            _dialogService = dialogService;
            _loginApiDataService = loginApiDataService;
        }

        public DelegateCommand SignInCommand { get; }
        public DelegateCommand NavigateCommand { get; }
        public DelegateCommand ProfileCommand { get; }
        public DelegateCommand PasswordSwitchCommand { get; }

        #region ---- Public properties ----
        string _idNumber;
        public string IDNumber
        {
            get => _idNumber;
            set => SetProperty(ref _idNumber, value);
        }

        string _password;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        bool _hidePasswordText = true;
        public bool HidePasswordText
        {
            get => _hidePasswordText;
            // Prism's SetProperty runs the callback only when the value actually changes. For
            // example, true to false raises both changes, and the icon then reads
            // HidePassword.png.
            set => SetProperty(ref _hidePasswordText, value, () => RaisePropertyChanged(nameof(PasswordSwitchIcon)));
        }

        public string PasswordSwitchIcon => HidePasswordText ? "ShowPassword.png" : "HidePassword.png";
        #endregion

        #region ---- Command functions ----
        private async void OnSignInCommandAsync()
        {
            try
            {
                IsBusy = true;

                // An invalid ID never reaches the login service. The alert is shown and the
                // command stops.
                if (!await _validationService.SouthAfricanIDValidAsync(IDNumber))
                {
                    await _dialogService.DisplayAlertAsync("Invalid ID Number", Resources.Invalid_IDNumber, "OK");
                    return;
                }

                // The password gets no local check, so null or empty is passed to the service as
                // is.
                if (!await _loginApiDataService.AuthenticateUserAsync(IDNumber, Password))
                {
                    await _dialogService.DisplayAlertAsync("MySYTERIA", Resources.Invalid_Credentials, "OK");
                    return;
                }

                NavigationParameters param = new NavigationParameters();
                param.Add("IDNumber", IDNumber);

                // The absolute "/" path replaces the stack, so going back does not return to the
                // login page.
                await NavigationService.NavigateAsync("/Index/Navigation/MyProfilePage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "LoginPageViewModel.OnSignInCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Relative names are pushed onto the current stack. These two commands do not touch
        /// IsBusy.
        /// </summary>
        private async void OnNavigateCommandAsync()
        {
            await NavigationService.NavigateAsync("ForgotPasswordIdPage");
        }

        private async void OnProfileCommandAsync()
        {
            await NavigationService.NavigateAsync("CreateProfilePage");
        }
        #endregion
    }
}
