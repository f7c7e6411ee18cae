// Stand-in for the office's database behind the FenveRex Exchange server: the data read from
// office.json (aides, office staff, options, phrases, clients, scheduled visits, messages) and the
// records the office keeps of what the app sent.
using System;
using System.Collections.Generic;
using Galteren.Model.DataEntities;
using Galteren.PelneLio;

namespace BackOffice
{
    public class OfficeData
    {
        public List<Aide> Aides = new List<Aide>();
        /// <summary>The office staff who can receive messages.</summary>
        public List<NameDto> Staff = new List<NameDto>();
        public Dictionary<string, string> GalterenOptions = new Dictionary<string, string>();
        public string RemoteSiteId, IosGalterenVersion, AndroidGalterenVersion;
        public List<string> PosResponses = new List<string>(), NegResponses = new List<string>(), SignResponses = new List<string>();
        public List<Client> Clients = new List<Client>();
        public List<ScheduledVisit> Visits = new List<ScheduledVisit>();
        public List<DataMessage> Messages = new List<DataMessage>();
    }

    public class Aide
    {
        public string Username, Password, Name, EmpNo, OffCode;
    }

    public class Client
    {
        public string OffCode, ClientNo, AdmitNo, LastName, FirstName, Phone;
        public string Address1, Address2, City, State, Zip;
        public double Lat, Lon;
        public string OfficeComment, PayerName;
        public bool IsSkilled, PatientMustAgreeForEvv;
        /// <summary>Visit options such as TakeVitalsBool and NotDoneReasonRequiredBool.</summary>
        public Dictionary<string, object> Options = new Dictionary<string, object>();
        public List<CarePlanTask> CarePlan = new List<CarePlanTask>();

        public string Key => OffCode + ClientNo + AdmitNo;
        public string Name => LastName + ", " + FirstName;
    }

    public class ScheduledVisit
    {
        public double VisitPrimekey;
        /// <summary>The aide's username and the client's number.</summary>
        public string Aide, ClientNo;
        /// <summary>Days from today.</summary>
        public int Day;
        /// <summary>"HHmm".</summary>
        public string From, To;
        public string Comment = "";
    }

    public class DataMessage
    {
        /// <summary>The sending staff member's user code; To holds aide usernames.</summary>
        public string From, Subject, Text;
        public List<string> To = new List<string>();
        public int DaysAgo;
    }

    // What the office stored from the app's requests.
    public record CompletedVisit(string Aide, RsVisitCompleted Visit, DateTime Received);
    public record Arrival(string Guid, string Aide, string ClientKey, double VisitPrimekey, string FromDateTime, double Lat, double Lon, string Message, DateTime OfficeTime);
    public record StoredMessage(Guid MessageGuid, string FromUserName, string FromUserCode, List<string> To, string Subject, string Text, DateTime Sent, Guid SourceGuid, List<string> OpenedBy);
    public record Photo(string Aide, string ClientKey, string Title, string NoteType, string DateTimeStr, byte[] Bytes);
    public record Attestation(string Aide, bool EmpAgrees, string Protocol, DateTime Received);
}
