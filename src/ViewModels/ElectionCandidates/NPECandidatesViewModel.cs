/*
 * Runs a page where the user picks an electoral event and then a province, and from there opens
 * the national or provincial party-list ballot page or the LGE candidates page. The constructor
 * starts loading events, which end up sorted by description. Choosing an event sets the visibility
 * flags and loads that event's provinces, sorted by name and without ProvinceID 99. Choosing a
 * province sets the provincial list label and its visibility. The commands pass the selected IDs
 * as navigation parameters, and every async handler sets the shared IsBusy flag and clears it in a
 * finally block.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.Delimitation;
using DalvoVel.Services.ElectoralEvents;
using DalvoVel.Services.ElectionCandidates;
using DalvoVel.Views.ElectionCandidates;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class NPECandidatesViewModel : BaseViewModel
    {
        readonly IDelimitation _delimitationApiDataService;
        readonly IElectoralEvent _electoralEventApiDataService;
        int _electoralEventId;
        /// <summary>
        /// Holds the whole selected event object; its ID is read both when loading provinces and
        /// when building navigation parameters.
        /// </summary>
        ElectoralEvent _selectedNationalElectoralEventID = null;

        public DelegateCommand GetNPENationalBallot { get; }
        public DelegateCommand GetNPEProvincialBallot { get; }
        public DelegateCommand GetLGE { get; }
        #region visibility
        /// <summary>
        /// All four visibility flags start false, so no ballot controls show until an event is
        /// selected.
        /// </summary>
        bool islblElectionTypeVisible = false;
        public bool IslblElectionTypeVisible
        {
            get { return islblElectionTypeVisible; }
            set { SetProperty(ref islblElectionTypeVisible, value); }
        }
        bool isbvElectionTypeVisible = false;
        public bool IsbvElectionTypeVisible
        {
            get { return isbvElectionTypeVisible; }
            set { SetProperty(ref isbvElectionTypeVisible, value); }
        }
        bool isNationalVisible = false;
        public bool IsNationalVisible
        {
            get { return isNationalVisible; }
            set { SetProperty(ref isNationalVisible, value); }
        }
        bool isProvincialVisible = false;
        public bool IsProvincialVisible
        {
            get { return isProvincialVisible; }
            set { SetProperty(ref isProvincialVisible, value); }
        }
        #endregion
        /// <summary>
        /// These public backing fields bypass change notification; the view is updated only when
        /// values go through the ProvinceList and ElectoralEventList properties.
        /// </summary>
        public ObservableCollection<DelimProvince> _provinceList;
        public ObservableCollection<ElectoralEvent> _electoralEventList;
        DelimProvince _selectedProvince;
        /// <summary>
        /// The event load runs before the commands are created, but it is async void, so the
        /// constructor returns at its first await and the list fills in later.
        /// </summary>
        public NPECandidatesViewModel(INavigationService navigationService,
            IAnalyticsService analyticsService,
            IElectoralEvent electoralEventApiDataService,
            IDelimitation delimitationApiDataService) : base(navigationService, analyticsService)
        {
            Title = "NPE Candidates";
            _delimitationApiDataService = delimitationApiDataService;
            _electoralEventApiDataService = electoralEventApiDataService;

            OnLoadElectoralEventsForNPE();

            GetNPENationalBallot = new DelegateCommand(OnLoadNationalBallotCommandExecuted);
            GetNPEProvincialBallot = new DelegateCommand(OnLoadProvincialBallotCommandExecutedAsync);

            GetLGE = new DelegateCommand(OnLoadLGE);
        }
        /// <summary>
        /// IsBusy stays true until NavigateAsync completes, and then it is cleared.
        /// </summary>
        async void OnLoadLGE()
        {
            IsBusy = true;           
            await NavigationService.NavigateAsync("LGECandidatesPage");
            IsBusy = false;
        }
        public int ElectoralEventId
        {
            get { return _electoralEventId; }
            set
            {
                _electoralEventId = value;
                RaisePropertyChanged("ElectoralEventId");
            }
        }
        public ElectoralEvent SelectedNationalElectoralEventID
        {
            get { return _selectedNationalElectoralEventID; }
            set
            {
                // Assigning the same event again does nothing, so the provinces are not reloaded
                // and the flags are not reset.
                if (_selectedNationalElectoralEventID != value)
                {
                    _selectedNationalElectoralEventID = value;
                    // Clearing the event hides all four groups, including the provincial one,
                    // because a province list is meaningless without an event.
                    if (_selectedNationalElectoralEventID == null)
                    {
                        IsNationalVisible = false;
                        IslblElectionTypeVisible = false;
                        IsbvElectionTypeVisible = false;
                        IsProvincialVisible = false;
                    }
                    else
                    {
                        // The provincial group stays hidden here and waits for a province to be
                        // selected.
                        IsNationalVisible = true;
                        IslblElectionTypeVisible = true;
                        IsbvElectionTypeVisible = true;

                        // The field is assigned above before this call because LoadProvinceList
                        // reads SelectedNationalElectoralEventID and would skip the load if it
                        // were still null.
                        LoadProvinceList();
                    }
                }
            }
        }
        string _displayProvincialBallot;
        public string DisplayProvincialBallot
        {
            get => _displayProvincialBallot;
            set { SetProperty(ref _displayProvincialBallot, value); }
        }
        public ObservableCollection<DelimProvince> ProvinceList
        {
            get { return _provinceList; }
            set
            {
                _provinceList = value;
                RaisePropertyChanged("ProvinceList");
            }
        }
        public ObservableCollection<ElectoralEvent> ElectoralEventList
        {
            get { return _electoralEventList; }
            set
            {
                _electoralEventList = value;
                RaisePropertyChanged("ElectoralEventList");
            }
        }

        public DelimProvince SelectedProvince
        {
            get { return _selectedProvince; }
            set
            {
                if (_selectedProvince != value)
                {
                    _selectedProvince = value;
                    // Deselecting a province hides only the provincial group; the national
                    // controls keep their state.
                    if (_selectedProvince == null)
                    {
                        IsProvincialVisible = false;
                    }
                    else
                    {
                        // A province with ID 99 shows no provincial ballot and turns the national
                        // controls back on.
                        if (_selectedProvince.ProvinceID == 99)
                        {
                            IsProvincialVisible = false;
                            IsNationalVisible = true;
                            IslblElectionTypeVisible = true;
                            IsbvElectionTypeVisible = true;
                        }
                        else
                        {
                            // Builds the button label from the province name, for example a
                            // Province of "North" gives "North list".
                            DisplayProvincialBallot = _selectedProvince.Province + " list";
                            IsProvincialVisible = true;
                        }
                    }
                }
            }
        }
        public async void OnLoadElectoralEventsForNPE()
        {
            IsBusy = true;

            try
            {

                // The list is replaced with an empty collection first, so the view shows no stale
                // events while the request is awaited.
                ElectoralEventList = new ObservableCollection<ElectoralEvent>();
                List<ElectoralEvent> _electoralEventListResults = await _electoralEventApiDataService.GetAllElectoralEventsAsync(1);
                // A null result leaves the empty list in place, and no error is logged.
                if (_electoralEventListResults != null)
                {
                    foreach (ElectoralEvent electEvent in _electoralEventListResults)
                    {                    
                            ElectoralEventList.Add(electEvent);
                    }

                    // Sorting builds a new collection and assigns it through the property, so the
                    // view rebinds to the ordered copy; descriptions "B", "A" become "A", "B".
                    ElectoralEventList = new ObservableCollection<ElectoralEvent>(ElectoralEventList.OrderBy(x => x.Description));
                }
            }
            catch (Exception e)
            {
                // Failures are logged through analytics and not rethrown, so the page simply keeps
                // an empty list.
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "NPECandidatesViewModel.LoadProvinceList()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Runs only when an event is selected, and replaces ProvinceList with that event's
        /// provinces.
        /// </summary>
        public async void LoadProvinceList()
        {
            IsBusy = true;

            try
            {
                if (SelectedNationalElectoralEventID != null)
                {
                    // The province list is cleared at once, so provinces from a previously
                    // selected event disappear before the new request returns.
                    ProvinceList = new ObservableCollection<DelimProvince>();
                    List<DelimProvince> _provinceListResults = await _delimitationApiDataService.GetAllProvincesAsync(SelectedNationalElectoralEventID.ID);
                    if (_provinceListResults != null)
                    {
                        foreach (DelimProvince prov in _provinceListResults)
                        {
                            // ProvinceID 99 is never added, so it can't be chosen from this list.
                            if (prov.ProvinceID != 99)
                            {
                                ProvinceList.Add(prov);
                            }
                        }
                        // As with events, the sorted copy is reassigned through the property to
                        // raise ProvinceList change.
                        ProvinceList = new ObservableCollection<DelimProvince>(ProvinceList.OrderBy(x => x.Province));
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "NPECandidatesViewModel.LoadProvinceList()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Navigates to the national party-list ballot, passing the event's ID under the
        /// "ElectoralEventID" key.
        /// </summary>
        async void OnLoadNationalBallotCommandExecuted()
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                // If no event is selected, this dereference throws inside the try, so the error is
                // logged and no navigation happens.
                param.Add("ElectoralEventID", SelectedNationalElectoralEventID.ID);
                await NavigationService.NavigateAsync(nameof(NPEBallotNationalPartyListPage), param);
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "NPECandidatesViewModel.OnLoadNationalBallotCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Navigates to the provincial party-list ballot with both "ElectoralEventID" and
        /// "ProvinceID"; if either selection is null, the exception is caught and logged.
        /// </summary>
        async void OnLoadProvincialBallotCommandExecutedAsync()
        {
            IsBusy = true;         
            try
            {
                var param = new NavigationParameters();
                param.Add("ElectoralEventID", SelectedNationalElectoralEventID.ID);
                param.Add("ProvinceID", SelectedProvince.ProvinceID);
                await NavigationService.NavigateAsync(nameof(NPEBallotProvincialPartyListPage), param);
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "NPECandidatesViewModel.OnLoadProvincialBallotCommandExecuted()" } });
            }
            finally
            {
                // The finally block clears IsBusy whether navigation succeeded or threw.
                IsBusy = false;
            }
        }
    }
}
