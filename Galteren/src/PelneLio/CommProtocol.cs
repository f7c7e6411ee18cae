using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Galteren.Utility;

namespace Galteren.PelneLio
{
    /// <summary>
    /// Reads and writes encrypted exchange messages over a socket.
    /// </summary>
    internal class CommProtocol
    {
        /// <summary>
        /// Used both as the socket receive timeout in milliseconds and, divided by 1000, as a
        /// seconds value elsewhere.
        /// </summary>
        internal const int ReceiveTimeoutValue = 45000; // 45 seconds (increased on ipad, which sometimes sat at max time without closed socket)
        internal const int SendTimeoutValue = 45000; // 45 seconds
        /// <summary>
        /// Every header on the wire is exactly this many encrypted bytes; the writer asserts it and
        /// the reader reads exactly this many before anything else.
        /// </summary>
        private const int EncryptedHeaderLength = 64;
        /// <summary>
        /// Caps the per-call receive buffer, so a large announced length still reads in chunks of
        /// at most this size.
        /// </summary>
        private const int ReceiveChunkLength = 81920;

        public Socket ClientSocket { get; private set; }

        public CommProtocol(Socket clientSocket)
        {
            ClientSocket = clientSocket;

            // The keys are static and created only once, on the first instance; later instances
            // reuse them.
            InitializeMSIL();
        }

        private static AES NetAES;
        private static AES HeadAES;

        [Obfuscation(Feature = "msil encryption", Exclude = false)]
        [Obfuscation(Feature = "dynamic proxy", Exclude = false)]
        [Obfuscation(Feature = "control flow", Exclude = false)]
        public void InitializeMSIL()
        {
            NetAES = NetAES ?? new AES("NET-AES-KEY-PLACEHOLDER");
            HeadAES = HeadAES ?? new AES("HEAD-AES-KEY-PLACEHOLDER");
        }

        /// <summary>
        /// With 45000 milliseconds this returns 45.
        /// </summary>
        public static int ReceiveTimeoutInSeconds()
        {
            return ReceiveTimeoutValue / 1000;
        }

        public ExchangeMessage ReadCrypticMessage()
        {
            // Step 1: get encoded message from server

            byte[] encryptedHeader = new byte[EncryptedHeaderLength];

            // A single Receive may return fewer bytes than asked; any short read is treated as the
            // server not responding.
            if (ClientSocket.Receive(encryptedHeader, encryptedHeader.Length, SocketFlags.None) != encryptedHeader.Length)
            {
                throw new AppException("Server failed to respond");
            }

            // The header is decrypted with its own key and holds a JSON string of the fixed-width
            // text that MessageHeader parses.
            string header = JSONUtil.Deserialize<string>(HeadAES.DecryptS(encryptedHeader));
            MessageHeader messageHeader = new MessageHeader(header);
            int messageLength = messageHeader.MessageLength;

            // A negative length cannot be read; zero passes and yields an empty body.
            if (messageLength < 0)
            {
                throw new AppException("Read failed");
            }

            byte[] message;

            // The buffer grows with the bytes actually received rather than the length the header announces.
            using (MemoryStream received = new MemoryStream())
            {
                // For a length of 200000 the chunk is 81920 bytes, and the loop takes three reads
                // or more.
                byte[] chunk = new byte[Math.Min(messageLength, ReceiveChunkLength)];
                int pos = 0;

                while (pos < messageLength)
                {
                    // Never asks for more than the bytes still owed, so bytes of the next message
                    // are not consumed.
                    int bytesReceived =
                    ClientSocket.Receive(chunk, 0, Math.Min(chunk.Length, messageLength - pos),
                                                  SocketFlags.None);

                    // Zero bytes means the peer closed the connection before the full body
                    // arrived.
                    if (bytesReceived > 0)
                    {
                        received.Write(chunk, 0, bytesReceived);
                        pos += bytesReceived;
                    }
                    else
                    {
                        throw new AppException("Read failed");
                    }
                }

                message = received.ToArray();
            }

            // The order undoes the write side: decrypt first, then decompress, then decode as
            // UTF-8.
            byte[] decryptedMessage = Compression.DeCompress(NetAES.DecryptToBytes(message));
            string decryptedMsg = Encoding.UTF8.GetString(decryptedMessage);

            return new ExchangeMessage(messageHeader.MessageType, decryptedMsg);
        }

        internal void WriteCrypticMessage(ExchangeMessage msg)
        {
            // Step 1: encode device message with header

            byte[] deviceMessage =
                Compression.Compress(JSONUtil.Serialize(msg.MessageData));

            // The header carries the encrypted length, so encryption must finish before the header
            // is built.
            byte[] outBytes = NetAES.EncryptBB(deviceMessage);

            MessageHeader messageHeader = new MessageHeader(MessageHeader.MsgType.FromSerial(msg.MessageType), outBytes.Length);

            string messageHeaderString = JSONUtil.Serialize(messageHeader.FormatToSend());

            byte[] headerBytes = HeadAES.EncryptBS(messageHeaderString);

            // These checks only log through AppDebug; the header and body are still sent.
            AppDebug.Assert(headerBytes.Length == EncryptedHeaderLength, "FATAL: Header bytes didn't equal " + EncryptedHeaderLength.ToString() + "! Messagetype: " + msg.MessageType + ", encryptedLength: " + outBytes.Length.ToString());
            AppDebug.Assert(msg.MessageType == messageHeader.MessageType.SerialName, "FATAL: header states different message type than message actually is.");
            AppDebug.Assert(outBytes.Length == messageHeader.MessageLength, "FATAL: header states different message length than message actually is.");

            // The header must go first, since the reader takes a fixed-length header before the
            // body.
            ClientSocket.Send(headerBytes, headerBytes.Length, SocketFlags.None);
            ClientSocket.Send(outBytes, outBytes.Length, SocketFlags.None);
        }

        internal void ConnectSocket(string serverIpAddress, int portNumber)
        {
            // Timeouts are set before connecting so that every later Receive and Send is bounded.
            ClientSocket.ReceiveTimeout = ReceiveTimeoutValue;
            ClientSocket.SendTimeout = SendTimeoutValue;

            //// With NoDelay == default (false) Nagle's algorithm causes 200ms latency on the ReceiveHeader() within 40ms to 200ms because it's blocking for the data returned from the server to the MSG_WAITALL
            ClientSocket.NoDelay = true;

            // Get the remote IP endpoint
            IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Parse(serverIpAddress), portNumber);

            // Connect the socket to the remote endpoint.
            ClientSocket.Connect(serverEndPoint);
        }

        internal void DisconnectSocket()
        {
            if (ClientSocket != null)
            {
                // For Android, Shutdown at this point is OK but need to do nothing more satisfy itcontext
                // For iOS, doing this shutdown at this point doesn't throw exception, but past attempts didn't close out the listener from within the exchange manager as needed, so leaving it in the close at 4/4/17.
                // For Win, doing the ipad specific shutdown in closing out/disposing appears to be okay for win without throwing those suspected "file descriptor" exceptions
                if (!GalterenApplication.Device.IsIos() && ClientSocket.Connected)
                    ClientSocket.Shutdown(SocketShutdown.Both);

                ClientSocket.Close();
            }
            // Set to null even when it was already null, so a second call does nothing.
            ClientSocket = null;
        }

        // Returns the host's IPv4 address
        internal IPAddress GetHostIpAddress(IPHostEntry host)
        {
            // The first IPv4 address of the host, or null when it has none.
            return
                host.AddressList.FirstOrDefault(
                    address => address.AddressFamily.Equals(AddressFamily.InterNetwork));
        }

        // Convert the string IP address to an IPAddress object
        // Formats an ip from a full name, an ip address, or as a last resort in the emulator environment parses the 10.0.2.XX format
        internal IPAddress FormatIpAddress(string serverIpAddress)
        {
            IPAddress id = null;

            try
            {
                // Gets the DNS information for the specified DNS hostname.
                IPHostEntry host = Dns.GetHostEntry(serverIpAddress);

                // An empty address list is read as a dotted quad; this throws unless the text has
                // at least four numeric parts from 0 to 255.
                if (host.AddressList.Length == 0)
                {
                    // Only the host name was entered
                    string[] hostIpStrings = serverIpAddress.Split(new[] { '.' });
                    id = new IPAddress(
                        new[] { byte.Parse(hostIpStrings[0]), byte.Parse(hostIpStrings[1]), byte.Parse(hostIpStrings[2]), byte.Parse(hostIpStrings[3]) });
                }
                else
                {
                    id = GetHostIpAddress(host);
                }
            }
            catch (Exception ex)
            {
                string auxInfo = "Failed to resolve hostname/ip: " + serverIpAddress;
                // Data.Add throws if this key is already present on the exception.
                ex.Data.Add("FormatIpAddress", auxInfo);
                AppDebug.LogException(ex, false);
                throw;
            }
            return id;
        }
    }
}
