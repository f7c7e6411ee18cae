/*
 * Runs one visit on the phone from arrival to departure or cancel. Its state is not stored here
 * but read off CurrentVisit: an empty ArrivalTime means not arrived, and a set ArrivalTime with an
 * empty DepartureTime means in progress. The bound labels are computed on each read, so
 * UpdateLabels must be raised after any change for the page to show it. Arriving gets the office's
 * time, takes a GPS fix and reports the arrival; only then is the visit saved as the incomplete
 * visit and the battery events subscribed. Departing passes a chain of checks before Depart, and a
 * critically low battery reaches Depart without them. The task checkbox handlers, the pushed pages
 * and the cancel path all edit the same Visit object, which OnAppearing reads again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;

using Galteren.DataEntities;
using Galteren.Model;
using Galteren.Utility;
using Galteren.DependencyFacades;
using Galteren.PelneLio;

namespace Galteren.ViewModel
{
    /// <summary>
    /// View model for the visit page: arrive, answer the tasks, depart or cancel.
    /// </summary>
    public class VisitViewModel : ViewModelBase<VisitPage>, IEventSubscription
    {
        /// <summary>
        /// The worker's note to the office, sent with the arrival.
        /// </summary>
        readonly string message;

        /// <summary>
        /// This same Visit instance is handed to every page pushed from here, so their edits are
        /// what OnAppearing and the departure checks read.
        /// </summary>
        public Visit CurrentVisit { get; }

        #region State

        /// <summary>
        /// True once ArrivalTime holds any text; ClearArrival sets it back to empty, which makes
        /// the visit look unstarted again.
        /// </summary>
        private bool Arrived => !string.IsNullOrEmpty(CurrentVisit.ArrivalTime);

        /// <summary>
        /// Turns false once Depart sets DepartureTime, after which Back only pops and Depart asks
        /// for an arrival first.
        /// </summary>
        private bool InProgress => Arrived && string.IsNullOrEmpty(CurrentVisit.DepartureTime);

        /// <summary>
        /// When ScheduleDecorator.IsScheduled is false the visit counts as today's whatever its
        /// Date. Otherwise Date must parse with the current culture and fall on today, so a Date
        /// that does not parse blocks arriving.
        /// </summary>
        private bool IsForToday => !ScheduleDecorator.IsScheduled(CurrentVisit)
            || (DateTime.TryParse(CurrentVisit.Date, out DateTime date) && date.Date == DateTime.Today);

        #endregion

        #region Bound properties

        /// <summary>
        /// Visits that IsScheduled rejects show today's short weekday, month and day instead of a
        /// date and time range of their own.
        /// </summary>
        public string DateText => ScheduleDecorator.IsScheduled(CurrentVisit)
            ? CurrentVisit.SimpleDate + "  " + CurrentVisit.FromToTime
            : DateTime.Today.ToString("ddd MMM d");

        public string BackText => InProgress ? "Cancel" : "Back";

        /// <summary>
        /// The label reads Arrival, a DateTime, while Arrived tests the ArrivalTime string;
        /// ClearArrival resets both.
        /// </summary>
        public string ArriveText => Arrived ? "Arrived\n" + CurrentVisit.Arrival.ToString("h:mm tt") : "Arrive";

        public string DepartText => "Depart";

        public bool OptionControlsVisible => InProgress;

        public bool CarePlanEnabled => InProgress;

        public bool VitalsRequired => CurrentVisit.VitalsRequired;

        /// <summary>
        /// A missing Vitals object counts as not completed, the same test OnDepartClicked applies
        /// before departing.
        /// </summary>
        public ImageSource VitalsImageSource => ImageSource.FromFile(
            CurrentVisit.Vitals != null && CurrentVisit.Vitals.WasCompleted ? "heart_green.png" : "heart_red.png");

        public bool DisplayHasNoTasks => CurrentVisit.Tasks.Count == 0;

        public bool UnskilledVisitAndVisitHasTasks => !CurrentVisit.IsSkilled && CurrentVisit.Tasks.Count > 0;

        public List<GalterenTask> Tasks => CurrentVisit.Tasks;

        public string TaskText => "Tasks";

        /// <summary>
        /// The asterisks show that at least one task left not done already has a reason written.
        /// </summary>
        public string DoneLabel => CurrentVisit.Tasks.Any(t => t.LeftNotDone && !string.IsNullOrWhiteSpace(t.ReasonNotDone))
            ? "*Done*" : "Done";

        public string CommentButtonLabel => string.IsNullOrWhiteSpace(CurrentVisit.CarePlanComment)
            ? "Comment" : "*Comment*";

        private void UpdateLabels()
        {
            // Only these properties are raised again; Tasks, VitalsRequired and the rest are read
            // once by the bindings, so a new property that changes during a visit must be added to
            // this list to refresh.
            foreach (string name in new[] { nameof(DateText), nameof(BackText), nameof(ArriveText), nameof(OptionControlsVisible),
                nameof(CarePlanEnabled), nameof(VitalsImageSource), nameof(DoneLabel), nameof(CommentButtonLabel) })
            {
                OnPropertyChanged(name);
            }
        }

        #endregion

        #region Ctors

        /// <summary>
        /// For Sample Data and Testing
        /// </summary>
        public VisitViewModel()
        {
            // Fixed sample data for the designer and tests; ViewPage and message stay null, so
            // only the bound properties are meant to be read from this instance.
            CurrentVisit = new Visit()
            {
                Date = "06/20/2018",
                FromTime = "09:00",
                ToTime = "10:00",
                Options = new Dictionary<string, object> { { "TakeVitalsBool", true } },
                ClientName = "Jane Q Sample",
                OffCode = "0001",
                ClientNo = "A00137",
                AdmitNo = "01",
                ClientPhone1 = "5550100100",
                CarePlanComment = "Gate code 1234.",
                PayerName = "Medicaid IN",
                Tasks = new List<GalterenTask> {
                    new GalterenTask { Description = "Active ROM", Code = "002" },
                    new GalterenTask { Description = "Assist with Dressing", Code = "003" },
                    new GalterenTask { Description = "Clean kitchen", Code = "026" }
                }
            };
            CurrentVisit.ClientAddress.Addr1 = "100 Sample Street";
            CurrentVisit.ClientAddress.City = "Springfield";
            CurrentVisit.ClientAddress.State = "FL";
            CurrentVisit.ClientAddress.Zip = "00000";
        }

        public VisitViewModel(VisitPage page, Visit v, string message)
        {
            ViewPage = page;
            CurrentVisit = v;
            this.message = message;
            // A visit resumed after a restart is still in progress.
            if (InProgress)
                SubscribeToEvents();
        }

        #endregion

        #region Page lifecycle

        public void OnAppearing()
        {
            // Pages opened from here (answers, vitals, comment) may have changed the visit.
            UpdateLabels();
            // The arrive animation runs only while arriving could pass the date check; a
            // successful arrival stops it through DeanimateArrive.
            if (!Arrived && IsForToday)
                ViewPage.AnimateArrive();
        }

        public void OnDisappearing()
        {
        }

        public async void OnBackButtonPressed()
        {
            // Before arrival or after departure, Back just pops; only a visit in progress asks to
            // be cancelled.
            if (!InProgress)
            {
                await NavigationHelper.Pop(this);
                return;
            }
            if (!await Alert.Prompt("Cancel Visit", "Do you want to cancel this visit? It will appear on your schedule like before.", "Yes", "No"))
                return;

            // Order matters: answers are cleared while the Guid is still set, then the office is
            // told, and only then does ClearArrival wipe the Guid and arrival fields.
            ClearAnswers();
            try
            {
                // If this exchange throws, the visit is saved for a later cancel and the local
                // cancel still goes ahead, so the user leaves the visit either way.
                await VisitCommunication.CancelExchange(CurrentVisit);
            }
            catch (Exception ex)
            {
                // The Guid is still set, so the schedule screen can retry the cancel later.
                AppDebug.LogException(ex, CurrentVisit);
                GalterenApplication.SaveFailedCancel(CurrentVisit);
            }

            ClearArrival();
            VisitNotifier.EndVisit(CurrentVisit);
            GalterenApplication.GlobalModel.EmptyIncompleteVisit();
            await NavigationHelper.Pop(this);
        }

        #endregion

        #region Arrive

        /// <summary>
        /// Each read of a command property like this one builds a new ExclusiveCommand around its
        /// handler.
        /// </summary>
        public ICommand ArriveCommand => new ExclusiveCommand(OnArriveClicked);

        private async Task OnArriveClicked()
        {
            // Each check returns before anything on the visit changes, in this order: already
            // arrived, not today, low battery, no office time, no GPS fix.
            if (Arrived)
                return;
            if (!IsForToday)
            {
                await Alert.Notify("Arrive", "You can only perform a visit scheduled for today.");
                return;
            }
            if (!EssentialBattery.HasEnoughPower())
            {
                await Alert.Notify("Low Battery", "Your battery is too low to start a visit. Please charge your phone.");
                return;
            }

            PingResponse ping;
            try
            {
                // The arrival time is the office's clock from the ping, stored as the
                // ServerDateTime string it sends, not the phone's time.
                ping = await VisitCommunication.PingExchange();
            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex);
                await Alert.Notify("Arrive Failed", "The office's date and time could not be retrieved: " + ex.Message);
                return;
            }

            Location location = await GetLocation();
            if (location == null)
            {
                await Alert.Notify("GPS Failure", new HelpStrings().GPSFailureHelp);
                return;
            }
            // A visit that IsScheduled rejects gets today's date, written as MM/dd/yyyy in the
            // invariant culture, before the arrival goes out.
            if (!ScheduleDecorator.IsScheduled(CurrentVisit))
                CurrentVisit.Date = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            CurrentVisit.ArriveLat = location.Latitude;
            CurrentVisit.ArriveLon = location.Longitude;
            CurrentVisit.ArrivalTime = ping.ServerDateTime;

            try
            {
                // When the office cannot be informed, ClearArrival undoes the fields set above, so
                // Arrived turns false again and the user can retry.
                await VisitCommunication.ArriveExchange(CurrentVisit, message);
            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex, CurrentVisit);
                ClearArrival();
                await Alert.Notify("Arrive Failed", "The office could not be informed of your arrival: " + ex.Message);
                return;
            }

            // Only after the office accepts the arrival is the visit stored as the incomplete
            // visit and saved on the phone; battery monitoring and the labels follow.
            GalterenApplication.GlobalModel.IncompleteVisit = CurrentVisit;
            GalterenApplication.SaveIncompleteVisit();
            VisitNotifier.StartVisit(CurrentVisit, CurrentVisit.Arrival);
            SubscribeToEvents();
            ViewPage.DeanimateArrive();
            UpdateLabels();
        }

        /// <summary>
        /// Null when the position cannot be had (GPS off or no permission).
        /// </summary>
        private static async Task<Location> GetLocation()
        {
            try
            {
                // Any exception here is logged and becomes null; each caller decides whether null
                // stops it, as Depart does only for a manual departure.
                return await Geolocation.GetLocationAsync();
            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex);
                return null;
            }
        }

        private void ClearArrival()
        {
            // An empty ArrivalTime is what turns Arrived false; the coordinates go back to 0 and
            // Arrival to DateTime's default value.
            CurrentVisit.Guid = "";
            CurrentVisit.Arrival = default(DateTime);
            CurrentVisit.ArrivalTime = "";
            CurrentVisit.ArriveLat = 0;
            CurrentVisit.ArriveLon = 0;
        }

        /// <summary>
        /// Signature files are keyed by the Guid, so this runs before CancelExchange clears it.
        /// </summary>
        private void ClearAnswers()
        {
            CurrentVisit.UpdateSignature(null, null);
            CurrentVisit.VoiceSignatureBytes = null;
            CurrentVisit.Comment = "";
            CurrentVisit.Vitals = new VitalsData();
            // The three EVV answers return to true with empty reasons, the state in which
            // EvvQuestionsWithoutReasons reports nothing.
            CurrentVisit.PatientAgreesWithService = CurrentVisit.PatientAgreesWithTimeOfService = CurrentVisit.PatientIsWillingAndAbleToProvideSignature = true;
            CurrentVisit.PatientAgreesWithServiceReason = CurrentVisit.PatientAgreesWithTimeOfServiceReason = CurrentVisit.PatientIsWillingAndAbleToProvideSignatureReason = "";
            // Each task loses its answer as well as its done and not-done texts.
            foreach (GalterenTask task in CurrentVisit.Tasks)
            {
                task.ClearTask();
                task.UpdateDoneText("");
                task.UpdateLeftNotDoneText("");
            }
        }

        #endregion

        #region Depart

        public ICommand DepartCommand => new ExclusiveCommand(OnDepartClicked);

        private async Task OnDepartClicked()
        {
            // The checks stop at the first failure. The comment and vitals checks also push the
            // page that fixes the problem, and OnAppearing refreshes the labels on return.
            if (!InProgress)
            {
                await Alert.Notify("Depart", "You must arrive before you can depart.");
                return;
            }
            if (!CurrentVisit.IsComplete)
            {
                await Alert.Notify("Depart", "Every task must be answered Yes or No before you depart.");
                return;
            }
            string withoutReasons = CurrentVisit.NotDoneTasksWithoutReasons();
            // An empty string from NotDoneTasksWithoutReasons means every not-done task has a
            // reason; the check applies only when the office option asks for reasons.
            if (ReasonsRequired && withoutReasons != "")
            {
                await Alert.Notify("Depart", "Your office requires a reason for each task not done. These tasks have none:\n" + withoutReasons);
                return;
            }
            // The Count test keeps a visit without tasks out of this check, whatever
            // AllTasksNotDone gives for an empty list.
            if (CurrentVisit.Tasks.Count > 0 && CurrentVisit.AllTasksNotDone && string.IsNullOrWhiteSpace(CurrentVisit.Comment))
            {
                await Alert.Notify("Depart", "No task was done. Please add a comment explaining why.");
                await NavigationHelper.Push(new CommentPage(CurrentVisit, true));
                return;
            }
            string evvWithoutReasons = EvvQuestionsWithoutReasons();
            if (CurrentVisit.PatientMustAgreeForEvv && evvWithoutReasons != "")
            {
                await Alert.Notify("Depart", "These EVV questions are unchecked and need a reason (Sign screen):\n" + evvWithoutReasons);
                return;
            }
            if (VitalsRequired && !(CurrentVisit.Vitals != null && CurrentVisit.Vitals.WasCompleted))
            {
                await Alert.Notify("Depart", "Vitals are required for this visit. Please complete them.");
                await NavigationHelper.Push(new VitalsPage(CurrentVisit));
                return;
            }

            await Depart(false);
        }

        private bool ReasonsRequired
        {
            get
            {
                // The option's value is compared as text, so a bool true (ToString "True") and a
                // string "TRUE" both count. A null Options, a missing key or a null value give
                // false.
                object value = null;
                CurrentVisit.Options?.TryGetValue("NotDoneReasonRequiredBool", out value);
                return string.Equals(value?.ToString(), "true", StringComparison.OrdinalIgnoreCase);
            }
        }

        private string EvvQuestionsWithoutReasons()
        {
            // Each unchecked question with a blank reason is added with a leading tab, one per
            // line. For example, two such questions give "\tQ1\n\tQ2", and none gives an empty
            // string.
            string rv = "";
            void Add(bool isChecked, string reason, string question)
            {
                if (!isChecked && string.IsNullOrWhiteSpace(reason))
                    rv += (rv == "" ? "\t" : "\n\t") + question;
            }
            Add(CurrentVisit.PatientAgreesWithService, CurrentVisit.PatientAgreesWithServiceReason, TelevisitConst.EvvPatientAgreesWithService);
            Add(CurrentVisit.PatientAgreesWithTimeOfService, CurrentVisit.PatientAgreesWithTimeOfServiceReason, TelevisitConst.EvvPatientAgreesWithTimeOfService);
            Add(CurrentVisit.PatientIsWillingAndAbleToProvideSignature, CurrentVisit.PatientIsWillingAndAbleToProvideSignatureReason, TelevisitConst.EvvPatientIsWillingAndAbleToProvideSignature);
            return rv;
        }

        /// <summary>
        /// An automatic departure goes ahead without a GPS position.
        /// </summary>
        private async Task Depart(bool automatic)
        {
            Location location = await GetLocation();
            // A manual departure without a GPS fix stops before anything changes; an automatic one
            // keeps whatever departure coordinates the visit already held.
            if (location == null && !automatic)
            {
                await Alert.Notify("GPS Failure", new HelpStrings().GPSFailureHelp);
                return;
            }
            if (location != null)
            {
                CurrentVisit.DepartLat = location.Latitude;
                CurrentVisit.DepartLon = location.Longitude;
            }
            // Departure takes the phone's clock, while arrival took the office's. DepartureTime is
            // its ToString in the current culture, and setting it is what ends InProgress.
            CurrentVisit.Departure = DateTime.Now;
            CurrentVisit.DepartureTime = CurrentVisit.Departure.ToString();

            // The phone leaves the visit before the exchange: notifier ended, battery events
            // dropped, incomplete visit emptied and schedules saved. A failed exchange therefore
            // does not reopen the visit.
            VisitNotifier.EndVisit(CurrentVisit);
            UnsubscribeFromEvents();
            GalterenApplication.GlobalModel.EmptyIncompleteVisit();
            GalterenApplication.SaveScheduledVisits();
            GalterenApplication.SaveUnscheduledVisits();

            try
            {
                await VisitCommunication.DepartExchange(CurrentVisit);
            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex, CurrentVisit);
                // DepartExchange has flagged the completed visits as late; keep that on the phone.
                GalterenApplication.SaveScheduledVisits();
                GalterenApplication.SaveUnscheduledVisits();
                await Alert.Notify("Depart", "The office could not be reached. The visit is kept on the phone and goes to the office at your next sign-in or schedule refresh.");
            }

            // Both the sent and the failed outcome go back to the SchedulePage.
            await NavigationHelper.PopFromTo(this, typeof(SchedulePage));
        }

        #endregion

        #region Tasks

        /// <summary>
        /// These are plain Actions handed to the checkbox control; the handlers ignore any call
        /// whose CommandParameter is not a GalterenTask.
        /// </summary>
        public Action<CustomCheckbox.SelectChangedObject> DoneSelectChangedCommand => OnDoneSelectChanged;

        public Action<CustomCheckbox.SelectChangedObject> NotDoneSelectChangedCommand => OnNotDoneSelectChanged;

        public Action<CustomCheckbox.SelectChangedObject> AddReasonCommand => OnAddReason;

        // The page re-syncs the boxes to the tasks, so a call with the state the task already has
        // changes nothing.
        private void OnDoneSelectChanged(CustomCheckbox.SelectChangedObject o)
        {
            if (!(o.CommandParameter is GalterenTask task))
                return;
            // Checking Done clears LeftNotDone so the two answers stay exclusive. Unchecking Done
            // leaves LeftNotDone as it is, so the task can end up with neither answer.
            if (o.Selected)
            {
                if (task.IsDone && !task.LeftNotDone)
                    return;
                task.IsDone = true;
                task.LeftNotDone = false;
            }
            else
            {
                if (!task.IsDone)
                    return;
                task.IsDone = false;
            }
            SaveAnswer();
        }

        /// <summary>
        /// async void because the control calls it as an Action. The answer is saved before the
        /// reason page opens, so it is stored even if that page is left without a reason.
        /// </summary>
        private async void OnNotDoneSelectChanged(CustomCheckbox.SelectChangedObject o)
        {
            if (!(o.CommandParameter is GalterenTask task))
                return;
            if (o.Selected)
            {
                if (task.LeftNotDone && !task.IsDone)
                    return;
                task.LeftNotDone = true;
                task.IsDone = false;
                SaveAnswer();
                // Each change of the task to Not done opens the reason page for it; re-checking an
                // answer the task already has does not.
                await NavigationHelper.Push(new QuestionAnswerPage(CurrentVisit, task.Description, task));
            }
            else
            {
                if (!task.LeftNotDone)
                    return;
                task.LeftNotDone = false;
                SaveAnswer();
            }
        }

        private async void OnAddReason(CustomCheckbox.SelectChangedObject o)
        {
            // Only a select event opens the page; an unselect does nothing.
            if (o.Selected && o.CommandParameter is GalterenTask task)
                await NavigationHelper.Push(new QuestionAnswerPage(CurrentVisit, task.Description, task));
        }

        private void SaveAnswer()
        {
            // Each answer change saves the whole incomplete visit but refreshes only DoneLabel;
            // the other labels wait for UpdateLabels.
            GalterenApplication.SaveIncompleteVisit();
            OnPropertyChanged(nameof(DoneLabel));
        }

        public ICommand ReasonsCommand => new ExclusiveCommand(OnReasonsClicked);

        private async Task OnReasonsClicked()
        {
            await NavigationHelper.Push(new ReasonsPage(CurrentVisit, Visit.ReasonType.Tasks));
        }

        #endregion

        #region Other commands

        public ICommand PhoneCommand => new ExclusiveCommand(OnPhoneClicked);

        private async Task OnPhoneClicked()
        {
            try
            {
                // PhoneDialer.Open throws on an empty number or a device that cannot dial; such
                // failures are logged and reported in an alert.
                PhoneDialer.Open(CurrentVisit.ClientPhone1);
            }
            catch (Exception ex)
            {
                AppDebug.LogException(ex);
                await Alert.Notify("Alert", "The patient's phone number could not be called.");
            }
        }

        public ICommand DirectionsCommand => new ExclusiveCommand(OnDirectionsClicked);

        private async Task OnDirectionsClicked()
        {
            await MapHelper.NavigateTo(CurrentVisit);
        }

        public ICommand VitalsCommand => new ExclusiveCommand(OnVitalsClicked);

        private async Task OnVitalsClicked()
        {
            await NavigationHelper.Push(new VitalsPage(CurrentVisit));
        }

        public ICommand ShowClientCommand => new ExclusiveCommand(OnShowClientClicked);

        private async Task OnShowClientClicked()
        {
            await NavigationHelper.Push(new ClientPage(CurrentVisit));
        }

        public ICommand SignatureCommand => new ExclusiveCommand(OnSignatureClicked);

        private async Task OnSignatureClicked()
        {
            // The signature files are keyed by the Guid the office gives at arrival.
            if (!InProgress)
            {
                await Alert.Notify("Sign", "You must arrive before the patient can sign.");
                return;
            }
            await NavigationHelper.Push(new SignaturePage(CurrentVisit));
        }

        public ICommand CommentCommand => new ExclusiveCommand(OnCommentClicked);

        private async Task OnCommentClicked()
        {
            await NavigationHelper.Push(new CommentPage(CurrentVisit));
        }

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(HelpStrings.VisitHelp, "VisitHelp", "Help"));
        }

        #endregion

        #region Battery events

        public void SubscribeToEvents()
        {
            // Removing first keeps a second subscribe from doubling the handlers.
            UnsubscribeFromEvents();
            // Both handlers live only between a successful arrival and Depart, or from the
            // constructor for a visit already in progress.
            EssentialBattery.LowPower += OnLowPower;
            EssentialBattery.CriticallyLowPower += OnCriticallyLowPower;
        }

        public void UnsubscribeFromEvents()
        {
            EssentialBattery.LowPower -= OnLowPower;
            EssentialBattery.CriticallyLowPower -= OnCriticallyLowPower;
        }

        private async void OnLowPower(object sender, BatteryInfoChangedEventArgs e)
        {
            // This only warns the user; the visit ends on the critically low event.
            await Alert.NotifyDismissible("Low Battery", "Your battery is low. Please charge your phone: if it gets critically low, the visit ends automatically.", "OK", "LowPower");
        }

        private async void OnCriticallyLowPower(object sender, BatteryInfoChangedEventArgs e)
        {
            // Open prompts are closed and AutoCarePlanComplete is called on the visit.
            // Depart(true) then skips the GPS requirement and every check of OnDepartClicked, and
            // it also unsubscribes both battery handlers.
            Alert.DismissAllAdvancedPrompts();
            CurrentVisit.AutoCarePlanComplete();
            await Depart(true);
            await NavigationHelper.Push(new HelpPage(HelpStrings.AutoDepartHelp, "AutoDepartHelp", "Help"));
        }

        #endregion
    }
}
