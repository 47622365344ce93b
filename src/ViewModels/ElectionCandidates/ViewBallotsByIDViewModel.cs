/*
 * Lists the ballots a voter can view, found from an ID number passed in by navigation.
 * OnNavigatingTo stores the ID and starts OnLoadRegisteredUser, which fetches the voter and keeps
 * the province, municipality, ward and voting district of the voter's station. It then asks the
 * ballot service which local ballots exist for that district under a fixed electoral event ID, and
 * each ballot type that comes back sets its display text and visibility flag. The commands
 * navigate to party-list pages with the stored location IDs, while the national and provincial
 * commands look up their event ID each time they run.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using DalvoVel.Services.ElectoralEvents;
using DalvoVel.Services.SpecialVotes;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    /// <summary>
    /// The location IDs and ElectoralEventId stay 0 until OnLoadRegisteredUser fills them. Commands
    /// that pass these values therefore send zeros if used before the load finishes or after it
    /// finds no eligible voter. The municipality command is the exception, since it passes a
    /// literal event ID.
    /// </summary>
    public class ViewBallotsByIDViewModel : BaseViewModel
    {

        private IVoterApiDataServices _voterApiDataServices;
        private ILGECandidates _lGECandidates;
        private ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;
        private IPageDialogService _dialogService;
        private ISpecialVotesApiDataService _specialVotesApiDataService;
        private IElectoralEvent _electoralEventApiDataService;
        /// <summary>
        /// Each command wraps an async void handler, so Execute returns before navigation
        /// completes. Every handler except the one behind ViewOtherBallots sets IsBusy while it
        /// runs.
        /// </summary>
        public DelegateCommand GetLGEBallotMunicipality { get; }
        public DelegateCommand GetNationalBallotList { get; }
        public DelegateCommand GetLGEBallotWard { get; }
        public DelegateCommand GetLGEBallotDistrict { get; }
        public DelegateCommand GetNPEProvincialList { get; }
        public DelegateCommand ViewOtherBallots { get; }
        public DelegateCommand GetByElectionsPRBallot { get; }
        public DelegateCommand GetByElectionMCWardBallot { get; }

        public ViewBallotsByIDViewModel(IPageDialogService dialogService, INavigationService navigationService, IAnalyticsService analyticsService, ILGEBallotResultsApiDataService lGEBallotResultsApiDataService, IVoterApiDataServices voterApiDataServices, ILGECandidates lGECandidates, ISpecialVotesApiDataService specialVotesApiDataService, IElectoralEvent electoralEventApiDataService)
                : base(navigationService, analyticsService)
        {
            _electoralEventApiDataService = electoralEventApiDataService;
            _dialogService = dialogService;
            _voterApiDataServices = voterApiDataServices;
            _lGECandidates = lGECandidates;
            _lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;
            _specialVotesApiDataService = specialVotesApiDataService;

            Title = "Parties and candidates";
            
            GetLGEBallotMunicipality = new DelegateCommand(OnGetLGEBallotMunicipality);
            GetLGEBallotWard = new DelegateCommand(OnGetLGEBallotWard);
            GetLGEBallotDistrict = new DelegateCommand(OnGetLGEBallotDistrict);
            GetNPEProvincialList = new DelegateCommand(OnGetNPEBallotProvincial);
            ViewOtherBallots = new DelegateCommand(OnViewOtherBallots);
            GetNationalBallotList = new DelegateCommand(OnViewNationalBallots);
            GetByElectionsPRBallot = new DelegateCommand(OnGetByElectionsPRPartyBallot);
            GetByElectionMCWardBallot = new DelegateCommand(OnGetByElectionsWardBallot);
        }

        public string IDNumber
        {
            get => _idNumber;
            set => SetProperty(ref _idNumber, value);
        }

        private string _idNumber;

        private string _displayMunicipality;
        public string DisplayMunicipality
        {
            get => _displayMunicipality;
            set => SetProperty(ref _displayMunicipality, value);
        }

        private string _displayRegionalText;
        public string DisplayRegionalText
        {
            get => _displayRegionalText;
            set => SetProperty(ref _displayRegionalText, value);
        }

        private string _displayDistrict;
        public string DisplayDistrict
        {
            get => _displayDistrict;
            set => SetProperty(ref _displayDistrict, value);
        }

        private string _displayWard;

        public string DisplayWard
        {
            get => _displayWard;
            set => SetProperty(ref _displayWard, value);
        }

        /// <summary>
        /// IDNumber keeps its earlier value (null on a fresh instance) when the IdNumber parameter
        /// is absent, and the voter load still runs with that value.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IdNumber"))
            {
                IDNumber = parameters["IdNumber"].ToString();
            }
            OnLoadRegisteredUser();
        }

        /// <summary>
        /// The three ballot visibility flags start false and are only set true in
        /// OnLoadRegisteredUser. A ballot section stays hidden unless its ballot came back from the
        /// service.
        /// </summary>
        private bool isMunicipalVisible = false;
        public bool IsMunicipalVisible
        {
            get => isMunicipalVisible;
            set => SetProperty(ref isMunicipalVisible, value);
        }

        private bool _isDistrictVisible = false;
        public bool IsDistrictVisible
        {
            get => _isDistrictVisible;
            set => SetProperty(ref _isDistrictVisible, value);
        }
        
        private bool isWardVisible = false;
        public bool IsWardVisible
        {
            get => isWardVisible;
            set => SetProperty(ref isWardVisible, value);
        }

        private int _municipalityID;
        public int MunicipalityID
        {
            get => _municipalityID;
            set => SetProperty(ref _municipalityID, value);
        }

        private int _provinceID;
        public int ProvinceID
        {
            get => _provinceID;
            set => SetProperty(ref _provinceID, value);
        }

        private int _wardID;
        public int WardID
        {
            get => _wardID;
            set => SetProperty(ref _wardID, value);
        }

        private string _vdNumber;
        public string VDNumber
        {
            get => _vdNumber;
            set => SetProperty(ref _vdNumber, value);
        }

        private string _electionType;
        public string ElectionType
        {
            get => _electionType;
            set => SetProperty(ref _electionType, value);
        }

        public ObservableCollection<UpComingSpecialVote> _byElectionsAvailableList;
        public ObservableCollection<UpComingSpecialVote> ByElectionsAvailableList
        {
            get => _byElectionsAvailableList;
            set
            {
                _byElectionsAvailableList = value;
                RaisePropertyChanged(nameof(ByElectionsAvailableList));
            }
        }

        private string _byElectionEventName;
        public string ByElectionEventName
        {
            get => _byElectionEventName;
            set => SetProperty(ref _byElectionEventName, value);
        }

        /// <summary>
        /// Uses a plain assignment plus notification instead of SetProperty, so PropertyChanged is
        /// raised even when the value does not change.
        /// </summary>
        private int _electoralEventId;
        public int ElectoralEventId
        {
            get => _electoralEventId;
            set
            {
                _electoralEventId = value;
                RaisePropertyChanged(nameof(ElectoralEventId));
            }
        }

        private bool _isByElectionPRVisible = false;
        public bool IsByElectionPRVisible
        {
            get => _isByElectionPRVisible;
            set => SetProperty(ref _isByElectionPRVisible, value);
        }

        private bool _isByElectionMCWardVisible = false;

        public bool IsByElectionMCWardVisible
        {
            get => _isByElectionMCWardVisible;
            set => SetProperty(ref _isByElectionMCWardVisible, value);
        }

        private bool _isByElectionEventVisible = false;

        public bool IsByElectionEventVisible
        {
            get => _isByElectionEventVisible;
            set => SetProperty(ref _isByElectionEventVisible, value);
        }


        /// <summary>
        /// IsBusy covers both service calls and is cleared in finally. An exception at any step is
        /// reported, and whatever was already set before it stays in place.
        /// </summary>
        public async void OnLoadRegisteredUser()
        {
            IsBusy = true;
            try
            {
                Voter _getRegisterVoter = await _voterApiDataServices.GetVoterAsync(IDNumber);

                // Nothing is shown unless the voter exists and is either registered or pending.
                // Any other outcome leaves every ballot section hidden and the location IDs at
                // their previous values.
                if (_getRegisterVoter != null && (_getRegisterVoter.bRegistered || _getRegisterVoter.VoterStatusID == (int)VoterStatus.Pending))
                {

                    // The voting station's delimitation supplies every location value the commands
                    // later pass on. VDNumber is turned into a string because the ballot lookup
                    // takes the string property.
                    ProvinceID = _getRegisterVoter.VotingStation.Delimitation.ProvinceID;
                    MunicipalityID = _getRegisterVoter.VotingStation.Delimitation.MunicipalityID;
                    WardID = _getRegisterVoter.VotingStation.Delimitation.WardID;
                    VDNumber = _getRegisterVoter.VotingStation.Delimitation.VDNumber.ToString();
                    // For example, a province of "Gauteng" gives "Gauteng Provincial List".
                    DisplayRegionalText = _getRegisterVoter.VotingStation.Delimitation.Province + " Provincial List";
                    // This fixed event ID is used for the ballot lookup below. It is also what the
                    // ward, district and by-election commands later pass on.
                    ElectoralEventId = 402;

                    // Each of PRBallot, WardBallot and DCBallot is checked separately, so any mix
                    // of the three sections can appear, including none.
                    LGEVotingBallots _getPRBallotListResults = await _lGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync(MunicipalityID, WardID, VDNumber, ElectoralEventId);

                    if (_getPRBallotListResults != null)
                    {
                        if (_getPRBallotListResults.PRBallot != null)
                        {
                            // Each branch that runs overwrites ElectionType, so the last non-null
                            // ballot in PR, ward, district order decides its final value.
                            ElectionType = "2016 Municipal Elections ";
                            // Joins the ballot and municipality descriptions with " - ", e.g.
                            // "Ballot A" and "Town B" give "Ballot A - Town B".
                            DisplayMunicipality = _getPRBallotListResults.PRBallot.BallotDescription + " - " + _getPRBallotListResults.PRBallot.MunicDescription;
                            IsMunicipalVisible = true;
                        }

                        if (_getPRBallotListResults.WardBallot != null)
                        {
                            ElectionType = "2016 Municipal Elections ";
                            DisplayWard = _getPRBallotListResults.WardBallot.BallotDescription + " - " + _getPRBallotListResults.WardBallot.MunicDescription;
                            IsWardVisible = true;
                        }

                        if (_getPRBallotListResults.DCBallot != null)
                        {
                            ElectionType = "2016 Municipal Elections";
                            DisplayDistrict = _getPRBallotListResults.DCBallot.BallotDescription + " - " + _getPRBallotListResults.DCBallot.MunicDescription;
                            IsDistrictVisible = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnLoadRegisteredUser()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }
        private async void OnGetLGEBallotMunicipality()
        {
            IsBusy = true;
            try
            {
                NavigationParameters param = new NavigationParameters();
                // The literal is passed here instead of ElectoralEventId. This page therefore
                // receives that event ID even if the load never reached its assignment.
                param.Add("ElectoralEventID", 402);
                param.Add("ProvinceID", ProvinceID);
                param.Add("MunicipalityID", MunicipalityID);
                
                await NavigationService.NavigateAsync("LGEBallotMunicipalityPartyListPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnGetLGEBallotMunicipality()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }
        private async void OnGetLGEBallotWard()
        {
            IsBusy = true;

            try
            {
                NavigationParameters param = new NavigationParameters();

                // ElectoralEventId holds the fixed ID only after OnLoadRegisteredUser has set it,
                // and is 0 before that.
                param.Add("ElectoralEventID", ElectoralEventId);
                param.Add("ProvinceID", ProvinceID);
                param.Add("MunicipalityID", MunicipalityID);
                param.Add("WardID", WardID);

                await NavigationService.NavigateAsync("LGEBallotWardPartyListPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnGetLGEBallotWard()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the same four values as the ward handler and differs only in the target page.
        /// </summary>
        private async void OnGetLGEBallotDistrict()
        {
            IsBusy = true;
            try
            {
                NavigationParameters param = new NavigationParameters();

                param.Add("ElectoralEventID", ElectoralEventId);
                param.Add("ProvinceID", ProvinceID);
                param.Add("MunicipalityID", MunicipalityID);
                param.Add("WardID", WardID);

                await NavigationService.NavigateAsync("LGEBallotDistrictPartyListPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnGetLGEBallotDistrict()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool _isViewElectionCandidatesPage;
        public bool IsViewElectionCandidatesPage
        {
            get => _isViewElectionCandidatesPage;
            set => SetProperty(ref _isViewElectionCandidatesPage, value);
        }

        private async void OnViewOtherBallots()
        {
            NavigationParameters param = new NavigationParameters();

            // The target page receives IsViewElectionCandidatesPage as true.
            IsViewElectionCandidatesPage = true;
            param.Add("IsViewElectionCandidatesPage", IsViewElectionCandidatesPage);

            // The leading slash makes Prism navigate by absolute URI. The navigation stack is
            // rebuilt as Index, Navigation, ElectionCandidatesPage, and this page does not stay
            // beneath it.
            await NavigationService.NavigateAsync("/Index/Navigation/ElectionCandidatesPage", param);
        }

        private async void OnGetNPEBallotProvincial()
        {
            IsBusy = true;
            try
            {
                NavigationParameters param = new NavigationParameters();
                // The event ID is fetched on every tap. If the service returns no events, Last
                // throws InvalidOperationException, which the catch reports without navigating.
                // Events are ordered by Description text, so for descriptions starting "2014" and
                // "2019" the "2019" event is chosen.
                param.Add("ElectoralEventID", await LatestNPEElectoralEventIdAsync());
                // ProvinceID comes from the voter's station, so the provincial list opens on the
                // voter's own province.
                param.Add("ProvinceID", ProvinceID);

                await NavigationService.NavigateAsync("NPEBallotProvincialPartyListPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnGetNPEBallotProvincial()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnViewNationalBallots()
        {
            IsBusy = true;
            try
            {
                NavigationParameters param = new NavigationParameters();
                // Only the event ID is passed, because this page takes no location value.
                param.Add("ElectoralEventID", await LatestNPEElectoralEventIdAsync());

                await NavigationService.NavigateAsync("NPEBallotNationalPartyListPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnViewNationalBallots()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        // The latest national and provincial election, as NPECandidatesViewModel lists them.
        private async Task<int> LatestNPEElectoralEventIdAsync()
            => (await _electoralEventApiDataService.GetAllElectoralEventsAsync(1)).OrderBy(x => x.Description).Last().ID;

        /// <summary>
        /// Passes ElectoralEventId as set by OnLoadRegisteredUser, along with the voter's province
        /// and municipality.
        /// </summary>
        private async void OnGetByElectionsPRPartyBallot()
        {
            IsBusy = true;
            try
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("ElectoralEventID", ElectoralEventId);
                param.Add("ProvinceID", ProvinceID);
                param.Add("MunicipalityID", MunicipalityID);
                await NavigationService.NavigateAsync("ByElectionsPRPartyPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnGetByElectionsPRPartyBallot()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the same values as the PR by-election handler plus WardID, for the ward page.
        /// </summary>
        private async void OnGetByElectionsWardBallot()
        {
            IsBusy = true;
            try
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("ElectoralEventID", ElectoralEventId);
                param.Add("ProvinceID", ProvinceID);
                param.Add("MunicipalityID", MunicipalityID);
                param.Add("WardID", WardID);
                await NavigationService.NavigateAsync("ByElectionsLCWardPartyPage", param);
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "ViewBallotsByIDViewModel.OnGetByElectionsWardBallot()" },

                });
            }
            finally
            {
                IsBusy = false;
            }
        }




    }

}
