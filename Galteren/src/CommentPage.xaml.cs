/*
 * Shows a visit's comment through a CommentViewModel bound as the page's data. It can put focus on
 * the comment editor each time the page appears, and it hands both the toolbar back button and the
 * hardware back button over to the view model.
 */
using System;
using Galteren.ViewModel;

using Xamarin.Forms;

namespace Galteren
{
    public partial class CommentPage : InactivitySensitiveContentPage
    {
        CommentViewModel viewModel;

        bool PutFocusOnComment { get; set; }

        public CommentPage()
        {
            InitializeComponent();
        }

        public CommentPage(DataEntities.Visit v, bool putFocusOnComment = false)
        {
            InitializeComponent();
            BindingContext = viewModel = new CommentViewModel(this, v);
            PutFocusOnComment = putFocusOnComment;

            string backButtonText = v.Guid.Equals("") ? "Exit" : "Save and Exit";

            // The toolbar back button gets the label chosen above.
            DependencyFacades.ToolbarBackButton.OverrideOnBack(this, backButtonText, true);

        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (PutFocusOnComment)
            {
                editor.Focus();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();


            viewModel.OnBackButtonPressed();

            // Returning true marks the back press as handled, so the page does not navigate back
            // by default.
            return true;
        }

    }
}
