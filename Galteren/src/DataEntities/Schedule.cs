using Galteren.Model;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Galteren.DataEntities
{
    /// <summary>
    /// The container that holds a list of visits that need to be completed. 
    /// Encapsulates visits and methods that pertain to the schedule.
    /// </summary>
    public class Schedule
    {
        /// <summary>
        /// The list of visits that the schedule holds.
        /// </summary>
        public List<Visit> Visits { get; set; } = new List<Visit>();

        public Schedule() { }

        public Schedule(Schedule schedule)
        {
            // The list reference is shared, not copied, so changes through either schedule appear
            // in both.
            Visits = schedule.Visits;
        }

        /// <summary>
        /// Gets the list of incomplete visits in the Visits list.
        /// </summary>
        /// <returns>The list of incomplete visits.</returns>
        public List<Visit> IncompleteVisits()
        {
            // A visit counts as incomplete only when DepartureTime is exactly "". A null
            // DepartureTime counts as complete here and in CompleteVisits.
            return Visits.FindAll(v => v.DepartureTime == "");
        }

        /// <summary>
        /// Gets the list of complete visits in the Visits list.
        /// </summary>
        /// <returns>The list of complete visits.</returns>
        public List<Visit> CompleteVisits()
        {
            return Visits.FindAll(v => v.DepartureTime != "");
        }

        
        /// <summary>
        /// Finds the index for a specified visit object. Is accurate.
        /// </summary>
        /// <param name="visit">The visit to find the index for.</param>
        /// <returns>The index that the visit can be retrieved from this schedule object.</returns>
        public int FindIndexFor(Visit visit) => 
            Visits.FindIndex(v => v.Date.Equals(visit.Date) && v.ToTime.Equals(visit.ToTime) && 
        v.OffCode.Equals(visit.OffCode) && v.ClientNo.Equals(visit.ClientNo) && v.AdmitNo.Equals(visit.AdmitNo));

        public bool Equals(Schedule sd)
        {
            if (sd == null)
            {
                return false;
            }

            // This is a reference check; the visits are compared with Visit.Equals further down.
            if (this == sd)
            {
                return true;
            }

            if (this.Visits.Count != sd.Visits.Count)
            {
                return false;
            }

            return Visits.SequenceEqual(sd.Visits);
        }
    }
}
