/*
 * Checks the rules that the screens and the sync code depend on, through helpers inherited from
 * AppTest. Phone.Invoke runs view-model and command code on the phone side. Do replays scripted
 * steps such as taps, toolbar items and alert answers. Screen, Model, Office and Pending are then
 * read back for the assertions.
 */
using System.Globalization;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.PelneLio;
using Galteren.Utility;
using Galteren.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace Galteren.Tests
{
    /// <summary>The rules the jobs rest on, where the job tests leave them unchecked.</summary>
    public class RuleTests : AppTest
    {
        [Fact]
        public void VitalsAreClampedAndRedUntilComplete()
        {
            Phone.Invoke(() =>
            {
                var vm = new VitalsViewModel(null, new Visit());
                // Each value is set and then its Unfocused handler is called with null sender and
                // arguments, because the handler is where the clamping happens.
                vm.TempDegrees = "90"; vm.TempDegreesUnfocused(null, null);
                vm.PulseRate = "500"; vm.PulseRateUnfocused(null, null);
                vm.RespirationRate = "1"; vm.RespirationRateUnfocused(null, null);
                vm.BloodPressureSystolic = "300"; vm.BloodPressureSystolicUnfocused(null, null);
                vm.BloodPressureDiastolic = "10"; vm.BloodPressureDiastolicUnfocused(null, null);
                vm.WeightPounds = "12.5"; vm.WeightPoundsUnfocused(null, null);
                // Out-of-range readings move to the nearest bound: 90 becomes 96.1, 500 becomes
                // 200, 1 becomes 10, 300 becomes 220 and 10 becomes 30. A weight of 12.5 is
                // cleared instead of being clamped.
                Assert.Equal(new[] { "96.1", "200", "10", "220", "30", "" },
                    new[] { vm.TempDegrees, vm.PulseRate, vm.RespirationRate, vm.BloodPressureSystolic, vm.BloodPressureDiastolic, vm.WeightPounds });
                // The numbers are now in range, yet every vital stays red: no location, position
                // or side has been chosen, and the weight is empty.
                Assert.All(new[] { vm.TempColor, vm.PulseColor, vm.RespirationColor, vm.BloodPressureColor, vm.WeightColor }, c => Assert.Equal(Color.Red, c));
                vm.TempLocationsIndex = 1; vm.PulseLocationsIndex = 1; vm.RespirationDifficultiesIndex = 1;
                vm.BloodPressurePositionsIndex = 1;
                // Choosing a position alone is not enough; blood pressure needs its side as well
                // before it stops being red.
                Assert.Equal(Color.Red, vm.BloodPressureColor);
                vm.BloodPressureSidesIndex = 1; vm.WeightPounds = "150";
                // The weight needs no index, so entering a value of 150 is enough to clear its
                // red.
                Assert.All(new[] { vm.TempColor, vm.PulseColor, vm.RespirationColor, vm.BloodPressureColor, vm.WeightColor }, c => Assert.Equal(Color.Default, c));

                // Marking every vital as not measured empties the temperature and removes its red,
                // but the comment turns red until some text is given.
                vm.TempNotMeasured = vm.PulseNotMeasured = vm.RespirationNotMeasured = vm.BloodPressureNotMeasured = vm.WeightNotMeasured = true;
                Assert.Equal(("", Color.Default, Color.Red), (vm.TempDegrees, vm.TempColor, vm.CommentColor));
                vm.CommentText = "Patient declined";
                Assert.Equal(Color.Default, vm.CommentColor);
            });
        }

        [Fact]
        public void AnEvvAnswerGoesToItsQuestionsReason()
        {
            var visit = new Visit();
            string said = null;
            Phone.Invoke(() =>
            {
                // The answer has spaces around it on purpose; the check below shows it is stored
                // trimmed in the visit's reason.
                var vm = new QuestionAnswerViewModel(null, visit, "Patient agrees with time of service", null) { Answer = " Patient was asleep " };
                // The answer is written to the visit when the back button is handled.
                vm.OnBackButtonPressed();
                said = vm.PrefixToQuestion + " | " + vm.SuffixToQuestion;
            });
            Assert.Equal("Please provide a reason why | was not checked", said);
            Assert.Equal("Patient was asleep", visit.PatientAgreesWithTimeOfServiceReason);
        }

        [Fact]
        public void ThemeColoursComeWithAppXamlsStyles()
        {
            (Color, Color) Colours()
            {
                // Placeholders only; both colours are overwritten from inside Phone.Invoke.
                var colours = (Color.Default, Color.Default);
                Phone.Invoke(() =>
                {
                    var page = (ContentPage)((NavigationPage)Application.Current.MainPage).CurrentPage;
                    colours = (page.BackgroundColor, page.FindByName<Label>("ip_label").TextColor);
                });
                return colours;
            }
            Assert.Equal((Color.White, Color.Black), Colours());
            // The dark theme must change both the page background and the label text colour.
            Do("theme dark");
            Assert.Equal((Color.FromHex("#121212"), Color.White), Colours());
            // Puts back the light theme whose colours were checked first.
            Do("theme light");
        }

        [Fact]
        public void ASecondTapIsDroppedWhileACommandRuns()
        {
            // The gate keeps the first command's task unfinished, so the later Execute calls
            // happen while it is still running.
            var gate = new TaskCompletionSource();
            int slow = 0, other = 0;
            var first = new ExclusiveCommand(async () => { slow++; await gate.Task; });
            var second = new ExclusiveCommand(async () => { other++; await Task.Yield(); });
            Phone.Invoke(() => { first.Execute(null); first.Execute(null); second.Execute(null); });
            // Both the repeated tap and the tap on a different command are dropped, so the
            // exclusion covers all commands, not just one instance.
            Assert.Equal((1, 0), (slow, other));
            gate.SetResult();
            // After the gate opens, this step lets the first command finish before the second one
            // is tried again.
            Phone.Do("wait 0");
            Phone.Invoke(() => second.Execute(null));
            Assert.Equal(1, other);
        }

        [Fact]
        public void RefreshKeepsUnscheduledVisitsInProgress()
        {
            // In progress means arrived but not yet departed; the "Sent" visit has both times set.
            var inProgress = new Visit { ClientName = "Here", ArrivalTime = "12/13/2026 09:00:00 AM" };
            Model.Unscheduled.Visits.AddRange(new[] { inProgress, new Visit { ClientName = "Sent", ArrivalTime = "x", DepartureTime = "y" } });
            Model.Scheduled.Visits.Add(new Visit { ClientName = "Old" });
            var visit = new RsVisit { ClientName = "New", CareDate = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), FromTime = "0900", ToTime = "1000" };
            Phone.Invoke(() => GalterenApplication.UpdateGlobalModel("127.0.0.1", "1", "aide1", "pass1", new ScheduleResponse
            {
                Name = "Ann", LastRefresh = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture), VisitList = new List<RsVisit> { visit },
            }));
            // The refresh drops the departed unscheduled visit and keeps the in-progress one as
            // the same instance. The scheduled list is replaced by the response's visits.
            Assert.Same(inProgress, Assert.Single(Model.Unscheduled.Visits));
            Assert.Equal("New", Assert.Single(Model.Scheduled.Visits).ClientName);
            Assert.Equal("Ann", Model.User.Name);
        }

        [Fact]
        public void DepartIsRefusedForEachMissingItem()
        {
            Arrive(0);
            Do("tap 12", "back", "tap 14", "tap 17", "tap Depart");
            // Each refusal is shown as an alert and the visit stays open. The script cancels it
            // and arrives at another row to reach the next missing item.
            Assert.Contains("requires a reason for each task not done. These tasks have none: / \tBathing", Screen);
            Do("alert OK", "toolbar Cancel", "alert Yes", "row 1 1", "tap Arrive", "tap 15", "back", "tap 18", "back", "tap Depart");
            Assert.Contains("No task was done. Please add a comment", Screen);
            Do("alert OK");
            Assert.Contains("== CommentPage", Screen);
            Do("type editor Patient asleep", "toolbar Save and Exit", "tap Depart");
            Assert.Contains("Vitals are required for this visit", Screen);
            Do("alert OK");
            Assert.Contains("== VitalsPage", Screen);
            Do("back", "toolbar Cancel", "alert Yes", "row 1 2", "tap Arrive", "tap 11", "tap 14", "toolbar Sign", "check ChkTime", "back", "toolbar Save and Exit", "tap Depart");
            Assert.Contains("These EVV questions are unchecked and need a reason (Sign screen): / \tPatient agrees with time of service", Screen);
            // None of the refused departures reached the office.
            Assert.Empty(Office.Completed);
        }

        [Fact]
        public async Task AFailedCancelIsKeptWhenItFailsAgain()
        {
            // Points the app at the test server's port so the resend really reaches it.
            GalterenApplication.UpdateUser("127.0.0.1", Port.ToString(), "aide1", "pass1", "Ann");
            GalterenApplication.SaveFailedCancel(new Visit { Guid = "unknown" });
            // The office knows no visit with this guid, so the cancel fails again.
            await GalterenApplication.SendFailedCancels();
            Assert.Empty(Office.Cancels);
            // A cancel that fails again stays in the saved list for a later attempt.
            Assert.Equal(new[] { "unknown" }, GalterenApplication.LoadFailedCancelGuids());
        }

        [Fact]
        public void ARefreshCancelsThePreviousRefreshsReminders()
        {
            // Tomorrow's date keeps the reminders in the future, so they are scheduled rather than
            // skipped.
            var day = DateTime.Today.AddDays(1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            var now = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
            Visit Planned(string who) => new Visit { Date = day, FromTime = "0900", ToTime = "1000", ClientNo = who, ClientName = who };
            VisitNotifier.UpdateAll(new List<Visit> { Planned("Gone"), Planned("Kept") }, now);
            // The second refresh no longer lists "Gone", so only "Kept" still has a pending
            // reminder.
            VisitNotifier.UpdateAll(new List<Visit> { Planned("Kept") }, now);
            Assert.Equal("Patient: Kept", Assert.Single(Pending()).Body.Split('\n')[0]);
        }
    }
}
