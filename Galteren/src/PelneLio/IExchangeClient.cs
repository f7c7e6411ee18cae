/*
 * Declares synchronous operations of an exchange client, each taking one request's arguments
 * (completed visits, a visit arrival, a cancel guid, a patient last name, form and report names,
 * messages, an attestation or a photo) and returning a typed response. Unlike INetwork's
 * asynchronous methods, these take no ip or port, so connection settings come from the
 * implementation.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Galteren.DataEntities;
using Galteren.Toolkit;
using Galteren.Model.DataEntities;

namespace Galteren.PelneLio
{
    internal interface IExchangeClient
    {
        ScheduleResponse        SyncSchedule    (List<RsVisitCompleted> visitList);
        ArriveResponse          SyncArrive      (RsVisitArrive visitArrive);
        CancelVisitResponse     SyncCancelVisit (string guid);
        LoginResponse           SyncLogin       ();
        PatientResponse         SyncPatient     (string lastName);
        /// <summary>
        /// Only the form and report calls take a user name and password, after fileName, methodName
        /// and clientKey in that fixed order.
        /// </summary>
        GalterenFormResponse       SyncGalterenForm   (string fileName, string methodName, string clientKey, string userName, string password);
        GalterenReportResponse     SyncGalterenReport (string fileName, string methodName, string clientKey, string userName, string password);
        PingResponse            SyncPing        ();
        GALTERENMessageRecipientListResponse GetMsgRecipients();
        GALTERENSendRSMessageResponse SendRsMessage(List<NameDto> recipientList, string subjectText,
                string messageText, Guid sourceGuid);
        GALTERENGetRSMessagesResponse GetRsMessages();
        GALTERENOpenedRSMessagesResponse OpenedRsMessages(List<Guid> messageGuids);
        SafetyAttestationResponse SafetyAttestation(bool empAgrees, string protocol);
        SendPhotoResponse SendPhoto(string clientKey, string title, string noteType, string dateTimeStr, byte[] photo);
    }
    /// <summary>
    /// UNKNOWN comes first, so it is the enum's default value.
    /// </summary>
    public enum ErrorResponseType { UNKNOWN, INFO, ERROR }
}
