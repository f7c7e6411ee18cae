/*
 * Defines the bodies the app sends to the office, one class per call. All but PingRequest extend
 * CredentialRequest, whose constructor fills Username, Password and FromMobileApp. Each subclass
 * constructor takes its own payload first and passes the three credential arguments, in that
 * order, to base. Values are stored exactly as given, with no checks, so null lists or strings
 * stay null. Properties have public setters, so a request can also be filled in after
 * construction.
 */
using System;
using System.Collections.Generic;
using Galteren.Model.DataEntities;

namespace Galteren.PelneLio
{
    /// <summary>
    /// Every request except ping carries the user's credentials and tells the office that it
    /// comes from the mobile app.
    /// </summary>
    public class CredentialRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool FromMobileApp { get; set; }

        /// <summary>
        /// Every subclass constructor chains here, and the arguments are stored unchanged, null
        /// included.
        /// </summary>
        public CredentialRequest(string username, string password, bool fromMobileApp)
        {
            Username = username;
            Password = password;
            FromMobileApp = fromMobileApp;
        }
    }

    public class ScheduleRequest : CredentialRequest
    {
        /// <summary>
        /// The completed visits the device sends to the office.
        /// </summary>
        public List<RsVisitCompleted> VisitList { get; set; }
        /// <summary>
        /// The device's debug log, sent along with every schedule request.
        /// </summary>
        public string Log { get; set; }

        /// <summary>
        /// Parameter order differs from property order: visits first, credentials in the middle and
        /// log last, so positional callers must keep that order.
        /// </summary>
        public ScheduleRequest(List<RsVisitCompleted> visitList, string username, string password, bool fromMobileApp, string log)
            : base(username, password, fromMobileApp)
        {
            VisitList = visitList;
            Log = log;
        }
    }

    public class ArriveRequest : CredentialRequest
    {
        /// <summary>
        /// RsVisitArrive also carries MobileInfo and a free-text message, so all arrival details
        /// travel in this one object.
        /// </summary>
        public RsVisitArrive VisitArrive { get; set; }

        public ArriveRequest(RsVisitArrive visitArrive, string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            VisitArrive = visitArrive;
        }
    }

    public class CancelVisitRequest : CredentialRequest
    {
        /// <summary>
        /// This is a string, unlike the System.Guid values in the message requests, and inside this
        /// class the name Guid means this property, not the type.
        /// </summary>
        public string Guid { get; set; }

        public CancelVisitRequest(string guid, string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            Guid = guid;
        }
    }

    public class LoginRequest : CredentialRequest
    {
        /// <summary>
        /// Adds nothing to the base, so a login request is the credentials alone.
        /// </summary>
        public LoginRequest(string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp) { }
    }

    public class PatientRequest : CredentialRequest
    {
        /// <summary>
        /// The surname the search uses; it is stored as given, so null or empty is not rejected
        /// here.
        /// </summary>
        public string LastName { get; set; }

        public PatientRequest(string lastName, string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            LastName = lastName;
        }
    }

    public class GalterenFormRequest : CredentialRequest
    {
        public string FileName { get; set; }
        public string MethodName { get; set; }
        public string ClientKey { get; set; }

        public GalterenFormRequest(string fileName, string methodName, string clientKey, string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            FileName = fileName;
            MethodName = methodName;
            ClientKey = clientKey;
        }
    }

    /// <summary>
    /// Form and report requests have the same three fields but are separate types, so a change to
    /// one does not carry over to the other.
    /// </summary>
    public class GalterenReportRequest : CredentialRequest
    {
        public string FileName { get; set; }
        public string MethodName { get; set; }
        public string ClientKey { get; set; }

        public GalterenReportRequest(string fileName, string methodName, string clientKey, string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            FileName = fileName;
            MethodName = methodName;
            ClientKey = clientKey;
        }
    }

    /// <summary>
    /// Has no members and does not extend CredentialRequest, so a ping sends no username or
    /// password.
    /// </summary>
    public class PingRequest
    {
    }

    public class GALTERENMessageRecipientListRequest : CredentialRequest
    {
        /// <summary>
        /// Credentials only, like LoginRequest.
        /// </summary>
        public GALTERENMessageRecipientListRequest(string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp) { }
    }

    public class GALTERENSendRSMessageRequest : CredentialRequest
    {
        /// <summary>
        /// This is the same list object the caller passed, so later edits to that list show here.
        /// </summary>
        public List<NameDto> RecipientList { get; set; }
        public string SubjectText { get; set; }
        public string MessageText { get; set; }
        /// <summary>
        /// The message this one replies to, or Guid.Empty for a new message.
        /// </summary>
        public Guid SourceGuid { get; set; }

        public GALTERENSendRSMessageRequest(List<NameDto> recipientList, string subjectText, string messageText, Guid sourceGuid,
            string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            RecipientList = recipientList;
            SubjectText = subjectText;
            MessageText = messageText;
            SourceGuid = sourceGuid;
        }
    }

    public class GALTERENGetRSMessagesRequest : CredentialRequest
    {
        public GALTERENGetRSMessagesRequest(string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp) { }
    }

    public class SafetyAttestationRequest : CredentialRequest
    {
        public bool EmpAgrees { get; set; }
        public string Protocol { get; set; }

        /// <summary>
        /// The attestation fields come before the credentials, as in the other subclass
        /// constructors.
        /// </summary>
        public SafetyAttestationRequest(bool empAgrees, string protocol, string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            EmpAgrees = empAgrees;
            Protocol = protocol;
        }
    }

    public class SendPhotoRequest : CredentialRequest
    {
        public string ClientKey { get; set; }
        public string Title { get; set; }
        public string NoteType { get; set; }
        public string DateTimeStr { get; set; }
        /// <summary>
        /// The photo is raw bytes held by reference, and the other fields are plain strings,
        /// DateTimeStr included, so its format is up to the caller.
        /// </summary>
        public byte[] Photo { get; set; }

        public SendPhotoRequest(string clientKey, string title, string noteType, string dateTimeStr, byte[] photo,
            string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            ClientKey = clientKey;
            Title = title;
            NoteType = noteType;
            DateTimeStr = dateTimeStr;
            Photo = photo;
        }
    }

    public class GALTERENOpenedRSMessagesRequest : CredentialRequest
    {
        /// <summary>
        /// System.Guid values for the messages to report as opened, unlike the string
        /// CancelVisitRequest.Guid.
        /// </summary>
        public List<Guid> MessageGuids { get; set; }

        public GALTERENOpenedRSMessagesRequest(List<Guid> messageGuids, string username, string password, bool fromMobileApp)
            : base(username, password, fromMobileApp)
        {
            MessageGuids = messageGuids;
        }
    }
}
