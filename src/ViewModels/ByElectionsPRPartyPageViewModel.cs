/*
 * Lists the parties contesting the PR part of a by-election in one municipality and lets the user
 * open a party's candidates. OnNavigatingTo reads the election and location identifiers, then
 * awaits OnLoadPRByElectionsPartyList. That method fetches the municipality's contestants, keeps
 * only those with by-election type 2, sets their icon URLs and publishes them sorted by party
 * name. Tapping a party runs PartyItemSelectedCommand, which sends the party's details to the PR
 * candidates page.
 */
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalvoVel.ViewModels
{
    public class ByElectionsPRPartyPageViewModel : BaseViewModel
    {
        private ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;
        public ByElectionsPRPartyPageViewModel(INavigationService navigationService, IAnalyticsService analyticsService,
            ILGEBallotResultsApiDataService lGEBallotResultsApiDataService)
            : base(navigationService, analyticsService)
        {
            Title = "By-Elections PR List";
            this._lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;
            // The lambda hands the tapped item to OnItemSelected. With no can-execute delegate,
            // the command is always enabled.
            PartyItemSelectedCommand = new DelegateCommand<ByElectionPRContestants>((ballotPartyResult)=> this.OnItemSelected(ballotPartyResult));
        }

        #region Properties
        public ObservableCollection<ByElectionPRContestants> _pRByElectionsBallotPartyList;
        public ObservableCollection<ByElectionPRContestants> PRByElectionsBallotPartyList
        {
            get { return _pRByElectionsBallotPartyList; }
            set { _pRByElectionsBallotPartyList = value; RaisePropertyChanged("PRByElectionsBallotPartyList"); }
        }

        private int _electoralEventId;
        public int ElectoralEventId
        {
            get => _electoralEventId;
            set => SetProperty(ref _electoralEventId, value);
        }

        private int _byElectionTypeId;
        public int ByElectionTypeId
        {
            get => _byElectionTypeId;
            set => SetProperty(ref _byElectionTypeId, value);
        }

        private int _provinceID;
        public int ProvinceID
        {
            get => _provinceID;
            set => SetProperty(ref _provinceID, value);
        }

        private int _municipalityID;
        public int MunicipalityID
        {
            get => _municipalityID;
            set => SetProperty(ref _municipalityID, value);
        }

        private int _wardID;
        public int WardID
        {
            get => _wardID;
            set => SetProperty(ref _wardID, value);
        }

        private string _displayMunicipalityBallotParty;
        public string DisplayMunicipalityBallotParty
        {
            get => _displayMunicipalityBallotParty;
            set => SetProperty(ref _displayMunicipalityBallotParty, value);
        }

        private bool isPRPartyListVisible;
        public bool IsPRPartyListVisible
        {
            get => isPRPartyListVisible;
            set => SetProperty(ref isPRPartyListVisible, value);
        }

        private bool isDCPartyListVisible;
        public bool IsDCPartyListVisible
        {
            get => isDCPartyListVisible;
            set => SetProperty(ref isDCPartyListVisible, value);
        }

        private ByElectionPRContestants _selectedMunicipalBallotParty;
        public ByElectionPRContestants SelectedMunicipalBallotParty
        {
            get { return _selectedMunicipalBallotParty; }
            set
            {
                _selectedMunicipalBallotParty = value;
                RaisePropertyChanged("SelectedMunicipalBallotParty");
            }
        }
        public DelegateCommand<ByElectionPRContestants> PartyItemSelectedCommand { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// It returns a Task so OnNavigatingTo can await the full load before clearing IsBusy.
        /// </summary>
        public async Task OnLoadPRByElectionsPartyList()
        {
            IsBusy = true;
            try
            {
                List<ByElectionPRContestants> _getByElectionsBallotPartyList;
                // The DC party page makes this same call and keeps type 3, while this page keeps
                // type 2.
                _getByElectionsBallotPartyList = await _lGEBallotResultsApiDataService.GetByElectionPRContestants(ElectoralEventId, MunicipalityID);

                // A null result leaves PRByElectionsBallotPartyList unchanged, which is null on a
                // first load.
                if (_getByElectionsBallotPartyList != null)
                {
                    PRByElectionsBallotPartyList = new ObservableCollection<ByElectionPRContestants>();
                    foreach (var m in _getByElectionsBallotPartyList)
                    {
                        // get PartyList that Type 2
                        if (m.ByElectionTypeId == 2)
                        {
                            m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                            PRByElectionsBallotPartyList.Add(m);
                        }
                    }
                    // The filtered collection is replaced by a sorted copy, raising one property
                    // change. OrderBy is ascending and stable, so entries (type 2 "Zeta"), (type 3
                    // "Alpha") and (type 2 "Delta") end as Delta then Zeta.
                    PRByElectionsBallotPartyList = new ObservableCollection<ByElectionPRContestants>(PRByElectionsBallotPartyList.OrderBy(x => x.PartyName));
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged to analytics and not rethrown, leaving the previously
                // bound list in place. IsBusy is still cleared in finally.
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    {"Method", "LGEBallotMunicipalityPartyListViewModel.OnLoadMunicipalityBallotPartyList()"},
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            // IsBusy goes true before the parameters are read. The loader sets and clears it
            // again, and the line after the await leaves it false.
            IsBusy = true;
            // The other keys are read only when ElectoralEventID is present, and each cast throws
            // InvalidCastException on a non-int value. WardID is not read and stays at its current
            // value.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                ProvinceID = (int)parameters["ProvinceID"];
                MunicipalityID = (int)parameters["MunicipalityID"];
            }
          
            await OnLoadPRByElectionsPartyList();
            IsBusy = false;
        }

        /// <summary>
        /// The keys must match what the candidates page reads, and ElectoralEventID gates the rest.
        /// PartyIconUrl is the URL built during the load. ByElectionTypeId is 2 for every item
        /// here, so the candidates page shows its PR title.
        /// </summary>
        private async void OnItemSelected(ByElectionPRContestants ballotPartyResult)
        {
            var param = new NavigationParameters();
            param.Add("ElectoralEventID", ElectoralEventId);
            param.Add("MunicipalityID", MunicipalityID);
            param.Add("PartyID", ballotPartyResult.PartyID);
            param.Add("PartyAbbr", ballotPartyResult.PartyAbbr);
            param.Add("PartyName", ballotPartyResult.PartyName);
            param.Add("PartyIconUrl", ballotPartyResult.PartyIconUrl);
            param.Add("ByElectionTypeId", ballotPartyResult.ByElectionTypeId);
            // The relative page name pushes the candidates page on top of this one.
            await NavigationService.NavigateAsync("ByElectionsPRPartyCandidatesPage", param);
        }
        #endregion
    }
}
