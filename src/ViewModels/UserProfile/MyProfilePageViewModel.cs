/*
 * View model behind the manage-profile menu. Each arrival on the page takes an ID number from the
 * navigation parameters and starts a fire-and-forget load of the user profile, which also builds
 * the displayed full name. The personal-information, password and security-question commands
 * forward whatever profile is loaded at that moment. The address command instead fetches voter
 * details by the same ID number and opens the address page only for wrong-address statuses.
 * Exceptions in the load and address paths go to analytics, not to the user, and IsBusy is cleared
 * in every case.
 */
using Acr.UserDialogs;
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


namespace DalvoVel.ViewModels.UserProfile
{
    public class MyProfilePageViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IVoterApiDataServices _voterApiDataServices;
        private readonly IManageProfileApiDataService _manageProfileApiDataService;
        private readonly IValidationService _validationService;

        /// <summary>
        /// Builds the five commands and stores the services; the event is tracked on every
        /// construction of this view model.
        /// </summary>
        public MyProfilePageViewModel(
            INavigationService navigationService,
            ValidationService validationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IVoterApiDataServices voterApiDataServices,
            IManageProfileApiDataService manageProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: MyProfilePage");
            Title = "Manage profile";

            PersonalInfromationCommand = new DelegateCommand(OnPersonalInfromationCommandAsync);
            AddressCommand = new DelegateCommand(OnAddressCommandAsync);
            PasswordCommand = new DelegateCommand(OnPasswordCommandAsync);
            SecurityQuestionCommand = new DelegateCommand(OnSecurityQuestionCommandAsync);
            LogoutCommand = new DelegateCommand(OnLogoutCommandAsync);

            _validationService = validationService;
            _dialogService = dialogService;
            _voterApiDataServices = voterApiDataServices;
            _manageProfileApiDataService = manageProfileApiDataService;
        }

        public DelegateCommand PersonalInfromationCommand { get; }
        public DelegateCommand AddressCommand { get; }
        public DelegateCommand PasswordCommand { get; }
        public DelegateCommand SecurityQuestionCommand { get; }
        public DelegateCommand LogoutCommand { get; }

        #region ---- Public properties ----
        /// <summary>
        /// Key for both the profile lookup and the voter lookup; it is set only from the "IDNumber"
        /// navigation parameter.
        /// </summary>
        string idNumber;
        public string IDNumber
        {
            get => idNumber;
            set => SetProperty(ref idNumber, value);
        }
        string _fullName;
        public string FullName
        {
            get => _fullName;
            set
            {
                SetProperty(ref _fullName, value);
            }
        }

        /// <summary>
        /// Stays null until the first load finishes, and keeps its old value if the load throws.
        /// </summary>
        DalvoVel.Models.UserProfile _userProfile;
        public DalvoVel.Models.UserProfile CurrentUserProfile
        {
            get => _userProfile;
            set
            {
                SetProperty(ref _userProfile, value);
            }
        }
        #endregion

        #region ---- Command functions ----
        /// <summary>
        /// The profile goes under "UserProfile", the key PersonalInfromationViewModel reads on
        /// arrival.
        /// </summary>
        private async void OnPersonalInfromationCommandAsync()
        {
            try
            {
                IsBusy = true;

                NavigationParameters param = new NavigationParameters();
                param.Add("UserProfile", CurrentUserProfile);

                await NavigationService.NavigateAsync("PersonalInfromationPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "MyProfilePageViewModel.OnPersonalInfromationCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnAddressCommandAsync()
        {
            try
            {
                IsBusy = true;
                // Queried fresh on every tap, so a status change on the server shows up without
                // re-entering the page.
                var voterAllDetails = await _voterApiDataServices.GetVoterAllDetailAsync(this.IDNumber);

                // A missing voter record and an unallocated ward both end with the invalid-voter
                // alert and no navigation.
                if (voterAllDetails.Voter == null || voterAllDetails.Voter.VoterStatusID == (int)VoterStatusEnum.UnAllocatedWard)
                {
                    await _dialogService.DisplayAlertAsync("My profile", Resources.MyProfile_InvalidVoter, "OK");
                    // Returning here still runs the finally block, so IsBusy is reset.
                    return;
                }
                else if (voterAllDetails?.Voter.VoterStatusID == (int)VoterStatusEnum.RegsiteredWrongAddress ||
                        voterAllDetails?.Voter.VoterStatusID == (int)VoterStatusEnum.WrongAddress
                        )
                {
                    NavigationParameters param = new NavigationParameters();
                    param.Add("VoterIDNumber", this.IDNumber);
                    param.Add("VoterDetails", voterAllDetails?.Voter);
                    // Null when the voter has no ward councillor, because of the null-conditional
                    // access.
                    param.Add("WardCouncillor", voterAllDetails?.WardCouncilor?.Name);

                    await NavigationService.NavigateAsync("VoterRollAddressDetailsPage", param);
                }
                else
                {
                    // For any other status the voter's own status text is shown as the alert
                    // message.
                    await _dialogService.DisplayAlertAsync("My profile", voterAllDetails?.Voter.VoterStatus, "OK");
                    return;
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "MyProfilePageViewModel.OnAddressCommandAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs as async void from OnNavigatedTo, so navigation finishes before the profile arrives
        /// and commands tapped meanwhile forward the previous or null profile.
        /// </summary>
        private async void OnInitUserProfileAsync()
        {
            try
            {
                IsBusy = true;

                CurrentUserProfile = await _manageProfileApiDataService.GetUserInfoByIDNumber(IDNumber);
                // For FirstNames "Ann" and Surname "Lee" this gives "Ann Lee"; a null profile
                // gives a single space, since C# treats null strings as empty when concatenating.
                FullName = CurrentUserProfile?.FirstNames + " " + CurrentUserProfile?.Surname;
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "MyProfilePageViewModel.OnInitUserProfileAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Unlike the load and address paths, this has no try block and does not touch IsBusy.
        /// </summary>
        private async void OnPasswordCommandAsync()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("UserProfile", CurrentUserProfile);

            await NavigationService.NavigateAsync("ChangePasswordPage", param);
        }
        private async void OnSecurityQuestionCommandAsync()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("UserProfile", CurrentUserProfile);

            await NavigationService.NavigateAsync("UpdateSecurityQuestionsPage", param);
        }

        /// <summary>
        /// The absolute path replaces the whole navigation stack with the login page.
        /// </summary>
        private async void OnLogoutCommandAsync()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
        }
        #endregion

        #region ---- Overrides ----
        /// <summary>
        /// Runs on every arrival, including back navigation, so the profile is reloaded each time;
        /// without an "IDNumber" key the previous ID number is reused.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IDNumber"))
            {
                IDNumber = parameters["IDNumber"].ToString();
            }

            OnInitUserProfileAsync();
        }
        #endregion
    }
}
