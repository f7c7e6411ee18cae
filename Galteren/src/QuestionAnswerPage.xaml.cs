/*
 * Shows a Xamarin.Forms page for answering a question about a visit and task, locked to portrait
 * orientation; it binds a QuestionAnswerViewModel and hands back-button handling to it.
 */
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren {
	public partial class QuestionAnswerPage : InactivitySensitiveContentPage {
		private QuestionAnswerViewModel viewModel;

		public QuestionAnswerPage() {
			InitializeComponent();
		}

		public QuestionAnswerPage(Visit v, string question, GalterenTask task) {
			InactivitySensitiveContentPage.FixOrientation(Orientation.Portrait);
			InitializeComponent();
			ToolbarBackButton.OverrideOnBack(this, "Exit", true);
			viewModel = new QuestionAnswerViewModel(this, v, question, task);
			base.BindingContext = viewModel;
		}

		protected override void OnAppearing() {
			base.OnAppearing();
			// Portrait is reapplied each time the page appears, not only at construction.
			InactivitySensitiveContentPage.FixOrientation(Orientation.Portrait);
		}

		protected override bool OnBackButtonPressed() {
			base.OnBackButtonPressed();
			viewModel.OnBackButtonPressed();
			// Returning true marks the back press as handled, so the page is not popped
			// automatically; any navigation is left to the view model.
			return true;
		}
	}
}
