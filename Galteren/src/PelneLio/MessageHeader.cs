/*
 * Builds and parses the fixed 30-character header text sent ahead of each exchange message: ten
 * zero-padded digits of payload length, then the message type's serial name padded with spaces to
 * twenty. One constructor parses received text through FormatToReceive; the other takes a type and
 * length and is later rendered by FormatToSend. MsgType is a closed set of named instances, each
 * identified by its serial string, which FromSerial finds by reflection over the public static
 * fields.
 */
using System;
using System.Reflection;
using Galteren.Utility;

namespace Galteren.PelneLio
{
    /// <summary>
    /// Holds exchange meta data about the encapsulated data.
    /// </summary>
    internal class MessageHeader
    {
        /// <summary>
        /// Equals the 10 length digits plus the 20 type characters that FormatToSend produces.
        /// </summary>
        internal const int HeaderLength = 30;

        internal int MessageLength { get; private set; }

        internal MsgType MessageType { get; private set; }

        /// <summary>
        /// From client header request
        /// </summary>
        /// <param name="msg"></param>
        internal MessageHeader(string msg)
        {
            // Throws if msg is shorter than ten characters, if its first ten characters do not
            // parse as an integer, or if no known type name occurs in the rest.
            FormatToReceive(msg);
        }

        /// <summary>
        /// For outbound data prep
        /// </summary>
        /// <param name="msgLength">length of the encrypted message</param>
        /// <param name="msgtype"></param>
        internal MessageHeader(MsgType msgtype, int msgLength)
        {
            MessageType = msgtype;
            MessageLength = msgLength;
        }

        internal string FormatToSend()
        {
            // For example, a length of 1234 becomes "0000001234".
            var paddedMessageLength = MessageLength.ToString().PadLeft(10, '0');
            // PadRight only pads, so a serial name longer than twenty characters makes msg longer
            // than HeaderLength.
            var messageTypeSerialName = MessageType.SerialName.PadRight(20, ' ');
            string msg = paddedMessageLength + messageTypeSerialName;

            AppDebug.Assert(msg.Length == HeaderLength, "Fatal: MessageHeader length is too long! Msg: " + msg);

            // Cuts msg to thirty characters, dropping the end of an over-long type name if
            // execution gets past the assertion.
            return msg.Substring(0,HeaderLength);
        }

        internal void FormatToReceive(string msg)
        {
            // For example "0000001234PINGREQ" followed by padding gives a length of 1234 and,
            // after Trim, the name "PINGREQ".
            MessageLength = int.Parse(msg.Substring(0, 10));
            MessageType = MsgType.FromSerial(msg.Substring(10).Trim());
        }

        /// <summary>
        /// Members behave like enum values but carry their wire strings; the private constructor
        /// keeps the set fixed to the static fields declared below.
        /// </summary>
        public sealed class MsgType
        {
            #region Enum members

            public static readonly MsgType ArriveRequest =
                new MsgType("ARRIVEREQ");

            public static readonly MsgType ArriveResponse =
                new MsgType("ARRIVERSP");

            public static readonly MsgType CancelVisitRequest =
                new MsgType("CANCELVISITREQ");

            public static readonly MsgType CancelVisitResponse =
                new MsgType("CANCELVISITRSP");

            public static readonly MsgType PatientRequest =
                new MsgType("PATIENTREQ");

            public static readonly MsgType PatientResponse =
                new MsgType("PATIENTRSP");

            public static readonly MsgType ScheduleRequest =
                new MsgType("SCHEDULEREQ");

            public static readonly MsgType ScheduleResponse =
                new MsgType("SCHEDULERSP");

            public static readonly MsgType LoginRequest =
                new MsgType("LOGINREQ");

            public static readonly MsgType LoginResponse =
                new MsgType("LOGINRSP");

            public static readonly MsgType ClientAndCareplanRequest =
                new MsgType("CLIENTANDCAREPLANREQ");

            public static readonly MsgType ClientAndCareplanResponse =
                new MsgType("CLIENTANDCAREPLANRSP");

            public static readonly MsgType GalterenFormRequest =
                new MsgType("ELVISFORMREQ");

            public static readonly MsgType GalterenFormResponse =
                new MsgType("ELVISFORMRSP");

            public static readonly MsgType GalterenReportRequest =
                new MsgType("ELVISREPORTREQ");

            public static readonly MsgType GalterenReportResponse =
                new MsgType("ELVISREPORTRSP");

            public static readonly MsgType SafetyAttestationRequest =
                new MsgType("SAFETYATTESTREQ");

            public static readonly MsgType SafetyAttestationResponse =
                new MsgType("SAFETYATTESTRSP");

            public static readonly MsgType SendPhotoRequest =
                new MsgType("SENDPHOTOREQ");

            public static readonly MsgType SendPhotoResponse =
                new MsgType("SENDPHOTORSP");

            public static readonly MsgType GALTERENMessageRecipientListRequest =
                new MsgType("ELVISRECIPIENTLSTREQ");

            public static readonly MsgType GALTERENMessageRecipientListResponse =
                new MsgType("ELVISRECIPIENTLSTRSP");

            public static readonly MsgType GALTERENSendRsMessageRequest =
                new MsgType("ELVISSENDRSMSGREQ");

            public static readonly MsgType GALTERENSendRsMessageResponse =
                new MsgType("ELVISSENDRSMSGRSP");

            public static readonly MsgType GALTERENGetRsMessageRequest =
                new MsgType("ELVISGETRSMSGREQ");

            public static readonly MsgType GALTERENGetRsMessageResponse =
                new MsgType("ELVISGETRSMSGRSP");

            public static readonly MsgType GALTERENOpenedRsMessagesRequest =
                new MsgType("ELVISOPENEDRSMSGREQ");

            public static readonly MsgType GALTERENOpenedRsMessagesResponse =
                new MsgType("ELVISOPENEDRSMSGRSP");

            public static readonly MsgType ErrorResponse =
                new MsgType("ERROR");

            public static readonly MsgType PingRequest =
                new MsgType("PINGREQ");

            public static readonly MsgType PingResponse =
                new MsgType("PINGRSP");

            public static readonly MsgType EndOfConversationRequest =
                new MsgType("ENDOFCONVERSATION");

            #endregion

            public string SerialName { get; }

            #region Impl Details

            private MsgType(string serialName)
            {
                SerialName = serialName;
            }

            public static MsgType FromSerial(string serial)
            {
                // Every public static field in this class is a MsgType, so the as-cast below
                // yields an instance for each one.
                FieldInfo[] fields = typeof(MsgType).GetFields(BindingFlags.Static | BindingFlags.Public);

                foreach (FieldInfo field in fields)
                {
                    // does this message type contain the string we've got?
                    MsgType messageType = field.GetValue(null) as MsgType;
                    // Matching uses Contains rather than equality, so serial may carry extra
                    // characters around the name; if several names occur in it, the field
                    // GetFields returns first wins, and reflection does not promise declaration
                    // order.
                    if (serial.Contains(messageType.SerialName))
                        return messageType;
                }
                // Text that contains none of the serial names ends here with ArgumentException
                // rather than AppException.
                throw new ArgumentException("Unable to parse MsgType from: " + serial);
            }

            #endregion

            #region Object member overrides

            public override string ToString()
            {
                return SerialName;
            }

            public override bool Equals(object obj)
            {
                if (obj == null || !(obj is MsgType))
                {
                    return false;
                }
                MsgType rhs = obj as MsgType;
                // Distinct instances with the same serial name count as equal, consistent with
                // GetHashCode hashing that same string.
                return ReferenceEquals(this, rhs) || SerialName == rhs.SerialName;
            }

            public override int GetHashCode()
            {
                return SerialName.GetHashCode();
            }

            #endregion
        }
    }
}
