/*
 * Schedules local notifications for visits through the LocalNotifications plugin: an arrival
 * reminder at each future visit's start and, once a visit starts, a departure reminder at its
 * expected end. Both use the visit's NotifyIdentifier as id, so StartVisit's departure reminder
 * replaces that visit's arrival reminder. UpdateAll cancels every id saved in the notifyIDs file
 * by its previous run, schedules afresh and saves the new id list. Failures while scheduling or
 * cancelling are swallowed.
 */
using Galteren.DataEntities;
using Galteren.Utility;
using Plugin.LocalNotifications;
using Plugin.LocalNotifications.Abstractions;
using System;
using System.Collections.Generic;

namespace Galteren.DependencyFacades
{
    internal static class VisitNotifier
    {
        private static readonly ILocalNotifications Notifier = CrossLocalNotifications.Current;
        private const string idsFilename = "notifyIDs";

        /// <summary>
        /// This method needs to be called every time the visits list is refreshed.
        /// </summary>
        /// <param name="visits">List of at least all types of upcoming visits.</param>
        public static void UpdateAll (List<Visit> visits, string lastRefresh)
        {
            // Cancels every id saved by the previous run, including any departure reminder that
            // shares one of those ids; a missing file skips this step.
            FileHelper.RetrieveOrNull<List<int>>(idsFilename, "UpdateAll")?.ForEach(CancelNotification);

            // IsForFuture receives the last refresh string and 60; only visits it accepts get
            // reminders and have their ids saved.
            var futureVisits = visits.FindAll(v => v.IsForFuture(lastRefresh, 60d));
            futureVisits.ForEach(SetArrivalNotification);
            // Saves the ids of all those visits, whether or not scheduling them succeeded, for the
            // next call to cancel.
            FileHelper.Persist(futureVisits.ConvertAll(v => v.NotifyIdentifier), idsFilename);
        }

        /// <summary>
        /// A new visit has started: cancel any colliding arrival notification.
        /// </summary>
        /// <param name="visit">The visit that has started.</param>
        public static void StartVisit (Visit visit, DateTime start)
        {
            // Calls the notifier directly, so an exception here reaches the caller, unlike in
            // CancelNotification.
            Notifier.Cancel(visit.NotifyIdentifier);
            SetDepartureNotification(visit, start);
        }
        public static void EndVisit(Visit visit)
        {
            CancelNotification(visit.NotifyIdentifier);
        }

        /// <summary>
        /// Swallowing exceptions keeps one failing id from stopping the ForEach in UpdateAll.
        /// </summary>
        private static void CancelNotification(int id)
        {
            try { Notifier.Cancel(id); }
            catch { }  // nothing to worry about
        }

        // SETTERS
        private static void SetArrivalNotification(Visit visit)
        {
            try
            {
                // A parse failure of the visit's start string jumps to the empty catch, so that
                // visit simply gets no reminder.
                var start = DateTime.Parse(visit.FromDateAndTimeString());
                // The hh:mm tt format gives a 12-hour time with AM/PM, for example 02:30 PM.
                var body = string.Format
                (
                    "Patient: {0}\nExpected Time: {1}",
                    visit.ClientName,
                    start.ToString("hh:mm tt")
                );

                Notifier.Show
                (
                    "A visit's scheduled for now: you should arrive!",
                    body,
                    visit.NotifyIdentifier,
                    start
                );
            }
            catch
            {
            } // nothing to worry about
        }
        /// <summary>
        /// Fires at the actual start plus the planned duration: a visit planned 09:00 to 10:00 but
        /// started at 09:15 gets its reminder at 10:15; skipped when ToTime is blank.
        /// </summary>
        private static void SetDepartureNotification(Visit visit, DateTime startTime)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(visit.ToTime))
                    return;
                visit.GetDateTimes(out DateTime start, out DateTime end);
                var targetTime = startTime + (end - start);

                Notifier.Show
                (
                    "Visit is expected to end soon",
                    $"Patient: {visit.ClientName}",
                    visit.NotifyIdentifier,
                    targetTime
                );
            }
            catch
            {
            } // nothing to worry about
        }
    }
}
