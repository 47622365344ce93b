/*
 * Lets the user choose how to prove their identity: cell phone, email or security question.
 * OnNavigatedTo stores the profile and starts building masked labels for the email and phone
 * options. Next checks the three selection flags in a fixed order and opens the matching
 * verification page with the profile. For phone or email it also passes the masked label. With
 * nothing selected it shows an alert.
 */
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.PasswordRecovery
{
    public class VerificationMethodSelectionViewModel : BaseViewModel
    {
        private readonly IValidationService _validationService;
        private readonly IPageDialogService _pageDialogService;

        private Models.UserProfile _userProfile;
        public DelegateCommand NextCommand { get; }
        public DelegateCommand CancelCommand { get; }

        /// <summary>
        /// The three selection flags are independent; if more than one is true, Next takes cell
        /// phone first, then email, then security question.
        /// </summary>
        private bool _cellPhoneSelected = false;
        public bool CellPhoneSelected
        {
            get => _cellPhoneSelected;
            set
            {
                SetProperty(ref _cellPhoneSelected, value);
            }
        }

        private bool _securityQuestionSelected = false;
        public bool SecurityQuestionSelected
        {
            get => _securityQuestionSelected;
            set
            {
                SetProperty(ref _securityQuestionSelected, value);
            }
        }

        private bool _emailSelected = false;
        public bool EmailSelected
        {
            get => _emailSelected;
            set
            {
                SetProperty(ref _emailSelected, value);
            }
        }

        /// <summary>
        /// The default labels stay in place whenever the masking conditions in AssignFormatedValues
        /// are not met.
        /// </summary>
        private string _cellphoneFormatedText = "Cell phone";
        public string CellphoneFormatedText
        {
            get => _cellphoneFormatedText;
            set
            {
                SetProperty(ref _cellphoneFormatedText, value);
            }
        }

        private string _emailFormatedText = "Email";
        public string EmailFormatedText
        {
            get => _emailFormatedText;
            set
            {
                SetProperty(ref _emailFormatedText, value);
            }
        }

        public VerificationMethodSelectionViewModel(INavigationService navigationService, IAnalyticsService analyticsService, ValidationService validationService, IPageDialogService pageDialogService)
           : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: VerificationMethodSelection");
            Title = "Recover password";
            // Next has no IsBusy guard.
            NextCommand = new DelegateCommand(OnOnNextCommandAsync);
            _validationService = validationService;
            _pageDialogService = pageDialogService;
        }

        public Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set
            {
                SetProperty(ref _userProfile, value);
            }
        }

        public async void OnOnNextCommandAsync()
        {
            var param = new NavigationParameters
            {
                {"UserProfile", CurrentUserProfile}
            };
            if (CellPhoneSelected)
            {
                param.Add("FormattedPhone", CellphoneFormatedText);
                await NavigationService.NavigateAsync("PhoneVerificationPage", param);
            }
            else if (EmailSelected)
            {
                // The email label goes under the key "FormmattedEmail", spelled differently from
                // "FormattedPhone", and a reading page has to use that exact key.
                param.Add("FormmattedEmail", EmailFormatedText);
                await NavigationService.NavigateAsync("EmailVerificationPage", param);
            }
            else if (SecurityQuestionSelected)
            {
                await NavigationService.NavigateAsync("QuestionVerificationPage", param);
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync("Password recovery", "Please select a method to reset your password.", "OK");
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                if (parameters != null && parameters.ContainsKey("UserProfile"))
                {
                    CurrentUserProfile = parameters["UserProfile"] as Models.UserProfile;
                    // AssignFormatedValues is async void and is not awaited, so this method
                    // returns before the labels change, and exceptions raised inside it do not
                    // reach this catch.
                    this.AssignFormatedValues();
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "VerificationMethodSelectionViewModel.OnNavigatedTo()" } });
            }
        }

        private async void AssignFormatedValues()
        {
            var email = CurrentUserProfile.EmailAddress;
            if (await _validationService.EmailValidAsync(email))
            {
                var dotIndex = email.LastIndexOf('.');
                EmailFormatedText = "Email " + email?.Substring(0, 2) + "********" + email.Substring(dotIndex);
            }
            
            var cellphone = CurrentUserProfile.PhoneNumber;
            // Numbers that are null, empty or shorter than 10 characters keep the default label.
            // For "0821234567", Substring(8) is "67", giving "Cell phone ********67".
            if (!string.IsNullOrEmpty(cellphone) && cellphone.Length >= 10)
            {
                CellphoneFormatedText = "Cell phone ********" + cellphone.Substring(8);
            }
        }
    }
}
