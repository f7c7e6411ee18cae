using Galteren.DataEntities;
using Galteren.Utility;
using Lock = Galteren.Utility.Lock;
using Xunit;

namespace Galteren.Tests
{
    /// <summary>One test a job of the app, typed the way a user does.</summary>
    public class JobTests : AppTest
    {
        [Fact]
        public void SignInValidatesAndOpensTheSchedule()
        {
            // With every field empty, the four validation messages appear on the screen together,
            // joined by " / ".
            Do("tap login");
            Assert.Contains("Please enter an IP. / Please enter a port. / Please enter a username. / Please enter a password.", Screen);
            // The Eye button shows the typed password in the entry text.
            Do("type password pass1", "tap Eye");
            Assert.Contains("entry password: pass1", Screen);
            Assert.Contains("Invalid username or password", SignIn("aide1", "wrong"));
            Assert.Contains("== SchedulePage: Ann Walker ==", SignIn());
            // The signed-in user is saved encrypted under this file name.
            Assert.Equal("aide1", Read<GalterenUser>("PeanutButter.txt").Username);
            Do("back");
            Assert.False(Lock.IsEnabled);
            // After going back from the schedule, the connection fields are gone; the Network
            // Settings toolbar item shows them again with the saved IP.
            Assert.DoesNotContain("entry ip", Screen);
            Assert.Contains("entry ip: 127.0.0.1", Do("toolbar Network Settings"));
        }

        [Fact]
        public void ScheduleRefreshesAndSurvivesARestart()
        {
            Assert.Contains("row 4: ", SignIn());
            // Edits to Office.Data show up in the app only after Refresh: removing visit 1004
            // drops Brown, Henry, and the blank Zip leaves a trailing space before the line break.
            Office.Data.Visits.RemoveAll(v => v.VisitPrimekey == 1004);
            Office.Data.Clients[1].Zip = "";
            Office.Data.Clients[2].Address2 = null;
            Do("toolbar Refresh");
            Assert.DoesNotContain("Brown, Henry", Screen);
            Assert.Contains("Smith, Robert | 40 Elm Avenue | Springfield, IL \n", Screen);
            Assert.Contains("Jones, Linda | 7 Maple Court | Chatham, IL 62629\n", Screen);
            Assert.Contains("row 3: ", Screen);
            // ClearModel empties the model in memory, so the saved username and the four remaining
            // visits must be loaded back from the data folder.
            Phone.Restart(ClearModel);
            Assert.Contains("entry username: aide1", Do("wait 0"));
            Assert.Equal(4, Model.Scheduled.IncompleteVisits().Count);
        }

        [Fact]
        public void PatientSearchListsUnscheduledVisits()
        {
            SignIn();
            Do("toolbar Search", "tap GetPatientButton");
            Assert.Contains("Name cannot be blank", Screen);
            // A blank name is refused first. The search then fills Model.Unscheduled with the
            // patients it finds.
            Do("type search Smith", "tap GetPatientButton");
            Assert.Contains("2 patients found", Screen);
            Assert.Contains("row 1: Smith, Robert | 40 Elm Avenue", Screen);
            Assert.Equal(new[] { "Smith, Mary", "Smith, Robert" }, Model.Unscheduled.Visits.Select(v => v.ClientName));
        }

        [Fact]
        public void ArriveChecksDayBatteryGpsAndOffice()
        {
            SignIn();
            // Row 3 is a visit on another day, so arriving there is refused.
            Do("row 1 3", "tap Arrive");
            Assert.Contains("You can only perform a visit scheduled for today.", Screen);
            // Every alert must be dismissed with "alert OK" before the next tap. Each step clears
            // one failure: low battery, then GPS off, then the office down.
            Do("alert OK", "back", "row 1 0", "battery 3", "tap Arrive");
            Assert.Contains("alert: Low Battery", Screen);
            Do("alert OK", "battery 80", "gps off", "tap Arrive");
            Assert.Contains("alert: GPS Failure", Screen);
            OfficeDown();
            Do("alert OK", "gps on", "tap Arrive");
            Assert.Contains("alert: Arrive Failed", Screen);
            // The failed arrival reached no office, so nothing was recorded.
            Assert.Empty(Office.Arrivals);
            OfficeUp();
            Do("alert OK", "tap Arrive");
            Assert.Contains("button arrive: Arrived", Screen);
            var arrival = Assert.Single(Office.Arrivals);
            Assert.Equal(("01C1001A1", 1001d, 39.8, -89.6), (arrival.ClientKey, arrival.VisitPrimekey, arrival.Lat, arrival.Lon));
            // Coffee.txt holds the visit in progress, with the same Guid that the office received.
            Assert.Equal(arrival.Guid, Read<Visit>("Coffee.txt").Guid);
        }

        [Fact]
        public void TaskAnswers()
        {
            Arrive(1);
            // The ResponseButton phrases chosen with check 3 and check 5 are joined by ", " in the
            // answer editor. Exit asks for more information before it leaves.
            Do("tap 14", "tap 16", "tap ResponseButton", "check 3", "check 5", "toolbar Exit");
            Assert.Contains("Please provide any additional information for task", Screen);
            Assert.Contains("editor AnswerEditor: Patient tolerated well, Patient in good spirits", Screen);
            // Tapping 18 answers the second task No, which asks why it was not done.
            Do("toolbar Exit", "tap 18");
            Assert.Contains("4 label: was not done", Screen);
            Do("type AnswerEditor Patient refused", "back");
            Assert.Contains("[x] Yes*", Screen);
            Assert.Contains("[x] No*", Screen);
            Assert.Contains("row 1: Ambulation assistance | Patient refused", Do("tap *Done*"));
            var tasks = Read<Visit>("Coffee.txt").Tasks;
            // ReasonNotDone also holds the response text for the task that was answered Yes.
            Assert.True(tasks[0].IsDone && tasks[1].LeftNotDone);
            Assert.Equal("Patient tolerated well, Patient in good spirits", tasks[0].ReasonNotDone);
            Assert.Equal("Patient refused", tasks[1].ReasonNotDone);
        }

        [Fact]
        public void Vitals()
        {
            Arrive(1);
            Assert.Contains("image: heart_red.png", Screen);
            // The typed 110.5 becomes 106.9 when editing finishes. The temperature stays marked
            // red until the rest of the form is filled in.
            Do("tap 10", "type 4 110.5", "done 4");
            Assert.Contains("entry: 106.9", Screen);
            Assert.Contains("label: Temperature (red)", Screen);
            Do("pick 5 PO", "check 8", "check 13", "check 18", "check 25");
            Assert.DoesNotContain("(red)", Screen);
            // Completing every vitals field turns the heart image from red to green.
            Assert.Contains("image: heart_green.png", Do("toolbar Save and Exit"));
            var vitals = Read<Visit>("Coffee.txt").Vitals;
            Assert.Equal((106.9, "PO", true), (vitals.TempDegrees, vitals.TempLocation, vitals.WasCompleted));
        }

        [Fact]
        public void Comments()
        {
            Arrive(0);
            Do("toolbar *Comment*");
            // The care plan is shown read-only above the comment editor.
            Assert.Contains("editor carePlanDisplay: Key is under the mat. (read-only)", Screen);
            Do("type editor Patient was cheerful", "toolbar Save and Exit");
            Assert.Contains("== VisitPage", Screen);
            Assert.Equal("Patient was cheerful", Read<Visit>("Coffee.txt").Comment);
        }

        [Fact]
        public void SignatureAndEvv()
        {
            Arrive(2);
            // The check toggles service agreement off, which opens an editor asking for the
            // reason.
            Do("toolbar Sign", "check ChkService");
            Assert.Contains("label: was not checked", Screen);
            // Three points in one sign command make a single stroke. Asterisks around a toolbar
            // label mark a section that has been filled in.
            Do("type AnswerEditor Patient was asleep", "toolbar Exit", "sign signature 10,10 20,25 30,10");
            Assert.Contains("[*Reasons*]", Screen);
            Assert.Contains("1 strokes drawn", Screen);
            Do("toolbar Save and Exit");
            var visit = Model.IncompleteVisit;
            Assert.False(visit.PatientAgreesWithService);
            Assert.Equal("Patient was asleep", Read<Visit>("Coffee.txt").PatientAgreesWithServiceReason);
            Assert.Equal(3, visit.PointsForSignature.Length);
            // The signature image starts with the PNG file signature. The points and the image are
            // also saved as "sp" and "sb" files named by the visit's Guid.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, visit.SignatureBytes.Take(4));
            Assert.True(File.Exists(DataFile("sp" + visit.Guid)) && File.Exists(DataFile("sb" + visit.Guid)));
        }

        [Fact]
        public void VoiceSignature()
        {
            var wav = DataFile("voice.wav");
            // The WAV has 2400 samples at 8000 Hz, which is 0.3 s of sound, so the 400 ms wait
            // lets playback finish.
            WriteWav(wav);
            Arrive(0);
            Do("mic " + wav, "toolbar Sign", "toolbar Voice Signature", "tap RecordButton");
            Assert.Contains("button PlayButton: Play\n", Screen);
            Do("tap PlayButton");
            // Play stays disabled while the recording plays.
            Assert.Contains("Play (disabled)", Screen);
            Do("wait 400", "back");
            Assert.Contains("[*Voice Signature*]", Screen);
            Assert.NotEmpty(Model.IncompleteVisit.VoiceSignatureBytes);
            // After Delete, the label loses its asterisks and the saved visit holds no voice
            // bytes.
            Do("toolbar *Voice Signature*", "tap RecordButton", "tap DeleteButton", "back");
            Assert.Contains("[Voice Signature]", Screen);
            Assert.Empty(Read<Visit>("Coffee.txt").VoiceSignatureBytes);
        }

        [Fact]
        public void Depart()
        {
            Arrive(0);
            Do("tap Depart");
            // The visit cannot depart until every task is answered.
            Assert.Contains("Every task must be answered Yes or No", Screen);
            OfficeDown();
            // Taps 11, 14 and 17 answer all three tasks Yes, so every response sent later is "1".
            Do("alert OK", "tap 11", "tap 14", "tap 17", "tap Depart");
            Assert.Contains("alert: Depart | The office could not be reached.", Screen);
            // Even with the office down, the visit ends on the phone: the Coffee.txt file is
            // removed and the visit is kept as completed.
            Do("alert OK");
            Assert.Contains("== SchedulePage", Screen);
            Assert.Null(Model.IncompleteVisit);
            Assert.False(File.Exists(DataFile("Coffee.txt")));
            Assert.Single(Model.GetCompletedVisits());
            OfficeUp();
            // Refresh sends the kept completed visit once the office is back. The schedule then
            // has four rows.
            Do("toolbar Refresh");
            var sent = Assert.Single(Office.Completed).Visit;
            Assert.Equal(1001d, sent.VisitPrimekey);
            Assert.All(sent.CompletedCareplan, t => Assert.Equal("1", t.Resp));
            Assert.Contains("list: 4 rows", Screen);
        }

        [Fact]
        public void CancelIsSentOrKeptAndRetried()
        {
            Arrive(0);
            var guid = Model.IncompleteVisit.Guid;
            OfficeDown();
            // The cancel fails while the office is down, so its Guid is saved for a retry. The
            // arrival was recorded earlier, while the office was up.
            Do("toolbar Cancel", "alert Yes");
            Assert.Contains("== SchedulePage", Screen);
            Assert.Null(Model.IncompleteVisit);
            Assert.Contains(guid, GalterenApplication.LoadFailedCancelGuids());
            Assert.Single(Office.Arrivals);
            OfficeUp();
            // Moving to Search and back is enough to retry the saved cancel, which then clears the
            // list of failed cancels.
            Do("toolbar Search", "back");
            Assert.Equal(guid, Assert.Single(Office.Cancels).Guid);
            Assert.Empty(GalterenApplication.LoadFailedCancelGuids());
        }

        [Fact]
        public void CallAndDirections()
        {
            SignIn();
            Do("row 1 0", "tap call_button");
            // The call goes through the PhoneDialer stub, which reports the number as a "device:"
            // line.
            Assert.Contains("device: Dialled 5550100101", Screen);
            Assert.Contains("device: Map opened: 12 Oak Street (12 Oak Street Apt 3, Springfield, IL, 62701", Do("tap map_button"));
            // A phone number of only whitespace makes the PhoneDialer stub throw, and the app
            // shows this message.
            Model.Scheduled.Visits[0].ClientPhone1 = " ";
            Assert.Contains("The patient's phone number could not be called.", Do("tap call_button"));
        }

        [Fact]
        public void PatientFeatures()
        {
            var photo = DataFile("photo.png");
            // The file only needs the PNG signature followed by a few bytes; the test checks that
            // the sent bytes match it exactly.
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4e, 0x47, 1, 2, 3 });
            SignIn();
            Do("row 1 0", "toolbar Patient");
            OfficeDown();
            // A face sheet request with the office down shows a retry message instead of a page.
            Assert.Contains("Problem retrieving Client Face sheet; try again later.", Do("tap Face Sheet"));
            OfficeUp();
            Do("tap Face Sheet");
            Assert.Contains("page 1: Client Face Sheet / Name: Smith, Mary", Screen);
            Do("back", "tap Schedule");
            Assert.Contains("Client Schedule: Smith, Mary", Screen);
            Do("back", "tap Show Messages");
            Assert.Contains("Schedule change", Screen);
            Do("back", "tap Take Photo", "camera " + photo, "tap TakePhotoButton", "type photoTitle Wound", "tap SendPhotoButton");
            Assert.Contains("alert: Photo sent", Screen);
            var sent = Assert.Single(Office.Photos);
            Assert.Equal(("01C1001A1", "Wound"), (sent.ClientKey, sent.Title));
            Assert.Equal(File.ReadAllBytes(photo), sent.Bytes);
        }

        [Fact]
        public void EmployeeFeatures()
        {
            SignIn();
            // A completed visit from 09:00 to 10:30 gives 1.50 hours in the payroll report.
            Office.Completed.Add(new BackOffice.CompletedVisit("aide1", new Galteren.PelneLio.RsVisitCompleted
            { OffCode = "01", ClientNo = "C1001", AdmitNo = "A1", FromDateTime = "12/01/2026 09:00", ToDateTime = "12/01/2026 10:30" }, DateTime.Now));
            Do("toolbar Employee", "tap Face Sheet");
            Assert.Contains("Employee Face Sheet / Name: Ann Walker / Employee number: E101", Screen);
            Do("back", "tap Schedule");
            Assert.Contains("Employee Schedule: Ann Walker", Screen);
            Assert.Contains("Brown, Henry", Screen);
            Do("back", "tap Payroll Report");
            Assert.Contains("Smith, Mary  1.50 hours / Total: 1.50 hours", Screen);
        }

        [Fact]
        public void OfficeMessages()
        {
            SignIn();
            Do("toolbar Employee", "tap Show Messages");
            // Only two messages are listed; "Old note" is not among them.
            Assert.Contains("list: 2 rows", Screen);
            Assert.Contains("row 0: Olivia Grant | ", Screen);
            Assert.DoesNotContain("Old note", Screen);
            Do("row 1 0");
            var opened = Office.Messages.Single(m => m.Subject == "Schedule change");
            // Opening a message records the employee's name in the office's OpenedBy list.
            Assert.Equal(new[] { "Ann Walker" }, opened.OpenedBy);
            Do("type editor Will do", "tap Reply");
            Assert.Contains("toast: Message sent", Screen);
            Do("toolbar Compose", "pick 2 Paul Diaz", "type 5 Gloves", "type editor Need more gloves", "tap Send");
            var reply = Office.Messages.Single(m => m.Text == "Will do");
            // The reply goes back to the sender's code and carries the opened message's Guid as
            // its SourceGuid.
            Assert.Equal((opened.MessageGuid, "OGRANT"), (reply.SourceGuid, reply.To.Single()));
            var sent = Office.Messages.Single(m => m.Subject == "Gloves");
            Assert.Equal(("PDIAZ", "Need more gloves", "aide1"), (sent.To.Single(), sent.Text, sent.FromUserCode));
        }

        [Fact]
        public void HelpPrivacyPolicyAndSendLog()
        {
            Do("toolbar Help");
            Assert.Contains("== HelpPage: Help ==", Screen);
            Do("back", "tap Privacy Policy");
            Assert.Contains("== HelpPage: Privacy Policy ==", Screen);
            // Send Log composes an e-mail through the Email stub, which reports its recipient and
            // subject.
            Assert.Contains("device: E-mail composed to debuglog@vendor.example: \"GALTEREN Debug Log\"", Do("toolbar Send Log"));
        }

        [Fact]
        public void DebugMenu()
        {
            SignIn();
            Do("toolbar Help", "tap Debug Menu", "tap ShowDebugInfo");
            // All five scheduled visits are still incomplete before anything is cleared.
            Assert.Contains("Number of Scheduled Incomplete Visits: 5", Screen);
            Do("tap ShowVisits");
            Assert.Contains("Brown, Henry", Screen);
            Do("tap ClearAllFilesAndModel");
            Assert.Empty(Model.Scheduled.Visits);
            // Clearing empties the model and deletes every file in the data folder.
            Assert.Empty(Directory.GetFiles(Dir));
        }

        [Fact]
        public void InactivityLock()
        {
            SignIn();
            // With a timeout of 1500 ms, two 900 ms waits separated by taps must not lock the app.
            // A 2700 ms wait with no taps must lock it.
            Lock.Timeout = TimeSpan.FromMilliseconds(1500);
            Do("wait 900", "toolbar Help", "back", "wait 900");
            Assert.Contains("== SchedulePage", Screen);
            Do("wait 2700");
            Assert.Contains("== LoginPage (modal) ==", Screen);
            // Help opens as a modal over the lock screen, and going back returns to the lock
            // screen.
            Assert.Contains("== HelpPage: Help (modal) ==", Do("toolbar Help"));
            Assert.Contains("== LoginPage (modal) ==", Do("back"));
            Do("type password nope", "tap login");
            Assert.Contains("Incorrect password", Screen);
            // The long timeout is restored before the correct password, so the app does not lock
            // again during the checks that follow.
            Lock.Timeout = TimeSpan.FromMinutes(10);
            Do("type password pass1", "tap login");
            Assert.Contains("== SchedulePage", Screen);
            Assert.True(Lock.IsEnabled);
        }

        [Fact]
        public void VisitReminders()
        {
            SignIn();
            var tomorrow = DateTime.Today.AddDays(1).AddHours(9);
            // A reminder is set for 09:00 tomorrow for Brown, Henry's visit.
            Assert.Contains(Pending(), n => n.Title.StartsWith("A visit's scheduled for now") && n.NotifyTime == tomorrow && n.Body.Contains("Brown, Henry"));
            Do("row 1 0", "tap Arrive");
            var arrived = Model.IncompleteVisit.Arrival;
            // After arriving, an end-of-visit reminder is set one hour after the arrival time.
            Assert.Contains(Pending(), n => n.Title == "Visit is expected to end soon" && n.NotifyTime == arrived.AddHours(1) && n.Body.Contains("Smith, Mary"));
        }

        [Fact]
        public void LowBattery()
        {
            Arrive(0);
            // Level 8 only warns. Level 3 during a visit sends the visit to the office as
            // completed and ends it, leaving HelpPage on screen.
            Do("battery 8");
            Assert.Contains("alert: Low Battery", Screen);
            Do("alert OK", "battery 3");
            Assert.Contains("== HelpPage", Screen);
            var sent = Assert.Single(Office.Completed).Visit;
            Assert.Equal(1001d, sent.VisitPrimekey);
            Assert.Null(Model.IncompleteVisit);
        }

        [Fact]
        public void VisitInProgressReopensAfterRestart()
        {
            Arrive(0);
            Do("tap 11");
            // The visit in progress and its answer to task 11 come back from the saved file after
            // the restart and sign-in.
            Phone.Restart(ClearModel);
            Assert.Contains("== LoginPage", Do("wait 0"));
            SignIn();
            Assert.Contains("== VisitPage", Screen);
            Assert.Contains("label: Smith, Mary", Screen);
            Assert.Contains("button arrive: Arrived", Screen);
            Assert.Contains("11 button: [x] Yes", Screen);
            // Cancelling the reopened visit returns to the schedule with all five rows.
            Assert.Contains("list: 5 rows", Do("toolbar Cancel", "alert Yes"));
        }

        internal static void WriteWav(string path, int samples = 2400)
        {
            using var w = new BinaryWriter(File.Create(path));
            // This is a standard RIFF/WAVE header: the RIFF size is 36 plus the data bytes,
            // followed by a 16-byte fmt chunk for 16-bit PCM (format 1) with one channel.
            w.Write("RIFF"u8); w.Write(36 + samples * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
            // The sample rate is 8000, the byte rate is 16000 (8000 samples times 2 bytes), the
            // block align is 2 and there are 16 bits per sample. The data size is samples times 2,
            // which is 4800 bytes by default.
            w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(samples * 2);
            // The amplitude of 20000 stays within the range of a short. A period of 2π times 5,
            // about 31.4 samples, gives a tone of about 255 Hz.
            for (int i = 0; i < samples; i++) w.Write((short)(20000 * Math.Sin(i / 5.0)));
        }
    }
}
