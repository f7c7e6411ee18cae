/*
 * Checks CommProtocol's encrypted message exchange over a real loopback TCP connection, and the
 * lookup of message types by their serial name. The constructor points GALTEREN_DATA at one
 * temporary directory before each test, and every test in the class shares that directory.
 */
using System.Net;
using System.Net.Sockets;
using Galteren.PelneLio;
using Galteren.Utility;
using Xunit;
using static Galteren.PelneLio.MessageHeader;

// Tests share the process-wide GALTEREN_DATA variable.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galteren.Tests
{
    [Collection("app")]
    public class ProtocolTests
    {
        /// <summary>
        /// Static, so the directory is created once for the class and every test instance reuses
        /// it.
        /// </summary>
        static readonly string Dir = Directory.CreateTempSubdirectory().FullName;
        public ProtocolTests() => Environment.SetEnvironmentVariable("GALTEREN_DATA", Dir);

        [Fact]
        public void RequestAndReplyCrossASocketPair()
        {
            // Port 0 lets the system choose a free port, and LocalEndpoint then carries the actual
            // one for Connect.
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.Connect(listener.LocalEndpoint);
            using var server = listener.AcceptSocket();
            var phone = new CommProtocol(client);
            var office = new CommProtocol(server);

            var patient = new PatientRequest("Smith", "u", "p", true);
            phone.WriteCrypticMessage(new ExchangeMessage(MsgType.PatientRequest, patient));
            // 64-byte header, then the IV and the padded cipher text of the compressed JSON
            var expected = 64 + 16 + (Compression.Compress(JSONUtil.Serialize(patient)).Length / 16 + 1) * 16;
            // Waits at most 2000 ms for the whole message. For example, 40 bytes of compressed
            // JSON give 40 / 16 + 1 = 3 blocks, so 64 + 16 + 48 = 128 bytes; 32 bytes also give 3
            // blocks, because padding always adds one.
            SpinWait.SpinUntil(() => server.Available >= expected, 2000);
            // Exact equality, not just at least, proves nothing beyond the one message was
            // written.
            Assert.Equal(expected, server.Available);
            var request = office.ReadCrypticMessage();
            Assert.Equal("PATIENTREQ", request.MessageType);
            Assert.Equal("Smith", JSONUtil.Deserialize<PatientRequest>((string)request.MessageData).LastName);

            office.WriteCrypticMessage(new ExchangeMessage(MsgType.PingResponse, new PingResponse { ServerDateTime = "now" }));
            var reply = phone.ReadCrypticMessage();
            Assert.Equal("now", JSONUtil.Deserialize<PingResponse>((string)reply.MessageData).ServerDateTime);
        }

        [Fact]
        public void FromSerialFindsANameAndRejectsAnother()
        {
            // PadRight(20) shows that FromSerial accepts a name padded with trailing spaces and
            // returns the same static instance.
            Assert.Same(MsgType.CancelVisitResponse, MsgType.FromSerial(MsgType.CancelVisitResponse.SerialName.PadRight(20)));
            Assert.Throws<ArgumentException>(() => MsgType.FromSerial("NOSUCHREQ"));
        }
    }
}
