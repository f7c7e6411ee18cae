/*
 * Drives the sign-in page in one of two modes, chosen by a Type token at construction. OnAppearing
 * fills the server fields from the saved user, clears the password, sets what is visible for the
 * mode and then checks location access. In login mode, the login command validates the input, logs
 * in, refreshes the schedule, turns on the shared Lock and pushes the schedule page. In lock mode,
 * it compares the typed password with the saved user's and pops the modal lock screen.
 * Lock.IsEnabled is static state that both paths and OnAppearing set.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.PelneLio;
using Galteren.Utility;
using Xamarin.Essentials;

namespace Galteren.ViewModel
{
    /// <summary>
    /// Signs the user in (login mode) or unlocks the app after inactivity (lock mode).
    /// </summary>
    public class LoginViewModel : ViewModelBase<LoginPage>
    {
        /// <summary>
        /// Empty nested classes used only for their Type, which serves as the mode token.
        /// </summary>
        class LoginMode { }
        class LockMode { }

        /// <summary>
        /// Callers pass one of these; every check below tests only for lock_mode, so any other Type
        /// behaves as login mode.
        /// </summary>
        public static readonly Type login_mode = typeof(LoginMode);
        public static readonly Type lock_mode = typeof(LockMode);

        private readonly Type mode;

        #region Properties

        bool errorVis;
        public bool ErrorVis
        {
            get => errorVis;
            set
            {
                errorVis = value;
                OnPropertyChanged(nameof(ErrorVis));
            }
        }

        string errorText = "";

        public string ErrorText
        {
            get => errorText;
            set
            {
                errorText = value;
                OnPropertyChanged(nameof(ErrorText));
                // ErrorVis follows ErrorText: empty hides the error and any other text shows it;
                // setting null throws at Equals, so callers must pass a string.
                ErrorVis = !errorText.Equals("");
            }
        }

        bool configVis;
        public bool ConfigVis
        {
            get => configVis;
            set
            {
                configVis = value;
                OnPropertyChanged(nameof(ConfigVis));
            }
        }

        string ip;
        public string IP
        {
            get => ip;
            set
            {
                ip = value;
                OnPropertyChanged(nameof(IP));
            }
        }

        string port;
        public string Port
        {
            get => port;
            set
            {
                port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        string username;
        public string Username
        {
            get => username;
            set
            {
                username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        string password;
        public string Password
        {
            get => password;
            set
            {
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        bool notLocked = true;
        public bool NotLocked
        {
            get => notLocked;
            set
            {
                notLocked = value;
                OnPropertyChanged(nameof(NotLocked));
            }
        }

        string locationString = "";
        public string LocationString
        {
            get => locationString;
            set
            {
                locationString = value;
                OnPropertyChanged(nameof(LocationString));
            }
        }

        // Starts true so the location warning stays hidden until the check has run.
        bool locationServicesDetected = true;
        public bool LocationServicesDetected
        {
            get => locationServicesDetected;
            set
            {
                locationServicesDetected = value;
                OnPropertyChanged(nameof(LocationServicesDetected));
            }
        }

        #endregion

        #region Ctor

        public LoginViewModel(LoginPage page, Type mode)
        {
            ViewPage = page;
            this.mode = mode;
        }

        #endregion

        #region Page events

        public async void OnAppearing()
        {
            // Filled once, so what was typed survives a visit to the Help or Privacy Policy page.
            var user = GalterenApplication.GlobalModel.User;
            // ?? fills only null fields, so a field the user emptied to "" stays empty instead of
            // going back to the saved value.
            IP = IP ?? user.Ip;
            Port = Port ?? user.Port;
            Username = Username ?? user.Username;
            // The password is cleared on every appearance, including a return from the Help page,
            // so it must be typed again.
            Password = string.Empty;
            if (mode == lock_mode)
            {
                NotLocked = false;
                ConfigVis = false;
            }
            else
            {
                // Back on the sign-in page, the lock stays off until the next sign-in.
                Lock.IsEnabled = false;
                NotLocked = true;
                // The network settings open by themselves when either the IP or the port is
                // missing, for example when no server has been saved.
                ConfigVis = string.IsNullOrEmpty(IP) || string.IsNullOrEmpty(Port);
            }

            // Runs after the fields are set; LocationString is empty whenever location services
            // were detected.
            LocationServicesDetected = await DetectLocationServices();
            LocationString = LocationServicesDetected ? "" :
                "Location Services are not available. Visits cannot be performed without Location Services.";
        }

        public void OnDisappearing()
        {
            Password = string.Empty;
        }

        /// <summary>
        /// The lock screen consumes the back press; the login screen lets it through.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            return mode == lock_mode;
        }

        private async Task<bool> DetectLocationServices()
        {
            try
            {
                // The permission is only checked here, never requested; any status but Granted
                // counts as unavailable, and a granted permission still needs an actual location
                // fix.
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (status != PermissionStatus.Granted)
                    return false;
                return await Geolocation.GetLocationAsync() != null;
            }
            catch (Exception ex)
            {
                // Any exception during the check or the fix is logged and treated as no location
                // services.
                AppDebug.LogException(ex);
                return false;
            }
        }

        #endregion

        #region Button commands

        /// <summary>
        /// The expression body builds a new ExclusiveCommand each time the binding reads the
        /// property.
        /// </summary>
        public ICommand ConfigurationCommand => new ExclusiveCommand(OnConfigurationClicked);

        private void OnConfigurationClicked()
        {
            // The lock screen keeps the network settings hidden.
            if (mode == lock_mode) return;
            ConfigVis = !ConfigVis;
        }

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        private async Task OnHelpClicked()
        {
            await Show(new HelpPage(HelpStrings.LoginHelp, "LoginHelp", "Help"));
        }

        public ICommand PolicyCommand => new ExclusiveCommand(OnPolicyClicked);

        private async Task OnPolicyClicked()
        {
            await Show(new HelpPage(HelpStrings.PrivacyPolicy, "PrivacyPolicy", "Privacy Policy"));
        }

        /// <summary>
        /// The lock screen is modal, so its pages open above it; the sign-in page pushes them.
        /// </summary>
        private Task Show(Xamarin.Forms.Page page) =>
            mode == lock_mode ? ViewPage.Navigation.PushModalAsync(page) : NavigationHelper.Push(page);

        public ICommand LoginCommand => new ExclusiveCommand(OnLoginClicked);

        private async Task OnLoginClicked()
        {
            if (mode == lock_mode)
                await Unlock();
            else
                await SignIn();
        }

        private async Task SignIn()
        {
            // Validate returns "" when all four fields pass; any other text is shown and stops
            // sign-in before the network is used.
            ErrorText = GalterenUser.Validate(IP, Port, Username, Password);
            if (!ErrorText.Equals(""))
                return;
            if (!NetworkValidation.NetworkSeemsAvailable())
            {
                ErrorText = "No network connection";
                return;
            }

            ProgressDialogue.Show("Signing In", "Please wait...");
            try
            {
                // The LoginResponse is not inspected; only an exception from Login or
                // RefreshSchedule ends the sequence, landing in the catch below.
                await Network.Login(IP, Port, Username, Password);
                // Sends the completed visits kept on the phone and replaces the model with the
                // reply; that updates the user with the reply's name and saves it.
                await Network.RefreshSchedule(IP, Port, Username, Password);

                // The lock is switched on only after both calls succeed, so a failed sign-in
                // leaves it off as OnAppearing set it.
                Lock.IsEnabled = true;
                Lock.Touch();

                ProgressDialogue.Dismiss();
                // Reads the model after RefreshSchedule has replaced it, so the page shows the
                // refreshed schedule.
                var schedulePage = new SchedulePage(GalterenApplication.GlobalModel.Scheduled);
                schedulePage.SetTitle(GalterenApplication.GlobalModel.User.Name);
                await NavigationHelper.Push(schedulePage);
            }
            catch (Exception ex)
            {
                // The catch also covers the push, so the dialog is dismissed and the error shown
                // whichever step failed.
                ProgressDialogue.Dismiss();
                AppDebug.LogException(ex);
                ErrorText = ex.Message;
            }
        }

        private async Task Unlock()
        {
            // Compared with the password held in the global model using ordinal, case-sensitive
            // equality; a null entry never matches.
            if (Password != null && Password.Equals(GalterenApplication.GlobalModel.User.Password))
            {
                ErrorText = string.Empty;
                Lock.IsEnabled = true;
                Lock.Touch();
                // The modal lock screen is removed only after the lock has been switched on and
                // touched.
                await ViewPage.Navigation.PopModalAsync();
            }
            else
            {
                ErrorText = "Incorrect password";
            }
        }

        #endregion
    }
}
