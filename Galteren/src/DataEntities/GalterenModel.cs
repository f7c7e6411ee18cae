using System.Collections.Generic;
using System;
using Galteren.PelneLio;
using Galteren.Model;
using Newtonsoft.Json;

namespace Galteren.DataEntities
{
    /// <summary>
    /// A class used to encapsulate the application's state. This class is what
    /// communicates with th ternal memory to keep static (and still mutable)
    /// data on the user's phone for later usage.
    /// </summary>
    public class GalterenModel
    {
        /// <summary>
        /// The schedule that contains mockable visits.
        /// </summary>
        public Scheduled Scheduled { get; set; }

        /// <summary>
        /// The schedule where visits that arent scheduled will go.
        /// </summary>
        public Unscheduled Unscheduled { get; set; }

        /// <summary>
        /// This holds a visit that was an ongoing visit and had paused before being saved.
        /// </summary>
        public Visit IncompleteVisit { get; set; }

        /// <summary>
        /// The user information of the person who has the phone.
        /// </summary>
        public GalterenUser User { get; set; }

        /// <summary>
        /// The date time of the last refresh so that the app knows if it needs
        /// to be updated or not.
        /// </summary>
        public string LastRefresh { get; set; }

        /// <summary>
        /// New in Galteren
        /// ExtraInfo1 - comes from remote vehicle ID record
        /// ExtraInfo2 - comes from options containing an invoice reason code (This is 
        /// the first invoice reason code in menu. Default to Emergency)
        /// Basically values determined by the rescue unit. They tell us what to
        /// to do with extra info fields.
        /// </summary>
        public Dictionary<String, String> GalterenOptions { get; set; }

        /// <summary>
        /// Responses for the checkboxes in the ECOPosRespNegResp area of the visit form
        /// </summary>
        public List<String> PosResponses { get; set; }

        /// <summary>
        /// Responses for the checkboxes in the Ecs Report
        /// </summary>
        public List<String> NegResponses { get; set; }

        /// <summary>
        /// Sign List
        /// </summary>
        public List<String> SignResponses { get; set; }

        /// <summary>
        /// Starting from a cleared model means every collection and the user are non-null from the
        /// beginning.
        /// </summary>
        public GalterenModel() { ClearModel(); }

        /// <summary>
        /// Empty the model of all its data.
        /// </summary>
        public void ClearModel()
        {
            // IncompleteVisit is not reset here; it is cleared only through EmptyIncompleteVisit.
            Unscheduled = new Unscheduled();
            Scheduled = new Scheduled();
            User = new GalterenUser();
            LastRefresh = "";
            GalterenOptions = new Dictionary<string, string>();
            PosResponses = new List<string>();
            NegResponses = new List<string>();
            SignResponses = new List<string>();
        }

        /// <summary>
        /// Gets a list of visits including the completed visits from Unscheduled 
        /// and Scheduled both.
        /// </summary>
        /// <returns>A list of the completed visits in both schedules.</returns>
        public List<Visit> GetCompletedVisits()
        {
            // Scheduled completed visits come first, followed by the unscheduled ones.
            List<Visit> list = Scheduled.CompleteVisits();
            list.AddRange(Unscheduled.CompleteVisits());

            return list;
        }

        /// <summary>
        /// Gets the completed visits in both schedules a list of Rs Visit Completed.
        /// </summary>
        /// <returns>The converted list of Rs complete visits.</returns>
        public List<RsVisitCompleted> GetConvertedCompletedVisits()
        {
            return Visit.ConvertGalterenVisitsToRsVisitCompleteds(GetCompletedVisits());
        }

        /// <summary>
        /// Set the incomplete visit to null so it no longer sits.
        /// </summary>
        public void EmptyIncompleteVisit()
        {
            IncompleteVisit = null;
            // The in-memory visit and the saved copy on the phone are cleared together, so
            // HasIncompleteVisit stays false after a reload.
            GalterenApplication.DeleteIncompleteVisit();
        }

        /// <summary>
        /// Get whether or not the user has an incomplete visit saved.
        /// </summary>
        /// <returns>true if the user has an incomplete visit, false otherwise.</returns>
        public bool HasIncompleteVisit()
        {
            return IncompleteVisit != null;
        }
    }
}
