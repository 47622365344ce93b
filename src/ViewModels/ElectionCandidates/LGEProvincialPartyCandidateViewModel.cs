/*
 * Backs a page for one party's candidate list within one electoral event. Navigation hands in the
 * event and party identifiers, which are copied into bindable properties. The candidate collection
 * notifies the view whenever it is replaced as a whole.
 */
using System.Collections.ObjectModel;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using Prism.Navigation;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class LGEProvincialPartyCandidateViewModel : BaseViewModel
    {
        readonly ILGECandidates _LGECandidatesApiDataService;
        /// <summary>
        /// Public backing field for PartyCandidateList: assigning it directly skips the change
        /// notification, so a new collection reaches the view only when it is set through the
        /// property.
        /// </summary>
        public ObservableCollection<LGEPRCandidate> _partyCandidateList;


        int _municipalityID;
        int _electoralEventId;
        int _partyID;
        public LGEProvincialPartyCandidateViewModel(INavigationService navigationService, IAnalyticsService analyticsService,
            ILGECandidates lGECandidatesApiDataService) : base(navigationService, analyticsService)
        {
            _LGECandidatesApiDataService = lGECandidatesApiDataService;
            Title = "PR candidates";
        }
        public ObservableCollection<LGEPRCandidate> PartyCandidateList
        {
            get { return _partyCandidateList; }
            set
            {
                _partyCandidateList = value;
                RaisePropertyChanged("PartyCandidateList");
            }
        }
        public int MunicipalityID
        {
            get { return _municipalityID; }
            set { SetProperty(ref _municipalityID, value); }
        }
        public int ElectoralEventId
        {
            get { return _electoralEventId; }
            set { SetProperty(ref _electoralEventId, value); }
        }
        public int PartyID
        {
            get { return _partyID; }
            set { SetProperty(ref _partyID, value); }
        }

        /// <summary>
        /// The party id is read only when the event key is present, so the two arrive together.
        /// Each value is cast straight to int, which throws if the parameter holds another type.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                PartyID = (int)parameters["ID"];
                
            }
        }
    }
}
