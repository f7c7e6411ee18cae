using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.Utility;
using Galteren.DependencyFacades;

namespace Galteren.ViewModel
{
    /// <summary>
    /// View model for help pages; its only command opens the debug page.
    /// </summary>
    public class HelpViewModel : ViewModelBase<HelpPage>
    {
        #region Commands

        public ICommand DebugMenuCommand
        {
            get
            {
                // The debug page can be opened only in debug builds.
                return new ExclusiveCommand(OpenDebugPage, () => { return BuildType.IsDebug; });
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
    }
}
