/*
 * Holds the app-wide model and device singletons and moves parts of the model to and from named
 * files. The user, visits and incomplete visit go through CryptoPersist and CryptoRetrieveOrNull;
 * options and response lists go through plain Persist and RetrieveOrNull. Each Load method keeps
 * the current model value when retrieval yields null, so a load never sets a model field to null.
 * Server responses replace user details, options, response lists and scheduled visits. Cancels
 * that fail are stored as a set of visit Guids, and SendFailedCancels retries them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.PelneLio;
using Galteren.Utility;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using static Galteren.Utility.FileHelper;

namespace Galteren {

    static class GalterenApplication {
        public static App MainApp { get; set; }

        public static GalterenModel GlobalModel { get; } = new GalterenModel();

        public static Device Device { get; } = Device.Init();

        /// <summary>
        /// Changing any of these names leaves earlier saved data unread, and the Load methods then
        /// fall back to the in-memory values.
        /// </summary>
        static readonly string OFile = "Oatmeal.txt";   // Options file
        static readonly string LFile = "PeanutButter.txt";  // Login file
        static readonly string SVFile = "StrawberryJam.txt"; // Scheduled Visit File
        static readonly string UVFile = "Bananas.txt";  // Unscheduled Incomplete Visit File
        static readonly string IVFile = "Coffee.txt";   // Incomplete Visit File
        static readonly string CVFile = "RandomNumbers.txt"; // Failed Cancel Visit File
        static readonly string PRFile = "HashBrowns.txt"; // Positive Responses File
        static readonly string NRFile = "Nutella.txt"; // Negative Responses File
        static readonly string SRFile = "Sugar.txt"; // Sign Responses File

        internal static void SaveFailedCancel(Visit currentVisit) {
            ISet<string> failedCancelGuids = LoadFailedCancelGuids();
            // The file is rewritten only when the Guid is new; a Guid already stored leaves the
            // file untouched.
            if (!failedCancelGuids.Contains(currentVisit.Guid) && failedCancelGuids.Add(currentVisit.Guid))
                CryptoPersist(failedCancelGuids, CVFile);
        }

        internal static ISet<string> LoadFailedCancelGuids() =>
            CryptoRetrieveOrNull<ISet<string>>(CVFile, methodCalled: "LoadFailedCancelGuids") ?? new HashSet<string>();

        /// <summary>
        /// Tries each stored Guid once and rewrites the file with only the Guids whose cancel
        /// threw; if all of them succeed, the file holds an empty set.
        /// </summary>
        internal static async Task SendFailedCancels() {
            ICollection<string> failedCancelGuids = LoadFailedCancelGuids();
            ISet<string> failedAgain = new HashSet<string>();
            var user = GlobalModel.User;
            bool hasFailed = false;
            // Send failed again into a hash set
            foreach (string each in failedCancelGuids) {
                try { await Network.CancelVisit(user.Ip, user.Port, user.Username, user.Password, each); }
                catch (Exception ex) { failedAgain.Add(each); AppDebug.LogException(ex, hasFailed); hasFailed = true; }
            }
            // Save over the file currently there
            CryptoPersist(failedAgain, CVFile);
        }

        public static void SaveTimeStamp(DateTime timeStamp, string filename) => FileHelper.Persist(timeStamp, filename);

        public static DateTime LoadTimeStamp(string filename) {
            string retrieved = RetrieveOrNull<string>(filename, methodCalled: "LoadTimeStamp");
            // Missing or empty stored text means no time stamp and returns DateTime.MinValue;
            // other text goes to DateTime.Parse, which throws on a format it does not recognise.
            if (string.IsNullOrEmpty(retrieved)) return DateTime.MinValue;
            return DateTime.Parse(retrieved);
        }

        internal static void ClearSignatureFiles() {
            // Signature data is first dropped from completed visits in memory. Then every file
            // whose name starts with "sb" or "sp" is deleted, with one log entry per file found.
            foreach (Visit completedVisit in GlobalModel.GetCompletedVisits()) { completedVisit.PointsForSignature = null; completedVisit.SignatureBytes = null; }
            // Delete signature files (sb = signature bytes, sp = signature points). This may delete the current user's files if they are really fast.
            foreach (string fileName in FileHelper.GetAllFileNames()) {
                if (fileName.StartsWith("sb") || fileName.StartsWith("sp")) {
                    AppDebug.Log("All signature bytes and signature points files should be cleared, but some still exist.");
                    FileHelper.Delete(fileName);
                }
            }
        }

        /// <summary>
        /// Saves scheduled visits, unscheduled visits and options; the user, response lists and
        /// incomplete visit have their own calls.
        /// </summary>
        public static void SaveAllButUser() { SaveScheduledVisits(); SaveUnscheduledVisits(); SaveOptions(); }

        public static void SaveUser() => CryptoPersist(GlobalModel.User, LFile);

        public static void SaveScheduledVisits() => CryptoPersist(GlobalModel.Scheduled, SVFile);

        public static void SaveOptions() => FileHelper.Persist(GlobalModel.GalterenOptions, OFile);

        public static void SavePosResponses() => Persist(GlobalModel.PosResponses, PRFile);

        public static void SaveNegResponses() => Persist(GlobalModel.NegResponses, NRFile);

        public static void SaveSignResponses() => Persist(GlobalModel.SignResponses, SRFile);

        public static void SaveIncompleteVisit() => CryptoPersist(GlobalModel.IncompleteVisit, IVFile);

        public static void DeleteIncompleteVisit() => FileHelper.Delete(IVFile);

        public static void SaveUnscheduledVisits() => CryptoPersist(GlobalModel.Unscheduled, UVFile);

        /// <summary>
        /// Loads scheduled and unscheduled visits, options, and positive and negative responses;
        /// sign responses, the user and the incomplete visit are loaded separately.
        /// </summary>
        public static void LoadAllButUser() { LoadScheduledVisits(); LoadUnscheduledVisits(); LoadOptions(); LoadPosResponses(); LoadNegResponses(); }

        /// <summary>
        /// The ?? keeps the current user when nothing is retrieved, and the other Load methods
        /// follow the same pattern.
        /// </summary>
        public static void LoadUser() => GlobalModel.User = CryptoRetrieveOrNull<GalterenUser>(LFile, methodCalled: "LoadUser") ?? GlobalModel.User;

        public static void LoadScheduledVisits() => GlobalModel.Scheduled = CryptoRetrieveOrNull<Scheduled>(SVFile, methodCalled: "LoadScheduledVisits") ?? GlobalModel.Scheduled;

        public static void LoadOptions() => GlobalModel.GalterenOptions = RetrieveOrNull<Dictionary<string, string>>(OFile, methodCalled: "LoadOptions") ?? GlobalModel.GalterenOptions;

        public static void LoadPosResponses() => GlobalModel.PosResponses = RetrieveOrNull<List<string>>(PRFile, methodCalled: "LoadPosResponses") ?? GlobalModel.PosResponses;

        public static void LoadNegResponses() => GlobalModel.NegResponses = RetrieveOrNull<List<string>>(NRFile, methodCalled: "LoadNegResponses") ?? GlobalModel.NegResponses;

        public static void LoadSignResponses() => GlobalModel.SignResponses = RetrieveOrNull<List<string>>(SRFile, methodCalled: "LoadSignResponses") ?? GlobalModel.SignResponses;

        public static void LoadIncompleteVisit() => GlobalModel.IncompleteVisit = CryptoRetrieveOrNull<Visit>(IVFile, methodCalled: "LoadIncompleteVisit") ?? GlobalModel.IncompleteVisit;

        public static void LoadUnscheduledVisits() => GlobalModel.Unscheduled = CryptoRetrieveOrNull<Unscheduled>(UVFile, methodCalled: "LoadUnscheduledVisits") ?? GlobalModel.Unscheduled;

        public static void UpdateUser(string ip, string port, string username, string password, string name) {
            GlobalModel.User.Ip = ip;
            GlobalModel.User.Port = port;
            GlobalModel.User.Username = username;
            GlobalModel.User.Password = password;
            GlobalModel.User.Name = name;
        }

        public static void UpdateGlobalModel(string ip, string port, string username, string password, ScheduleResponse rsp) {
            // A null response leaves the model unchanged.
            if (rsp != null) {
                UpdateUser(ip, port, username, password, rsp.Name);

                GlobalModel.GalterenOptions = rsp.GalterenOptions;
                // Add throws if the options from the server already contain any of these three
                // keys.
                GlobalModel.GalterenOptions.Add("RemoteSiteId", rsp.RemoteSiteId); // Add IosGalterenVersion (androidGalterenVersion), RemoteSiteId to Options in client
                GlobalModel.GalterenOptions.Add("IosGalterenVersion", rsp.IosGalterenVersion);
                GlobalModel.GalterenOptions.Add("AndroidGalterenVersion", rsp.AndroidGalterenVersion);

                GlobalModel.PosResponses = rsp.PosResponses;
                GlobalModel.NegResponses = rsp.NegResponses;
                GlobalModel.SignResponses = rsp.SignResponses;

                GlobalModel.LastRefresh = rsp.LastRefresh;
                GlobalModel.Unscheduled.Visits = GlobalModel.Unscheduled.IncompleteVisits();     // Keep local incomplete visits

                GlobalModel.Scheduled.Visits = rsp.VisitList.ConvertAll(rsVisit => Visit.ConvertRsVisitToGalterenVisit(rsVisit));   // Convert all ScheduleRsVisits to Visits

                // Notifications are refreshed from the newly converted scheduled visits and the
                // refresh time just copied from the response.
                VisitNotifier.UpdateAll(GlobalModel.Scheduled.Visits, GlobalModel.LastRefresh);
            }
        }

        public static void UpdateUnscheduledList(PatientResponse rsp) {
            if (rsp != null) {
                // The unscheduled list is first cleared through ClearUnscheduledIncompleteVisits,
                // then one converted visit per patient is appended.
                GlobalModel.Unscheduled.ClearUnscheduledIncompleteVisits();
                foreach (RsPatient rsPatient in rsp.PatientList) GlobalModel.Unscheduled.Visits.Add(Visit.ConvertRsPatientToGalterenVisit(rsPatient));
            }
        }
    }
}
