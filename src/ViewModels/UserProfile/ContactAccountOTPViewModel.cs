/*
 * Confirms a pending change of contact details by sending the one-time pin the user typed along
 * with the profile received through navigation. The pin is written into the profile's Token before
 * the update call. On success it navigates to the personal information page on top of the profile
 * page, passing the ID number and the updated profile. A failure or an exception shows an
 * OTP-failure dialog.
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
    /// <summary>
    /// Step 2 of changing the cellphone number or e-mail address: the One-Time-Pin sent to the new one
    /// </summary>
    public class ContactAccountOTPViewModel : BaseViewModel
    {
        private readonly IManageProfileApiDataService _manageProfileApiDataService;
        private readonly IPageDialogService _dialogService;

        /// <summary>
        /// Null until OnNavigatedTo receives a UserProfile; confirm then throws and the catch shows
        /// the failure dialog.
        /// </summary>
        private DalvoVel.Models.UserProfile _userProfile;

        public ContactAccountOTPViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IManageProfileApiDataService manageProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ContactAccountOTP");
            Title = "Personal information";

            _manageProfileApiDataService = manageProfileApiDataService;
            _dialogService = dialogService;

            ConfirmCommand = new DelegateCommand(OnConfirmCommandExecuted, () => !IsBusy);
        }

        public DelegateCommand ConfirmCommand { get; }

        string _otp;
        public string OTP
        {
            get => _otp;
            set => SetProperty(ref _otp, value);
        }

        private async void OnConfirmCommandExecuted()
        {
            try
            {
                IsBusy = true;

                // This changes the same profile object that navigation passed in, so the pin stays
                // on it even when the update fails.
                _userProfile.Token = OTP;
                StatusMessage result = await _manageProfileApiDataService.UpdateContactAccount(_userProfile);

                if (!result.Success)
                {
                    await _dialogService.DisplayAlertAsync("My profile", result.Message ?? Resources.MyProfile_OTPFailure, "Ok");
                    return;
                }

                NavigationParameters param = new NavigationParameters();
                param.Add("IDNumber", _userProfile.IDNumber);
                param.Add("UserProfile", _userProfile);

                // The absolute path stacks PersonalInfromationPage on MyProfilePage, so back from
                // it goes to the profile page, not to this form.
                await NavigationService.NavigateAsync("/Index/Navigation/MyProfilePage/PersonalInfromationPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "ContactAccountOTPViewModel.OnConfirmCommandExecuted()" } });
                await _dialogService.DisplayAlertAsync("My profile", Resources.MyProfile_OTPFailure, "Ok");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Requires a non-null parameters object, since no null check guards it.
            if (parameters.ContainsKey("UserProfile"))
            {
                _userProfile = parameters["UserProfile"] as Models.UserProfile;
            }
        }
    }
}
