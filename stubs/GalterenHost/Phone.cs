// Stand-in for the phone, part 1: the Android head's part (Galteren.Droid: Forms.Init, the platform
// implementations of IAlert, IProgressDialogue, IOrientatinator and IToast, LoadApplication(new App()),
// the lifecycle calls) and what the Xamarin.Forms renderers do for pages (platform-enabled pages,
// appearing and disappearing, alerts and action sheets). No Xamarin.Forms platform runs here.
// Screen.cs is part 2: the screen (printing the visible page) and the user's typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Galteren;
using Galteren.DependencyFacades;
using Galteren.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Device = Xamarin.Forms.Device;
using Orientation = Galteren.DependencyFacades.Orientation;

namespace GalterenHost
{
    /// <summary>
    /// The stand-in phone. Start() starts the app once per process; Do(command) runs one typed command
    /// on the UI loop, waits until the app is idle and returns the screen.
    /// </summary>
    public partial class Phone
    {
        static Phone instance;
        static readonly object startLock = new object();

        /// <summary>Idle means: nothing queued for this long ...</summary>
        public TimeSpan Settle = TimeSpan.FromMilliseconds(150);
        /// <summary>... and no async work of the app pending (or an alert waiting, or nothing posted for this long) ...</summary>
        public TimeSpan Quiet = TimeSpan.FromSeconds(3);
        /// <summary>... but a command never waits longer than this.</summary>
        public TimeSpan Cap = TimeSpan.FromSeconds(30);

        readonly UiLoop loop;
        App app;
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<string> events = new List<string>();   // printed once on the next screen
        (string Title, string Content)? progress;
        Orientation orientation = Orientation.Portrait;

        public static Phone Start()
        {
            lock (startLock)
            {
                if (instance == null)
                {
                    instance = new Phone();
                    instance.loop.Invoke(instance.Boot);
                    instance.WaitIdle();
                }
                return instance;
            }
        }

        Phone() { loop = new UiLoop(this); }

        /// <summary>Runs an action on the UI thread and waits for it (for tests that read the app's state).</summary>
        public void Invoke(Action action) => loop.Invoke(action);

        /// <summary>Forms.Init's part, the head's platform implementations, then LoadApplication(new App()).</summary>
        void Boot()
        {
            Device.PlatformServices = new PlatformServices(this);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Log.Listeners.Add(new DelegateLogListener((c, m) => Console.Error.WriteLine("[forms] " + c + ": " + m)));
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            DependencyService.RegisterSingleton<IAlert>(new PhoneAlert(this));
            DependencyService.RegisterSingleton<IProgressDialogue>(new PhoneProgress(this));
            DependencyService.RegisterSingleton<IOrientatinator>(new PhoneOrientation(this));
            DependencyService.RegisterSingleton<IToast>(new PhoneToast(this));
            Xamarin.Essentials.StandIn.DeviceAction += a => Record("device: " + a);

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) =>
                Open(new Dialog("alert", a.Title, a.Message, a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel },
                    b => a.SetResult(b != null && b == a.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) =>
                Open(new Dialog("choose", a.Title, null,
                    (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToArray(),
                    b => a.SetResult(b))));

            Load();
        }

        /// <summary>The phone closes the app and opens it again: the old app sleeps, whileClosed runs, a new one starts.</summary>
        public void Restart(Action whileClosed = null)
        {
            loop.Invoke(() => { Sleep(); whileClosed?.Invoke(); Load(); });
            WaitIdle();
        }

        /// <summary>LoadApplication(new App()) and the start.</summary>
        void Load()
        {
            app = new App();
            app.ModalPushed += (s, e) => SyncPages();
            app.ModalPopped += (s, e) => SyncPages();
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) SyncPages(); };
            app.SendStart();
            SyncPages();
        }

        // ---- the renderers' part: platform-enabled pages, appearing and disappearing ----

        List<Page> enabled = new List<Page>();
        List<Page> shown = new List<Page>();
        readonly HashSet<NavigationPage> hooked = new HashSet<NavigationPage>();
        bool syncing, syncAgain;

        internal Page TopPage => shown.LastOrDefault();

        internal IEnumerable<Page> VisibleChain => shown;

        void SyncPages()
        {
            if (app?.MainPage == null) return;
            if (syncing) { syncAgain = true; return; }
            syncing = true;
            try
            {
                do
                {
                    syncAgain = false;
                    var stack = new List<Page>();
                    void Add(Page p)
                    {
                        if (p == null || stack.Contains(p)) return;
                        stack.Add(p);
                        if (p is NavigationPage n)
                        {
                            if (hooked.Add(n)) { n.Pushed += (s, e) => SyncPages(); n.Popped += (s, e) => SyncPages(); n.PoppedToRoot += (s, e) => SyncPages(); }
                            foreach (var q in n.Navigation.NavigationStack) Add(q);
                        }
                        else if (p is TabbedPage t) foreach (var q in t.Children) Add(q);
                        else if (p is FlyoutPage f) { Add(f.Flyout); Add(f.Detail); }
                    }
                    var modals = app.MainPage.Navigation.ModalStack;
                    Add(app.MainPage);
                    foreach (var m in modals) Add(m);
                    foreach (var p in stack) if (!p.IsPlatformEnabled) p.IsPlatformEnabled = true;
                    foreach (var p in enabled) if (!stack.Contains(p)) p.IsPlatformEnabled = false;
                    enabled = stack;

                    var chain = new List<Page>();
                    for (var p = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage; p != null;
                         p = p is NavigationPage n ? n.CurrentPage : p is TabbedPage t ? t.CurrentPage : p is FlyoutPage f ? f.Detail : null)
                        chain.Add(p);
                    var old = shown;
                    shown = chain;
                    foreach (var p in Enumerable.Reverse(old)) if (!chain.Contains(p)) p.SendDisappearing();
                    foreach (var p in chain) if (!old.Contains(p)) p.SendAppearing();
                } while (syncAgain);
            }
            finally { syncing = false; }
        }

        // ---- dialogs: DisplayAlert, action sheets and the head's IAlert ----

        internal sealed class Dialog
        {
            public readonly string Kind, Title, Message;
            public readonly string[] Buttons;
            public readonly Action<string> Answer;   // the chosen button's text; null: cancelled (back)
            public Dialog(string kind, string title, string message, string[] buttons, Action<string> answer)
            { Kind = kind; Title = title; Message = message; Buttons = buttons; Answer = answer; }
        }

        internal void Open(Dialog d) { lock (dialogs) dialogs.Add(d); }

        internal void Close(Dialog d) { lock (dialogs) dialogs.Remove(d); }

        internal Dialog OpenDialog { get { lock (dialogs) return dialogs.LastOrDefault(); } }

        internal void Record(string line) { lock (events) events.Add(line); }

        /// <summary>The head's IAlert: an Android AlertDialog that code can dismiss.</summary>
        sealed class PhoneAlert : IAlert
        {
            readonly Phone phone;
            string title, content, yes, no;
            Dialog dialog;
            TaskCompletionSource<bool> answer;
            public PhoneAlert(Phone phone) { this.phone = phone; }
            public IAlert Create() => new PhoneAlert(phone);
            public void SetTitle(string title) => this.title = title;
            public void SetContent(string content) => this.content = content;
            public void SetUserOptions(string affirmativeOption, string negativeOption) { yes = affirmativeOption; no = negativeOption; }
            public void SetPromptOptions(Alert.PromptOptions promptOptions) { }
            public Task<bool> PromptResponse()
            {
                // Android calls the dialog's listeners later from its looper, never inside the caller.
                answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                dialog = new Dialog("alert", title, content, new[] { yes, no }.Where(b => b != null).ToArray(), b => answer.TrySetResult(b != null && b == yes));
                phone.Open(dialog);
                return answer.Task;
            }
            public void Dismiss()
            {
                if (dialog != null) phone.Close(dialog);
                answer?.TrySetResult(false);
            }
        }

        sealed class PhoneProgress : IProgressDialogue
        {
            readonly Phone phone;
            public PhoneProgress(Phone phone) { this.phone = phone; }
            public void Show(string title, string content) => phone.progress = (title, content);
            public void UpdateContent(string content) { if (phone.progress is var (t, _)) phone.progress = (t, content); }
            public void Dismiss() => phone.progress = null;
        }

        sealed class PhoneOrientation : IOrientatinator
        {
            readonly Phone phone;
            public PhoneOrientation(Phone phone) { this.phone = phone; }
            public Orientation GetOrientation() => phone.orientation;
            public void ChangeOrientation(Orientation target) => phone.orientation = target;
            public void Normalize() => phone.orientation = Orientation.Portrait;
        }

        sealed class PhoneToast : IToast
        {
            readonly Phone phone;
            public PhoneToast(Phone phone) { this.phone = phone; }
            public void Show(string title, string content, int seconds) => phone.Record("toast: " + title + ": " + content);
        }

        // ---- lifecycle ----

        void Sleep() => app.SendSleep();

        void Resume() => app.SendResume();

        void SetTheme(OSAppTheme t)
        {
            Xamarin.Essentials.StandIn.Theme = t == OSAppTheme.Dark ? Xamarin.Essentials.AppTheme.Dark : Xamarin.Essentials.AppTheme.Light;
            app.TriggerThemeChanged(new AppThemeChangedEventArgs(t));
        }

        // ---- waiting until the app is idle ----

        void WaitIdle()
        {
            var start = DateTime.UtcNow;
            while (DateTime.UtcNow - start < Cap)
            {
                var quietFor = DateTime.UtcNow - loop.LastWork;
                if (loop.Pending == 0 && quietFor >= Settle && (loop.Operations == 0 || OpenDialog != null || quietFor >= Quiet))
                    return;
                Thread.Sleep(10);
            }
        }

        internal void Crashed(Exception e) =>
            Record("app error: " + e.GetType().Name + ": " + e.Message + " at " + (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim());

        /// <summary>
        /// The UI thread: a queue that one thread drains and that is also that thread's
        /// SynchronizationContext. It counts the app's async void operations and the posted work.
        /// </summary>
        sealed class UiLoop : SynchronizationContext
        {
            readonly BlockingCollection<(Action Act, bool Work)> queue = new BlockingCollection<(Action, bool)>();
            readonly Phone phone;
            public readonly Thread Thread;
            int pending, operations;
            long lastWork = DateTime.UtcNow.Ticks;
            public int Pending => Volatile.Read(ref pending);
            public int Operations => Volatile.Read(ref operations);
            public DateTime LastWork => new DateTime(Interlocked.Read(ref lastWork), DateTimeKind.Utc);

            public UiLoop(Phone phone)
            {
                this.phone = phone;
                Thread = new Thread(Run) { IsBackground = true, Name = "UI" };
                Thread.Start();
            }

            void Run()
            {
                SetSynchronizationContext(this);
                foreach (var (act, work) in queue.GetConsumingEnumerable())
                {
                    try { act(); if (work) phone.SyncPages(); }
                    catch (Exception e) { phone.Crashed(e); }
                    if (work) { Interlocked.Exchange(ref lastWork, DateTime.UtcNow.Ticks); Interlocked.Decrement(ref pending); }
                }
            }

            /// <summary>Work is what the app posts; ticks and timer checks are not (a bouncing button never stops).</summary>
            public void Enqueue(Action act, bool work)
            {
                if (work) { Interlocked.Increment(ref pending); Interlocked.Exchange(ref lastWork, DateTime.UtcNow.Ticks); }
                try { queue.Add((act, work)); }
                catch (InvalidOperationException) { if (work) Interlocked.Decrement(ref pending); }
            }

            public void Invoke(Action act)
            {
                if (Thread.CurrentThread == Thread) { act(); return; }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    Enqueue(() => { try { act(); } catch (Exception e) { error = e; } finally { done.Set(); } }, true);
                    done.Wait();
                }
                if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }

            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state), true);
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Forms.Init's IPlatformServices for an Android phone.</summary>
        sealed class PlatformServices : IPlatformServices
        {
            readonly Phone phone;
            public PlatformServices(Phone phone) { this.phone = phone; }
            public bool IsInvokeRequired => Thread.CurrentThread != phone.loop.Thread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => Xamarin.Essentials.StandIn.Theme == Xamarin.Essentials.AppTheme.Dark ? OSAppTheme.Dark : OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => phone.loop.Enqueue(action, true);
            public Ticker CreateTicker() => new LoopTicker(phone.loop);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            /// <summary>
            /// Every name gives default(Color) here, whatever it is; the Android platform services
            /// map their named platform colors to the theme's actual colors.
            /// </summary>
            public Color GetNamedColor(string name) => default(Color);
            /// <summary>
            /// Every view measures as 100 by 20 here, whatever the view and its width and height
            /// constraints; on Android the native view itself is measured.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
            /// <summary>
            /// Only file URIs give a stream here, and any other URI gives a null stream; the
            /// Android platform services download such a stream over HTTP.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(uri.IsFile ? File.OpenRead(uri.LocalPath) : null);
            /// <summary>
            /// Null here; on Android this returns the application's isolated storage, which Forms
            /// uses for things such as Application.Properties.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => null;
            /// <summary>
            /// The URI is only recorded as a device event for the next screen; on Android an
            /// activity is started to open it.
            /// </summary>
            public void OpenUriAction(Uri uri) => phone.Record("device: opened " + uri);
            public void QuitApplication() => phone.Record("device: the app quit");
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => phone.loop.Enqueue(() =>
                {
                    if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else timer.Dispose();
                }, false), null, interval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>Sends the animation signals on the UI loop every 16 ms while animations run.</summary>
        sealed class LoopTicker : Ticker
        {
            readonly UiLoop loop;
            Timer timer;
            int queued;
            public LoopTicker(UiLoop loop) { this.loop = loop; }
            protected override void EnableTimer() =>
                timer = new Timer(_ => { if (Interlocked.Exchange(ref queued, 1) == 0) loop.Enqueue(() => { queued = 0; SendSignals(); }, false); }, null, 16, 16);
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }

        sealed class PhoneInfo : DeviceInfo
        {
            public PhoneInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
            /// <summary>
            /// The screen size and scaling factor are fixed here for every run; on Android they are
            /// read from the device's display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary here; the Android provider fills it with the system styles that
            /// the Device.Styles keys name, so pages that look those styles up find nothing.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties, kept for the process's life.</summary>
        sealed class PropertiesStore : IDeserializer
        {
            /// <summary>
            /// The properties live only in this static dictionary, so they survive Restart but are
            /// lost when the process ends; the Android deserializer writes them to a file in the
            /// app's storage, where they outlast the process.
            /// </summary>
            static IDictionary<string, object> saved = new Dictionary<string, object>();
            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
            public Task SerializePropertiesAsync(IDictionary<string, object> properties) { saved = new Dictionary<string, object>(properties); return Task.CompletedTask; }
        }

        public static void Main(string[] args)
        {
            // The screen goes to standard output; what the app writes to the console is the phone's log (stderr).
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            var phone = Start();
            screen.WriteLine(phone.Do("wait 0"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#")) continue;
                screen.WriteLine("> " + line.Trim());
                screen.WriteLine(phone.Do(line));
                screen.Flush();
                if (line.Trim() == "quit") return;
            }
            phone.Do("quit");
        }
    }
}
