/*
 * Backs the page that offers response phrases for one task. The constructor takes the task's
 * Description as the Question and keeps the given list as it is. Leaving by the back button writes
 * the checked phrases into the task's ReasonNotDone, sends the changed task over MessagingCenter
 * as "TaskResponseChanged", and then pops the page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.Model.DataEntities;
using Galteren.Utility;
using Xamarin.Forms;

namespace Galteren.ViewModel
{
    /// <summary>
    /// Offers the agency's response phrases for a task; the checked ones are added to the task's
    /// reason when leaving the page.
    /// </summary>
    public class TaskResponsesViewModel : ViewModelBase<TaskResponsesPage>
    {
        private readonly GalterenTask currentTask;

        public string Question { get; private set; }

        public IList<CheckedResponse> Responses { get; private set; }

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);

        public TaskResponsesViewModel(TaskResponsesPage page, GalterenTask task, IList<CheckedResponse> responses)
        {
            ViewPage = page;
            currentTask = task;
            Question = task.Description;
            Responses = responses;
        }

        public async void OnBackButtonPressed()
        {
            // The checked phrases follow any text already in the reason.
            var parts = new List<string>();
            // A null reason counts as empty and outer blanks are trimmed. For example, " Refused "
            // with "Asleep" and "Not home" checked becomes "Refused, Asleep, Not home". With no
            // reason and nothing checked, the result is an empty string.
            var reason = (currentTask.ReasonNotDone ?? "").Trim();
            if (reason.Length > 0)
                parts.Add(reason);
            parts.AddRange(Responses.Where(r => r.IsChecked).Select(r => r.Description));
            currentTask.ReasonNotDone = string.Join(", ", parts);

            MessagingCenter.Send<TaskResponsesViewModel, GalterenTask>(this, "TaskResponseChanged", currentTask);
            await NavigationHelper.Pop();
        }

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.TaskResponsesHelp, "TaskResponsesHelp", "Help"));
        }
    }
}
