using System;
using System.Collections.Generic;
using System.ComponentModel;
using Galteren.Model.DataEntities;

namespace Galteren.PelneLio
{
    public class ScheduleResponse : BaseRsp
    {
        /// <summary>
        /// The user's full name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Must not already hold RemoteSiteId, IosGalterenVersion or AndroidGalterenVersion: the
        /// app adds those three itself.
        /// </summary>
        public Dictionary<string, string> GalterenOptions { get; set; } = new Dictionary<string, string>();
        public string RemoteSiteId { get; set; }
        public string IosGalterenVersion { get; set; }
        public string AndroidGalterenVersion { get; set; }
        public List<string> PosResponses { get; set; } = new List<string>();
        public List<string> NegResponses { get; set; } = new List<string>();
        public List<string> SignResponses { get; set; } = new List<string>();
        /// <summary>
        /// "MM/dd/yyyy hh:mm:ss tt" in the invariant culture; Visit.IsForFuture parses it exactly.
        /// </summary>
        public string LastRefresh { get; set; }
        public List<RsVisit> VisitList { get; set; } = new List<RsVisit>();
    }

    public class ArriveResponse : BaseRsp
    {
        public string Guid { get; set; }
        /// <summary>
        /// The arrival time the office recorded, readable by DateTime.Parse.
        /// </summary>
        public string RseArriveDateTime { get; set; }
    }

    public class CancelVisitResponse : BaseRsp
    {
    }

    public class LoginResponse : BaseRsp
    {
    }

    public class PatientResponse : BaseRsp
    {
        public List<RsPatient> PatientList { get; set; } = new List<RsPatient>();
        /// <summary>
        /// The office's text shown above the patient list.
        /// </summary>
        public string Information { get; set; }
    }

    public class GalterenFormResponse : BaseRsp
    {
        /// <summary>
        /// The PDF document.
        /// </summary>
        public byte[] ReportStream { get; set; }
    }

    public class GalterenReportResponse : BaseRsp
    {
        public byte[] ReportStream { get; set; }
    }

    public class PingResponse : BaseRsp
    {
        public string ServerDateTime { get; set; }
    }

    public class GALTERENMessageRecipientListResponse : BaseRsp
    {
        public List<NameDto> UserList { get; set; } = new List<NameDto>();
    }

    public class GALTERENSendRSMessageResponse : BaseRsp
    {
    }

    public class GALTERENGetRSMessagesResponse : BaseRsp
    {
        public List<GalterenMessageBoxDto> Messages { get; set; } = new List<GalterenMessageBoxDto>();
    }

    public class GALTERENOpenedRSMessagesResponse : BaseRsp
    {
    }

    public class SafetyAttestationResponse : BaseRsp
    {
    }

    public class SendPhotoResponse : BaseRsp
    {
    }

    /// <summary>
    /// A message from the office's message box.
    /// </summary>
    public class GalterenMessageBoxDto : INotifyPropertyChanged
    {
        public Guid MessageGuid { get; set; }
        public string FromUserName { get; set; }
        public string FromUserCode { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public DateTime SentDateTime { get; set; }
        /// <summary>
        /// The names of those who have opened the message.
        /// </summary>
        public string Opened { get; set; } = "";

        public string SimpleDate => SentDateTime.ToString("ddd MMM d");
        public string SimpleTime => SentDateTime.ToShortTimeString();
        /// <summary>
        /// The first line of the message, cut to 40 characters.
        /// </summary>
        public string ShortMessage
        {
            get
            {
                string line = (Message ?? "").Split('\n')[0];
                return line.Length > 40 ? line.Substring(0, 40) + "..." : line;
            }
        }

        private bool alreadyOpened;
        public bool AlreadyOpened
        {
            get => alreadyOpened;
            set
            {
                alreadyOpened = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AlreadyOpened)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
