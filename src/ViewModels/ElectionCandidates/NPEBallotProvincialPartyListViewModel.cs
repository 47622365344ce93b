/*
 * Shows the party ballot results of one electoral event in one province as a list sorted by name,
 * and opens a party's provincial candidate page when one is picked. OnNavigatingTo takes the event
 * and province ids from the navigation parameters and awaits the load. The load fetches results
 * for that pair, attaches an icon URL to each party and publishes the list. The selection command
 * forwards both ids plus the chosen party's details. IsBusy is cleared whether the load succeeds
 * or fails.
 */
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using DalvoVel.Views.ElectionCandidates;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class NPEBallotProvincialPartyListViewModel : BaseViewModel
    {
        readonly INPEBallotResultsApiDataService _iNPEBallotResultsApiDataService;
        /// <summary>
        /// Public backing field: writing it directly bypasses the change notification raised by
        /// ProvincialBallotPartyList.
        /// </summary>
        public ObservableCollection<NPEBallotPartyResult> _provincialBallotPartyListResults;

        int _electoralEventId;
        int _provinceID;
        public DelegateCommand<NPEBallotPartyResult> PartyItemSelectedCommand { get; private set; }

        public NPEBallotProvincialPartyListViewModel(INavigationService navigationService,
            IAnalyticsService analyticsService,
            INPEBallotResultsApiDataService iNPEBallotResultsApiDataService) : base(navigationService, analyticsService)
        {
            Title = "Provincial list";
            _iNPEBallotResultsApiDataService = iNPEBallotResultsApiDataService;
            PartyItemSelectedCommand = new DelegateCommand<NPEBallotPartyResult>(OnItemSelected);           
        }
        public ObservableCollection<NPEBallotPartyResult> ProvincialBallotPartyList
        {
            get { return _provincialBallotPartyListResults; }
            set
            {
                _provincialBallotPartyListResults = value;
                RaisePropertyChanged("ProvincialBallotPartyList");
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
        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;
           
            // The province id is read only when the event key is present. Otherwise both ids keep
            // their previous values (0 on a fresh instance), and the load still runs with them.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                ProvinceID = (int)parameters["ProvinceID"];
            }
            await OnLoadProvincialBallotPartyList();
            IsBusy = false;
        }
        public async Task OnLoadProvincialBallotPartyList()
        {
            IsBusy = true;        
            try
            {
                NPEBallotProvinceResult _getProvincialBallotPartyList = await _iNPEBallotResultsApiDataService.GetNPEBallotProvinceResultAsync(ElectoralEventId, ProvinceID);

                if (_getProvincialBallotPartyList != null)
                {
                    // Emptied before filling. If iterating PartyBallotResults throws, the view
                    // shows an empty list instead of the earlier one.
                    ProvincialBallotPartyList = new ObservableCollection<NPEBallotPartyResult>();
                    foreach (NPEBallotPartyResult m in _getProvincialBallotPartyList.PartyBallotResults)
                    {
                        // For example, abbreviation ABC yields the base address followed by
                        // ABC.png.
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                        ProvincialBallotPartyList.Add(m);
                    }
                    // The sorted copy is assigned as a new collection, so the view is notified
                    // again. Ties on Name keep the service's order.
                    ProvincialBallotPartyList = new ObservableCollection<NPEBallotPartyResult>(ProvincialBallotPartyList.OrderBy(x => x.Name));
                }
            }
            catch (Exception e)
            {
                // Errors are tracked under this method's name and swallowed, so the awaiting
                // OnNavigatingTo always finishes.
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "NPEBallotProvincialPartyListViewModel.OnLoadProvincialBallotPartyList()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Unlike the national list, ProvinceID is forwarded too. Keys must match what the
        /// candidate page reads, and the item must be non-null.
        /// </summary>
        async void OnItemSelected(NPEBallotPartyResult ballotPartyResult)
        {
            var param = new NavigationParameters();
            param.Add("ElectoralEventID", ElectoralEventId);
            param.Add("ProvinceID", ProvinceID);
            param.Add("PartyID", ballotPartyResult.ID);
            param.Add("PartyAbbr", ballotPartyResult.PartyAbbr);
            param.Add("PartyName", ballotPartyResult.Name);
            param.Add("PartyIconUrl", ballotPartyResult.PartyIconUrl);
            await NavigationService.NavigateAsync(nameof(NPEProvincialPartyCandidatePage), param);
        }
    }   
}
