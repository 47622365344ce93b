/*
 * View model for the personal-information page. On arrival it takes the profile from the
 * "UserProfile" parameter; on a new navigation it re-fetches it by its ID number, while back or
 * forward navigation uses the passed object as it is. It then sets the email and cellphone labels
 * from that profile. The edit commands forward the same profile object to the edit pages. The
 * update command sends it to the profile service, reports the outcome, and on success rebuilds the
 * stack at MyProfilePage with the ID number, so that page reloads.
 */
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.UserProfile;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.ViewModels.UserProfile
{
    public class PersonalInfromationViewModel : BaseViewModel
    {
        private readonly IManageProfileApiDataService _manageProfileApiDataService;
        private readonly IPageDialogService _dialogService;
        private readonly IValidationService _validationService;
        

        /// <summary>
        /// The validation service is used only for the email check in OnNavigatedTo.
        /// </summary>
        public PersonalInfromationViewModel(
            INavigationService navigationService,
            ValidationService validationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IManageProfileApiDataService manageProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: PersonalInformation");
            Title = "Personal information";

            _manageProfileApiDataService = manageProfileApiDataService;
            _dialogService = dialogService;
            _validationService = validationService;

            EditCellphoneCommand = new DelegateCommand(OnEditCellphoneCommandAsync);
            EditEmailCommand = new DelegateCommand(OnEditEmailCommandAsync);
            LogoutCommand = new DelegateCommand(OnLogoutCommandAsync);
            UpdateCommand = new DelegateCommand(
                OnUpdateCommandExecuted
                );

           
        }

        #region ---- Public properties ----

        /// <summary>
        /// This one object is shown, handed to both edit pages and sent by the update command.
        /// </summary>
        DalvoVel.Models.UserProfile _userProfile;
        public DalvoVel.Models.UserProfile UserProfile
        {
            get => _userProfile;
            set => SetProperty(ref _userProfile, value);
        }
        public DelegateCommand EditCellphoneCommand { get; }
        public DelegateCommand EditEmailCommand { get; }
        public DelegateCommand LogoutCommand { get; }
        public DelegateCommand UpdateCommand { get; }

        /// <summary>
        /// Empty until OnNavigatedTo sets it.
        /// </summary>
        string _cellphoneNumberLabel = string.Empty;
        public string CellphoneNumberLabel
        {
            get => _cellphoneNumberLabel;
            set => SetProperty(ref _cellphoneNumberLabel, value);
        }
        string _emailAddressLabel = string.Empty;
        public string EmailAddressLabel
        {
            get => _emailAddressLabel;
            set => SetProperty(ref _emailAddressLabel, value);
        }
        /// <summary>
        /// Left empty whenever the stored email is missing or fails validation, so an invalid
        /// address is never displayed.
        /// </summary>
        string _emailAddress = string.Empty;
        public string EmailAddress
        {
            get => _emailAddress;
            set => SetProperty(ref _emailAddress, value);
        }
        #endregion


        #region ---- Command functions ----
        private async void OnLogoutCommandAsync()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
        }

        private async void OnEditCellphoneCommandAsync()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("UserProfile", this.UserProfile);

            await NavigationService.NavigateAsync("EditCellphonePage", param);
        }

        private async void OnEditEmailCommandAsync()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("UserProfile", this.UserProfile);

            await NavigationService.NavigateAsync("EditEmailPage", param);
        }
        /// <summary>
        /// On failure the user stays on this page with either the server message or a fallback
        /// text.
        /// </summary>
        private async void OnUpdateCommandExecuted()
        {
            try
            {
                IsBusy = true;

                StatusMessage result = await _manageProfileApiDataService.UpdateUserProfile(this.UserProfile);

                if (!result.Success)
                {
                    await _dialogService.DisplayAlertAsync(
                        "My profile",
                        result.Message ?? "Failed to update your profile",
                        "Ok"
                        );

                    return;
                }

                await _dialogService.DisplayAlertAsync(
                    "My profile",
                    "Your profile has been successfully updated.",
                    "Ok"
                    );

                NavigationParameters param = new NavigationParameters();
                // "IDNumber" is the key MyProfilePageViewModel.OnNavigatedTo reads to reload the
                // profile.
                param.Add("IDNumber", this.UserProfile.IDNumber);

                // The absolute path resets the stack, so going back does not return to this page.
                await NavigationService.NavigateAsync("/Index/Navigation/MyProfilePage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "UpdateSecurityQuestionViewModel.OnConfirmCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region ---- Overrides ----
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The mode decides whether the profile is taken as passed or fetched again from the
            // service.
            NavigationMode navigationMode = parameters.GetNavigationMode();

            if (
                navigationMode == NavigationMode.Back
                || navigationMode == NavigationMode.Forward
                )
            {
                // Used without a server round trip.
                this.UserProfile = parameters["UserProfile"] as Models.UserProfile;
            }
            else
            {
                this.UserProfile = parameters["UserProfile"] as Models.UserProfile;
                // Awaited so the labels below are set from the refreshed profile.
                await OnRefreshUserProfileAsync();
            }

            // This runs even for a null email; the null check below settles that case whatever the
            // validator returns.
            bool IsValid = await _validationService.EmailValidAsync(UserProfile?.EmailAddress);

            // For example, a stored email "a@b" that fails validation shows "Add email address"
            // and an empty field.
            if (string.IsNullOrEmpty(this.UserProfile?.EmailAddress) || !IsValid)
            {
                EmailAddressLabel = "Add email address";
                EmailAddress = string.Empty;
            }
            else
            {
                EmailAddressLabel = "Email address";
                EmailAddress = this.UserProfile?.EmailAddress;
            }

            // The cellphone number is checked only for presence, never validated.
            if (string.IsNullOrEmpty(this.UserProfile?.PhoneNumber))
            {
                CellphoneNumberLabel = "Add cellphone number";
            }
            else
            {
                CellphoneNumberLabel = "Cellphone number";
            }
        }
 
        /// <summary>
        /// Looks the profile up by the passed profile's ID number. If the call throws, the
        /// assignment never happens and the passed profile stays. A null result replaces it with
        /// null, which switches both labels to their "Add ..." forms.
        /// </summary>
        private async Task OnRefreshUserProfileAsync()
        {
            try
            {
                this.UserProfile = await _manageProfileApiDataService.GetUserInfoByIDNumber(this.UserProfile?.IDNumber);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "MyProfilePageViewModel.OnInitUserProfileAsync()" } });
            }
        }
        #endregion
    }
}
