using Galteren.Model;

namespace Galteren.DataEntities
{
    /// <summary>
    /// A decorator for ScheduleDecorator that means that the list contains
    /// visits that can be mocked. These visits should be on the phone from the last
    /// refresh (sync). If these visits are not mocked then they are incomplete.
    /// </summary>
    public class Scheduled : ScheduleDecorator
    {
        /// <summary>
        /// Scheduled visits stay in the list until the next refresh, even when incomplete.
        /// </summary>
        public override void ClearUnscheduledIncompleteVisits()
        {
            //Don't need this method but this way this class requires less complex logic
        }

        public override void LoadMethod()
        {
            // Persistence is handled by GalterenApplication for this list.
            GalterenApplication.LoadScheduledVisits();
        }

        public override void SaveMethod()
        {
            GalterenApplication.SaveScheduledVisits();
        }

        public override string GetHelpString()
        {
            return HelpStrings.ScheduledVisitsHelp;
        }
    }
}
