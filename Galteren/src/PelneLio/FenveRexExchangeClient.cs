/*
 * Sends one request to the server per call and returns its typed reply. Each public method puts
 * the stored username and password (none for ping) into a request body, wraps it in an
 * ExchangeMessage tagged with a MsgType, and passes it to Sync with the reply type name it
 * expects. Sync first tries the first address DNS returns for the configured address, treated as
 * IPv6, and then falls back to the address parsed from ServerIpAddress. Each attempt opens a fresh
 * TCP socket, writes the message, reads one reply, sends an end-of-conversation message and
 * disconnects, so no socket stays open between calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Galteren.Utility;
using Galteren.DataEntities;
using static Galteren.PelneLio.MessageHeader;

namespace Galteren.PelneLio
{
    //This class abstracts the entire FenveRex Exchange Part of the APP
    //And has no direct ties to any Xaml UI.
    class FenveRexExchangeClient : IExchangeClient
    {
        /// <summary>
        /// Set only by the constructor and copied into every request body except the ping request.
        /// </summary>
        public String Username { get; private set; }
        public String Password { get; private set; }
        /// <summary>
        /// Must be text that IPAddress.Parse accepts. It is parsed on every attempt rather than in
        /// the constructor, so a bad value fails only when a request is made.
        /// </summary>
        public String ServerIpAddress { get; private set; }
        public int PortNumber { get; private set; }

        /// <summary>
        /// Stores the four values without checking them. For example, an unparsable address throws
        /// FormatException on the IPv6 attempt; the outer Sync's filter lets that through to the
        /// IPv4 attempt, which throws again, and the exception reaches the caller.
        /// </summary>
        public FenveRexExchangeClient(String username, String password, String ipAddress, int port)
        {
            this.Username = username;
            this.Password = password;
            this.ServerIpAddress = ipAddress;
            this.PortNumber = port;
        }

        /// <summary>
        /// The pending debug log is sent along with the schedule request. A non-empty log gets a
        /// UTC timestamp line and the device info in front of it; an empty or null log is sent
        /// unchanged.
        /// </summary>
        public ScheduleResponse SyncSchedule(List<RsVisitCompleted> visitList)
        {
            String log = AppDebug.GetLog();
            if (!String.IsNullOrEmpty(log))
            {
                log = $"Galteren log note: all times are in UTC, not local time. Time right now is: {DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss")}\n" +
                    MobileDeviceInfo.ConstructMobileDeviceInfo() +
                    $"\n{log}";
            }
            ScheduleRequest msgBody = new ScheduleRequest(visitList, this.Username, this.Password, true, log);
            var exMsg = new ExchangeMessage(MsgType.ScheduleRequest, msgBody);
            // On a matching ScheduleResponse the inner Sync clears the debug log. If the call
            // throws instead, the log is kept and sent again on the next schedule sync.
            return Sync<ScheduleResponse>(exMsg, MsgType.ScheduleResponse.SerialName);
        }

        /// <summary>
        /// Arrive, cancel, login and patient calls all follow the same pattern: a body with the
        /// stored credentials, one message out and one typed reply back.
        /// </summary>
        public ArriveResponse SyncArrive(RsVisitArrive visitArrive)
        {
            ArriveRequest msgBody = new ArriveRequest(visitArrive, this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.ArriveRequest, msgBody);
            return Sync<ArriveResponse>(exMsg, MsgType.ArriveResponse.SerialName);
        }

        public CancelVisitResponse SyncCancelVisit(String guid)
        {
            CancelVisitRequest msgBody = new CancelVisitRequest(guid, this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.CancelVisitRequest, msgBody);
            return Sync<CancelVisitResponse>(exMsg, MsgType.CancelVisitResponse.SerialName);
        }

        public LoginResponse SyncLogin()
        {
            LoginRequest msgBody = new LoginRequest(this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.LoginRequest, msgBody);
            return Sync<LoginResponse>(exMsg, MsgType.LoginResponse.SerialName);
        }

        public PatientResponse SyncPatient(String lastName)
        {
            PatientRequest msgBody = new PatientRequest(lastName, this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.PatientRequest, msgBody);
            return Sync<PatientResponse>(exMsg, MsgType.PatientResponse.SerialName);
        }

        public GalterenFormResponse SyncGalterenForm(String fileName, String methodName, String clientKey, String userName, String password)
        {
            GalterenFormRequest msgBody = new GalterenFormRequest(fileName, methodName, clientKey, Username, Password, true);
            var exMsg = new ExchangeMessage(MsgType.GalterenFormRequest, msgBody);
            return Sync<GalterenFormResponse>(exMsg, MsgType.GalterenFormResponse.SerialName);
        }

        public GalterenReportResponse SyncGalterenReport(String fileName, String methodName, String clientKey, String userName, String password)
        {
            GalterenReportRequest msgBody = new GalterenReportRequest(fileName, methodName, clientKey, Username, Password, true);
            var exMsg = new ExchangeMessage(MsgType.GalterenReportRequest, msgBody);
            return Sync<GalterenReportResponse>(exMsg, MsgType.GalterenReportResponse.SerialName);
        }

        /// <summary>
        /// The only request built without credentials.
        /// </summary>
        public PingResponse SyncPing()
        {
            PingRequest msgBody = new PingRequest();
            var exMsg = new ExchangeMessage(MsgType.PingRequest, msgBody);
            return Sync<PingResponse>(exMsg, MsgType.PingResponse.SerialName);
        }

        public GALTERENMessageRecipientListResponse GetMsgRecipients()
        {
            GALTERENMessageRecipientListRequest msgBody = new GALTERENMessageRecipientListRequest(this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.GALTERENMessageRecipientListRequest, msgBody);
            return Sync<GALTERENMessageRecipientListResponse>(exMsg, MsgType.GALTERENMessageRecipientListResponse.SerialName);
        }

        public GALTERENSendRSMessageResponse SendRsMessage(List<Galteren.Model.DataEntities.NameDto> recipientList,
            String subjectText, String messageText, Guid sourceGuid)
        {
            GALTERENSendRSMessageRequest msgBody = new GALTERENSendRSMessageRequest(recipientList, subjectText, messageText,
                sourceGuid, this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.GALTERENSendRsMessageRequest, msgBody);
            return Sync<GALTERENSendRSMessageResponse>(exMsg, MsgType.GALTERENSendRsMessageResponse.SerialName);
        }

        public GALTERENGetRSMessagesResponse GetRsMessages()
        {
            GALTERENGetRSMessagesRequest msgBody = new GALTERENGetRSMessagesRequest(this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.GALTERENGetRsMessageRequest, msgBody);
            return Sync<GALTERENGetRSMessagesResponse>(exMsg, MsgType.GALTERENGetRsMessageResponse.SerialName);
        }

        public SafetyAttestationResponse SafetyAttestation(bool empAgrees, string protocol)
        {
            SafetyAttestationRequest msgBody = new SafetyAttestationRequest(empAgrees, protocol, this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.SafetyAttestationRequest, msgBody);
            return Sync<SafetyAttestationResponse>(exMsg, MsgType.SafetyAttestationResponse.SerialName);
        }

        /// <summary>
        /// The photo bytes go into the message body, so the whole image is written within a single
        /// exchange.
        /// </summary>
        public SendPhotoResponse SendPhoto(string clientKey, string title, string noteType, string DateTimeStr, Byte[] photo)
        {
            SendPhotoRequest msgBody = new SendPhotoRequest(clientKey, title, noteType, DateTimeStr, photo, this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.SendPhotoRequest, msgBody);
            return Sync<SendPhotoResponse>(exMsg, MsgType.SendPhotoResponse.SerialName);
        }

        public GALTERENOpenedRSMessagesResponse OpenedRsMessages(List<Guid> messageGuids)
        {
            GALTERENOpenedRSMessagesRequest msgBody = new GALTERENOpenedRSMessagesRequest(messageGuids, this.Username, this.Password, true);
            var exMsg = new ExchangeMessage(MsgType.GALTERENOpenedRsMessagesRequest, msgBody);
            return Sync<GALTERENOpenedRSMessagesResponse>(exMsg, MsgType.GALTERENOpenedRsMessagesResponse.SerialName);
        }

        //Try IPv6 first, then IPv4 if that first failed or throws.
        //TResponse = ScheduleResponse, or PatientResponse etc...
        private TResponse Sync<TResponse>(ExchangeMessage exMsg, String responseHeader) where TResponse : BaseRsp
        {
            // A reply from the server, even an ErrorResponse or one that fails to deserialize,
            // comes as an AppException or a JsonException and goes to the caller, so the request
            // is not sent twice. A socket error or any other failure of the IPv6 attempt triggers
            // a second exchange over IPv4. Exceptions from the IPv4 attempt go to the caller.
            TResponse tResponse = default(TResponse);
            try
            {
                tResponse = Sync<TResponse>(exMsg, responseHeader, true);
            }
            catch (Exception e) when (!(e is AppException || e is Newtonsoft.Json.JsonException) || e.InnerException is SocketException)
            {
                // Example: an unreachable IPv6 address comes out of the first call as an
                // AppException wrapping a SocketException. It passes the filter because of that
                // inner exception, so this second call runs with the address parsed directly from
                // ServerIpAddress.
                tResponse = Sync<TResponse>(exMsg, responseHeader, false);
            }
            return tResponse;
        }

        /// <summary>
        /// Performs one exchange with the server. When tryIpv6 is false, the socket uses the
        /// address family of the parsed ServerIpAddress.
        /// </summary>
        private TResponse Sync<TResponse>(ExchangeMessage exMsg, String responseHeader, bool tryIpv6) where TResponse : BaseRsp
        {
            IPAddress ipAddress = IPAddress.Parse(this.ServerIpAddress);
            AddressFamily addressFamily = ipAddress.AddressFamily;
            try
            {
                if (tryIpv6)
                {
                    // Resolves the configured address through DNS and takes the first result. The
                    // family is set to InterNetworkV6 whatever that result's own family is. An
                    // empty AddressList throws here, before any socket exists, and the outer Sync
                    // then moves to IPv4.
                    ipAddress = IPAddress.Parse(Dns.GetHostEntry(ipAddress.ToString()).AddressList[0].ToString());
                    addressFamily = AddressFamily.InterNetworkV6;
                }
            }
            catch
            {
                throw;
            }
            // Records this attempt's address in shared static state, so after a fallback it holds
            // the IPv4 address.
            MobileDeviceInfo.IpAddress = ipAddress.ToString();
            // A new socket is created for each attempt. CommProtocol wraps it and carries out the
            // connect, write, read and disconnect calls below.
            Socket clientSocket = new Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp);
            CommProtocol commProtocol = new CommProtocol(clientSocket);
            TResponse tResponse = default(TResponse);
            try
            {
                commProtocol.ConnectSocket(ipAddress.ToString(), this.PortNumber);

                // If the connect call returns without a connection, nothing is sent and tResponse
                // stays default. The caller then receives null rather than an exception, and no
                // IPv4 retry happens.
                if (clientSocket.Connected)
                {
                    commProtocol.WriteCrypticMessage(exMsg);
                    // Exactly one reply is read per request, and its MessageType decides which
                    // branch below runs.
                    ExchangeMessage myMsg = commProtocol.ReadCrypticMessage();
                    //if scheduleresponse, clear the log
                    if (myMsg.MessageType.Equals(responseHeader))
                    {
                        // Example: SyncLogin passes MsgType.LoginResponse.SerialName, so a reply
                        // tagged with that name is deserialized into LoginResponse. An
                        // ErrorResponse tag goes to the next branch, and any other tag raises
                        // AppException.
                        tResponse = JSONUtil.Deserialize<TResponse>(myMsg.MessageData.ToString());
                        //because it passed the validation of a successful schedule, remove the logs.
                        if (responseHeader == MsgType.ScheduleResponse.SerialName)
                            AppDebug.ClearLog();
                    }
                    else if (myMsg.MessageType.Equals(MsgType.ErrorResponse.SerialName))
                    {
                        // The server's error is turned into an exception and thrown. It bypasses
                        // the SocketException catch below, but the finally block still runs.
                        ErrorResponse error = ErrorResponse.GetErrorResponse(myMsg.MessageData.ToString());
                        throw error.GetException();
                    }
                    else throw new AppException("Unknown Message Type: " + myMsg.MessageData?.ToString());
                }
            }
            catch (SocketException se)
            {
                // Only SocketException is wrapped with a readable message; the outer Sync retries
                // it over IPv4. AppException and deserialization errors pass through unchanged, and
                // the outer Sync hands them to the caller.
                throw new AppException(NetworkValidation.SocketExceptionHelper(se), se);
            }
            finally
            {
                //announce to the server that socket connection is going to end
                try
                {
                    // Only a socket that is still connected is told the conversation is ending, on
                    // success and on failure alike.
                    if (commProtocol.ClientSocket.Connected)
                        commProtocol.WriteCrypticMessage(new ExchangeMessage(MsgType.EndOfConversationRequest, ""));
                }
                catch (Exception e)
                {
                    // A failed end-of-conversation write is logged rather than thrown, so it
                    // cannot replace the result or the exception already in flight.
                    AppDebug.Log("EndOfConversationRequest failed: " + e.Message);
                }
                finally
                {
                    // Runs even when the end-of-conversation write throws, so the socket is
                    // released on every path.
                    commProtocol.DisconnectSocket();
                }
            }
            // Null if the socket never connected; otherwise the deserialized reply.
            return tResponse;
        }
    }
}
