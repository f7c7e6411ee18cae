using System;

namespace Galteren.DataEntities
{
    /// <summary>
    /// A decorator that will decorate a schedule. There are two types of schedules,
    /// Unscheduled and Scheduled. Both have different behavior (hence decorator)
    /// as well as a specific filter for selecting the visits.
    /// </summary>
    public abstract class ScheduleDecorator : Schedule
    {
        /// <summary>
        /// A visit counts as scheduled when it has a start time, whichever schedule list it is in.
        /// </summary>
        public static bool IsScheduled(Visit v) => 
            !String.IsNullOrWhiteSpace(v.FromTime);

        /// <summary>
        /// Clears the uncomplete visits from the decorated schedule.
        /// </summary>
        public abstract void ClearUnscheduledIncompleteVisits();

        /// <summary>
        /// The load method for the decorated schedule.
        /// </summary>
        public abstract void LoadMethod();

        /// <summary>
        /// The save method for the decorated schedule.
        /// </summary>
        public abstract void SaveMethod();

        /// <summary>
        /// Gets the help string for the decorated schedule (defined in HelpStrings).
        /// </summary>
        /// <returns>The help string for the decorated schedule.</returns>
        public abstract string GetHelpString();
    }
}
