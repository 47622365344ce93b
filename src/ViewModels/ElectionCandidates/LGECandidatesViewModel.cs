/*
 * Drives a cascading picker for local government election ballots, from electoral event to
 * province to municipality to ward. Choosing a value in one picker loads the options of the next
 * from the delimitation service, and clearing a value hides the pickers below it. Choosing a
 * municipality or a ward fetches the ballots for that area and sets the ballot labels and
 * visibility flags the view binds to. The three ballot commands and the NPE command then navigate
 * to detail pages, passing the current selection ids as navigation parameters. The loaders are
 * async void and start without awaiting each other, and all of them share the one IsBusy flag.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalvoVel.Models;
using DalvoVel.Services.Delimitation;
using DalvoVel.Services.ElectionCandidates;
using DalvoVel.Services.ElectoralEvents;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.VoterService;
using Prism.Commands;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class LGECandidatesViewModel : BaseViewModel
    {
        private readonly IDelimitation _delimitationApiDataService;
        private readonly IElectoralEvent _electoralEventApiDataService;
        private readonly ILGECandidates _lGECandidates;
        private readonly IVoterApiDataServices _voterApiDataServices;
        private readonly ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;
        /// <summary>
        /// Public backing fields for the bound collections; the view sees changes only through the
        /// matching properties, which raise PropertyChanged.
        /// </summary>
        public ObservableCollection<DelimProvince> _provinceList;
        public ObservableCollection<ElectoralEvent> _electoralEventList;
        public ObservableCollection<DelimMunicipality> _municipalityListResults;
        private int _electoralEventId;
        private ElectoralEvent _selectedElectoralEvent;
        private DelimProvince _selectedProvince;
        public ObservableCollection<DelimWard> _wardListResults;
        private DelimMunicipality _selectedMunicipality;
        private DelimWard _selectedWard;
        public ObservableCollection<LGEVotingBallots> _prBallotListResults;
        private string _electionType;
        private string _displayMunicipality;
        private string _displayDistrict;
        private string _displayWard;

        public DelegateCommand GetLGEBallotMunicipality { get; }

        public DelegateCommand GetLGEBallotWard { get; }

        public DelegateCommand GetLGEBallotDistrict { get; }

        public DelegateCommand LoadNPE { get; }

        /// <summary>
        /// The Is...Visible flags control which ballot rows the view shows, and the Is...Shown
        /// flags control which pickers it shows; all of them start hidden.
        /// </summary>
        private bool isbvElectionTypeVisible = false;
        private bool isMunicipalVisible = false;
        private bool _isDistrictVisible = false;
        private bool isWardVisible = false;
        private bool isProvinceShown = false;
        private bool isMunicipalityShown = false;
        private bool isWardShown = false;

        public LGECandidatesViewModel(ILGEBallotResultsApiDataService lGEBallotResultsApiDataService,
                                      INavigationService navigationService,
                                      ILGECandidates lGECandidates,
                                      IVoterApiDataServices voterApiDataServices,
                                      IDelimitation delimitationApiDataService,
                                      IElectoralEvent electoralEventApiDataService,
                                      IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            _delimitationApiDataService = delimitationApiDataService;
            _electoralEventApiDataService = electoralEventApiDataService;
            _lGECandidates = lGECandidates;
            _voterApiDataServices = voterApiDataServices;
            _lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;
            Title = "LGE Candidates";
            // Starts the event load without awaiting it, so it runs until its first await and the
            // constructor then goes on to build the commands.
            OnLoadElectoralEventsForLGE();


            #region*** Load LGE Ballots ***********************************************
            GetLGEBallotMunicipality = new DelegateCommand(OnGetLGEBallotMunicipality);
            GetLGEBallotWard = new DelegateCommand(OnGetLGEBallotWard);
            GetLGEBallotDistrict = new DelegateCommand(OnGetLGEBallotDistrict);
            #endregion


            LoadNPE = new DelegateCommand(OnGetNPE);


        }

        /// <summary>
        /// Holds IsBusy true until the navigation task completes and passes no parameters to the
        /// NPE page.
        /// </summary>
        async void OnGetNPE()
        {
            IsBusy = true;
            await NavigationService.NavigateAsync("NPECandidatesPage");
            IsBusy = false;
        }

        /// <summary>
        /// Sends the selected event, province and municipality ids plus WardID 0. A null selection
        /// throws inside the try, so the error is tracked, no navigation happens and IsBusy is
        /// still cleared.
        /// </summary>
        async void OnGetLGEBallotDistrict()
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                param.Add("ElectoralEventID", SelectedElectoralEvent.ID);
                param.Add("ProvinceID", SelectedProvince.ProvinceID);
                param.Add("MunicipalityID", SelectedMunicipality.MunicipalityID);
                param.Add("WardID", 0);
                await NavigationService.NavigateAsync("LGEBallotDistrictPartyListPage", param);
            }
            catch(Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", $"{nameof(LGECandidatesViewModel)}.{nameof(OnGetLGEBallotDistrict)}()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Needs all four selections, including SelectedWard; if any of them is null the exception
        /// is tracked and the page stays where it is.
        /// </summary>
        async void OnGetLGEBallotWard()
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                param.Add("ElectoralEventID", SelectedElectoralEvent.ID);
                param.Add("ProvinceID", SelectedProvince.ProvinceID);
                param.Add("MunicipalityID", SelectedMunicipality.MunicipalityID);
                param.Add("WardID", SelectedWard.WardID);
                await NavigationService.NavigateAsync("LGEBallotWardPartyListPage", param);
            }
            catch(Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", $"{nameof(LGECandidatesViewModel)}.{nameof(OnGetLGEBallotWard)}()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the same ids as the district command but adds no WardID key at all.
        /// </summary>
        async void OnGetLGEBallotMunicipality()
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                param.Add("ElectoralEventID", SelectedElectoralEvent.ID);
                param.Add("ProvinceID", SelectedProvince.ProvinceID);
                param.Add("MunicipalityID", SelectedMunicipality.MunicipalityID);
                await NavigationService.NavigateAsync("LGEBallotMunicipalityPartyListPage", param);
            }
            catch(Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", $"{nameof(LGECandidatesViewModel)}.{nameof(OnGetLGEBallotMunicipality)}()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Each loader replaces the whole collection after sorting it, so this setter's
        /// notification is what makes a bound picker show the new items.
        /// </summary>
        public ObservableCollection<DelimProvince> ProvinceList
        {
            get => _provinceList;
            set
            {
                _provinceList = value;
                RaisePropertyChanged(nameof(ProvinceList));
            }
        }

        public ObservableCollection<ElectoralEvent> ElectoralEventList
        {
            get => _electoralEventList;
            set
            {
                _electoralEventList = value;
                RaisePropertyChanged(nameof(ElectoralEventList));
            }
        }
        public ObservableCollection<DelimMunicipality> MunicipalityList
        {
            get => _municipalityListResults; set
            {
                _municipalityListResults = value;
                RaisePropertyChanged(nameof(MunicipalityList));
            }
        }

        public int ElectoralEventId
        {
            get => _electoralEventId;
            set
            {
                _electoralEventId = value;
                RaisePropertyChanged(nameof(ElectoralEventId));
            }
        }
        /// <summary>
        /// Only a changed value acts. A non-null event starts LoadProvinces, which also shows the
        /// province picker, and null hides that picker; the setter raises no PropertyChanged of its
        /// own.
        /// </summary>
        public ElectoralEvent SelectedElectoralEvent
        {
            get
            {
                return _selectedElectoralEvent;
            }

            set
            {
                if (_selectedElectoralEvent != value)
                {
                    _selectedElectoralEvent = value;

                    if(_selectedElectoralEvent == null)
                    {
                        IsProvinceShown = false;
                    }
                    else
                    {
                        LoadProvinces();
                    }
                }
            }
        }
        /// <summary>
        /// On change it reloads municipalities for the new province and shows the municipality
        /// picker only for a non-null province. It also calls LoadMWard, which does nothing unless
        /// a municipality is already selected.
        /// </summary>
        public DelimProvince SelectedProvince
        {
            get
            {
                return _selectedProvince;
            }

            set
            {
                if (_selectedProvince != value)
                {
                    _selectedProvince = value;

                    if(_selectedProvince == null)
                    {
                        IsMunicipalityShown = false;                    
                    }

                    RaisePropertyChanged(nameof(SelectedProvince));
                    // LoadMunicipality clears the list before it first awaits, so the old
                    // province's municipalities vanish at once, even when the new province is
                    // null.
                    LoadMunicipality();

                    IsMunicipalityShown = _selectedProvince != null;

                    LoadMWard();
                }
            }
        }
        public ObservableCollection<DelimWard> WardList
        {
            get => _wardListResults; set
            {
                _wardListResults = value;
                RaisePropertyChanged(nameof(WardList));
            }
        }

        /// <summary>
        /// Fetches the municipalities for the selected event and province, passing the literal 3 as
        /// the third argument, and publishes them sorted by name. Any failure is sent to analytics
        /// and leaves the list empty.
        /// </summary>
        public async void LoadMunicipality()
        {
            IsBusy = true;
            try
            {
                MunicipalityList = new ObservableCollection<DelimMunicipality>();

                if (SelectedProvince != null)
                {
                    // This local variable hides the field of the same name, so the field changes
                    // only through the MunicipalityList property.
                    List<DelimMunicipality> _municipalityListResults = await _delimitationApiDataService.GetAllMunicipalitiesAsync(SelectedElectoralEvent.ID, SelectedProvince.ProvinceID, 3);
                    if (_municipalityListResults != null)
                    {
                        foreach (var m in _municipalityListResults)
                        {
                            MunicipalityList.Add(m);
                        }
                        // The list is filled and then swapped for a sorted copy; for example,
                        // fetched names "B", "A" end up bound as "A", "B".
                        MunicipalityList = new ObservableCollection<DelimMunicipality>(MunicipalityList.OrderBy(x => x.Municipality).ToList());
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", $"{nameof(LGECandidatesViewModel)}.{nameof(LoadMunicipality)}()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Every change first hides all ballot rows and the election type label, so the previous
        /// municipality's ballots disappear until LoadPRBallot shows them again. A null
        /// municipality also hides the ward picker.
        /// </summary>
        public DelimMunicipality SelectedMunicipality
        {
            get
            {
                return _selectedMunicipality;
            }

            set
            {
                if (_selectedMunicipality != value)
                {
                    _selectedMunicipality = value;

                    IsWardVisible = false;
                    IsMunicipalVisible = false;
                    IsWardVisible = false;
                    IsDistrictVisible = false;
                    IsbvElectionTypeVisible = false;

                    if (_selectedMunicipality == null)
                    {
                        IsMunicipalVisible = false;
                        IsWardVisible = false;
                        IsDistrictVisible = false;
                        IsbvElectionTypeVisible = false;
                        IsWardShown = false;
                    }
 

                    RaisePropertyChanged(nameof(SelectedMunicipality));
                    // LoadPRBallot and LoadMWard run at the same time, and whichever finishes
                    // first clears IsBusy.
                    LoadPRBallot();
                    LoadMWard();
                    this.IsWardShown = _selectedMunicipality != null;
                }
            }
        }

        /// <summary>
        /// Any change shows the election type label before the ward ballot is fetched; clearing the
        /// ward hides only the ward ballot row, and LoadWardBallot then does nothing because
        /// SelectedWard is null.
        /// </summary>
        public DelimWard SelectedWard
        {
            get
            {
                return _selectedWard;
            }

            set
            {
                if (_selectedWard != value)
                {
                    _selectedWard = value;
                    IsbvElectionTypeVisible = true;
                    if(_selectedWard == null)
                    {
                        IsWardVisible = false;
                    }
                    LoadWardBallot();
                    RaisePropertyChanged(nameof(SelectedWard));
                }
            }
        }

                public ObservableCollection<LGEVotingBallots> PRBallotListResults
                {
            get => _prBallotListResults; set
            {
                _prBallotListResults = value;
                RaisePropertyChanged(nameof(PRBallotListResults));
            }
        }

        public string ElectionType
        {
            get => _electionType;
            set => SetProperty(ref _electionType, value);
        }

        /// <summary>
        /// Asks for the municipality-level ballots with ward id 0 and no third filter. Ward and
        /// district ballots are checked only when a PR ballot came back; with no PR ballot, the
        /// municipal row and election type label are hidden.
        /// </summary>
        public async void LoadPRBallot()
        {
            IsBusy = true;
            try
            {
                if (SelectedMunicipality != null)
                {
                    LGEVotingBallots _getPRBallotListResults = await _lGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync(SelectedMunicipality.MunicipalityID, 0, null, SelectedElectoralEvent.ID);
                    // Each label is built as description, a spaced dash, then the municipality
                    // description, so "X" and "Y" give "X - Y".
                    if (_getPRBallotListResults.PRBallot != null)
                    {
                        ElectionType = "Municipal Elections";
                        if (SelectedProvince != null)
                        {
                            DisplayMunicipality = _getPRBallotListResults.PRBallot.BallotDescription + " - " + _getPRBallotListResults.PRBallot.MunicDescription;
                            IsMunicipalVisible = true;
                            IsbvElectionTypeVisible = true;
                        }


                        if (_getPRBallotListResults.WardBallot != null)
                        {
                            ElectionType = "Municipal Elections";
                            if (SelectedMunicipality != null)
                            {
                                DisplayWard = _getPRBallotListResults.WardBallot.BallotDescription + " - " + _getPRBallotListResults.WardBallot.MunicDescription;
                                IsWardVisible = true;
                            }
                        }


                        // When a district council ballot exists, ElectionType is replaced with
                        // this second label, so the last branch that matches sets the text shown.
                        if (_getPRBallotListResults.DCBallot != null)
                        {
                            ElectionType = "2016 Local Municipal Elections";
                            DisplayDistrict = _getPRBallotListResults.DCBallot.BallotDescription + " - " + _getPRBallotListResults.DCBallot.MunicDescription;
                            IsDistrictVisible = true;
                        }

                    }
                    else
                    {
                        IsMunicipalVisible = false;
                        IsbvElectionTypeVisible = false;
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { {"Method" , $"{nameof(LGECandidatesViewModel)}.{nameof(LoadPRBallot)}()"} });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same steps as LoadPRBallot but passes the selected ward's id and leaves ElectionType
        /// unchanged. It runs only when both a municipality and a ward are selected.
        /// </summary>
        public async void LoadWardBallot()
        {
            IsBusy = true;
            try
            {
                if (SelectedMunicipality != null && SelectedWard != null)
                {
                    LGEVotingBallots _getPRBallotListResults = await _lGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync(SelectedMunicipality.MunicipalityID, SelectedWard.WardID,null, SelectedElectoralEvent.ID);
                    if (_getPRBallotListResults.PRBallot != null)
                    {
                        if (SelectedProvince != null)
                        {
                            DisplayMunicipality = _getPRBallotListResults.PRBallot.BallotDescription + " - " + _getPRBallotListResults.PRBallot.MunicDescription;
                            IsMunicipalVisible = true;
                            IsbvElectionTypeVisible = true;
                        }


                        if (_getPRBallotListResults.WardBallot != null)
                        {
                            if (SelectedMunicipality != null)
                            {
                                DisplayWard = _getPRBallotListResults.WardBallot.BallotDescription + " - " + _getPRBallotListResults.WardBallot.MunicDescription;
                                IsWardVisible = true;
                            }
                        }


                        if (_getPRBallotListResults.DCBallot != null)
                        {
                            DisplayDistrict = _getPRBallotListResults.DCBallot.BallotDescription + " - " + _getPRBallotListResults.DCBallot.MunicDescription;
                            IsDistrictVisible = true;
                        }








                    }
                    else
                    {
                        // With no PR ballot for the ward, the ward and district rows keep whatever
                        // state the municipality load left them in.
                        IsMunicipalVisible = false;
                        IsbvElectionTypeVisible = false;
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", $"{nameof(LGECandidatesViewModel)}.{nameof(LoadWardBallot)}()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public string DisplayMunicipality
        {
            get => _displayMunicipality;
            set => SetProperty(ref _displayMunicipality, value);
        }

        public string DisplayDistrict
        {
            get => _displayDistrict;
            set => SetProperty(ref _displayDistrict, value);
        }

        public bool IsbvElectionTypeVisible
        {
            get { return isbvElectionTypeVisible; }
            set { SetProperty(ref isbvElectionTypeVisible, value); }
        }
        public bool IsMunicipalVisible
        {
            get { return isMunicipalVisible; }
            set { SetProperty(ref isMunicipalVisible, value); }
        }

        public bool IsDistrictVisible
        {
            get { return _isDistrictVisible; }
            set { SetProperty(ref _isDistrictVisible, value); }
        }
        public bool IsWardVisible
        {
            get { return isWardVisible; }
            set { SetProperty(ref isWardVisible, value); }
        }

        public string DisplayWard
        {
            get => _displayWard;
            set => SetProperty(ref _displayWard, value);
        }


        public bool IsProvinceShown
        {
            get { return isProvinceShown; }
            set { SetProperty(ref isProvinceShown, value); }
        }

        public bool IsMunicipalityShown
        {
            get { return isMunicipalityShown; }
            set { SetProperty(ref isMunicipalityShown, value); }
        }

        public bool IsWardShown
        {
            get { return isWardShown; }
            set { SetProperty(ref isWardShown, value); }
        }
        /// <summary>
        /// Loads wards only when both a province and a municipality are selected; otherwise
        /// WardList and its old items stay as they were. The wards are sorted by WardID.
        /// </summary>
        public async void LoadMWard()
        {
            IsBusy = true;

            if (SelectedMunicipality != null && SelectedProvince != null)
            {
                // The list is replaced only inside the guard, so choosing a new municipality
                // clears the old wards before the fetch.
                WardList = new ObservableCollection<DelimWard>();

                List<DelimWard> _wardListResults = await _delimitationApiDataService.GetAllWardsAsync(SelectedElectoralEvent.ID, SelectedProvince.ProvinceID, SelectedMunicipality.MunicipalityID);
                if (_wardListResults != null)
                {
                    foreach (var ward in _wardListResults)
                    {
                        WardList.Add(ward);
                    }
                    WardList = new ObservableCollection<DelimWard>(WardList.OrderBy(x => x.WardID).ToList());
                }
            }

            IsBusy = false;

        }

        /// <summary>
        /// Called once from the constructor. It fetches events with the literal argument 3 and
        /// binds them sorted by Description, and on failure it tracks the error and leaves an empty
        /// list.
        /// </summary>
        public async void OnLoadElectoralEventsForLGE()
        {
            IsBusy = true;
            try
            {
                ElectoralEventList = new ObservableCollection<ElectoralEvent>();
                List<ElectoralEvent> _electoralEventListResults = await _electoralEventApiDataService.GetAllElectoralEventsAsync(3);
                if (_electoralEventListResults != null)
                {
                    foreach (var elecEvent in _electoralEventListResults)
                    {
                        ElectoralEventList.Add(elecEvent);
                    }
                    ElectoralEventList = new ObservableCollection<ElectoralEvent>(ElectoralEventList.OrderBy(x => x.Description).ToList());
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LGECandidatesViewModel.OnLoadProvinceListCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Shows the province picker before the fetch, so it appears even if the request fails. It
        /// loads provinces for the selected event sorted by name, and any error is tracked, leaving
        /// the list empty.
        /// </summary>
        public async void LoadProvinces()
        {
            IsBusy = true;
            try
            {
                IsProvinceShown = true;
                ProvinceList = new ObservableCollection<DelimProvince>();
                List<DelimProvince> _provinceListResults = await _delimitationApiDataService.GetAllProvincesAsync(SelectedElectoralEvent.ID);
                if (_provinceListResults != null)
                {
                    foreach (var prov in _provinceListResults)
                    {
                        ProvinceList.Add(prov);
                    }
                    ProvinceList = new ObservableCollection<DelimProvince>(ProvinceList.OrderBy(x => x.Province).ToList());
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LGECandidatesViewModel.LoadProvinceListCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
