/*
 * Presents the voting station recorded for a voter as bindable text for the details page, taken
 * from the Voter object passed in navigation parameters. OnNavigatedTo fills the ID and station
 * properties once from those parameters. ConfirmAddressCommand ends the flow by replacing the
 * navigation stack with the login page.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.CheckHomeAddress
{
    public class CheckHomeAddressDetailsViewModel : BaseViewModel
    {
        #region Private Properties
        private string _votingStationName;

        private string _votingStationLocationTown;

        private string _votingStationLocationSuburb;

        private string _votingStationLocationStreet;

        /// <summary>
        /// Holds latitude and longitude joined by a pipe, set in OnNavigatedTo.
        /// </summary>
        private string _locationLatLong;

        private string _votingStationDelimitation;

        private string _voterRollWardDistrict;

        private string _voterRollLatLong;

        private string idNumber;
        #endregion

        #region Public Properties
        public DelegateCommand ConfirmAddressCommand { get; }
        public DelegateCommand SubmitCommand { get; }
        #endregion

        #region Constructor

        public CheckHomeAddressDetailsViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService)
            : base(navigationService, analyticsService)
        {
            Title = "Check home address";
            ConfirmAddressCommand = new DelegateCommand(OnConfirmAddressCommand);
        }
        #endregion

        #region Getters/Setter
        public string VotingStationName
        {
            get { return _votingStationName; }
            set { SetProperty(ref _votingStationName, value); }
        }
        public string VotingStationLocationTown
        {
            get { return _votingStationLocationTown; }
            set { SetProperty(ref _votingStationLocationTown, value); }
        }
        public string VotingStationLocationSuburb
        {
            get { return _votingStationLocationSuburb; }
            set { SetProperty(ref _votingStationLocationSuburb, value); }
        }
        public string VotingStationLocationStreet
        {
            get { return _votingStationLocationStreet; }
            set { SetProperty(ref _votingStationLocationStreet, value); }
        }
        public string LocationLatLong
        {
            get { return _locationLatLong; }
            set { SetProperty(ref _locationLatLong, value); }
        }
        public string VotingStationDelimitation
        {
            get { return _votingStationDelimitation; }
            set { SetProperty(ref _votingStationDelimitation, value); }
        }

        public string VoterRollWardDistrict
        {
            get { return _voterRollWardDistrict; }
            set { SetProperty(ref _voterRollWardDistrict, value); }
        }

        public string VoterRollLatLong
        {
            get { return _voterRollLatLong; }
            set { SetProperty(ref _voterRollLatLong, value); }
        }

        public string IDNumber {
            get => idNumber;
            set => SetProperty(ref idNumber, value);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Takes the ID and the Voter record under the same keys that
        /// CheckHomeAddressAccessViewModel uses. Nothing is fetched, so the page shows only what
        /// was passed.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
              
                // The null-conditional ToString leaves IDNumber null, rather than throwing, when
                // the parameter's value is null.
                IDNumber = parameters["VoterIDNumber"]?.ToString();


                // The as-cast yields null for a missing entry or a value of another type, and the
                // station fields are then left untouched.
                var data = parameters["VoterDetails"] as Voter;
                if (data != null)
                {
                    // If the record has no VotingStation, the null-conditional chain
                    // short-circuits and each of these properties becomes null.
                    VotingStationName = data.VotingStation?.Name;
                    VotingStationLocationTown = data.VotingStation?.Location.Town;
                    VotingStationLocationSuburb = data.VotingStation?.Location.Suburb;
                    VotingStationLocationStreet = data.VotingStation?.Location.Street;
                    // Joins the two coordinates with a pipe: latitude -26.2 and longitude 28.0
                    // give "-26.2|28.0". With no VotingStation the result is just "|".
                    LocationLatLong = $"{data.VotingStation?.Location.Latitude}|{data.VotingStation?.Location.Longitude}";
                    // Unlike the Non variant, the ward ID gets no "Ward" prefix, so a station in
                    // ward 7 of municipality M in province P reads "7 , M , P".
                    VotingStationDelimitation = $"{data.VotingStation?.Delimitation.WardID} , {data.VotingStation?.Delimitation.Municipality} , {data.VotingStation?.Delimitation.Province}";
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and properties set before the failure stay as they are.
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.OnNavigatedTo()" }, });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Absolute navigation: the leading slash replaces the whole stack with Index, Navigation
        /// and LoginPage.
        /// </summary>
        private async void OnConfirmAddressCommand()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
        }
        #endregion

    }
}
