/*
 * Pairs a message type name with an untyped payload; the MsgType constructor forwards the type's
 * serial name.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Galteren.PelneLio
{
    internal class ExchangeMessage
    {
        internal string MessageType { get; set; }
        internal object MessageData { get; set; }

        [DefaultValue("")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public object MyProductVersion { get; set; }

        internal ExchangeMessage(string msgtype, object msgdata) {
            // TrimEnd drops trailing padding, such as the spaces FormatToSend appends to a type
            // name; a null msgtype throws here.
            MessageType = msgtype.TrimEnd();
            MessageData = msgdata;
        }
        internal ExchangeMessage(MessageHeader.MsgType msgtype, object msgdata) : 
            this(msgtype.SerialName, msgdata) { }
    }
}
