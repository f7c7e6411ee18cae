/*
 * Binds the comment page's fields straight to the visit's Comment and CarePlanComment. Nothing is
 * saved until the back button, which stores the incomplete visit before leaving.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Utility;
using Galteren.Model;

namespace Galteren.ViewModel
{
    public class CommentViewModel : ViewModelBase<CommentPage>
    {
        private Visit currentVisit;

        public bool CommentVisible { get; set; }

        /// <summary>
        /// used to manage enabled states of the general comments input fields
        /// </summary>
        public bool NotCommentVisible
        {
            get { return !CommentVisible; }
        }

        /// <summary>
        /// Reads and writes go straight to the visit, so edits live on the shared Visit object
        /// until it is saved.
        /// </summary>
        public string CommentText
        {
            set
            {
                currentVisit.Comment = value;
            }
            get
            {
                return currentVisit.Comment;
            }
        }

        /// <summary>
        /// Care Plan comment
        /// </summary>
        public string CarePlanComment
        {
            set
            {
                currentVisit.CarePlanComment = value;
            }
            get
            {
                return currentVisit.CarePlanComment;
            }
        }

        #region Commands

        public ICommand HelpCommand
        {
            get
            {
                return new ExclusiveCommand(OnHelpClicked);
            }
        }

        #endregion

        public CommentViewModel(CommentPage page, Visit v)
        {
            currentVisit = v;
            ViewPage = page;

            // A visit whose Guid is an empty string gets CommentVisible false. It is set only
            // here, and its setter raises no change notification.
            CommentVisible = !currentVisit.Guid.Equals("");
        }

        public async void OnBackButtonPressed()
        {
            // Might have to update the visit properties, let's save it
            GalterenApplication.SaveIncompleteVisit();
            await NavigationHelper.Pop();
        }

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(HelpStrings.CommentHelp, "CommentHelp", "Help"));
        }
    }
}
