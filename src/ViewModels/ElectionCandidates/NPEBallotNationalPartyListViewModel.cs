/*
 * Shows the party ballot results of one national electoral event as a list sorted by name, and
 * opens a party's candidate page when one is picked. OnNavigatingTo takes the event id from the
 * navigation parameters and awaits the load. The load fetches the results from the service,
 * attaches an icon URL to each party and publishes the list. The selection command forwards the
 * event id and the chosen party's details to the candidate page. IsBusy stays raised for the whole
 * load and is cleared whether it succeeds or fails.
 */
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using DalvoVel.Views.ElectionCandidates;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class NPEBallotNationalPartyListViewModel : BaseViewModel
    {
        readonly INPEBallotResultsApiDataService _iNPEBallotResultsApiDataService;
        /// <summary>
        /// Public backing field: writing it directly bypasses the change notification raised by
        /// NationalBallotPartyList.
        /// </summary>
        public ObservableCollection<NPEBallotPartyResult> _nationalBallotPartyListResults;

        int _electoralEventId;
        public DelegateCommand<NPEBallotPartyResult> PartyItemSelectedCommand { get; private set; }
        public NPEBallotNationalPartyListViewModel(INavigationService navigationService,
            IAnalyticsService analyticsService,
            INPEBallotResultsApiDataService iNPEBallotResultsApiDataService) : base(navigationService, analyticsService)
        {
           
            Title = "National list";   
            _iNPEBallotResultsApiDataService = iNPEBallotResultsApiDataService;
            PartyItemSelectedCommand = new DelegateCommand<NPEBallotPartyResult>(OnItemSelected);

        }
        public ObservableCollection<NPEBallotPartyResult> NationalBallotPartyList
        {
            get { return _nationalBallotPartyListResults; }
            set
            {
                _nationalBallotPartyListResults = value;
                RaisePropertyChanged("NationalBallotPartyList");
            }
        }

        public int ElectoralEventId
        {
            get { return _electoralEventId; }
            set { SetProperty(ref _electoralEventId, value); }
        }
        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;    
           
            // Without the key, the previous event id is kept (0 on a fresh instance), and the load
            // still runs with it.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
            }
            await OnLoadNationalBallotPartyList();
            IsBusy = false;
        }
        /// <summary>
        /// Parameter names must match what the candidate page reads. The item must be non-null,
        /// since its members are read before navigating.
        /// </summary>
        async void OnItemSelected(NPEBallotPartyResult ballotPartyResult)
        {
            
            var param = new NavigationParameters();
            param.Add("ElectoralEventID", ElectoralEventId);
            param.Add("PartyID", ballotPartyResult.ID);
            param.Add("PartyAbbr", ballotPartyResult.PartyAbbr);
            param.Add("PartyName", ballotPartyResult.Name);
            param.Add("PartyIconUrl", ballotPartyResult.PartyIconUrl);
            await NavigationService.NavigateAsync(nameof(NPENationalPartyCandidatePage), param);
        }
        NPEBallotPartyResult _selectedNationalBallotParty;
        /// <summary>
        /// Plain bindable selection. Setting it does not navigate; only PartyItemSelectedCommand
        /// does.
        /// </summary>
        public NPEBallotPartyResult SelectedNationalBallotParty
        {
            get { return _selectedNationalBallotParty; }
            set
            {
                _selectedNationalBallotParty = value;
                RaisePropertyChanged("SelectedNationalBallotParty");              
            }
        }
        public async Task OnLoadNationalBallotPartyList()
        {
            IsBusy = true; 
            try
            {
                NPEBallotElectoralElectionResult _getNationalBallotPartyList = await _iNPEBallotResultsApiDataService.GetNPEBallotElectoralElectionResultAsync(ElectoralEventId);

                if (_getNationalBallotPartyList != null)
                {
                    // The list is replaced with an empty collection before filling. If iterating
                    // PartyBallotResults throws, the view is left with an empty list rather than
                    // the earlier one.
                    NationalBallotPartyList = new ObservableCollection<NPEBallotPartyResult>();
                    foreach (NPEBallotPartyResult m in _getNationalBallotPartyList.PartyBallotResults)
                    {
                        // For example, abbreviation ABC yields the base address followed by
                        // ABC.png.
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                         NationalBallotPartyList.Add(m);
                    }
                    // Replaces the filled list with a copy ordered by Name, raising a second
                    // change notification. Parties with equal names keep the service's order.
                    NationalBallotPartyList = new ObservableCollection<NPEBallotPartyResult>(NationalBallotPartyList.OrderBy(x => x.Name));
                }
            }
            catch (Exception e)
            {
                // The failure is reported with the method name and swallowed, so the awaiting
                // OnNavigatingTo always completes.
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "NPEBallotNationalPartyListViewModel.OnLoadNationalBallotPartyList()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
