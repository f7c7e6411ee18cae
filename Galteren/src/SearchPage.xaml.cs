using System;
using Xamarin.Forms;
using Galteren.ViewModel;
using Galteren.Utility;

namespace Galteren { 
///   <summary>
///   A page for entering the last name of the patient to look up.
///   </summary>
    public partial class SearchPage : InactivitySensitiveContentPage {
        private Galteren.ViewModel.SearchViewModel viewModel;
        public SearchPage() {
            this.InitializeComponent();

            // The view model receives this page, so it is built after InitializeComponent has
            // created the named controls.
            viewModel = new Galteren.ViewModel.SearchViewModel(this);
            BindingContext = viewModel;
            ViewHelpers.DisableSuggestions(search);
        }
        
        /// <summary>
        /// Wired to the entry's Completed event, so finishing typing moves focus to the Get Patient
        /// button.
        /// </summary>
        public void FocusPatientButton(object sender, System.EventArgs e) {
            GetPatientButton.Focus();
        }
    }
}
