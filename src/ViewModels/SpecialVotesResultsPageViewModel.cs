/*
 * Shows the outcome of a special vote application from values handed over by navigation. It turns
 * status text into labels, a date line, an address or home-visit note, and a set of visibility
 * flags for the view. OnNavigatedTo reads the parameters, takes the special-vote dates for the
 * application type from the selected event, formats them, and then branches on the exact
 * ApplicationStatus text to decide which parts of the page appear. For home visits the note names
 * an election day that ElectionDayFromDate derives from the last special-vote date, followed by
 * ElectionTimeByEvent's hours. Exit returns to the home page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DalvoVel.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.SpecialVotes;
using Prism.Navigation;

namespace DalvoVel.ViewModels
{
    public class SpecialVotesResultsPageViewModel : BaseViewModel
    {
        private readonly ISpecialVotesApiDataService _specialVotesApiDataService;

        #region -------------- Constructors ----------------

        public SpecialVotesResultsPageViewModel (
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            ISpecialVotesApiDataService specialVotesApiDataService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: SpecialVotesResults");

            ExitCommand = new DelegateCommand(OnExitCommandAsync);

            _specialVotesApiDataService = specialVotesApiDataService;
        }

        #endregion

        #region -------- Public Properties -------------
        public DelegateCommand ExitCommand { get; }
        private UpComingSpecialVote _selectedEvent;
        private SpecialVotesStatusResponse _specialVotesStatusResponse;
        private VotingStation _votingStation;
        private int _applicationTypeID;
        private int _applicationStatusID;
        private int _EEID;
        private string _applicationStatus = string.Empty;
        private string _messageLabel = string.Empty;
        private string _electionEvent = string.Empty;
        private string _status = string.Empty;
        private string _applicationTypeDescription = string.Empty;
        private string _messageValue = string.Empty;

        private string _formattedAddress;
        private string _formattedDate;
        private string _votingAddress;

        private string _note;
        /// <summary>
        /// Both dates start empty, which is what makes OnNavigatedTo fill them from SelectedEvent
        /// on the first arrival.
        /// </summary>
        private string _date2 = string.Empty;
        private string _date1 = string.Empty;
        private string _selectedOption = string.Empty;

        private string _votingStationName = string.Empty;
        private string _EEDescription = string.Empty;

        private string _specialVotesStatus = string.Empty;
        private string _applicationTypeValue = string.Empty;
        private string _nationalBallotValue = string.Empty;
        private string _provincialBallotValue = string.Empty;

        /// <summary>
        /// Every flag starts false, so the view shows only what OnNavigatedTo turns on. Only the
        /// two fully declined branches ever set any of them back to false.
        /// </summary>
        private bool _isImageVisible = false;
        private bool _isNationalBallotLabelVisible = false;
        private bool _isNationalBallotValueVisible = false;
        private bool _isProvincialBallotLabelVisible = false;
        private bool _isProvincialBallotValueVisible = false;
        private bool _isMessageLabelVisible = false;
        private bool _isMessageValueVisible = false;
        private bool _isSpecialVoteDatesLabelVisible = false;
        private bool _isFormattedDateVisible = false;
        private bool _isApplicationTypeLabelVisible = false;
        private bool _isApplicationTypeValueVisible = false;
        private bool _isVotingAddressVisible = false;
        private bool _isFormattedAddressVisible = false;

        public UpComingSpecialVote SelectedEvent { get => _selectedEvent; set => SetProperty(ref _selectedEvent, value); }
        public SpecialVotesStatusResponse SpecialVotesStatusResponse { get => _specialVotesStatusResponse; set => SetProperty(ref _specialVotesStatusResponse, value); }
        public VotingStation VotingStation { get => _votingStation; set => SetProperty(ref _votingStation, value); }
        public int ApplicationTypeID { get => _applicationTypeID; set => SetProperty(ref _applicationTypeID, value); }
        public int ApplicationStatusID { get => _applicationStatusID; set => SetProperty(ref _applicationStatusID, value); }
        public int EEID { get => _EEID; set => SetProperty(ref _EEID, value); }
        public string ApplicationStatus { get => _applicationStatus; set => SetProperty(ref _applicationStatus, value); }
        public string MessageLabel { get => _messageLabel; set => SetProperty(ref _messageLabel, value); }
        public string ElectionEvent { get => _electionEvent; set => SetProperty(ref _electionEvent, value); }
        public string Status { get => _status; set => SetProperty(ref _status, value); }
        public string ApplicationTypeDescription { get => _applicationTypeDescription; set => SetProperty(ref _applicationTypeDescription, value); }
        public string MessageValue { get => _messageValue; set => SetProperty(ref _messageValue, value); }
        public string FormattedAddress { get => _formattedAddress; set => SetProperty(ref _formattedAddress, value); }
        public string FormattedDate { get => _formattedDate; set => SetProperty(ref _formattedDate, value); }
        public string VotingAddress { get => _votingAddress; set => SetProperty(ref _votingAddress, value); }
        public string Note { get => _note; set => SetProperty(ref _note, value); }
        public string Date2 { get => _date2; set => SetProperty(ref _date2, value); }
        public string Date1 { get => _date1; set => SetProperty(ref _date1, value); }
        public string SelectedOption { get => _selectedOption; set => SetProperty(ref _selectedOption, value); }

        public string VotingStationName { get => _votingStationName; set => SetProperty(ref _votingStationName, value); }
        public string EEDescription { get => _EEDescription; set => SetProperty(ref _EEDescription, value); }
        public string SpecialVotesStatus { get => _specialVotesStatus; set => SetProperty(ref _specialVotesStatus, value); }
        public string ApplicationTypeValue { get => _applicationTypeValue; set => SetProperty(ref _applicationTypeValue, value); }
        public string NationalBallotValue { get => _nationalBallotValue; set => SetProperty(ref _nationalBallotValue, value); }
        public string ProvincialBallotValue { get => _provincialBallotValue; set => SetProperty(ref _provincialBallotValue, value); }
        public bool IsImageVisible { get => _isImageVisible;  set => SetProperty(ref _isImageVisible, value); }
        public bool IsNationalBallotLabelVisible { get => _isNationalBallotLabelVisible; set => SetProperty(ref _isNationalBallotLabelVisible, value); }
        public bool IsNationalBallotValueVisible { get => _isNationalBallotValueVisible; set => SetProperty(ref _isNationalBallotValueVisible, value); }
        public bool IsProvincialBallotLabelVisible { get => _isProvincialBallotLabelVisible; set => SetProperty(ref _isProvincialBallotLabelVisible, value); }
        public bool IsProvincialBallotValueVisible { get => _isProvincialBallotValueVisible; set => SetProperty(ref _isProvincialBallotValueVisible, value); }
        public bool IsMessageLabelVisible { get => _isMessageLabelVisible; set => SetProperty(ref _isMessageLabelVisible, value); }
        public bool IsMessageValueVisible { get => _isMessageValueVisible; set => SetProperty(ref _isMessageValueVisible, value); }
        public bool IsSpecialVoteDatesLabelVisible { get => _isSpecialVoteDatesLabelVisible; set => SetProperty(ref _isSpecialVoteDatesLabelVisible, value); }
        public bool IsFormattedDateVisible { get => _isFormattedDateVisible; set => SetProperty(ref _isFormattedDateVisible, value); }
        public bool IsApplicationTypeLabelVisible { get => _isApplicationTypeLabelVisible; set => SetProperty(ref _isApplicationTypeLabelVisible, value); }
        public bool IsApplicationTypeValueVisible { get => _isApplicationTypeValueVisible; set => SetProperty(ref _isApplicationTypeValueVisible, value); }
        public bool IsVotingAddressVisible { get => _isVotingAddressVisible; set => SetProperty(ref _isVotingAddressVisible, value); }
        public bool IsFormattedAddressVisible { get => _isFormattedAddressVisible; set => SetProperty(ref _isFormattedAddressVisible, value); }

        #endregion

        #region -------- Execution methods -------------

        public async void OnExitCommandAsync ()
        {
            // The leading slash makes this an absolute navigation. In Prism that rebuilds the
            // stack as Index, Navigation, HomePage instead of pushing onto the current pages.
            await NavigationService.NavigateAsync($"/Index/Navigation/HomePage");
        }

	    public override void OnNavigatedTo (INavigationParameters parameters)
        {
            // Held for the whole synchronous setup and always cleared in finally, even when setup
            // stops partway.
            IsBusy = true;

            try
            {
                NavigationMode mode = parameters.GetNavigationMode();

                if (mode == NavigationMode.New || mode == NavigationMode.Back)
                {
                    // Fields are filled in order. Any exception from here on, such as a
                    // non-numeric ID string or a null SelectedEvent or VotingStation, ends the
                    // setup at that point, leaving earlier fields set and later ones untouched.
                    Title = parameters["Title"].ToString() ?? "";
                    SpecialVotesStatus = parameters["SpecialVotesStatus"].ToString() ?? "";
                    ApplicationStatus = parameters["ApplicationStatus"].ToString() ?? "";
                    // Convert.ToInt16 parses the string form, so IDs must be whole numbers from
                    // -32768 to 32767. Anything else throws into the catch.
                    ApplicationStatusID = Convert.ToInt16(parameters["ApplicationStatusID"].ToString() ?? "0");
                    EEID = Convert.ToInt16(parameters["EEID"].ToString() ?? "0");
                    EEDescription = parameters["EEDescription"].ToString() ?? "";
                    ApplicationTypeID = Convert.ToInt16(parameters["ApplicationTypeID"].ToString() ?? "0");
                    ApplicationTypeDescription = parameters["ApplicationTypeDescription"].ToString() ?? "";
                    VotingStation = (parameters["VotingStation"] as VotingStation);
                    SelectedEvent = (parameters["SelectedEvent"] as UpComingSpecialVote);

                    MessageValue = SpecialVotesStatus;
                    // Only the exact text TYPE_HOME_VISIT counts as a home visit. Any other
                    // description, including an empty one, is shown as a station visit.
                    ApplicationTypeValue = ApplicationTypeDescription == "TYPE_HOME_VISIT" ? "Home Visit" : "Station Visit";
                    ElectionEvent = EEDescription;

                    // Dates are looked up only while one is still empty, so a later back
                    // navigation keeps the pair from the first visit. The first and last entries
                    // matching the application type bound the range; with a single match both are
                    // the same. If nothing matches, FirstOrDefault gives null and the property
                    // read throws.
                    if (String.IsNullOrEmpty(Date1) || String.IsNullOrEmpty(Date2))
                    {
                        Date1 = SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID == ApplicationTypeID).FirstOrDefault().dtSpecialVotesDate;
                        Date2 = SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID == ApplicationTypeID).LastOrDefault().dtSpecialVotesDate;
                    }

                    // One date, or two equal ones, is shown as Date1 with leading zeros removed.
                    // Otherwise only Date1's first two characters, its day, are kept, so a Date1
                    // starting "07" contributes "7" and is followed by " OR " and the whole of
                    // Date2.
                    if (String.IsNullOrEmpty(Date2) || Date1.Equals(Date2))
                    {
                        FormattedDate = Date1.TrimStart('0');
                    }
                    else
                    {
                        FormattedDate = Date1.Substring(0, 2).TrimStart('0') + " OR " + Date2.TrimStart('0');
                    }

                    // Any status containing "Declined", the mixed national/provincial one
                    // included, labels the message as a reason.
                    if (ApplicationStatus.Contains("Declined"))
                    {
                        MessageLabel = "Reason";
                    }
                    else
                    {
                        MessageLabel = "Message";
                    }

                    // Home visits get a note built from the day after the last special-vote date
                    // plus the event's hours. Station visits show the station's name, street,
                    // suburb and town on separate lines, with Trim removing whitespace around the
                    // whole block.
                    if (ApplicationTypeDescription == "TYPE_HOME_VISIT")
                    {
                        Note = "Should SYTERIA voting officials visit your residence and not find you to administer the special vote, please arrange someone to take you to the voting station on " + ElectionDayFromDate() + ElectionTimeByEvent(SelectedEvent.lEETypeID);
                    }
                    else
                    {
                        IsVotingAddressVisible = true;
                        IsFormattedAddressVisible = true;

                        VotingAddress = "Voting station address";
                        FormattedAddress = (VotingStation.Name + Environment.NewLine + VotingStation.Location.Street + Environment.NewLine + VotingStation.Location.Suburb + Environment.NewLine + VotingStation.Location.Town).Trim();
                    }

                    // Statuses are matched by exact text. A status that matches none of these
                    // branches leaves every flag as it stands, so only the station-visit address
                    // set above would appear.
                    if (ApplicationStatus == "Approved" || ApplicationStatus == "Pending")
                    {
                        Status = "Your special vote application status: " + ApplicationStatus;

                        IsImageVisible = true;
                        IsSpecialVoteDatesLabelVisible = true;
                        IsFormattedDateVisible = true;
                        IsApplicationTypeLabelVisible = true;
                        IsApplicationTypeValueVisible = true;
                        IsVotingAddressVisible = true;
                        IsFormattedAddressVisible = true;
                    }
                    else if (ApplicationStatus == "National and Provincial Elections Declined")
                    {
                        // This branch and the plain "Declined" one hide the address that the
                        // station-visit branch above may just have shown, and they clear the
                        // home-visit note. That only works because they run after that earlier
                        // step.
                        Status = ApplicationStatus;

                        IsImageVisible = true;
                        IsMessageLabelVisible = true;
                        IsMessageValueVisible = true;
                        IsVotingAddressVisible = false;
                        IsFormattedAddressVisible = false;
                        Note = string.Empty;
                    }
                    else if (ApplicationStatus == "National Approved and Provincial Elections Declined")
                    {
                        // A split outcome lists each ballot separately. Status ends with a colon
                        // and space because the ballot rows carry the detail.
                        ProvincialBallotValue = "Declined";
                        NationalBallotValue = "Approved";
                        Status = "Your special vote application status: ";

                        IsImageVisible = true;
                        IsMessageLabelVisible = true;
                        IsMessageValueVisible = true;
                        IsNationalBallotLabelVisible = true;
                        IsNationalBallotValueVisible = true;
                        IsProvincialBallotLabelVisible = true;
                        IsProvincialBallotValueVisible = true;
                        IsSpecialVoteDatesLabelVisible = true;
                        IsFormattedDateVisible = true;
                        IsApplicationTypeLabelVisible = true;
                        IsApplicationTypeValueVisible = true;
                    }
                    else if (ApplicationStatus == "National and Provincial Elections Approved")
                    {
                        // Both ballots approved. Unlike the split case, no message label or value
                        // is shown.
                        ProvincialBallotValue = "Approved";
                        NationalBallotValue = "Approved";
                        Status = "Your special vote application status: ";

                        IsImageVisible = true;
                        IsNationalBallotLabelVisible = true;
                        IsNationalBallotValueVisible = true;
                        IsProvincialBallotLabelVisible = true;
                        IsProvincialBallotValueVisible = true;
                        IsSpecialVoteDatesLabelVisible = true;
                        IsFormattedDateVisible = true;
                        IsApplicationTypeLabelVisible = true;
                        IsApplicationTypeValueVisible = true;
                    }
                    else if (ApplicationStatus == "Declined")
                    {
                        Status = "Your special vote application status: " + ApplicationStatus;

                        IsImageVisible = true;
                        IsMessageLabelVisible = true;
                        IsMessageValueVisible = true;
                        IsVotingAddressVisible = false;
                        IsFormattedAddressVisible = false;
                        Note = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is recorded but not shown to the user, so the page stays up with
                // whatever fields were set before the failure.
                AnalyticsService.TrackError(ex, new Dictionary<string, string>
                {
                    { "Method", "SpecialVotesViewStatusResultsViewModel.OnNavigatedTo()" },
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Takes Date2, or Date1 when Date2 is empty, cuts it at " (", parses the rest as "d MMMM
        /// yyyy" in the invariant culture, adds one day and reformats it with the weekday in
        /// brackets. The text must contain " ("; otherwise IndexOf gives -1, Remove throws, and the
        /// caller's catch logs it.
        /// </summary>
        private string ElectionDayFromDate()
        {
            string electionDay;
            if (string.IsNullOrEmpty(Date2))
            {
                electionDay = DateTime.ParseExact(Date1.Remove(Date1.IndexOf(" (")), "d MMMM yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("d MMMM yyyy (dddd)", CultureInfo.InvariantCulture);
            }
            else
            {
                electionDay = DateTime.ParseExact(Date2.Remove(Date2.IndexOf(" (")), "d MMMM yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("d MMMM yyyy (dddd)", CultureInfo.InvariantCulture);
            }

            // The day is everything before the first space. The d format writes single-digit days
            // without a leading zero, so the suffix checks compare plain numbers. 1, 21 and 31
            // take st, 2 and 22 take nd, 3 and 23 take rd, and 11, 12, 13 and every other day take
            // th.
            var day = electionDay.Substring(0, electionDay.IndexOf(' '));
            if (day.EndsWith("1") && day != "11")
            {
                electionDay = string.Format("the {0}st of {1}", Convert.ToInt16(electionDay.Substring(0, electionDay.IndexOf(' '))), electionDay.Substring(electionDay.IndexOf(' ') + 1));
            }
            else if (day.EndsWith("2") && day != "12")
            {
                electionDay = string.Format("the {0}nd of {1}", Convert.ToInt16(electionDay.Substring(0, electionDay.IndexOf(' '))), electionDay.Substring(electionDay.IndexOf(' ') + 1));
            }
            else if (day.EndsWith("3") && day != "13")
            {
                electionDay = string.Format("the {0}rd of {1}", Convert.ToInt16(electionDay.Substring(0, electionDay.IndexOf(' '))), electionDay.Substring(electionDay.IndexOf(' ') + 1));
            }
            else
            {
                electionDay = string.Format("the {0}th of {1}", Convert.ToInt16(electionDay.Substring(0, electionDay.IndexOf(' '))), electionDay.Substring(electionDay.IndexOf(' ') + 1));
            }

            // Cutting at '(' drops the weekday but keeps the space before it. For example, a last
            // special-vote day of 20 gives "the 21st of " plus the month, the year and a trailing
            // space, ready for the hours the caller appends.
            return electionDay.Remove(electionDay.IndexOf('('));
        }

        private string ElectionTimeByEvent(int EETypeID)
        {
            // Event types 1, 3 and 4 share one hours string. Any other type gets an empty string,
            // so the note ends right after the date.
            switch (EETypeID)
            {
                case 1:
                    return "(07:00 - 21:00)";
                case 3:
                    return "(07:00 - 21:00)";
                case 4:
                    return "(07:00 - 21:00)";
                default:
                    return string.Empty;
            }
        }

	    #endregion
    }
}
