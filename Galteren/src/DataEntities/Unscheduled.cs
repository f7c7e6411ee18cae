using Galteren.Model;

namespace Galteren.DataEntities
{
    /// <summary>
    /// A schedule decorator that holds visits that weren't originally scheduled.
    /// These visits can't be marked as complete as it makes no sense for them to
    /// be mocked.
    /// </summary>
    public class Unscheduled : ScheduleDecorator
    {
        /// <summary>
        /// Incomplete unscheduled visits are thrown away, and only visits with a departure survive.
        /// </summary>
        public override void ClearUnscheduledIncompleteVisits()
        {
            Visits.RemoveAll(v => v.DepartureTime == "");
        }

        public override void LoadMethod()
        {
            GalterenApplication.LoadUnscheduledVisits();
        }

        public override void SaveMethod()
        {
            GalterenApplication.SaveUnscheduledVisits();
        }

        public override string GetHelpString()
        {
            return HelpStrings.UnscheduledVisitsHelp;
        }
    }
}
