/*
 * Backs the page that edits the user's security question, working on a profile that arrives as the
 * "UserProfile" navigation parameter in OnNavigatedTo and is held in CurrentUserProfile. Confirm
 * sends that profile to the profile service, reports the result in an alert, and on success moves
 * to the profile page with the ID number. Logout returns to the login page. Confirm relies on
 * OnNavigatedTo having set the profile first.
 */
using System;
using Microsoft.AppCenter.Analytics;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.UserProfile;
using DalvoVel.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace DalvoVel.ViewModels.UserProfile
{
    public class UpdateSecurityQuestionViewModel : BaseViewModel
    {
        private readonly IManageProfileApiDataService _manageProfileApiDataService;

        private readonly IPageDialogService _dialogService;

        public DelegateCommand LogoutCommand { get; }

        private DalvoVel.Models.UserProfile _userProfile;
        public DelegateCommand ConfirmCommand { get; }

        public UpdateSecurityQuestionViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IManageProfileApiDataService manageProfileApiDataService,
            IPageDialogService dialogService)
            : base(navigationService, analyticsService)
        {
            // Recorded once for each instance, at construction.
            AnalyticsService.TrackEvent("Module: UpdateSecurityQuestions");

            Title = "Security question";

            LogoutCommand = new DelegateCommand(OnLogoutCommandAsync);

            ConfirmCommand = new DelegateCommand(OnConfirmCommandExecuted);

            _manageProfileApiDataService = manageProfileApiDataService;
            _dialogService = dialogService;

        }

        public Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set => SetProperty(ref _userProfile, value);
        }

        /// <summary>
        /// The leading "/" makes the navigation absolute, replacing the whole stack so the user
        /// cannot go back into the profile pages.
        /// </summary>
        private async void OnLogoutCommandAsync()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
        }

        private async void OnConfirmCommandExecuted()
        {
            try
            {
                // Cleared in the finally block, so it is reset on success, failure and exception
                // alike.
                IsBusy = true;

                var result = await _manageProfileApiDataService.UpdateUserProfile(CurrentUserProfile);

                if (!result.Success)
                {
                    // Falls back to fixed text when the service returns no message.
                    await _dialogService.DisplayAlertAsync("My profile", result.Message ?? "Failed to update security question", "Ok");
                }
                else
                {
                    await _dialogService.DisplayAlertAsync("My profile", "Your security question has been successfully updated.", "Ok");

                    NavigationParameters param = new NavigationParameters();
                    // Only the ID number is passed on; the profile page is given nothing else
                    // about the updated profile.
                    param.Add("IDNumber", CurrentUserProfile.IDNumber);

                    await NavigationService.NavigateAsync("/Index/Navigation/MyProfilePage", param);
                }
            }
            catch (Exception e)
            {
                // The error is recorded with the method name, but the user sees no alert.
                AnalyticsService.TrackError(e, new System.Collections.Generic.Dictionary<string, string> { { "Method", "UpdateSecurityQuestionViewModel.OnConfirmCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                // If the key is missing, any profile already held is kept.
                if (parameters.ContainsKey("UserProfile"))
                {
                    // The "as" cast gives null when the value is not a UserProfile, clearing the
                    // current profile.
                    CurrentUserProfile = parameters["UserProfile"] as Models.UserProfile;
                }
            }
        }
    }
}
