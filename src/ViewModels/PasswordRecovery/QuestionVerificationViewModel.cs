/*
 * Confirms identity with the user's security answer. OnNavigatedTo loads the profile; Next sends
 * its UserId and the typed answer to the API. On success the answer is stored in the profile's
 * Token, and the profile goes with the SecuryQuestion channel to the change-password page. A
 * rejected answer shows an alert, and exceptions are logged only.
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
    public class QuestionVerificationViewModel : BaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IForgotPasswordApiDataService _forgotPasswordApiDataService;
        private Models.UserProfile _userProfile;
        public DelegateCommand NextCommand { get; }

        string _securityAnswer;
        public string SecurityAnswer
        {
            get => _securityAnswer;
            set
            {
                SetProperty(ref _securityAnswer, value);
            }
        }

        bool _enableReminder;
        public bool EnableReminder
        {
            get => _enableReminder;
            set
            {
                SetProperty(ref _enableReminder, value);
            }
        }

        public QuestionVerificationViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPageDialogService pageDialogService, IForgotPasswordApiDataService forgotPasswordApiDataService)
           : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: QuestionVerification");
            Title = "Recover password";
            // Next is enabled only while no check is running, as judged when its can-execute is
            // evaluated.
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

        private async void OnNextCommandAsync()
        {
            IsBusy = true;
            try
            {
                // The answer is sent exactly as bound, and is null if the field was never edited.
                var result = await _forgotPasswordApiDataService.IsSecurityAnswerValidAsync(CurrentUserProfile.UserId, SecurityAnswer);
                if (!result.Success)
                {
                    await _pageDialogService.DisplayAlertAsync("Password recovery", Resources.PasswordRecovery_ValidateQuestionAnswerFailure, "OK");
                    return;
                }
                // Token is the same field the OTP page checks a pin from, so the profile handed on
                // carries the verified answer as its proof value.
                CurrentUserProfile.Token = SecurityAnswer;
                var param = new NavigationParameters
                {
                    {"UserProfile", CurrentUserProfile},
                    {"VerficationType", AccountRecoveryType.SecuryQuestion}
                };
                await NavigationService.NavigateAsync("ChangePasswordRecoveryPage", param);
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "QuestionVerificationViewModel.OnOnNextCommandAsync()" } });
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
                    // A value that is not a UserProfile becomes null through as; Next then fails
                    // on UserId, and that exception is caught and logged.
                    CurrentUserProfile = parameters["UserProfile"] as Models.UserProfile;
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "QuestionVerificationViewModel.OnNavigatedTo()" } });
            }
        }
    }
}
