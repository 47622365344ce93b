/*
 * First step of password recovery: it takes an ID number, checks its format, fetches the matching
 * profile and decides whether any recovery channel can be used. An email counts only when it is
 * confirmed and also passes email validation; otherwise the confirmed flag on the fetched profile
 * is cleared. With a confirmed phone or a usable email, the profile goes on to the method
 * selection page; otherwise an alert is shown and the user stays here. Exceptions are logged and
 * reported with a service-error alert.
 */
using DalvoVel.Helpers;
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
    public class ForgotPasswordIdViewModel : BaseViewModel
    {
        private readonly IValidationService _validationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IManageProfileApiDataService _manageProfileApiDataService;

        public DelegateCommand NextCommand { get; }

        /// <summary>
        /// Backing field for IDNumber.
        /// </summary>
        string _idNumer;

        public ForgotPasswordIdViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPageDialogService pageDialogService, ValidationService validationService, IManageProfileApiDataService manageProfileApiDataService)
           : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ForgotPasswordId");
            Title = "Recover password";
            // Next is enabled only while no lookup is in progress, as judged when its can-execute
            // is evaluated.
            NextCommand = new DelegateCommand(OnNextCommandAsync, () => !IsBusy);
            _pageDialogService = pageDialogService;
            _validationService = validationService;
            _manageProfileApiDataService = manageProfileApiDataService;
        }

        public string IDNumber
        {
            get => _idNumer;
            set
            {
                SetProperty(ref _idNumer, value);
            }
        }

        private async void OnNextCommandAsync()
        {
            IsBusy = true;
            try
            {
                var isValidRSAId = await _validationService.SouthAfricanIDValidAsync(IDNumber);
                if (isValidRSAId)
                {
                    var userProfile = await _manageProfileApiDataService.GetUserInfoByIDNumber(IDNumber);
                    // A null profile is treated as no account for this ID, so recovery stops here.
                    if (userProfile == null)
                    {
                        await _pageDialogService.DisplayAlertAsync("Password recovery", Resources.PasswordRecovery_InvalidUser, "OK");
                        return;
                    }
                    // Clears the flag on the fetched object itself, so the profile handed to the
                    // selection page carries the adjusted value. For example, a confirmed address
                    // that fails validation becomes unconfirmed, and if the phone is also
                    // unconfirmed the unconfirmed-user alert follows.
                    if (userProfile.EmailConfirmed && !await _validationService.EmailValidAsync(userProfile.EmailAddress))
                    {
                        userProfile.EmailConfirmed = false;
                    }
                    if (userProfile.PhoneNumberConfirmed || userProfile.EmailConfirmed)
                    {
                        var param = new NavigationParameters
                        {
                            {"UserProfile", userProfile}
                        };
                        await NavigationService.NavigateAsync("VerificationMethodSelectionPage", param);
                    }
                    else if (!userProfile.PhoneNumberConfirmed && !userProfile.EmailConfirmed)
                    {
                        await _pageDialogService.DisplayAlertAsync("Password recovery", Resources.PasswordRecovery_UnconfirmedUser, "OK");
                    }
                }
                else
                {
                    // An invalid format stops here without calling the profile API.
                    await _pageDialogService.DisplayAlertAsync("Invalid ID Number", Resources.Invalid_IDNumber, "OK");
                    return;
                }
            }
            catch (Exception e)
            {
                // The user also gets an alert here, so a network or service failure is reported on
                // screen as well as logged.
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "ForgotPasswordIdViewModel.OnOnNextCommandAsync()" } });
                await _pageDialogService.DisplayAlertAsync("Password recovery", Resources.Landing_ServiceDataError, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
