/*
 * Hosts the Xamarin.Forms application: keeps the colour theme in step with the device's light or
 * dark mode by swapping the merged resource dictionary, holds screen size, and loads or saves app
 * data across lifecycle events. The constructor subscribes to theme changes and applies the theme,
 * then, outside the designer, loads data and shows a login page; Lock later reuses that page
 * modally.
 */
using Galteren.DataEntities;
using Galteren.Toolkit;
using Galteren.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Last theme applied; ApplyTheme compares against it so repeated calls or events skip
        /// rebuilding the dictionaries.
        /// </summary>
        public static AppTheme appTheme { get; set; }

        public static void ApplyTheme()
        {
            // Any requested theme other than Dark, including Unspecified, gets the light theme.
            if (AppInfo.RequestedTheme.Equals(AppTheme.Dark))
            {
                if (appTheme.Equals(AppTheme.Dark)) return;
                appTheme = AppTheme.Dark;
                // Swapped inside App.xaml's dictionary, so its styles stay in force.
                Current.Resources.MergedDictionaries.Clear();
                Current.Resources.MergedDictionaries.Add(new ResourceDictionaries.DarkTheme());
            }
            else
            {
                if (appTheme.Equals(AppTheme.Light)) return;
                appTheme = AppTheme.Light;
                Current.Resources.MergedDictionaries.Clear();
                Current.Resources.MergedDictionaries.Add(new ResourceDictionaries.LightTheme());
            }
        }

        /// <summary>
        /// -1 means not yet known; the setters ignore zero or negative values, so a bad measurement
        /// never overwrites a good one.
        /// </summary>
        private static int screenHeight = -1;
        private static int screenWidth = -1;

        public static int ScreenHeight { get => screenHeight; set { if (value > 0) { screenHeight = value; } } }
        public static int ScreenWidth { get => screenWidth; set { if (value > 0) { screenWidth = value; } } }

        public App()
        {
            Xamarin.Forms.Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;

            InitializeComponent();
            // A new App has App.xaml's dictionary alone, so it loads the theme whatever the last one was.
            appTheme = AppTheme.Unspecified;
            ApplyTheme();
            Toolkit.Toolkit.Init();
            if (DesignMode.IsDesignModeEnabled == false)
            {
                GalterenApplication.LoadUser();
                MobileDeviceInfo.LoadDeviceInfo();

                GalterenApplication.MainApp = this;
                MainPage = new NavigationPage(new LoginPage(LoginViewModel.login_mode));
            }
        }

        private void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            ApplyTheme();
        }

        protected override void OnStart()
        {
            GalterenApplication.LoadUser();
            GalterenApplication.LoadAllButUser();
            GalterenApplication.LoadIncompleteVisit();
        }

        protected override void OnSleep()
        {
            // Only non-user data is saved here, while the user is loaded both in the constructor
            // and in OnStart.
            GalterenApplication.SaveAllButUser();
        }

        protected override void OnResume()
        {
        }

        internal void Lock()
        {
            // Pushed modally over the current stack, so the pages beneath stay in place.
            MainPage.Navigation.PushModalAsync(new LoginPage(LoginViewModel.lock_mode));
        }
    }
}
