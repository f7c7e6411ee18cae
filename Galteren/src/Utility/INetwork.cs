/*
 * Asynchronous counterpart to IExchangeClient: each method returns a task of the same response
 * type as the matching synchronous call and takes the server ip and port plus username and
 * password on every call, so connection settings travel with each request. All four connection
 * arguments are strings, so swapping two of them still compiles.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galteren.Model.DataEntities;
using Galteren.PelneLio;
namespace Galteren.Utility
{
    /// <summary>
    /// Argument order is not uniform: LoginAsync through PingAsync, GetMsgRecipients and
    /// GetRsMessages put ip, port, username and password before any payload, while SendRsMessage,
    /// OpenedRsMessages, SafetyAttestation and SendPhoto put them after it. GalterenFormAsync and
    /// GalterenReportAsync place fileName, methodName and clientKey after the credentials, the
    /// reverse of their IExchangeClient counterparts.
    /// </summary>
    internal interface INetwork
    {
        // LOGIN (to test GALTEREN technologies)
        Task<LoginResponse> LoginAsync(
            string ip,
            string port,
            string username,
            string password);

        //  SCHEDULE (synchronize schedule)
        Task<ScheduleResponse> ScheduleAsync(
            string ip,
            string port,
            string username,
            string password,
            List<RsVisitCompleted> visits);

        //  PATIENT LOOKUP (patient.upload)
        Task<PatientResponse> PatientAsync (
            string ip,
            string port,
            string username,
            string password,
            string patientLastName);

        //  ARRIVE (visit.arrive)
        Task<ArriveResponse> ArriveAsync(
            string ip,
            string port,
            string username,
            string password,
            RsVisitArrive visitArrive);

        //  CANCELVISIT (visit.cancel)
        Task<CancelVisitResponse> CancelVisitAsync(
            string ip,
            string port,
            string username,
            string password,
            string guid);

        //  ELVISFORM (references.retrieve)
        Task<GalterenFormResponse> GalterenFormAsync(
            string ip,
            string port,
            string username,
            string password,
            string fileName,
            string methodName,
            string clientKey);

        //  ELVISREPORT (references.retrieveHTML)
        Task<GalterenReportResponse> GalterenReportAsync(
            string ip,
            string port,
            string username,
            string password,
            string fileName,
            string methodName,
            string clientKey);

        //  PINGSERVICE
        Task<PingResponse> PingAsync(
            string ip,
            string port,
            string username,
            string password);

        // GETMSGRECIPIENTS
        Task<GALTERENMessageRecipientListResponse> GetMsgRecipients(
            string ip,
            string port,
            string username,
            string password);

        //  SENDRSMESSAGE
        Task<GALTERENSendRSMessageResponse> SendRsMessage(List<NameDto> recipientList,
            string subjectText, string messageText, Guid sourceGuid,
            string ip, string port, string username, string password);

        //  GETRSMESSAGES
        Task<GALTERENGetRSMessagesResponse> GetRsMessages(string ip, string port,
            string username, string password);

        //  OPENEDRSMESSAGES
        Task<GALTERENOpenedRSMessagesResponse> OpenedRsMessages(List<Guid> messageGuids, string ip, string port,
            string username, string password);

        // ATTEST
        Task<SafetyAttestationResponse> SafetyAttestation(bool empAgrees, string protocol, string ip, string port,
            string username, string password);

        //SENDPHOTO
        Task<SendPhotoResponse> SendPhoto(string clientKey, string title, string noteType, string dateTimeStr,
            byte[] photo, string ip, string port, string username, string password);
    }
}
