/*
 * Loads the municipal PR ballot for one municipality and shows its parties sorted by name, then
 * opens the municipal candidate page for a chosen party. OnNavigatingTo copies the event, province
 * and municipality IDs from the navigation parameters and awaits
 * OnLoadMunicipalityBallotPartyList. The load asks the results service for the municipality with
 * ward 0, takes the PRBallot part of the reply, adds an icon URL to each party and publishes the
 * list in name order. PartyItemSelectedCommand runs OnItemSelected, which sends the event, the
 * municipality property and the party details to the next page.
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
    public class LGEBallotMunicipalityPartyListViewModel : BaseViewModel
    {
        ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;

        ILGECandidates _lGECandidates;

        /// <summary>
        /// Backing store for MunicipalityBallotPartyList; every successful load swaps in a new
        /// collection rather than clearing this one.
        /// </summary>
        public ObservableCollection<Ballot> _municipalityBallotPartyListResults;

        private int _electoralEventId;

        private int _provinceID;
        private int _municipalityID;
        private int _wardID;

        private string _displayMunicipalityBallotParty;

        public DelegateCommand<Ballot> PartyItemSelectedCommand { get; private set; }

        public LGEBallotMunicipalityPartyListViewModel(ILGECandidates lGECandidates, INavigationService navigationService,
            IAnalyticsService analyticsService, ILGEBallotResultsApiDataService lGEBallotResultsApiDataService) : base(navigationService, analyticsService)
        {
            Title = "PR list";

            _lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;
            _lGECandidates = lGECandidates;

            PartyItemSelectedCommand = new DelegateCommand<Ballot>(OnItemSelected);
        }

        /// <summary>
        /// Raises PropertyChanged on each assignment, with no equality check, so reassigning the
        /// same collection still refreshes the binding.
        /// </summary>
        public ObservableCollection<Ballot> MunicipalityBallotPartyList
        {
            get { return _municipalityBallotPartyListResults; }
            set
            {
                _municipalityBallotPartyListResults = value;
                this.RaisePropertyChanged(nameof(MunicipalityBallotPartyList));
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
        public string DisplayMunicipalityBallotParty
        {
            get => _displayMunicipalityBallotParty;
            set => SetProperty(ref _displayMunicipalityBallotParty, value);
        }

        LGEBallotWardResult _selectedMunicipalBallotParty;
        public LGEBallotWardResult SelectedMunicipalBallotParty
        {
            get { return _selectedMunicipalBallotParty; }
            set { _selectedMunicipalBallotParty = value; this.RaisePropertyChanged(nameof(SelectedMunicipalBallotParty));
            }
        }

        public async Task OnLoadMunicipalityBallotPartyList()
        {
            IsBusy = true;
            try
            {
                // The ward argument is fixed at 0, so the WardID property plays no part in this
                // request; only the PRBallot part of the returned ballots is used.
                LGEVotingBallots _getMunicipalityBallotPartyList = await _lGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync(MunicipalityID, 0, null,
                    ElectoralEventId);

                // A null reply leaves the list untouched, null on first load; a null PRBallot or
                // ListParty throws and goes to the catch below.
                if (_getMunicipalityBallotPartyList != null)
                {
                    // The empty collection is bound before filling, so a failure mid-loop leaves
                    // the view showing a partial, unsorted list.
                    MunicipalityBallotPartyList = new ObservableCollection<Ballot>();
                    foreach (Ballot m in _getMunicipalityBallotPartyList.PRBallot.ListParty)
                    {
                        // The icon URL is the PartyIconUrl constant plus the abbreviation and
                        // ".png", e.g. abbreviation "XYZ" gives Constants.PartyIconUrl +
                        // "XYZ.png"; the Ballot objects themselves are changed.
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                        MunicipalityBallotPartyList.Add(m);
                    }
                    // Replacing the collection with a PartyName-ordered copy raises
                    // PropertyChanged again, so the view ends on the sorted list; names "Beta",
                    // "Alpha" become Alpha, Beta.
                    MunicipalityBallotPartyList = new ObservableCollection<Ballot>(MunicipalityBallotPartyList.OrderBy(x => x.PartyName));
                }
            }
            catch (Exception e)
            {
                // Errors are sent to analytics with the method name as the only property and
                // swallowed; the finally still clears IsBusy.
                AnalyticsService.TrackError(e, new Dictionary<string, string>()
                {
                    { "Method", "LGEBallotMunicipalityPartyListViewModel.OnLoadMunicipalityBallotPartyList()" },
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

            // WardID is not read here, which matches the load always sending ward 0. If
            // ElectoralEventID is absent the IDs keep their old values, 0 on a new instance, and
            // the load runs anyway; a value that is not a boxed int makes its cast throw outside
            // any try block.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                ProvinceID = (int)parameters["ProvinceID"];
                MunicipalityID = (int)parameters["MunicipalityID"];
            }
            await OnLoadMunicipalityBallotPartyList();

            IsBusy = false;
        }

        async void OnItemSelected(Ballot ballotPartyResult)
        {
            var param = new NavigationParameters();
            param.Add("ElectoralEventID", ElectoralEventId);
            // Uses the MunicipalityID received during navigation, since no ballot object is kept
            // from the load.
            param.Add("MunicipalityID", MunicipalityID);
            // The party ID is sent under the key "ID", so the municipal candidate page must read
            // it by that name.
            param.Add("ID", ballotPartyResult.PartyID);
            param.Add("PartyAbbr", ballotPartyResult.PartyAbbr);
            param.Add("PartyName", ballotPartyResult.PartyName);
            param.Add("PartyIconUrl", ballotPartyResult.PartyIconUrl);

            await NavigationService.NavigateAsync(nameof(LGEMunicipalPartyCandidatePage), param);
        }
    }
}
