/*
 * Builds a page for a visit's reasons: it locks portrait orientation, loads its XAML, then binds a
 * ReasonsViewModel built from this page, the visit and the reason type.
 */
using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReasonsPage : InactivitySensitiveContentPage
    {
        private ReasonsViewModel viewModel;

        public ReasonsPage(Visit v, Visit.ReasonType reasonType)
        {
            FixOrientation(Orientation.Portrait);
            InitComponent();
            viewModel = new ReasonsViewModel(this, v, reasonType);
            BindingContext = viewModel;
        }

        /// <summary>
        /// Virtual so a subclass can override how the XAML is loaded.
        /// </summary>
        protected virtual void InitComponent()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.OnAppearing();
            // Portrait is set again on every appearance, after the view model's OnAppearing runs.
            FixOrientation(Orientation.Portrait);
        }

        public void SetTitle(String newTitle)
        {
            Title = newTitle;
        }
    }
}
