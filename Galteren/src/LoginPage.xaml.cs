/*
 * Code-behind for a login page that hands its logic to a LoginViewModel built with the page and a
 * mode, set as the binding context, and sent the page's appearing, disappearing and back-button
 * events. Only the mode-taking constructor adjusts margins and turns off suggestions on the
 * username and password entries.
 */
using Galteren.DependencyFacades;
using Galteren.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginViewModel viewModel;
        public LoginPage()
        {
            InitializeComponent();
            // Uses LoginViewModel.login_mode as the mode.
            viewModel = new LoginViewModel(this, LoginViewModel.login_mode);
            BindingContext = viewModel;
        }

        public LoginPage(Type mode)
        {
          InitializeComponent();
          viewModel = new LoginViewModel(this, mode);
          BindingContext = viewModel;

          // Mobile screens require margin adjustment
          PlatformScaling.AdjustPageMargin(this);

          // Disable Editor suggestions
          Utility.ViewHelpers.DisableSuggestions(new Entry[2] { username, password });
        }

        /// <summary>
        /// Handle Enter Key in Softkey keyboard "Return" or "Tab" key
        /// </summary>
        public void FocusNextEntry(object sender, EventArgs e)
        {
            // A sender that is not an Entry is ignored, and an entry outside the ip, port,
            // username, password chain leaves focus unchanged.
            Entry focusedEntry = sender as Entry;
            if (focusedEntry == null)
                return;

            if (focusedEntry.Equals(ip))
                port.Focus();
            else if (focusedEntry.Equals(port))
                username.Focus();
            else if (focusedEntry.Equals(username))
                password.Focus();
            else if (focusedEntry.Equals(password))
                login.Focus();
        }

        protected override void OnAppearing()
        {
            // The view model runs before the base handler.
            viewModel.OnAppearing();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            viewModel.OnDisappearing();
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // The base handler is never called, so the view model's result alone decides whether
            // the press counts as handled.
            return viewModel.OnBackButtonPressed(); 
        }
    }
}
