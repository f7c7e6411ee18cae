/*
 * Edits the free-text reason attached to a visit task or to one of three signature check
 * questions, and writes it back to the visit. The constructor builds the prompt text and loads any
 * existing answer. It then subscribes to "TaskResponseChanged", so a response picked on
 * TaskResponsesPage replaces Answer. The Question text decides where the answer is stored: the
 * three signature questions go to matching Visit reason properties, and any other question goes to
 * the visit task with the same Description. The answer is written back and the incomplete visit
 * saved before the response picker opens and when the user leaves with back, which also ends the
 * subscription.
 */
using System.Collections.Generic;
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
    public class QuestionAnswerViewModel : ViewModelBase<QuestionAnswerPage>
    {
        #region Properties

        string _PrefixToQuestion = "Please provide a reason why";

        public string PrefixToQuestion
        {
            get => _PrefixToQuestion;
            set
            {
                _PrefixToQuestion = value;
                OnPropertyChanged(nameof(PrefixToQuestion));
            }
        }

        string _Question = "";

        public string Question
        {
            get => _Question;
            set
            {
                _Question = value;
                OnPropertyChanged(nameof(Question));
            }
        }

        string _SuffixToQuestion = "";

        public string SuffixToQuestion
        {
            get => _SuffixToQuestion;
            set
            {
                _SuffixToQuestion = value;
                OnPropertyChanged(nameof(SuffixToQuestion));
            }
        }

        string _Answer = "";

        public string Answer
        {
            get => _Answer;
            set
            {
                _Answer = value;
                OnPropertyChanged(nameof(Answer));
                ((Command)ClearReasonCommand).ChangeCanExecute();
            }//set
        }

        /// <summary>
        /// Each read builds a new ExclusiveCommand, so its can-execute result reflects
        /// CanSelectResponse at the moment of binding.
        /// </summary>
        public ICommand SelectResponseCommand 
            => new ExclusiveCommand( 
                async () => await SelectResponse(), 
                () => CanSelectResponse);

        /// <summary>
        /// The checks run in order, and the first list with entries for the task's state enables
        /// the button. For example, a task with IsDone and three PosResponses returns true at the
        /// first test. A task with a blank Code falls through to SignResponses, the only list here
        /// that is null-checked.
        /// </summary>
        public bool CanSelectResponse
        {
            get
            {
                if (galterenTask.IsDone && GalterenApplication.GlobalModel.PosResponses.Count > 0)
                    return true;
                if (galterenTask.LeftNotDone && GalterenApplication.GlobalModel.NegResponses.Count > 0)
                    return true;
                if (string.IsNullOrWhiteSpace(galterenTask.Code) && GalterenApplication.GlobalModel.SignResponses != null && GalterenApplication.GlobalModel.SignResponses.Count > 0)
                    return true;
                return false;
            }
        }

        private async Task SelectResponse()
        {
            IList<CheckedResponse> responseList = null;

            // The choice of list mirrors CanSelectResponse: a blank Code uses SignResponses,
            // otherwise IsDone picks the positive list and anything else the negative list.
            if (string.IsNullOrWhiteSpace(galterenTask.Code))
            {
                responseList = GenerateTaskResponses(GalterenApplication.GlobalModel.SignResponses);
            }
            else
            {
                responseList = galterenTask.IsDone
                    ? GenerateTaskResponses(GalterenApplication.GlobalModel.PosResponses)
                    : GenerateTaskResponses(GalterenApplication.GlobalModel.NegResponses);
            }

            foreach (var response in responseList)
            {
                response.IsChecked = false;
            }

            // The typed answer is stored and the visit saved before navigating, so the picker page
            // starts from the current reason.
            UpdateVisitWithAnswer();
            GalterenApplication.SaveIncompleteVisit();
            await NavigationHelper.Push(new TaskResponsesPage(galterenTask, responseList));
        }

        List<CheckedResponse> GenerateTaskResponses(List<string> responses)
        {
            // Each response string becomes an unchecked CheckedResponse, in the same order as the
            // source list.
            List<CheckedResponse> checkedResponses = new List<CheckedResponse>(responses.Count);
            foreach (var response in responses)
            {
                checkedResponses.Add(new CheckedResponse(false, response));
            }
            return checkedResponses;
        }

        ICommand _ClearReasonCommand;

        public ICommand ClearReasonCommand =>
            _ClearReasonCommand ?? (_ClearReasonCommand =
                new Command(OnClear, () => CanClear));

        /// <summary>
        /// Enabled only when the answer has at least one character, so a lone space still counts.
        /// </summary>
        public bool CanClear => Answer.Length > 0;

        void OnClear() { Answer = ""; }

        public ICommand HelpCommand =>
            new ExclusiveCommand(OnHelpClicked);

        #endregion

        readonly Visit currentVisit;
        GalterenTask galterenTask;

        public QuestionAnswerViewModel(QuestionAnswerPage page, Visit v, string question, GalterenTask task)
        {
            currentVisit = v;
            ViewPage = page;
            Question = question;
            galterenTask = task;
            // The prefix and suffix are computed before galterenTask is replaced by the placeholder,
            // so a null task gives the "reason why" prefix.
            PrefixToQuestion = GetPrefixBasedOnTask(galterenTask);
            // For an ordinary question with a null task, GetSuffixBasedOnQuestion reads
            // galterenTask.LeftNotDone while galterenTask is still null.
            SuffixToQuestion = GetSuffixBasedOnQuestion(question);

            // An existing task supplies its own stored reason. Without a task, a placeholder task
            // takes the question as its description and the reason already saved on the visit for
            // that signature question.
            if (task != null)
            {
                Answer = task.ReasonNotDone;
            }
            else
            {
                galterenTask = GalterenTask.EmptyTask;
                galterenTask.Description = question;
                galterenTask.ReasonNotDone = GetSignatureReasonNotDone(Question);
            }
            // Ties the answer to choices made on TaskResponsesPage; only OnBackButtonPressed
            // removes this subscription.
            MessagingCenter.Subscribe<TaskResponsesViewModel, GalterenTask>(this, "TaskResponseChanged", OnTaskResponseChanged);
        }

        /// <summary>
        /// Returns the visit's stored reason for one of the three signature questions, matched on
        /// the Question property, and an empty string for any other text.
        /// </summary>
        string GetSignatureReasonNotDone(string question)
        {
            string retVal = string.Empty;
            switch (Question) {
                case "Patient is willing and able to provide signature":
                    retVal = currentVisit.PatientIsWillingAndAbleToProvideSignatureReason;
                    break;
                case "Patient agrees with service provided":
                    retVal = currentVisit.PatientAgreesWithServiceReason;
                    break;
                case "Patient agrees with time of service":
                    retVal = currentVisit.PatientAgreesWithTimeOfServiceReason;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Shows the picked response as the answer and writes it straight into the visit.
        /// </summary>
        void OnTaskResponseChanged(TaskResponsesViewModel sender, GalterenTask task)
        {
            Answer = task.ReasonNotDone;
            UpdateVisitWithAnswer();
        }

        string GetPrefixBasedOnTask(GalterenTask task)
        {
            // With a null task or a task left not done the prompt asks why; a task that was not
            // left not done asks for additional information instead.
            string retVal = "Please provide a reason why";
            if (task != null && !task.LeftNotDone)
                retVal = "Please provide any additional information for task";

            return retVal;
        }

        string GetSuffixBasedOnQuestion(string question)
        {
            // The three signature questions give "was not checked"; a task left not done gives
            // "was not done"; any other question gets no suffix.
            string retVal = "";
            if (question.Equals("Patient agrees with service provided") ||
                question.Equals("Patient agrees with time of service") ||
                question.Equals("Patient is willing and able to provide signature"))
                retVal = "was not checked";
            else if (galterenTask.LeftNotDone)
                retVal = "was not done";

            return retVal;
        }

        void UpdateVisitWithAnswer()
        {
            // Trims the backing field directly, so no PropertyChanged is raised and the displayed
            // text is not updated here. The trimmed value is what gets stored below.
            _Answer = _Answer.Trim();

            switch (Question)
            {
                case "Patient is willing and able to provide signature":
                    currentVisit.PatientIsWillingAndAbleToProvideSignatureReason = Answer;
                    // The placeholder task also keeps the reason, so TaskResponsesPage sees it
                    // when opened from a signature question.
                    galterenTask.ReasonNotDone = Answer;
                    break;
                case "Patient agrees with service provided":
                    currentVisit.PatientAgreesWithServiceReason = Answer;
                    galterenTask.ReasonNotDone = Answer;
                    break;
                case "Patient agrees with time of service":
                    currentVisit.PatientAgreesWithTimeOfServiceReason = Answer;
                    galterenTask.ReasonNotDone = Answer;
                    break;
                default:
                    UpdateTaskResponse(Question, Answer);
                    break;
            }
        }

        void UpdateTaskResponse(string taskDescription, string response)
        {
            // Matches the task by exact Description text, so the question passed to the
            // constructor must equal a task's description. Find returns the first match, so with
            // duplicate descriptions only the first task is updated.
            var t = currentVisit.Tasks.Find(x => x.Description.Equals(taskDescription));
            t.ReasonNotDone = response;

            // After setting ReasonNotDone, the task's display text is refreshed with the done or
            // not-done variant. A task that is neither keeps its text unchanged.
            if (t.IsDone)
            {
                t.UpdateDoneText(response);
            }
            else if (t.LeftNotDone)
            {
                t.UpdateLeftNotDoneText(response);
            }
        }

        public async void OnBackButtonPressed()
        {
            // The order matters: the answer is written and saved, the subscription is dropped, and
            // only then is the page popped.
            UpdateVisitWithAnswer();
            GalterenApplication.SaveIncompleteVisit();
            MessagingCenter.Unsubscribe<TaskResponsesViewModel, GalterenTask>(this, "TaskResponseChanged");
            await NavigationHelper.Pop();
        }

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.QuestionAnswerHelp, "QuestionAnswerHelp", "Help"));
        }

    }
}
