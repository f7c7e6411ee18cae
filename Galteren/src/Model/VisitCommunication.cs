using Galteren.DataEntities;
using Galteren.DependencyFacades;
using Galteren.PelneLio;
using Galteren.Utility;
using System;
using System.Threading.Tasks;

namespace Galteren.Model
{
    /// <summary>
    /// This class is used to abstract the communication to the network.
    /// </summary>
    static class VisitCommunication
    {
        /// <summary>
        /// Communicates to rescue when a visit arrival has occurred.
        /// </summary>
        /// <param name="currentVisit">The visit information</param>
        /// <param name="message">The person's message to the office</param> 
        public async static Task<ArriveResponse> ArriveExchange(Visit currentVisit, string message)
        {
            // The dialog is shown before the try so that the finally always dismisses it,
            // including when building the request or the network call throws.
            ProgressDialogue.Show("Informing Office Visit Started", "Please wait...");
            ArriveResponse webResponse = null;
            try
            {
                //To prepare for network connection, load visit information into arrive request.
                RsVisitArrive arriveRequest = new RsVisitArrive
                {
                    OffCode = currentVisit.OffCode,
                    EmpNo = currentVisit.EmpNo,
                    ClientNo = currentVisit.ClientNo,
                    AdmitNo = currentVisit.AdmitNo,
                    FromDateTime = currentVisit.ArrivalTime,
                    ArriveLat = currentVisit.ArriveLat,
                    ArriveLon = currentVisit.ArriveLon,
                    VisitPrimekey = currentVisit.VisitPrimekey,
                    MobileInfo = MobileDeviceInfo.LoadMobileInfo(),
                    SomeMessage = message
                };
                //Load in user information for network request.
                GalterenUser eu = GalterenApplication.GlobalModel.User;
                //send request over the network and container web response.
                webResponse = await Network.Arrive(eu.Ip, eu.Port, eu.Username, eu.Password, arriveRequest);

                //Get information from RS for future communication and load
                //it into the visit.
                currentVisit.Guid = webResponse.Guid;
                // The office server's arrival time replaces the phone's, so the stored arrival
                // matches the office clock. A value that DateTime.Parse cannot read throws here,
                // after the Guid has already been stored.
                currentVisit.Arrival =
                    DateTime.Parse(webResponse.RseArriveDateTime);
                // ArrivalTime is rewritten in the current culture's format so the string and the
                // parsed DateTime stay the same value.
                currentVisit.ArrivalTime = currentVisit.Arrival.ToString();
            }
            finally
            {
                // Dismissing here means an exception still propagates to the caller, with the
                // dialog already closed.
                ProgressDialogue.Dismiss();
            }

            return webResponse;
        }

        /// <summary>
        /// Communicates to rescue when a visit departure has occurred.
        /// </summary>
        /// <param name="v">The visit information</param> 
        public async static Task<ScheduleResponse> DepartExchange(Visit v)
        {
            // A departure is reported by refreshing the schedule from the office rather than by a
            // dedicated departure call.
            ProgressDialogue.Show("Sending Visit to Office", "Please Wait...");
            ScheduleResponse webResponse = null;
            try
            {
                GalterenUser eu = GalterenApplication.GlobalModel.User;

                webResponse = await Network.RefreshSchedule(eu.Ip, eu.Port, eu.Username, eu.Password);
            }
            catch
            {
                // On any failure every completed visit in both schedules is flagged as a late
                // departure, not only the visit passed in. The exception is then rethrown with its
                // original stack.
                foreach (Visit v2 in GalterenApplication.GlobalModel.GetCompletedVisits())
                {
                    v2.LateDepartFlag = true;
                }
                throw;
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            return webResponse;                     
        }

        /// <summary>
        /// Communicates to rescue that a visit was cancelled.
        /// </summary>
        /// <param name="visit">The visit being cancelled.</param>
        public async static Task<CancelVisitResponse> CancelExchange(Visit visit)
        {
            ProgressDialogue.Show("Cancelling Visit at Office", "Please wait...");
            CancelVisitResponse webResponse = null;
            try
            {
                // A visit with no Guid from an arrival exchange cannot be cancelled at the office,
                // so no request is sent. A null Guid throws a NullReferenceException here instead.
                if (visit.Guid.Equals(""))
                {
                    throw new AppException("Empty guid");
                }

                GalterenUser eu = GalterenApplication.GlobalModel.User;
                webResponse = await Network.CancelVisit(eu.Ip, eu.Port, eu.Username, eu.Password, visit.Guid);

                // The Guid is cleared only after the cancel call returns without throwing, so a
                // failed cancel leaves it in place for another attempt.
                visit.Guid = "";
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            return webResponse;
        }

        /// <summary>
        /// Communicates to the RS unit that the user wants to know the current 
        /// time. This is so we can make sure we are always showing the office time.
        /// </summary>
        public async static Task<PingResponse> PingExchange()
        {
            ProgressDialogue.Show("Getting Office Time", "Please wait...");
            PingResponse webResponse = null;
            try
            {
                GalterenUser eu = GalterenApplication.GlobalModel.User;
                webResponse = await Network.Ping(eu.Ip, eu.Port, eu.Username, eu.Password);
                // When the server sends no time, the phone's local time is used in its place, so
                // callers always receive a non-empty ServerDateTime.
                webResponse.ServerDateTime = string.IsNullOrEmpty(webResponse.ServerDateTime) ? DateTime.Now.ToString() : webResponse.ServerDateTime;
            }
            finally
            {
                ProgressDialogue.Dismiss();
            }

            return webResponse;
        }
    }
}
