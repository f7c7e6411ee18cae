/*
 * Help-page view model that opens the debug page, only in debug builds, and e-mails the
 * application log.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.Utility;
using Galteren.DependencyFacades;

namespace Galteren.ViewModel
{
    /// <summary>
    /// View model for help pages; its commands open the debug page and e-mail the log.
    /// </summary>
    public class HelpViewModel : ViewModelBase<HelpPage>
    {
        /// <summary>
        /// Shows the debug menu only when BuildType.IsDebug is true, the same check that enables
        /// DebugMenuCommand.
        /// </summary>
        public bool DebugVisible => BuildType.IsDebug;

        #region Commands

        public ICommand DebugMenuCommand
        {
            get
            {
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
        /// Passes the subject "GALTEREN Debug Log" and an empty second argument to
        /// AppDebug.EmailLog.
        /// </summary>
        private Task SendLog() => AppDebug.EmailLog("GALTEREN Debug Log", "");
    }
}
