/*
 * Backs the signature page: a signature pad, three yes/no checks stored directly on the visit, and
 * buttons for reasons, questions and a voice signature. SavePointsToVisit reads the pad's points
 * and a PNG image, hands both to the visit and saves the incomplete visit. It runs when a check
 * changes and when the user goes back. Checking a box clears that question's stored reason.
 * Unchecking it opens QuestionAnswerPage for the question without a task. OnAppearing refreshes
 * the asterisk labels after returning from those pages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model;
using Galteren.Utility;
using Xamarin.Forms;

namespace Galteren.ViewModel
{
    public class SignatureViewModel : ViewModelBase<SignaturePage>
    {
        ISignaturePad signature;

        #region Properties

        #region Debug items

        public bool DebugVisible => BuildType.IsDebug;

        /// <summary>
        /// Reports the visit's point compression analysis for the points currently on the pad.
        /// </summary>
        public string DebugText => currentVisit.AnalyzePointCompression(signature.GetPointsArray());

        /// <summary>
        /// Testing core for saving points.
        /// </summary>
        public ICommand DebugCommand
        {
            get
            {
                // Saves first, then raises DebugText so the analysis reflects the saved points.
                return new ExclusiveCommand(async () =>
                {
                    await SavePointsToVisit();
                    OnPropertyChanged(nameof(DebugText));
                });
            }
        }
        #endregion

        #region Patient Must Sign

        public bool PatientMustAgreeForEvv => currentVisit.PatientMustAgreeForEvv;
        #endregion

        #region Voice Signature

        public bool AllowVoiceSignature { get; set; }

        #endregion
        #region CheckBoxes
        #region PatientAgreesWithService

        public bool PatientAgreesWithService
        {
            get => currentVisit.PatientAgreesWithService;
            set
            {
                // Captured before the guard below returns for an unchanged value.
                bool previous = currentVisit.PatientAgreesWithService;

                if (currentVisit.PatientAgreesWithService == value)
                    return;

                currentVisit.PatientAgreesWithService = value;
                if (value)
                {
                    currentVisit.PatientAgreesWithServiceReason = "";
                    UpdateReasonsLabel();
                }
                #pragma warning disable CS4014 // Consider awaiting
                // Not awaited, so the property notification and the question page go ahead while
                // the save runs.
                SavePointsToVisit();
#pragma warning restore CS4014
                OnPropertyChanged(nameof(PatientAgreesWithService));

                if (!value && previous != value)
                {
                    // Passing a null task makes QuestionAnswerViewModel use its placeholder task
                    // and the "was not checked" suffix.
                    OnQuestionClicked(
                        "Patient agrees with service provided",
                        null);
                }
            }
        }

        #endregion

        #region PatientAgreesWithTimeOfService

        public bool PatientAgreesWithTimeOfService
        {
            get => currentVisit.PatientAgreesWithTimeOfService;
            set
            {
                bool previous = currentVisit.PatientAgreesWithTimeOfService;

                if (currentVisit.PatientAgreesWithTimeOfService == value)
                    return;

                currentVisit.PatientAgreesWithTimeOfService = value;
                if (value)
                {
                    currentVisit.PatientAgreesWithTimeOfServiceReason = "";
                    UpdateReasonsLabel();
                }
                #pragma warning disable CS4014 // Consider awaiting
                SavePointsToVisit();
#pragma warning restore CS4014
                OnPropertyChanged(nameof(PatientAgreesWithTimeOfService));

                if (!value && previous != value)
                {
                    OnQuestionClicked(
                        "Patient agrees with time of service",
                        null);
                }
            }
        }
       
        #endregion

        #region PatientIsWillingAndAbleToProvideSignature

        public bool PatientIsWillingAndAbleToProvideSignature
        {
            get => currentVisit.PatientIsWillingAndAbleToProvideSignature;
            set
            {
                bool previous = currentVisit.PatientIsWillingAndAbleToProvideSignature;

                if (currentVisit.PatientIsWillingAndAbleToProvideSignature == value)
                    return;

                currentVisit.PatientIsWillingAndAbleToProvideSignature = value;
                if (value)
                {
                    currentVisit.PatientIsWillingAndAbleToProvideSignatureReason = "";
                    UpdateReasonsLabel();
                }
                // This setter saves the visit directly; the pad is saved only in the unchecked
                // branch below.
                GalterenApplication.SaveIncompleteVisit();
                OnPropertyChanged(nameof(PatientIsWillingAndAbleToProvideSignature));

                if (previous != value && !value)
                {
                    // An unwilling patient's signature is wiped from the pad and the empty pad is
                    // then saved to the visit.
                    signature.Clear();
#pragma warning disable CS4014 // Consider awaiting
                    SavePointsToVisit();
#pragma warning restore CS4014
                    OnQuestionClicked(
                        "Patient is willing and able to provide signature",
                        null);
                }
            }
        }

        #endregion

        #endregion

        #region OnClicked commands

        #region Questions

        ICommand _questionCommand;

        public ICommand QuestionCommand
        {
            // Created once on first read; the binding passes the question text as the parameter.
            get => _questionCommand ?? (_questionCommand = new ExclusiveCommand(
                       (param) => OnQuestionClicked((string)param, null)
                   ));
            protected set => _questionCommand = value;
        }

        #endregion

        #region Reasons

        string _ReasonsButtonLabel = "Reasons";

        public string ReasonsButtonLabel
        {
            get => _ReasonsButtonLabel;
            set
            {
                _ReasonsButtonLabel = value;
                OnPropertyChanged(nameof(ReasonsButtonLabel));
            }
        }

        ICommand _ReasonsCommand;

        public ICommand ReasonsCommand
        {
            get => _ReasonsCommand ?? (_ReasonsCommand = new ExclusiveCommand(OnReasonsClicked));
            protected set => _ReasonsCommand = value;
        }

        private async Task OnReasonsClicked()
        {
            await NavigationHelper.Push(new ReasonsPage(
                currentVisit, Visit.ReasonType.EvvItems));
        }

        private async Task OnQuestionClicked(string question, GalterenTask task)
        {
            await NavigationHelper.Push(new QuestionAnswerPage(
                currentVisit, question, task));
        }
        #endregion

        #region Voice Call

        string _VoiceButtonLabel = "Voice Signature";

        public string VoiceButtonLabel
        {
            get => _VoiceButtonLabel;
            set
            {
                _VoiceButtonLabel = value;
                OnPropertyChanged(nameof(VoiceButtonLabel));
            }
        }

        public void UpdateVoiceLabel()
        {
            // The asterisk marks that a voice recording is already stored on the visit.
            VoiceButtonLabel = currentVisit.VoiceSignatureBytes.Length > 0
                ? "*Voice Signature*"
                : "Voice Signature";
        }

        ICommand _VoiceCommand;

        public ICommand VoiceCommand
        {
            get => _VoiceCommand ?? (_VoiceCommand = new ExclusiveCommand(
                       (param) => OnVoiceClicked((string)param),
                       (param) => CanVoice 
                   ));
            protected set => _VoiceCommand = value;
        }

        /// <summary>
        /// Voice signature is enabled when the visit requires patient agreement or the option
        /// allows it.
        /// </summary>
        public bool CanVoice => currentVisit.PatientMustAgreeForEvv || AllowVoiceSignature;
        
        private async Task OnVoiceClicked(string question)
        {
            await NavigationHelper.Push(new AudioRecordingPage(
                currentVisit));
        }
        #endregion

        public ICommand HelpCommand => new ExclusiveCommand(OnHelpClicked);
        #endregion
        #endregion

        Visit currentVisit;

        public SignatureViewModel(SignaturePage page, Visit visit)
        {
            signature = page.Signature;
            ViewPage = page;
            currentVisit = visit;
            InitFromOptions(GalterenApplication.GlobalModel.GalterenOptions);

        }

        private void InitFromOptions(Dictionary<string, string> galterenOptions)
        {
            // When the key is missing, optVal stays null and the default "false" is used.
            // bool.Parse accepts "true" or "false" in any letter case and throws FormatException
            // for any other text.
            galterenOptions.TryGetValue("GalterenAllowVoiceSignature", out string optVal);
            //return default of false if option was not found
            AllowVoiceSignature = bool.Parse(optVal ?? "false");
            
        }

        public void LoadPointsFromVisit()
        {
            // Restores the points stored on the visit onto the pad.
            signature.LoadPoints(currentVisit.PointsForSignature);
        }

        public async Task SavePointsToVisit()
        {
            Point[] Points = signature.GetPointsArray();
            // The image is taken from the pad at save time, so it matches the points read just
            // before.
            var ImageBytes = await signature.GetBytes(SignaturePad.Forms.SignatureImageFormat.Png);
            currentVisit.UpdateSignature(Points, ImageBytes);
            GalterenApplication.SaveIncompleteVisit();
        }

        #region Back Button

        /// <summary>
        ///  Saves the points first, and then saves the visit object.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            // Points are saved before leaving so the visit holds the final signature.
            await SavePointsToVisit();
            await NavigationHelper.Pop();
        }

        #endregion

        #region Help Button

        private async Task OnHelpClicked()
        {
            await NavigationHelper.Push(new HelpPage(
                HelpStrings.SignatureHelp, "SignatureHelp", "Help"));
        }
        #endregion

        public void UpdateReasonsLabel()
        {
            var reasons = currentVisit.GetReasons(Visit.ReasonType.EvvItems);
            // The asterisk marks that the visit has at least one EVV reason.
            ReasonsButtonLabel = reasons.Count > 0
                ? "*Reasons*"
                : "Reasons";
        }

        /// <summary>
        /// Both labels are refreshed on return, since the reasons and voice pages can change what
        /// they show.
        /// </summary>
        public void OnAppearing()
        {
            UpdateReasonsLabel();
            UpdateVoiceLabel();
        }
    }

}
