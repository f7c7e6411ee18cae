/*
 * Schedule page variant that logs an analytics event whenever one is created and loads its own
 * XAML layout through the InitComponent override.
 */
using Galteren.DataEntities;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galteren
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UnScheduledPage : SchedulePage
	{
		public UnScheduledPage (ScheduleDecorator schedule,  string infoText = "") : base(schedule, infoText) 
        {
            // Runs after the base constructor, so one event is sent per page instance.
            Analytics.TrackEvent("UnScheduled Visit");
		}

        protected override void InitComponent()
        {
            InitializeComponent();
        }

    }
}
