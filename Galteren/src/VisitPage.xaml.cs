/*
 * Shows one visit's task list. The page builds a VisitViewModel from the given Visit and binds to
 * it, and outside design mode it forwards appear, disappear and back-button events to that model.
 * Row checkboxes register themselves in a set as they appear. Each checkbox is re-synced from its
 * bound GalterenTask when it appears and again every time the page appears. A keyed bounce
 * animation on the arrive button is started on request and stopped when the page disappears.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galteren.Utility;
using System.Threading.Tasks;
using Galteren.ViewModel;
using Galteren.DataEntities;
using Galteren.DependencyFacades;

namespace Galteren
{
    public partial class VisitPage : InactivitySensitiveContentPage
	{
        ViewModel.VisitViewModel viewModel;
        /// <summary>
        /// Shared key, so that Stop in DeanimateArrive targets the same animation that Bounce
        /// started in AnimateArrive.
        /// </summary>
        const string anim = "SHL";

        /// <summary>
        /// Holds every checkbox passed to OnCheckboxAppear. Because it is a set, a checkbox that
        /// appears more than once is stored once.
        /// </summary>
        public ISet<CustomCheckbox> ccbs = new HashSet<CustomCheckbox>();

        public VisitPage ()
		{
			InitializeComponent ();
            if (!DesignMode.IsDesignModeEnabled)
            {
                ToolbarBackButton.OverrideOnBack(this, null, false);
            }
        }

        public VisitPage(Visit v)
        {
            InitializeComponent();
            ToolbarBackButton.OverrideOnBack(this, null, false);
            viewModel = new VisitViewModel(this, v, null);
            BindingContext = viewModel;
            // Header, item and footer templates are built in code after BindingContext is set.
            listview.HeaderTemplate = CreateTasksHeaderTemplate();
            listview.ItemTemplate = CreateTaskItemTemplate();
            listview.FooterTemplate = CreatePlaceholderTemplate();
        }

        public void AnimateArrive()
        {
            // The accent border is applied only when Bounce returns true.
            if(Animate.Bounce(arrive, anim))
            {
                arrive.BorderColor = Color.Accent;
                arrive.BorderWidth = 2;
            }
        }
        public void DeanimateArrive()
        {
            // Scale and border are reset only when Stop returns true.
            if (Animate.Stop(arrive, anim))
            {
                arrive.Scale = 1;
                arrive.BorderColor = Color.Black;
                arrive.BorderWidth = 1;
            }
        }
        
        /// <summary>
        /// A row's checkbox may get its GalterenTask binding before it appears, so its state is synced
        /// here as each one is shown.
        /// </summary>
        public void OnCheckboxAppear(object sender, EventArgs e)
        {
            CustomCheckbox ccb = (CustomCheckbox)sender;
            ccbs.Add(ccb);
            UpdateCheckboxToReflectTask(ccb);
        }
        
        public void UpdateCheckboxes()
        {
            foreach(CustomCheckbox ccb in ccbs)
            {
                UpdateCheckboxToReflectTask(ccb);
            }
        }

        private void UpdateCheckboxToReflectTask(CustomCheckbox ccb)
        {
            if(ccb == null)
            {
                return;
            }
            // A checkbox whose context is not a GalterenTask is logged and left unchanged.
            GalterenTask task = ccb.BindingContext as GalterenTask;
            
            if(task == null)
            {
                AppDebug.Log("Task is null on CustomCheckBox");
                return;
            }

            // Example: if IsDone is true and LeftNotDone is false, "Yes" boxes become selected and
            // "No" boxes are cleared. A "+" box is left as it is. If neither flag is set, every
            // box is cleared, including "+".
            if(task.IsDone || task.LeftNotDone)
            { // yes or no
                switch(ccb.Text)
                {
                    case "+":
                        break;
                    case "Yes":
                    case "Yes*":
                        ccb.IsSelected = task.IsDone;
                        break;
                    case "No":
                    case "No*":
                        ccb.IsSelected = task.LeftNotDone;
                        break;
                    default:
                        // this happens occasionally idk why, give user idea that things aren't complete
                        AppDebug.Log("Text not yes or no on customcheckbox");
                        ccb.IsSelected = false;
                        break;
                }
            }
            else
            {
                ccb.IsSelected = false;
            }
        }

        /// <summary>
        /// Button padding is applied only on the first appearance.
        /// </summary>
        bool FirstAppear = true;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if(FirstAppear && !DesignMode.IsDesignModeEnabled)
            {
                PlatformScaling.PadButtonWidth(addr);
                PlatformScaling.PadButtonWidth(phone);
                FirstAppear = false;
            }
            if(!DesignMode.IsDesignModeEnabled){
                viewModel.OnAppearing();
            }
            // Re-syncs every registered checkbox so that task changes made while the page was
            // hidden are shown.
            UpdateCheckboxes();
            FixOrientation(Orientation.Portrait);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DeanimateArrive();
            if (!DesignMode.IsDesignModeEnabled)
            {
                viewModel.OnDisappearing();
            }
        }

        protected override bool OnBackButtonPressed()
        {   
            if(!DesignMode.IsDesignModeEnabled) {
                viewModel.OnBackButtonPressed();
            }
            // Returning true tells Xamarin.Forms the back press is handled, so the page is not
            // popped automatically.
            return true;
        }

        protected void OnItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
        }
    }
}
