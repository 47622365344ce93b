/*
 * Shows the result of a home-address check for a voter. The voting station from the voter-roll
 * record is set beside the GIS ward and station details, which arrive as navigation parameters.
 * All data is copied into bindable properties once, in OnNavigatedTo. The confirm command leaves
 * the flow by resetting navigation to the login page.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.CheckHomeAddress
{
    public class CheckHomeAddressDetailsNonViewModel : BaseViewModel
    {
        #region Private Properties
        private string _votingStationName;

        private string _votingStationLocationTown;

        private string _votingStationLocationSuburb;

        private string _votingStationLocationStreet;

        private string _votingStationDelimitation;

        private string _voterRollLatLong;

        private string idNumber;
        private string _Ward;
        private string _gISVotingStationName;
        private string _gISStreet;
        private string _gisSurburb;
        private string _gISTown;
        #endregion

        #region Public Properties
        public DelegateCommand ConfirmAddressCommand { get; }
        public DelegateCommand SubmitCommand { get; }
        #endregion

        #region Constructor

        public CheckHomeAddressDetailsNonViewModel(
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

        public string VotingStationDelimitation
        {
            get { return _votingStationDelimitation; }
            set { SetProperty(ref _votingStationDelimitation, value); }
        }

        public string VoterRollLatLong
        {
            get { return _voterRollLatLong; }
            set { SetProperty(ref _voterRollLatLong, value); }
        }

        public string Ward
        {
            get => _Ward;
            set => SetProperty(ref _Ward, value);
        }

        /// <summary>
        /// The GIS-prefixed properties hold values passed under matching GIS parameter keys, kept
        /// apart from the voter-roll station fields above.
        /// </summary>
        public string GISVotingStationName
        {
            get
            {
                return _gISVotingStationName;
            }

            set => SetProperty(ref _gISVotingStationName, value);
        }

        public string GISStreet
        {
            get
            {
                return _gISStreet;
            }

            set => SetProperty(ref _gISStreet, value);
        }

        public string GISSurburb
        {
            get
            {
                return _gisSurburb;
            }

            set => SetProperty(ref _gisSurburb, value);
        }

        public string GISTown
        {
            get
            {
                return _gISTown;
            }

            set => SetProperty(ref _gISTown, value);
        }

   
        public string IDNumber {
            get => idNumber;
            set => SetProperty(ref idNumber, value);
        }

        #endregion

        #region Methods
        /// <summary>
        /// The leading slash makes this an absolute Prism navigation, so the stack is replaced by
        /// Index, Navigation and LoginPage rather than pushed onto.
        /// </summary>
        private async void OnConfirmAddressCommand()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
        }

        /// <summary>
        /// Every value comes from the incoming parameters and nothing is fetched here, so the page
        /// shows exactly what the previous page passed.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;
              
                // The null-conditional ToString leaves the property null, rather than throwing,
                // when the parameter's value is null.
                IDNumber = parameters["VoterIDNumber"]?.ToString();
                // Concatenation treats null as empty, so a missing GISWard still yields "Ward ",
                // while a ward value of 12 gives "Ward 12".
                Ward = "Ward " + parameters["GISWard"]?.ToString();
                GISVotingStationName = parameters["GISVotingStationName"]?.ToString();
                GISStreet = parameters["GISStreet"]?.ToString();
                GISSurburb = parameters["GISSurburb"]?.ToString();
                GISTown = parameters["GISTown"]?.ToString();


                // The as-cast yields null for a missing entry or a value of another type, and in
                // that case the voter-roll station fields keep their previous values.
                var data = parameters["VoterDetails"] as Voter;
                if (data != null)
                {
                    // If the record has no VotingStation, the whole null-conditional chain
                    // short-circuits and these properties become null.
                    VotingStationName = data.VotingStation?.Name;
                    VotingStationLocationTown = data.VotingStation?.Location.Town;
                    VotingStationLocationSuburb = data.VotingStation?.Location.Suburb;
                    VotingStationLocationStreet = data.VotingStation?.Location.Street;
                    // Builds one line such as "Ward 7 , M , P" from ward ID, municipality and
                    // province. With no VotingStation, the gaps become empty and the line reads
                    // "Ward  ,  , ".
                    VotingStationDelimitation = $"Ward {data.VotingStation?.Delimitation.WardID} , {data.VotingStation?.Delimitation.Municipality} , {data.VotingStation?.Delimitation.Province}";
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through keeps whatever properties were already set, and it is
                // only logged.
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CheckHomeAddressDetailsNonViewModel.OnNavigatedTo()" }, });
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

    }
}
