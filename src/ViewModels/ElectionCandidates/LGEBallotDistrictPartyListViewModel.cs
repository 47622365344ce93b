/*
 * Loads the DC ballot for one municipality and ward, exposes its parties sorted by name for
 * binding, and opens a candidate page for a chosen party. Prism calls OnNavigatingTo, which copies
 * the event, province, municipality and ward IDs from the navigation parameters and then awaits
 * OnLoadDistrictBallotPartyList. That method fetches the ballots through the results service,
 * keeps the DC ballot in _districtBallot, builds an icon URL for each party and publishes the
 * sorted list. PartyItemSelectedCommand runs OnItemSelected, which reads _districtBallot, so a
 * selection depends on an earlier load having succeeded.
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
    public class LGEBallotDistrictPartyListViewModel : BaseViewModel
    {
        ILGECandidates _lGECandidates;

        ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;

        /// <summary>
        /// Backing store for DistrictBallotPartyList; each successful load replaces it with a new
        /// collection instead of editing the old one.
        /// </summary>
        public ObservableCollection<Ballot> _districtBallotPartyList;

        private int _electoralEventId;

        private int _provinceID;
        private int _municipalityID;
        private int _wardID;

        public DelegateCommand<Ballot> PartyItemSelectedCommand { get; private set; }

        public LGEBallotDistrictPartyListViewModel(ILGEBallotResultsApiDataService lGEBallotResultsApiDataService, INavigationService navigationService,
            ILGECandidates lGECandidates, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            Title = "DC PR list";

            _lGECandidates = lGECandidates;
            _lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;

            PartyItemSelectedCommand = new DelegateCommand<Ballot>(OnItemSelected);
        }


        /// <summary>
        /// Raises PropertyChanged on every set, even when the same reference is assigned again,
        /// unlike the SetProperty-based properties below.
        /// </summary>
        public ObservableCollection<Ballot> DistrictBallotPartyList
        {
            get { return _districtBallotPartyList; }
            set { _districtBallotPartyList = value;
                this.RaisePropertyChanged(nameof(DistrictBallotPartyList));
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

        /// <summary>
        /// Assigned only when a load returns a non-null result; OnItemSelected reads its
        /// MunicipalityID, so it stays null until then.
        /// </summary>
        LGEBallot _districtBallot;

        Ballot _selectedDistrictBallotParty;
        public Ballot SelectedDistrictBallotParty
        {
            get { return _selectedDistrictBallotParty; }
            set { _selectedDistrictBallotParty = value;
                this.RaisePropertyChanged(nameof(SelectedDistrictBallotParty));
            }
        }

        public async Task OnLoadDistrictBallotPartyList()
        {
            IsBusy = true;
            try
            {
                // One call returns every ballot type for the municipality and ward in a single
                // LGEVotingBallots; this view model uses only its DCBallot part.
                LGEVotingBallots _getDistrictBallotPartyList = await _lGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync(MunicipalityID, WardID, null,
                    ElectoralEventId);

                // On a null result nothing is changed, so the list keeps its previous value, which
                // is null on a fresh instance.
                if (_getDistrictBallotPartyList != null)
                {
                    // A fresh collection is bound before the loop, so if a party throws partway
                    // through, the view is left with the parties added so far, unsorted.
                    DistrictBallotPartyList = new ObservableCollection<Ballot>();
                    _districtBallot = _getDistrictBallotPartyList.DCBallot;
                    foreach (Ballot m in _getDistrictBallotPartyList.DCBallot.ListParty)
                    {
                        // The icon URL is built from the party abbreviation; for abbreviation
                        // "ABC" it is Constants.PartyIconUrl followed by "ABC.png". This mutates
                        // the Ballot objects from the service result.
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                        DistrictBallotPartyList.Add(m);
                    }
                    // The sorted copy replaces the collection, so the view ends up bound to one
                    // list ordered by PartyName with the default string comparer; parties named
                    // "Zeta" and "Alpha" appear as Alpha, Zeta.
                    DistrictBallotPartyList = new ObservableCollection<Ballot>(DistrictBallotPartyList.OrderBy(x => x.PartyName));
                }
            }
            catch (Exception e)
            {
                // Any failure, including a null DCBallot or ListParty, is reported to analytics
                // tagged with this method's name and is not rethrown, so the caller always
                // continues.
                AnalyticsService.TrackError(e, new Dictionary<string, string>()
                {
                    { "Method", "LGEBallotDistrictPartyListViewModel.OnLoadDistrictBallotPartyList()" },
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

            // Without an ElectoralEventID key the four IDs keep their current values, 0 on a fresh
            // instance, and the load still runs with them. Each value must be a boxed int or the
            // cast throws, and these casts are outside the load's try block, so such a failure is
            // not tracked.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                ProvinceID = (int)parameters["ProvinceID"];
                MunicipalityID = (int)parameters["MunicipalityID"];
                WardID = (int)parameters["WardID"];
            }
            await OnLoadDistrictBallotPartyList();

            IsBusy = false;
        }

        async void OnItemSelected(Ballot ballotPartyResult)
        {
            var param = new NavigationParameters();
            param.Add("ElectoralEventID", ElectoralEventId);
            // The municipality comes from the loaded DC ballot, not from the MunicipalityID
            // property set during navigation.
            param.Add("MunicipalityID", _districtBallot.MunicipalityID);
            param.Add("PartyID", ballotPartyResult.PartyID);
            param.Add("PartyAbbr", ballotPartyResult.PartyAbbr);
            param.Add("PartyName", ballotPartyResult.PartyName);
            param.Add("PartyIconUrl", ballotPartyResult.PartyIconUrl);

            // The party fields, including the icon URL built during the load, travel as parameters
            // so the candidate page can show the party without fetching it again.
            await NavigationService.NavigateAsync(nameof(LGEDistrictPartyCandidatePage), param);
      }
    }
}
