/*
 * Lists the stored reasons of one ReasonType for a visit. OnAppearing rebuilds the list from the
 * visit each time the page shows, so changes made on other pages appear on return. It also raises
 * the empty-state flag and keeps the page in portrait.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.PelneLio;
using Galteren.Utility;

namespace Galteren.ViewModel
{
    public class ReasonsViewModel : ViewModelBase<ReasonsPage>
    {
        #region Properties

        public ObservableRangeCollection<QuestionAnswer> Reasons
        {
            get => reasons;
            set
            {
                reasons = value;
                OnPropertyChanged(nameof(Reasons));
            }
        }

        bool noReasons;

        public bool NoReasons
        {
            get => noReasons;
            set
            {
                // The equality guard stops a repeated value from raising a redundant notification.
                if (noReasons == value) return;
                noReasons = value;
                OnPropertyChanged(nameof(NoReasons));
            }
        }

        ObservableRangeCollection<QuestionAnswer> reasons = new ObservableRangeCollection<QuestionAnswer>();

        #endregion

        #region Ctor
        readonly Visit currentVisit;
        readonly Visit.ReasonType ReasonType;

        public ReasonsViewModel(ReasonsPage page, Visit v, Visit.ReasonType reasonType)
        {
            ViewPage = page;
            currentVisit = v;
            ReasonType = reasonType;
        }
        #endregion

        #region OnAppearing
        public void OnAppearing()
        {
            // A new collection is assigned rather than refilled, and the Reasons setter notifies
            // the binding of the new instance.
            Reasons = new ObservableRangeCollection<QuestionAnswer>(currentVisit.GetReasons(ReasonType));
            // Reads the field just replaced by the setter, so the count belongs to the fresh list.
            NoReasons = reasons.Count.Equals(0);
            Orientatinator.EnsureNaturalRotation(Orientation.Portrait);
        }
        #endregion

        #region Command

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);
        #endregion

        #region Help methods

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.ReasonsHelp, "ReasonsHelp", "Help"));
        }

        #endregion

    }
}
