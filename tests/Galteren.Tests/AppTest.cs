using System.Reflection;
using System.Text.RegularExpressions;
using BackOffice;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Utility;
using Lock = Galteren.Utility.Lock;
using GalterenHost;
using Plugin.LocalNotifications;
using Xamarin.Essentials;
using Xunit;

namespace Galteren.Tests
{
    /// <summary>The app and GALTEREN_DATA are one per process: every test that touches them is in this collection.</summary>
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection { }

    /// <summary>
    /// Per test: a fresh data folder, model and device, the app restarted on the stand-in phone,
    /// and a new stand-in office on a free loopback port.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        protected static readonly Phone Phone = StartPhone();
        protected static GalterenModel Model => GalterenApplication.GlobalModel;
        protected readonly string Dir = Directory.CreateTempSubdirectory().FullName;
        protected readonly Office Office = new Office(Path.Combine(AppContext.BaseDirectory, "office.json")) { Print = _ => { } };
        protected readonly int Port;
        protected string Screen;

        static Phone StartPhone()
        {
            var phone = Phone.Start();
            phone.Settle = TimeSpan.FromMilliseconds(60);
            phone.Quiet = TimeSpan.FromSeconds(1);
            return phone;
        }

        protected AppTest()
        {
            // Answer what a previous test left open, so no command stays running.
            var screen = Phone.Do("wait 0");
            for (int i = 0; i < 5 && Regex.IsMatch(screen, "\n(alert|choose): "); i++) screen = Phone.Do("back");
            StandIn.GpsOn = StandIn.NetworkOn = true;
            StandIn.Latitude = 39.8; StandIn.Longitude = -89.6;
            StandIn.CameraImagePath = StandIn.MicrophoneWavPath = null;
            StandIn.PermissionAnswers.Clear();
            lock (CrossLocalNotifications.Pending) CrossLocalNotifications.Pending.Clear();
            Lock.IsEnabled = false;
            Lock.Timeout = TimeSpan.FromMinutes(10);
            Phone.Restart(() =>
            {
                // After the old app's sleep has saved into the previous test's folder.
                Environment.SetEnvironmentVariable("GALTEREN_DATA", Dir);
                StandIn.SetBattery(1, false);
                foreach (var e in new[] { "LowPower", "CriticallyLowPower" })
                    typeof(EssentialBattery).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                ClearModel();
            });
            Port = Office.Start(0);
        }

        public void Dispose() => Office.Stop();

        protected static void ClearModel()
        {
            Model.ClearModel();
            Model.IncompleteVisit = null;
        }

        /// <summary>Types the commands; fails on an app crash; returns the last screen.</summary>
        protected string Do(params string[] commands)
        {
            foreach (var c in commands)
            {
                Screen = Phone.Do(c);
                Assert.DoesNotContain("app error", Screen);
            }
            return Screen;
        }

        protected string SignIn(string user = "aide1", string password = "pass1") =>
            Do("type ip 127.0.0.1", "type port " + Port, "type username " + user, "type password " + password, "tap login");

        /// <summary>Signs in, opens the schedule's row and arrives.</summary>
        protected string Arrive(int row)
        {
            SignIn();
            return Do("row 1 " + row, "tap Arrive");
        }

        protected void OfficeDown() => Office.Stop();

        protected void OfficeUp() => Office.Start(Port);

        protected string DataFile(string name) => Path.Combine(Dir, name);

        protected static List<(string Title, string Body, DateTime NotifyTime)> Pending()
        {
            lock (CrossLocalNotifications.Pending) return CrossLocalNotifications.Pending.Values.ToList();
        }

        protected static T Read<T>(string name) where T : class => FileHelper.CryptoRetrieveOrNull<T>(name);
    }
}
