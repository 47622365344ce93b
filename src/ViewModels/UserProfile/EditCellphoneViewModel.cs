/*
 * Changes the account's cellphone number. The profile is taken from navigation parameters. A
 * separate UserProfile is built with the same UserId and IDNumber plus the typed number, and the
 * service is asked to send an OTP for it. On success, that new object, not the full profile, goes
 * to the OTP page. The typed number is sent as entered, with no local check. Leaving the page puts
 * the held profile back into the parameters.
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
    public class EditCellphoneViewModel : BaseViewModel
    {
        private readonly IManageProfileApiDataService _manageProfileApiDataService;
        private readonly IPageDialogService _dialogService;

        public EditCellphoneViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IManageProfileApiDataService manageProfileApiDataService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: EditCellphone");
            Title = "Cellphone number";

            _manageProfileApiDataService = manageProfileApiDataService;
            _dialogService = dialogService;

            // The can-execute predicate reads IsBusy whenever the command is queried.
            NextCommand = new DelegateCommand(OnNextCommandExecuted, () => !IsBusy);
        }

        public DelegateCommand NextCommand { get; }

        #region ---- Public properties ----
        DalvoVel.Models.UserProfile _userProfile;
        public DalvoVel.Models.UserProfile UserProfile
        {
            get => _userProfile;
            set => SetProperty(ref _userProfile, value);
        }

        string _newCellphoneNumber;
        public string NewCellphoneNumber
        {
            get => _newCellphoneNumber;
            set => SetProperty(ref _newCellphoneNumber, value);
        }
        #endregion

        #region ---- Command functions ----
        private async void OnNextCommandExecuted()
        {
            try
            {
                IsBusy = true;

                // If UserProfile was never set, reading UserId throws, and the catch only logs it.
                // The new object carries just UserId, IDNumber and PhoneNumber.
                var newContact = new DalvoVel.Models.UserProfile
                {
                    UserId = UserProfile.UserId,
                    IDNumber = UserProfile.IDNumber,
                    PhoneNumber = NewCellphoneNumber
                };
                StatusMessage result = await _manageProfileApiDataService.ContactAccountOTP(newContact);

                // A null Message falls back to the phone OTP failure resource text.
                if (!result.Success)
                {
                    await _dialogService.DisplayAlertAsync("My profile", result.Message ?? Resources.MyProfile_PhoneNumberOTPFailure, "Ok");
                    return;
                }

                NavigationParameters param = new NavigationParameters();
                // The forward page receives the new contact object, so it has only those three
                // fields.
                param.Add("UserProfile", newContact);

                await NavigationService.NavigateAsync("ContactAccountOTPPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "EditCellphoneViewModel.OnNextCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region ---- Overrides ----
        // Back hands the profile to the personal information page again.
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("UserProfile", UserProfile);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // If the key is missing, the previous UserProfile is kept. If the value is not a
            // UserProfile, the as-cast stores null.
            if (parameters.ContainsKey("UserProfile"))
            {
                UserProfile = parameters["UserProfile"] as Models.UserProfile;
            }
        }
        #endregion
    }
}
