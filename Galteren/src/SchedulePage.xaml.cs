/*
 * Shows a schedule on a Xamarin.Forms page and hands its logic to a ScheduleViewModel, which also
 * gets this page instance. The page loads its XAML, then creates the view model and uses it as the
 * binding context. Appearing and list-tap events are forwarded to that view model.
 */
using Galteren.DataEntities;
using Galteren.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : InactivitySensitiveContentPage
    {
        private ScheduleViewModel viewModel;

        public SchedulePage(ScheduleDecorator schedule, string infoText = "")
        {
            // The virtual hook runs before the view model exists, so a subclass that overrides it
            // must not rely on it.
            InitComponent();

            viewModel = new ScheduleViewModel(this, schedule, infoText);
            BindingContext = viewModel;
        }

        protected virtual void InitComponent()
        {
            InitializeComponent();
        }

        #region Event Handlers

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.OnAppearing();
        }

        public void OnVisitTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps with no item stop here, so the command only ever receives a real list item.
            if (e.Item == null)
                return;

            // This could have been done by data bindings but I cannot
            //  get the binding to work on the Command
            viewModel.VisitTappedCommand.Execute(e.Item);
        }

        #endregion Event Handlers

        public void SetTitle(string newTitle)
        {
            Title = newTitle;
        }
    }
}
