// Stand-in for the office's FenveRex Exchange server: listens on 127.0.0.1, reads the app's
// requests with the app's own CommProtocol (one connection each, until ENDOFCONVERSATION or the
// peer closes) and answers each from office.json and from what the app sent before.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Galteren.Model.DataEntities;
using Galteren.PelneLio;
using Galteren.Utility;
using static Galteren.PelneLio.MessageHeader;

namespace BackOffice
{
    public class Office
    {
        const string TimeFormat = "MM/dd/yyyy hh:mm:ss tt";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public OfficeData Data { get; }
        public List<CompletedVisit> Completed { get; } = new List<CompletedVisit>();
        /// <summary>Arrivals not yet completed or cancelled.</summary>
        public List<Arrival> Arrivals { get; } = new List<Arrival>();
        public List<Arrival> Cancels { get; } = new List<Arrival>();
        public List<StoredMessage> Messages { get; } = new List<StoredMessage>();
        public List<Photo> Photos { get; } = new List<Photo>();
        public List<Attestation> Attestations { get; } = new List<Attestation>();
        public List<string> Logs { get; } = new List<string>();
        /// <summary>Receives one line for each request handled.</summary>
        public Action<string> Print { get; set; } = Console.WriteLine;

        TcpListener listener;

        public Office(string dataPath)
        {
            Data = JSONUtil.Deserialize<OfficeData>(File.ReadAllText(dataPath));
            foreach (DataMessage m in Data.Messages)
            {
                NameDto from = Data.Staff.Find(s => s.UserCode == m.From);
                Messages.Add(new StoredMessage(Guid.NewGuid(), from?.Name ?? m.From, m.From, m.To, m.Subject, m.Text,
                    DateTime.Now.AddDays(-m.DaysAgo), Guid.Empty, new List<string>()));
            }
        }

        /// <summary>Port 0 takes a free port; returns the port bound.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Accept);
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop() => listener?.Stop();

        async Task Accept()
        {
            while (true)
            {
                Socket socket;
                try { socket = await listener.AcceptSocketAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(socket));
            }
        }

        void Serve(Socket socket)
        {
            using (socket)
            {
                socket.ReceiveTimeout = CommProtocol.ReceiveTimeoutValue;
                socket.SendTimeout = CommProtocol.SendTimeoutValue;
                var comm = new CommProtocol(socket);
                try
                {
                    while (true)
                    {
                        ExchangeMessage request = comm.ReadCrypticMessage();
                        if (request.MessageType == MsgType.EndOfConversationRequest.SerialName)
                            return;
                        ExchangeMessage reply;
                        lock (Data)
                            reply = Handle(request.MessageType, request.MessageData.ToString());
                        comm.WriteCrypticMessage(reply);
                    }
                }
                catch (Exception e) when (e is AppException || e is SocketException) { } // the peer closed
                catch (Exception e) { Print("connection dropped: " + e.Message); }
            }
        }

        ExchangeMessage Handle(string type, string json)
        {
            if (type == MsgType.PingRequest.SerialName)
                return Reply(MsgType.PingResponse, new PingResponse { ServerDateTime = Now() }, "PINGREQ: office time sent");

            var credentials = JSONUtil.Deserialize<CredentialRequest>(json);
            Aide aide = Data.Aides.Find(a => a.Username == credentials.Username && a.Password == credentials.Password);
            if (aide == null)
                return Error(type + " " + credentials.Username + ": ", "Invalid username or password");
            string who = type + " " + aide.Username + ": ";

            switch (type)
            {
                case "LOGINREQ":
                    return Reply(MsgType.LoginResponse, new LoginResponse(), who + "signed in");
                case "SCHEDULEREQ":
                {
                    var r = JSONUtil.Deserialize<ScheduleRequest>(json);
                    string stored = "";
                    foreach (RsVisitCompleted v in r.VisitList ?? new List<RsVisitCompleted>())
                    {
                        if (!string.IsNullOrEmpty(v.Guid))
                        {
                            Completed.RemoveAll(c => c.Visit.Guid == v.Guid);
                            Arrivals.RemoveAll(a => a.Guid == v.Guid);
                        }
                        Completed.Add(new CompletedVisit(aide.Username, v, DateTime.Now));
                        stored += "stored completed visit " + Describe(v) + "; ";
                    }
                    if (!string.IsNullOrEmpty(r.Log))
                    {
                        Logs.Add(r.Log);
                        stored += "stored log of " + r.Log.Length + " characters; ";
                    }
                    List<RsVisit> visits = Week(v => v.Aide == aide.Username).Where(v => !IsCompleted(v) && !IsUnderWay(v)).Select(ToRsVisit).ToList();
                    return Reply(MsgType.ScheduleResponse, new ScheduleResponse
                    {
                        Name = aide.Name,
                        GalterenOptions = new Dictionary<string, string>(Data.GalterenOptions),
                        RemoteSiteId = Data.RemoteSiteId,
                        IosGalterenVersion = Data.IosGalterenVersion,
                        AndroidGalterenVersion = Data.AndroidGalterenVersion,
                        PosResponses = Data.PosResponses,
                        NegResponses = Data.NegResponses,
                        SignResponses = Data.SignResponses,
                        LastRefresh = Now(),
                        VisitList = visits,
                    }, who + stored + "sent " + visits.Count + " visits");
                }
                case "ARRIVEREQ":
                {
                    RsVisitArrive v = JSONUtil.Deserialize<ArriveRequest>(json).VisitArrive;
                    var a = new Arrival(Guid.NewGuid().ToString(), aide.Username, v.OffCode + v.ClientNo + v.AdmitNo, v.VisitPrimekey,
                        v.FromDateTime, v.ArriveLat, v.ArriveLon, v.SomeMessage, DateTime.Now);
                    Arrivals.Add(a);
                    return Reply(MsgType.ArriveResponse, new ArriveResponse { Guid = a.Guid, RseArriveDateTime = a.OfficeTime.ToString(TimeFormat, Inv) },
                        who + $"stored arrival {a.Guid} at client {a.ClientKey}, visit {a.VisitPrimekey}, phone time {a.FromDateTime}, at {a.Lat},{a.Lon}, message '{a.Message}'");
                }
                case "CANCELVISITREQ":
                {
                    string guid = JSONUtil.Deserialize<CancelVisitRequest>(json).Guid;
                    Arrival a = Arrivals.Find(x => x.Guid == guid);
                    if (a == null)
                        return Error(who, "Unknown visit " + guid);
                    Arrivals.Remove(a);
                    Cancels.Add(a);
                    return Reply(MsgType.CancelVisitResponse, new CancelVisitResponse(), who + $"cancelled arrival {guid} at client {a.ClientKey}");
                }
                case "PATIENTREQ":
                {
                    string lastName = (JSONUtil.Deserialize<PatientRequest>(json).LastName ?? "").Trim();
                    List<Client> found = Data.Clients.Where(c => string.Equals(c.LastName, lastName, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (found.Count == 0)
                        return Error(who + lastName + ": ", "No patient found");
                    string information = found.Count + (found.Count == 1 ? " patient" : " patients") + " found";
                    return Reply(MsgType.PatientResponse, new PatientResponse { PatientList = found.Select(ToRsPatient).ToList(), Information = information },
                        who + lastName + ": " + information);
                }
                case "ELVISFORMREQ":
                {
                    var r = JSONUtil.Deserialize<GalterenFormRequest>(json);
                    Client c = Data.Clients.Find(x => x.Key == r.ClientKey);
                    if (r.FileName != "ReportForms.FaceSheet" || (c == null && !string.IsNullOrEmpty(r.ClientKey)))
                        return Error(who + r.FileName + " " + r.ClientKey + ": ", "Report not Created");
                    byte[] pdf = c == null
                        ? Pdf.Build("Employee Face Sheet", new[] { "Name: " + aide.Name, "Employee number: " + aide.EmpNo, "Office: " + aide.OffCode, "Username: " + aide.Username })
                        : Pdf.Build("Client Face Sheet", FaceSheet(c));
                    return Reply(MsgType.GalterenFormResponse, new GalterenFormResponse { ReportStream = pdf },
                        who + "face sheet of " + (c?.Name ?? aide.Name) + ", " + pdf.Length + " bytes");
                }
                case "ELVISREPORTREQ":
                {
                    var r = JSONUtil.Deserialize<GalterenReportRequest>(json);
                    Client c = Data.Clients.Find(x => x.Key == r.ClientKey);
                    string title = r.FileName;
                    var rows = new List<string>();
                    if (r.FileName == "Reports.RptClientDispatchViewModel" && c != null)
                    {
                        title = "Client Schedule: " + c.Name;
                        rows = Week(v => ClientOf(v) == c).Select(v => $"{CareDate(v)}  {v.From}-{v.To}  {AideOf(v)?.Name}{Done(v)}").ToList();
                    }
                    else if (r.FileName == "Reports.RptEmployeeDispatchViewModel")
                    {
                        title = "Employee Schedule: " + aide.Name;
                        rows = Week(v => v.Aide == aide.Username)
                            .Select(v => $"{CareDate(v)}  {v.From}-{v.To}  {ClientOf(v).Name}  {ClientOf(v).Address1}, {ClientOf(v).City}{Done(v)}").ToList();
                    }
                    else if (r.FileName == "Reports.RptPayrollViewModel")
                    {
                        title = "Payroll: " + aide.Name;
                        double total = 0;
                        foreach (CompletedVisit cv in Completed.Where(x => x.Aide == aide.Username))
                        {
                            double hours = DateTime.TryParse(cv.Visit.FromDateTime, out DateTime from) && DateTime.TryParse(cv.Visit.ToDateTime, out DateTime to)
                                ? Math.Round((to - from).TotalHours, 2) : 0;
                            total += hours;
                            Client vc = Data.Clients.Find(x => x.Key == cv.Visit.OffCode + cv.Visit.ClientNo + cv.Visit.AdmitNo);
                            rows.Add($"{cv.Visit.FromDateTime} - {cv.Visit.ToDateTime}  {vc?.Name}  {hours:0.00} hours");
                        }
                        if (rows.Count > 0)
                            rows.Add($"Total: {total:0.00} hours");
                    }
                    if (rows.Count == 0)
                        return Error(who + r.FileName + " " + r.ClientKey + ": ", "Report not Created");
                    byte[] pdf = Pdf.Build(title, rows);
                    return Reply(MsgType.GalterenReportResponse, new GalterenReportResponse { ReportStream = pdf },
                        who + title + ", " + rows.Count + " rows, " + pdf.Length + " bytes");
                }
                case "ELVISRECIPIENTLSTREQ":
                    return Reply(MsgType.GALTERENMessageRecipientListResponse,
                        new GALTERENMessageRecipientListResponse { UserList = Data.Staff.Select(s => new NameDto(s.Name, s.UserCode)).ToList() },
                        who + "sent " + Data.Staff.Count + " recipients");
                case "ELVISSENDRSMSGREQ":
                {
                    var r = JSONUtil.Deserialize<GALTERENSendRSMessageRequest>(json);
                    var m = new StoredMessage(Guid.NewGuid(), aide.Name, aide.Username, (r.RecipientList ?? new List<NameDto>()).Select(n => n.UserCode).ToList(),
                        r.SubjectText, r.MessageText, DateTime.Now, r.SourceGuid, new List<string>());
                    Messages.Add(m);
                    return Reply(MsgType.GALTERENSendRsMessageResponse, new GALTERENSendRSMessageResponse(),
                        who + $"stored message {m.MessageGuid} to {string.Join(",", m.To)} '{m.Subject}': '{m.Text}'" + (m.SourceGuid == Guid.Empty ? "" : ", answering " + m.SourceGuid));
                }
                case "ELVISGETRSMSGREQ":
                {
                    List<GalterenMessageBoxDto> list = Messages.Where(m => m.To.Contains(aide.Username) && m.Sent >= DateTime.Now.AddDays(-7))
                        .OrderByDescending(m => m.Sent)
                        .Select(m => new GalterenMessageBoxDto
                        {
                            MessageGuid = m.MessageGuid, FromUserName = m.FromUserName, FromUserCode = m.FromUserCode, Subject = m.Subject,
                            Message = m.Text, SentDateTime = m.Sent, Opened = string.Join(", ", m.OpenedBy),
                        }).ToList();
                    return Reply(MsgType.GALTERENGetRsMessageResponse, new GALTERENGetRSMessagesResponse { Messages = list }, who + "sent " + list.Count + " messages");
                }
                case "ELVISOPENEDRSMSGREQ":
                {
                    var guids = JSONUtil.Deserialize<GALTERENOpenedRSMessagesRequest>(json).MessageGuids ?? new List<Guid>();
                    foreach (StoredMessage m in Messages.Where(m => guids.Contains(m.MessageGuid) && !m.OpenedBy.Contains(aide.Name)))
                        m.OpenedBy.Add(aide.Name);
                    return Reply(MsgType.GALTERENOpenedRsMessagesResponse, new GALTERENOpenedRSMessagesResponse(), who + "marked opened " + string.Join(",", guids));
                }
                case "SAFETYATTESTREQ":
                {
                    var r = JSONUtil.Deserialize<SafetyAttestationRequest>(json);
                    Attestations.Add(new Attestation(aide.Username, r.EmpAgrees, r.Protocol, DateTime.Now));
                    return Reply(MsgType.SafetyAttestationResponse, new SafetyAttestationResponse(), who + $"stored attestation agrees={r.EmpAgrees} protocol '{r.Protocol}'");
                }
                case "SENDPHOTOREQ":
                {
                    var r = JSONUtil.Deserialize<SendPhotoRequest>(json);
                    if (!Data.Clients.Any(c => c.Key == r.ClientKey))
                        return Error(who + r.ClientKey + ": ", "Client not found");
                    Photos.Add(new Photo(aide.Username, r.ClientKey, r.Title, r.NoteType, r.DateTimeStr, r.Photo ?? new byte[0]));
                    return Reply(MsgType.SendPhotoResponse, new SendPhotoResponse(),
                        who + $"stored photo '{r.Title}' ({r.NoteType}, {r.DateTimeStr}) of client {r.ClientKey}, {r.Photo?.Length ?? 0} bytes");
                }
                default:
                    return Error(who, "Unknown request");
            }
        }

        ExchangeMessage Reply(MsgType type, object body, string line)
        {
            Print(line);
            return new ExchangeMessage(type, body);
        }

        ExchangeMessage Error(string line, string text)
        {
            Print(line + "refused: " + text);
            return new ExchangeMessage(MsgType.ErrorResponse, new ErrorResponse(text, ErrorResponseType.ERROR));
        }

        static string Now() => DateTime.Now.ToString(TimeFormat, Inv);

        /// <summary>The visits from today to six days on, in order.</summary>
        IEnumerable<ScheduledVisit> Week(Func<ScheduledVisit, bool> which) =>
            Data.Visits.Where(v => v.Day >= 0 && v.Day <= 6 && which(v)).OrderBy(v => v.Day).ThenBy(v => v.From);

        bool IsCompleted(ScheduledVisit v) => Completed.Any(c => c.Visit.VisitPrimekey == v.VisitPrimekey);
        /// <summary>Arrived and neither completed nor cancelled: the phone holds it.</summary>
        bool IsUnderWay(ScheduledVisit v) => Arrivals.Any(a => a.VisitPrimekey == v.VisitPrimekey);
        string Done(ScheduledVisit v) => IsCompleted(v) ? "  (completed)" : "";
        Client ClientOf(ScheduledVisit v) => Data.Clients.Find(c => c.ClientNo == v.ClientNo);
        Aide AideOf(ScheduledVisit v) => Data.Aides.Find(a => a.Username == v.Aide);
        static string CareDate(ScheduledVisit v) => DateTime.Today.AddDays(v.Day).ToString("MM/dd/yyyy", Inv);

        RsVisit ToRsVisit(ScheduledVisit v)
        {
            Client c = ClientOf(v);
            return new RsVisit
            {
                VisitPrimekey = v.VisitPrimekey, CareDate = CareDate(v), FromTime = v.From, ToTime = v.To, Comment = v.Comment, EmpNo = AideOf(v).EmpNo,
                ClientName = c.Name, OffCode = c.OffCode, ClientNo = c.ClientNo, AdmitNo = c.AdmitNo, ClientPhone1 = c.Phone,
                ClientAddress1 = c.Address1, ClientAddress2 = c.Address2, ClientCity = c.City, ClientState = c.State, ClientZip = c.Zip,
                Lat = c.Lat, Lon = c.Lon, Options = c.Options, OfficeComment = c.OfficeComment, IsSkilled = c.IsSkilled,
                PayerName = c.PayerName, PatientMustAgreeForEvv = c.PatientMustAgreeForEvv, AideCareplan = c.CarePlan,
            };
        }

        static RsPatient ToRsPatient(Client c) => new RsPatient
        {
            ClientName = c.Name, OffCode = c.OffCode, ClientNo = c.ClientNo, AdmitNo = c.AdmitNo, ClientPhone1 = c.Phone,
            ClientAddress1 = c.Address1, ClientAddress2 = c.Address2, ClientCity = c.City, ClientState = c.State, ClientZip = c.Zip,
            Lat = c.Lat, Lon = c.Lon, OfficeComment = c.OfficeComment, PatientMustAgreeForEvv = c.PatientMustAgreeForEvv,
            AideCareplan = c.CarePlan, Options = c.Options,
        };

        static List<string> FaceSheet(Client c)
        {
            var rows = new List<string>
            {
                "Name: " + c.Name, "Client number: " + c.ClientNo + "   Admit number: " + c.AdmitNo + "   Office: " + c.OffCode,
                "Phone: " + c.Phone, "Address: " + c.Address1 + " " + c.Address2, "         " + c.City + ", " + c.State + " " + c.Zip,
                "Payer: " + c.PayerName, "Office comment: " + c.OfficeComment, "", "Care plan:",
            };
            rows.AddRange(c.CarePlan.Select(t => "   " + t.Code + "  " + t.TaskDescription));
            return rows;
        }

        static string Describe(RsVisitCompleted v)
        {
            string tasks = string.Join("; ", (v.CompletedCareplan ?? new List<CarePlanTaskCompleted>())
                .Select(t => t.TaskDescription + "=" + t.Resp + (string.IsNullOrEmpty(t.ReasonNotDone) ? "" : " (" + t.ReasonNotDone + ")")));
            return $"{v.Guid}, visit {v.VisitPrimekey}, client {v.OffCode}{v.ClientNo}{v.AdmitNo}, {v.FromDateTime} to {v.ToDateTime}"
                + $", arrived at {v.ArriveLat},{v.ArriveLon}, departed at {v.DepartLat},{v.DepartLon}{(v.LateDepartFlag ? ", late" : "")}"
                + $", tasks [{tasks}], vitals {JSONUtil.Serialize(v.Vitals)}, comment '{v.Comment}'"
                + $", EVV signature {v.PatientIsWillingAndAbleToProvideSignature} '{v.PatientIsWillingAndAbleToProvideSignatureReason}'"
                + $" service {v.PatientAgreesWithService} '{v.PatientAgreesWithServiceReason}' time {v.PatientAgreesWithTimeOfService} '{v.PatientAgreesWithTimeOfServiceReason}'"
                + $", signature {v.SignatureBytes?.Length ?? 0} bytes, voice {v.VoiceSignatureBytes?.Length ?? 0} bytes";
        }
    }
}
