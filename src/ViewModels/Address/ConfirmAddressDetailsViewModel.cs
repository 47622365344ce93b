/*
 * Collects a voter's address from navigation parameters and bound fields, checks it, and then
 * either hands it on or saves it. OnNavigatedTo fills the properties from the parameters sent by
 * the map page and picks the step icon. OnConfirmCommandExecuted packs the properties into a
 * VoterRollAddress and requires a suburb and a town. When current ward info is present, the
 * unsaved address goes to a location change notice page; otherwise it is stamped as confirmed and
 * sent to the voter address service. Both exits navigate with absolute URIs, which reset the
 * navigation stack.
 */
using System;
using System.Collections.Generic;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.VoterAddress;
using DalvoVel.Models;

namespace DalvoVel.ViewModels.Address
{
    /// <summary>
    /// Every property setter goes through SetProperty, so bindings are notified only when a value
    /// actually changes.
    /// </summary>
    public class ConfirmAddressDetailsViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IVoterAddressApiDataService _voterAddressApiDataService;
        /// <summary>
        /// FlatNumber, ComplexName and TraditionalAuthority are not set by OnNavigatedTo, so they
        /// hold only what is assigned through their setters when they are copied into the address.
        /// </summary>
        private string _flatNumber;
        private string _complexName;
        private string _streetNumber;
        private string _streetName;
        private string _surburb;
        private string _traditionalAuthority;
        private string _province;
        private string _town;
        /// <summary>
        /// These hold display strings such as "Voting District Number 34, Ward 12". A non-blank
        /// current value is what routes confirmation to the location change notice page.
        /// </summary>
        private string _voterRollCurrentWardDistrict;
        private string _voterRollPreviousWardDistrict;
        private string idNumber;
        /// <summary>
        /// Expected as "latitude,longitude" with dot decimals, as the map page builds it;
        /// confirmation splits it on the comma.
        /// </summary>
        private string _latLong;
        private string _mapVDNumber;
        private string _mapWardNumber;
        private string _stepIcon;
        private bool gISFollowUp;

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand ConfirmCommand { get; }

        public ConfirmAddressDetailsViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IVoterAddressApiDataService voterAddressApiDataService)
            : base(navigationService, analyticsService)
        {
            Title = "Confirm address details";
            _dialogService = dialogService;
            _voterAddressApiDataService = voterAddressApiDataService;
            CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
            ConfirmCommand = new DelegateCommand(OnConfirmCommandExecuted);
        }

        public string FlatNumber
        {
            get { return _flatNumber; }
            set { SetProperty(ref _flatNumber, value); }
        }

        public string ComplexName
        {
            get { return _complexName; }
            set { SetProperty(ref _complexName, value); }
        }

        public string StreetNumber
        {
            get { return _streetNumber; }
            set { SetProperty(ref _streetNumber, value); }
        }

        public string StreetName
        {
            get { return _streetName; }
            set { SetProperty(ref _streetName, value); }
        }

        public string Surburb
        {
            get { return _surburb; }
            set { SetProperty(ref _surburb, value); }
        }

        public string TraditionalAuthority
        {
            get { return _traditionalAuthority; }
            set { SetProperty(ref _traditionalAuthority, value); }
        }

        public string Province
        {
            get { return _province; }
            set { SetProperty(ref _province, value); }
        }

        public string Town
        {
            get { return _town; }
            set { SetProperty(ref _town, value); }
        }

        public string VoterRollCurrentWardDistrict
        {
            get => _voterRollCurrentWardDistrict;
            set
            {
                SetProperty(ref _voterRollCurrentWardDistrict, value);
            }
        }

        public string VoterRollPreviousWardDistrict
        {
            get => _voterRollPreviousWardDistrict;
            set
            {
                SetProperty(ref _voterRollPreviousWardDistrict, value);
            }
        }

        public string IDNumber
        {
            get { return idNumber; }
            set => SetProperty(ref idNumber, value);
        }

        public string LatLong
        {
            get { return _latLong; }
            set => SetProperty(ref _latLong, value);
        }

        public string MapVDNumber
        {
            get { return _mapVDNumber; }
            set => SetProperty(ref _mapVDNumber, value);
        }

        public string MapWardNumber
        {
            get { return _mapWardNumber; }
            set => SetProperty(ref _mapWardNumber, value);
        }

        public string StepIcon
        {
            get => _stepIcon;
            set { SetProperty(ref _stepIcon, value); }
        }

        public bool GISFollowUp
        {
            get { return gISFollowUp; }
            set => SetProperty(ref gISFollowUp, value);
        }

        /// <summary>
        /// Returns to the address details page for the same voter and drops the values held here.
        /// </summary>
        public async void OnCancelCommandExecuted()
        {
            var param = new NavigationParameters();
            param.Add("VoterIDNumber", IDNumber);
            await NavigationService.NavigateAsync("/Index/Navigation/VoterRollAddressDetailsPage", param);
        }

        public async void OnConfirmCommandExecuted()
        {
            // Set before the try so that the finally clears it on every exit, including the
            // validation returns and the change-notice branch.
            IsBusy = true;
            
            try
            {
                var param = new NavigationParameters();
                var vdNumber = 0L;
                var wardNumber = 0L;
                // A missing or non-numeric value leaves the number at 0 instead of throwing; for
                // example, null or "abc" gives a MapVDNumber of 0.
                long.TryParse(MapVDNumber, out vdNumber);
                long.TryParse(MapWardNumber, out wardNumber);

                // For example, "-25.746111,28.188056" gives Latitude "-25.746111" and Longitude
                // "28.188056". A null or comma-free LatLong throws here and ends in the catch's
                // failure alert.
                var voterAddress = new VoterRollAddress()
                {
                    IDNumber = IDNumber,
                    GIS_FollowUp = GISFollowUp,
                    FlatHouseNumber = FlatNumber,
                    ComplexName = ComplexName,
                    StreetNumber = StreetNumber,
                    StreetName = StreetName,
                    Suburb = Surburb,
                    Town = Town,
                    TribalAuthorityAdminArea = TraditionalAuthority,
                    MapVDNumber = vdNumber,
                    MapWardNumber = wardNumber,
                    Longitude = LatLong.Split(',')[1],
                    Latitude = LatLong.Split(',')[0]
                };

                // The check runs on the built object before anything is sent, so the user stays on
                // this page to fill in the field.
                if (string.IsNullOrEmpty(voterAddress.Suburb))
                {
                    await _dialogService.DisplayAlertAsync("Suburb information compulsory", Resources.ConfirmHomeVisitAddress_Surburb, "OK");
                    return;
                }

                if (string.IsNullOrEmpty(voterAddress.Town))
                {
                    await _dialogService.DisplayAlertAsync("Town information compulsory", Resources.ConfirmHomeVisitAddress_Town, "OK");
                    return;
                }

                // A changed voting district goes to the notice page without saving; the address
                // object and both ward strings travel with it for that page to handle.
                if (!string.IsNullOrWhiteSpace(VoterRollCurrentWardDistrict))
                {
                    param.Add("VoterAddress", voterAddress);
                    param.Add("CurrentAddressWardInfo", VoterRollCurrentWardDistrict);
                    param.Add("PreviousAddressWardInfo", VoterRollPreviousWardDistrict);
                    await NavigationService.NavigateAsync("/Index/Navigation/LocationChangeNoticePage", param);
                    return;
                }

                // Only the unchanged-district path reaches here, so the status records that the
                // voting district matches the address. DateTime.Now stamps local device time.
                voterAddress.AddressStatusID = (int)AddressImportStatus.AddressStatusVoterVDSameAsAddress;
                voterAddress.ConfirmAddress = true;
                voterAddress.ConfirmDate = DateTime.Now;

                // result.Success decides the outcome. A thrown exception lands in the catch
                // instead, which logs it and shows the same failure message.
                var result = await _voterAddressApiDataService.UpdateVoterAddressAsync(voterAddress);
                
                if (result.Success)
                {
                    // The alert is awaited, so navigation happens only after the user dismisses
                    // it.
                    await _dialogService.DisplayAlertAsync("Confirm address", Resources.ConfirmAddress_AllowHourProcess, "OK");
                    var paramID = new NavigationParameters();
                    paramID.Add("VoterIDNumber", voterAddress?.IDNumber);
                    await NavigationService.NavigateAsync("/Index/Navigation/VoterRollAddressDetailsPage", paramID);
                    return;
                }
                else
                {
                    await _dialogService.DisplayAlertAsync("Confirm address", "Failed to update address. Please try again later", "OK");
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "ConfirmAddressDetailsViewModel.OnConfirmCommandExecuted()" } });
                await _dialogService.DisplayAlertAsync("Confirm address", "Failed to update address. Please try again later", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Chosen before the Count check. A non-blank CurrentAddressWardInfo means the flow
            // includes the extra location-change step, so the icon shows step 3 of 4 instead of 3
            // of 3.
            if (!string.IsNullOrWhiteSpace(parameters["CurrentAddressWardInfo"]?.ToString()))
            {
                StepIcon = "step3of4.png";
            }
            else
            {
                StepIcon = "Step3of3.png";
            }

            // With no parameters, the fields keep their earlier values.
            if (parameters.Count > 0)
            {
                StreetNumber = parameters["StreetNumber"]?.ToString();
                StreetName = parameters["StreetName"]?.ToString();
                Surburb = parameters["Suburb"]?.ToString();
                Town = parameters["Town"]?.ToString();
                MapVDNumber = parameters["MapVDNumber"]?.ToString();
                MapWardNumber = parameters["MapWardNumber"]?.ToString();
                Province = parameters["Province"]?.ToString();
                LatLong = parameters["LatLong"]?.ToString();
                IDNumber = parameters["VoterIDNumber"]?.ToString();
                VoterRollCurrentWardDistrict = parameters["CurrentAddressWardInfo"]?.ToString();
                VoterRollPreviousWardDistrict = parameters["PreviousAddressWardInfo"]?.ToString();
                // The map page adds a bool, whose ToString gives "True" or "False", and TryParse
                // accepts both; absent or unparsable values yield false.
                bool.TryParse(parameters["GISFollowUp"]?.ToString(), out var followUp);
                GISFollowUp = followUp;
            }
        }
    }
}
