using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.Utility;
using Galteren.DependencyFacades;
using Galteren.DataEntities;

namespace Galteren.ViewModel
{
    /// <summary>
    /// View model for help pages; its commands open the debug page and e-mail the log.
    /// </summary>
    public class HelpViewModel : ViewModelBase<HelpPage>
    {
        public bool DebugVisible => BuildType.IsDebug;

        #region Commands

        public ICommand DebugMenuCommand
        {
            get
            {
                // The debug page can be opened only in debug builds.
                return new ExclusiveCommand(OpenDebugPage, () => { return BuildType.IsDebug; });
            }
        }

        public ICommand SendLogCommand
        {
            get
            {
                return new ExclusiveCommand(SendLog);
            }
        }

        #endregion

        public HelpViewModel(HelpPage helpPage)
        {
            ViewPage = helpPage;
        }

        private async Task OpenDebugPage()
        {
            await NavigationHelper.Push(new DebugPage());
        }

        /// <summary>
        /// E-mails the log as AppDebug.Assert composes it, to the same address.
        /// </summary>
        private async Task SendLog()
        {
            GalterenApplication.GlobalModel.GalterenOptions.TryGetValue("RemoteSiteId", out string remoteSiteName);
            var body = GalterenApplication.GlobalModel.User.Name + " " + remoteSiteName + "\n\n" + MobileDeviceInfo.ConstructMobileDeviceInfo() + "\n" + AppDebug.GetLog();

            await Xamarin.Essentials.Email.ComposeAsync("GALTEREN Debug Log", body, new string[] { "debuglog@vendor.example" });
        }
    }
}
