/*
 * Shows a task's checked responses in portrait, bound to a view model built from the task and its
 * response list. Portrait is fixed when the page is built and again each time it appears, and the
 * hardware back button is handed to the view model.
 */
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.Model.DataEntities;
using Galteren.ViewModel;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskResponsesPage : InactivitySensitiveContentPage
    {
        //MEMBERS--------------------------------------------------
        private TaskResponsesViewModel viewModel;

        //CONSTRUCTOR----------------------------------------------
        public TaskResponsesPage(GalterenTask task, IList<CheckedResponse> responses)
        {
            InactivitySensitiveContentPage.FixOrientation(Orientation.Portrait);

            InitializeComponent();

            ToolbarBackButton.OverrideOnBack(this, "Exit", true);

            viewModel = new TaskResponsesViewModel(this, task, responses);
            BindingContext = viewModel;
        }

        //METHODS--------------------------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Re-applied on every appearance, so portrait holds again when the page returns to
            // view.
            InactivitySensitiveContentPage.FixOrientation(Orientation.Portrait);
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            viewModel.OnBackButtonPressed();

            // Returning true marks the back press as handled, so Xamarin.Forms does not pop the
            // page itself.
            return true;
        }
    }
}
