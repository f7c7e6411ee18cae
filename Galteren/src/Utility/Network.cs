/*
 * Gives the view models one static entry point for every exchange with the office server. Each
 * Network method forwards its arguments to Backing, an INetwork built once by
 * BackingFactory.Create from a new ExchangeNetwork. ExchangeNetwork builds a fresh
 * FenveRexExchangeClient from the host, port and credentials and runs the client's blocking call
 * through Task.Run. Two calls do more than forward. RefreshSchedule sends the model's completed
 * visits, hands the reply to GalterenApplication and then saves the stores. SearchPatient hands
 * its reply to the unscheduled list. Every call passes the server address and credentials itself.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galteren.Model.DataEntities;
using Galteren.PelneLio;
using Galteren.TestingFacade;

namespace Galteren.Utility
{
    /// <summary>
    /// The exchange calls the view models make. Exceptions reach the caller unchanged.
    /// </summary>
    internal static class Network
    {
        /// <summary>
        /// Initialized once, the first time any Network member runs; every call below goes through
        /// this one instance.
        /// </summary>
        private static readonly INetwork Backing = BackingFactory.Create<INetwork>(new ExchangeNetwork());

        public static Task<LoginResponse> Login(string ip, string port, string username, string password) =>
            Backing.LoginAsync(ip, port, username, password);

        /// <summary>
        /// Sends the completed visits, replaces the model with the office's reply and saves what
        /// it replaced.
        /// </summary>
        public static async Task<ScheduleResponse> RefreshSchedule(string ip, string port, string username, string password)
        {
            // The completed visits are read from the current model before the request starts, so
            // the office receives what the phone held when the refresh began.
            ScheduleResponse rsp = await Backing.ScheduleAsync(ip, port, username, password,
                GalterenApplication.GlobalModel.GetConvertedCompletedVisits());
            // Runs only after the await returns, and whether or not the reply is null; if
            // ScheduleAsync throws, neither the model nor the stores are touched.
            GalterenApplication.UpdateGlobalModel(ip, port, username, password, rsp);
            if (rsp != null)
            {
                // Saving happens only for a non-null reply, in this order: everything but the
                // user, then the user, then the Pos, Neg and Sign response stores.
                GalterenApplication.SaveAllButUser();
                GalterenApplication.SaveUser();
                GalterenApplication.SavePosResponses();
                GalterenApplication.SaveNegResponses();
                GalterenApplication.SaveSignResponses();
            }
            // The reply is returned as received, null included.
            return rsp;
        }

        /// <summary>
        /// The found patients replace the unscheduled visits not yet started.
        /// </summary>
        public static async Task<PatientResponse> SearchPatient(string ip, string port, string username, string password, string lastName)
        {
            // The unscheduled list is updated with whatever comes back, null included; an
            // exception from PatientAsync skips the update and reaches the caller.
            PatientResponse rsp = await Backing.PatientAsync(ip, port, username, password, lastName);
            GalterenApplication.UpdateUnscheduledList(rsp);
            return rsp;
        }

        public static Task<ArriveResponse> Arrive(string ip, string port, string username, string password, RsVisitArrive visitArrive) =>
            Backing.ArriveAsync(ip, port, username, password, visitArrive);

        public static Task<CancelVisitResponse> CancelVisit(string ip, string port, string username, string password, string guid) =>
            Backing.CancelVisitAsync(ip, port, username, password, guid);

        public static Task<PingResponse> Ping(string ip, string port, string username, string password) =>
            Backing.PingAsync(ip, port, username, password);

        public static Task<GalterenFormResponse> GetMobileForm(string ip, string port, string username, string password,
            string fileName, string methodName, string clientKey) =>
            Backing.GalterenFormAsync(ip, port, username, password, fileName, methodName, clientKey);

        public static Task<GalterenReportResponse> GetMobileReport(string ip, string port, string username, string password,
            string fileName, string methodName, string clientKey) =>
            Backing.GalterenReportAsync(ip, port, username, password, fileName, methodName, clientKey);

        public static Task<GALTERENMessageRecipientListResponse> GetMsgRecipients(string ip, string port, string username, string password) =>
            Backing.GetMsgRecipients(ip, port, username, password);

        public static Task<GALTERENGetRSMessagesResponse> GetRsMessages(string ip, string port, string username, string password) =>
            Backing.GetRsMessages(ip, port, username, password);

        public static Task<GALTERENSendRSMessageResponse> SendRsMessage(List<NameDto> recipientList, string subjectText, string messageText,
            Guid sourceGuid, string ip, string port, string username, string password) =>
            Backing.SendRsMessage(recipientList, subjectText, messageText, sourceGuid, ip, port, username, password);

        public static Task<GALTERENOpenedRSMessagesResponse> OpenedRsMessages(List<Guid> messageGuids, string ip, string port,
            string username, string password) =>
            Backing.OpenedRsMessages(messageGuids, ip, port, username, password);

        public static Task<SendPhotoResponse> SendPhoto(string clientKey, string title, string noteType, string dateTimeStr, byte[] photo,
            string ip, string port, string username, string password) =>
            Backing.SendPhoto(clientKey, title, noteType, dateTimeStr, photo, ip, port, username, password);
    }

    /// <summary>
    /// One FenveRexExchangeClient per call; its blocking call runs on the thread pool.
    /// </summary>
    internal class ExchangeNetwork : INetwork
    {
        /// <summary>
        /// Builds the client and makes the call together inside Task.Run, so parsing the port,
        /// creating the client and the blocking exchange all run off the calling thread. Any
        /// exception is stored in the returned task and rethrown where it is awaited, such as
        /// FormatException from int.Parse on "80a" or OverflowException on a port too long for an
        /// int.
        /// </summary>
        private static Task<T> Run<T>(string ip, string port, string username, string password, Func<IExchangeClient, T> call) =>
            Task.Run(() => call(new FenveRexExchangeClient(username, password, ip, int.Parse(port))));

        public Task<LoginResponse> LoginAsync(string ip, string port, string username, string password) =>
            Run(ip, port, username, password, client => client.SyncLogin());

        /// <summary>
        /// The visits list is captured by the lambda and read when the task runs on the pool, not
        /// at the moment ScheduleAsync is called.
        /// </summary>
        public Task<ScheduleResponse> ScheduleAsync(string ip, string port, string username, string password, List<RsVisitCompleted> visits) =>
            Run(ip, port, username, password, client => client.SyncSchedule(visits));

        public Task<PatientResponse> PatientAsync(string ip, string port, string username, string password, string patientLastName) =>
            Run(ip, port, username, password, client => client.SyncPatient(patientLastName));

        public Task<ArriveResponse> ArriveAsync(string ip, string port, string username, string password, RsVisitArrive visitArrive) =>
            Run(ip, port, username, password, client => client.SyncArrive(visitArrive));

        public Task<CancelVisitResponse> CancelVisitAsync(string ip, string port, string username, string password, string guid) =>
            Run(ip, port, username, password, client => client.SyncCancelVisit(guid));

        /// <summary>
        /// The form and report requests receive the username and password again as their own
        /// arguments, besides the ones the client was built with.
        /// </summary>
        public Task<GalterenFormResponse> GalterenFormAsync(string ip, string port, string username, string password,
            string fileName, string methodName, string clientKey) =>
            Run(ip, port, username, password, client => client.SyncGalterenForm(fileName, methodName, clientKey, username, password));

        public Task<GalterenReportResponse> GalterenReportAsync(string ip, string port, string username, string password,
            string fileName, string methodName, string clientKey) =>
            Run(ip, port, username, password, client => client.SyncGalterenReport(fileName, methodName, clientKey, username, password));

        public Task<PingResponse> PingAsync(string ip, string port, string username, string password) =>
            Run(ip, port, username, password, client => client.SyncPing());

        /// <summary>
        /// The message calls follow the same client-per-call pattern; the credentials reach the
        /// client only through its constructor, and only the message arguments go to the client
        /// method.
        /// </summary>
        public Task<GALTERENMessageRecipientListResponse> GetMsgRecipients(string ip, string port, string username, string password) =>
            Run(ip, port, username, password, client => client.GetMsgRecipients());

        public Task<GALTERENSendRSMessageResponse> SendRsMessage(List<NameDto> recipientList, string subjectText, string messageText,
            Guid sourceGuid, string ip, string port, string username, string password) =>
            Run(ip, port, username, password, client => client.SendRsMessage(recipientList, subjectText, messageText, sourceGuid));

        public Task<GALTERENGetRSMessagesResponse> GetRsMessages(string ip, string port, string username, string password) =>
            Run(ip, port, username, password, client => client.GetRsMessages());

        public Task<GALTERENOpenedRSMessagesResponse> OpenedRsMessages(List<Guid> messageGuids, string ip, string port,
            string username, string password) =>
            Run(ip, port, username, password, client => client.OpenedRsMessages(messageGuids));

        public Task<SafetyAttestationResponse> SafetyAttestation(bool empAgrees, string protocol, string ip, string port,
            string username, string password) =>
            Run(ip, port, username, password, client => client.SafetyAttestation(empAgrees, protocol));

        public Task<SendPhotoResponse> SendPhoto(string clientKey, string title, string noteType, string dateTimeStr, byte[] photo,
            string ip, string port, string username, string password) =>
            Run(ip, port, username, password, client => client.SendPhoto(clientKey, title, noteType, dateTimeStr, photo));
    }
}
