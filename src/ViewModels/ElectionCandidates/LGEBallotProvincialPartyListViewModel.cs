/*
 * Loads the PR ballot for the provincial level and shows its parties sorted by name, with a
 * command that opens the provincial candidate page for a party. OnNavigatingTo copies only the
 * event and province IDs from the navigation parameters, then awaits
 * OnLoadProvincialBallotPartyList. The load requests ballots using the MunicipalityID and WardID
 * properties, takes the PRBallot part of the reply, adds an icon URL to each party and publishes
 * the name-ordered list. OnItemSelected passes just the event ID and the selected item's ID to the
 * next page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using DalvoVel.Views.ElectionCandidates;
using Plugin.Connectivity.Abstractions;
using Prism.Commands;
using Prism.Navigation;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class LGEBallotProvincialPartyListViewModel : BaseViewModel
    {
        ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;

        ILGECandidates _lGECandidates;

        /// <summary>
        /// Backing store for ProvincialBallotPartyList; replaced wholesale by each successful load.
        /// </summary>
        public ObservableCollection<Ballot> _provincialBallotPartyList;

        private int _electoralEventId;

        private int _provinceID;
        private int _municipalityID;
        private int _wardID;

        /// <summary>
        /// The command parameter is an LGEBallotPartyResult, and OnItemSelected reads only its ID.
        /// </summary>
        public DelegateCommand<LGEBallotPartyResult> PartyItemSelectedCommand { get; private set; }

        public LGEBallotProvincialPartyListViewModel(ILGECandidates lGECandidates, INavigationService navigationService,
            IAnalyticsService analyticsService, ILGEBallotResultsApiDataService lGEBallotResultsApiDataService) : base(navigationService, analyticsService)
        {
            Title = "PR list";

            _lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;
            _lGECandidates = lGECandidates;

            PartyItemSelectedCommand = new DelegateCommand<LGEBallotPartyResult>(OnItemSelected);
        }

        /// <summary>
        /// Raises PropertyChanged on every set without comparing values, so each replacement
        /// refreshes the view.
        /// </summary>
        public ObservableCollection<Ballot> ProvincialBallotPartyList
        {
            get { return _provincialBallotPartyList; }
            set
            {
                _provincialBallotPartyList = value;
                this.RaisePropertyChanged(nameof(ProvincialBallotPartyList));
            }
        }

        public int ElectoralEventId
        {
            get { return _electoralEventId; }
            set { SetProperty(ref _electoralEventId, value); }
        }
        public int ProvinceID
        {
            get { return _provinceID; }
            set { SetProperty(ref _provinceID, value); }
        }
        public int MunicipalityID
        {
            get { return _municipalityID; }
            set { SetProperty(ref _municipalityID, value); }
        }
        public int WardID
        {
            get { return _wardID; }
            set { SetProperty(ref _wardID, value); }
        }

        LGEBallotWardResult _selectedMunicipalBallotParty;
        public LGEBallotWardResult SelectedMunicipalBallotParty
        {
            get { return _selectedMunicipalBallotParty; }
            set { _selectedMunicipalBallotParty = value; this.RaisePropertyChanged(nameof(SelectedMunicipalBallotParty));
            }
        }

        public async Task OnLoadProvincialBallotPartyList()
        {
            IsBusy = true;
            try
            {
                //for provincial, ward ID will be dummy ward ID (0).
                LGEVotingBallots _getProvincialBallotPartyList = await _lGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync(MunicipalityID, WardID, null,
                    ElectoralEventId);

                // A null reply leaves the list as it was, null on first load; a missing PRBallot
                // or ListParty throws into the catch block.
                if (_getProvincialBallotPartyList != null)
                {
                    // The new collection is bound before filling, so a failure partway through
                    // leaves a partial, unsorted list on screen.
                    ProvincialBallotPartyList = new ObservableCollection<Ballot>();
                    foreach (Ballot m in _getProvincialBallotPartyList.PRBallot.ListParty)
                    {
                        // Each party's icon URL becomes Constants.PartyIconUrl plus its
                        // abbreviation plus ".png", e.g. "DEF" gives Constants.PartyIconUrl +
                        // "DEF.png".
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                        ProvincialBallotPartyList.Add(m);
                    }
                    // A sorted copy by PartyName replaces the collection so the final bound list
                    // is in name order; "Omega", "Delta" ends as Delta, Omega.
                    ProvincialBallotPartyList = new ObservableCollection<Ballot>(ProvincialBallotPartyList.OrderBy(x => x.PartyName));
                }
            }
            catch (Exception e)
            {
                // Failures are logged to analytics with this method's name and not rethrown;
                // IsBusy is cleared in the finally.
                AnalyticsService.TrackError(e, new Dictionary<string, string>()
                {
                    { "Method", "LGEBallotProvincialPartyListViewModel.OnLoadProvincialBallotPartyList()" },
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;

            // Only the event and province IDs are read, so MunicipalityID and WardID sent by the
            // load keep whatever values they hold, 0 on a fresh instance. A non-int value makes a
            // cast throw outside any try block, so it is not tracked.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                ProvinceID = (int)parameters["ProvinceID"];
            }
            await OnLoadProvincialBallotPartyList();

            IsBusy = false;
        }

        async void OnItemSelected(LGEBallotPartyResult ballotPartyResult)
        {
            var param = new NavigationParameters();
            param.Add("ElectoralEventID", ElectoralEventId);
            // Only the event and the item's ID are passed; the provincial candidate page gets no
            // party name, abbreviation or icon URL from here.
            param.Add("ID", ballotPartyResult.ID);

            await NavigationService.NavigateAsync(nameof(LGEProvincialPartyCandidatePage), param);
        }
    }
}
