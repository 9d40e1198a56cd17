/*
 * Starts the TCP, UDP and TLS servers on loopback ports and checks them as a client would, through
 * subclasses whose ProcessMessage overrides echo, record or fail on demand. Each test uses its own
 * port, from 47731 to 47741, so one server's sockets never meet another test's client. Servers are
 * started, given a short sleep to begin listening, and stopped in a finally block. ServerCloses,
 * AskUdp and ConnectTls hold the client-side steps. StartSslServer copies the test certificate
 * into place before the first TLS server starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UtilsLib;
using UtilsLib.Enumerations;
using Xunit;
using Path = System.IO.Path;

namespace Core.Tests
{
    public class ServerTests
    {
        /// <summary>Puts the request text in the Server header after a pause, so overlapping requests build their headers at once.</summary>
        private class EchoTcpServer : TcpServer
        {
            public EchoTcpServer(string address, int port) : base(address, port) { }

            protected override void ProcessMessage(string uniqueConnectionId, byte[] recievedData, int length, out byte[] responseData, out int responseLength, out bool isUnicastEx)
            {
                // Header is written on each call, so the overlapping-requests test fails if one
                // connection's header is written into another's reply.
                Header.SetStatusCode(HttpStatusCode.OK);
                Header.AddProperty(HttpResponseHeader.Server, Encoding.ASCII.GetString(recievedData, 0, length));
                // The pause keeps the first request inside ProcessMessage while the second
                // arrives, so both header builds overlap.
                Thread.Sleep(300);
                responseData = Encoding.ASCII.GetBytes("body");
                responseLength = responseData.Length;
                isUnicastEx = true;
            }
        }

        private class EchoUdpServer : UdpServer
        {
            /// <summary>
            /// The two UDP servers differ only in this flag, which is returned as isUnicastEx for
            /// every datagram.
            /// </summary>
            private readonly bool unicastEx;

            public EchoUdpServer(int port, bool unicastEx) : base("127.0.0.1", port) { this.unicastEx = unicastEx; }

            protected override void ProcessMessage(byte[] receivedData, int length, ref EndPoint tempReceivePoint, out byte[] responseData, out int responseLength, out bool isUnicastEx)
            {
                // Only the first length bytes are echoed, since the receive buffer can be longer
                // than the datagram.
                responseData = receivedData.Take(length).ToArray();
                responseLength = length;
                isUnicastEx = unicastEx;
            }
        }

        /// <summary>Records every chunk it is handed and sends no reply, so the connection stays open.</summary>
        private class RecordingSslServer : SSLServer
        {
            public readonly List<byte> Received = new List<byte>();
            public bool Fail;

            public RecordingSslServer(int port) : base("127.0.0.1", port) { }

            protected override void ProcessMessage(string uniqueConnectionId, byte[] recievedData, int length, out byte[] responseData, out int responseLength, out bool isUnicastEx)
            {
                // ProcessMessage runs on a server thread while the test reads Received, so both
                // sides lock the list.
                lock (Received)
                    Received.AddRange(recievedData.Take(length));
                if (Fail)
                    throw new InvalidOperationException("processing failed");
                responseData = null;
                responseLength = 0;
                isUnicastEx = true;
            }
        }

        private class DeviceClient : CJTCPClient
        {
            public DeviceClient(int port) : base("127.0.0.1", port) { }

            public bool GetStatus() => Send(EnumCJWebRequestType.GET, "text/plain", null, EnumCJRecorderProtocolType.HTTP, "status", null, 0, 1);

            /// <summary>
            /// A response counts as handled only when its body is not empty.
            /// </summary>
            protected override bool OnResponseReceive(byte[] responseData, int responseSize, CJHTTPResponseHeader responseHeader, string absoluteUri) => responseSize > 0;
        }

        /// <summary>True when the server ends the connection (end of stream or reset), false when it stays open for 3 s.</summary>
        private static bool ServerCloses(Socket socket)
        {
            // A read that gets nothing for 3 s throws a SocketException with a timeout code, which
            // falls through to false.
            socket.ReceiveTimeout = 3000;
            var buffer = new byte[1024];
            try
            {
                // Any bytes the server still sends are discarded; a zero-byte read means the
                // server closed its side.
                while (socket.Receive(buffer) > 0) { }
                return true;
            }
            catch (SocketException ex)
            {
                return ex.SocketErrorCode == SocketError.ConnectionReset;
            }
        }

        private static string AskUdp(int port, string text)
        {
            // Binding to port 0 on loopback takes a free local port, so the reply comes back to
            // this client alone.
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                client.Client.ReceiveTimeout = 2000;
                byte[] data = Encoding.ASCII.GetBytes(text);
                client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port));
                var from = new IPEndPoint(IPAddress.Any, 0);
                // After 2 s with no datagram the receive throws and null is returned, which makes
                // the Equal assertions fail instead of hanging.
                try { return Encoding.ASCII.GetString(client.Receive(ref from)); }
                catch (SocketException) { return null; }
            }
        }

        /// <summary>Puts the test certificate where SSLServer loads it from: under Mono, a "C:" folder in the working directory.</summary>
        private static RecordingSslServer StartSslServer(int port)
        {
            // The certificate is copied only when absent, so the first SSL test copies it and
            // later ones reuse it.
            const string folder = "C:/Program Files/ExampleVendor/PrintService";
            if (!File.Exists(folder + "/ServerCert.pfx"))
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up one parent folder at a time from the test output folder until one holds
                // POTGSvc/ServerCert.pfx.
                while (!File.Exists(Path.Combine(dir, "POTGSvc", "ServerCert.pfx")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(folder);
                File.Copy(Path.Combine(dir, "POTGSvc", "ServerCert.pfx"), folder + "/ServerCert.pfx", true);
            }
            var server = new RecordingSslServer(port);
            server.Start();
            // The sleep gives the listener time to bind before the test connects.
            Thread.Sleep(300);
            return server;
        }

        private static SslStream ConnectTls(TcpClient tcp, int port)
        {
            tcp.Connect(IPAddress.Loopback, port);
            // The stream leaves the TcpClient's stream open when disposed, and the callback
            // accepts any certificate, so the test certificate needs no chain or name match.
            var ssl = new SslStream(tcp.GetStream(), true, (sender, certificate, chain, errors) => true);
            ssl.AuthenticateAsClient("localhost");
            return ssl;
        }

        [Fact]
        public void TcpServer_RepliesToOverlappingRequestsEachWithItsOwnHeader()
        {
            var server = new EchoTcpServer("127.0.0.1", 47731);
            server.Start();
            Thread.Sleep(300);
            try
            {
                // Both requests run on pool threads at once; ASCII gives one byte per character,
                // so text.Length is the byte count.
                var requests = new[] { "first", "second" }.Select(text => Task.Run(() =>
                {
                    using (var client = new TcpClient("127.0.0.1", 47731))
                    {
                        client.GetStream().Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
                        // ReadToEnd returns only when the server closes the connection, so each
                        // result is one whole reply.
                        return new StreamReader(client.GetStream()).ReadToEnd();
                    }
                })).ToArray();

                Assert.Contains("Server: first", requests[0].Result);
                Assert.Contains("Server: second", requests[1].Result);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TcpServer_ClosesAConnectionTheClientEnded()
        {
            var server = new EchoTcpServer("127.0.0.1", 47732);
            server.Start();
            Thread.Sleep(300);
            try
            {
                using (var client = new TcpClient("127.0.0.1", 47732))
                {
                    // Shutdown(Send) ends the client's sending side while still letting it read,
                    // so the test sees whether the server closes in return.
                    client.Client.Shutdown(SocketShutdown.Send);
                    Assert.True(ServerCloses(client.Client));
                }
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TcpServer_WithAMalformedAddressLogsTheFailureOfItsListener()
        {
            string logFile = Path.Combine(Path.GetTempPath(), "CoreTests.log");
            // The log is appended to by every run, so failures are counted before and after
            // instead of expecting an empty file.
            Func<int> failures = () => !File.Exists(logFile) ? 0 : File.ReadAllLines(logFile).Count(line => line.Contains("TCP Listener Thread Unexpected Error : System.FormatException"));
            int before = failures();
            // The address cannot be parsed, so the listener thread fails with a FormatException
            // that is written to the log.
            var server = new EchoTcpServer("not an address", 47733);
            server.Start();
            // The sleep gives the listener thread time to fail and write its line before the count
            // is taken.
            Thread.Sleep(500);
            server.Stop();
            Assert.Equal(before + 1, failures());
        }

        [Fact]
        public void UdpServer_AnswersTheSenderAndTwoServersBothAnswer()
        {
            var newSocket = new EchoUdpServer(47734, false);
            var sameSocket = new EchoUdpServer(47735, true);
            newSocket.Start();
            sameSocket.Start();
            try
            {
                Assert.Equal("one", AskUdp(47734, "one"));
                Assert.Equal("two", AskUdp(47735, "two"));
                // A third request to the first server checks that it still answers after the other
                // server has replied.
                Assert.Equal("three", AskUdp(47734, "three"));
            }
            finally
            {
                newSocket.Stop();
                sameSocket.Stop();
            }
        }

        [Fact]
        public void UdpServer_StopClosesThePort()
        {
            var server = new EchoUdpServer(47736, true);
            server.Start();
            Assert.Equal("ping", AskUdp(47736, "ping"));
            server.Stop();

            using (var client = new UdpClient())
            {
                client.Client.ReceiveTimeout = 2000;
                // Connect binds this socket to the closed port so the refusal of the next datagram
                // is reported to it.
                client.Connect(IPAddress.Loopback, 47736);
                client.Send(new byte[1], 1);
                var from = new IPEndPoint(IPAddress.Any, 0);
                // With no server on the port, the receive fails with ConnectionRefused instead of
                // timing out.
                var ex = Assert.Throws<SocketException>(() => client.Receive(ref from));
                Assert.Equal(SocketError.ConnectionRefused, ex.SocketErrorCode);
            }
        }

        [Fact]
        public void CJTCPClient_ReleasesEachResponseSoRepeatedRequestsSucceed()
        {
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:47737/");
            http.Start();
            // The loop serves "ok" until Stop, and swallows the exceptions that GetContext throws
            // when the listener stops.
            var serving = Task.Run(() =>
            {
                while (http.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = http.GetContext();
                        byte[] body = Encoding.ASCII.GetBytes("ok");
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }
            });
            // One connection to this address means a response left unreleased would block the next
            // request until the 10 s wait ran out.
            ServicePointManager.FindServicePoint(new Uri("http://127.0.0.1:47737/")).ConnectionLimit = 1;
            try
            {
                var client = new DeviceClient(47737);
                // All stops at the first false, so the result is true only when all three requests
                // succeed in turn.
                var requests = Task.Run(() => Enumerable.Range(0, 3).All(i => client.GetStatus()));
                Assert.True(requests.Wait(10000) && requests.Result);
            }
            finally { http.Stop(); }
        }

        [Fact]
        public void SSLServer_ClosesAConnectionWhoseHandshakeFails()
        {
            RecordingSslServer server = StartSslServer(47738);
            try
            {
                using (var client = new TcpClient("127.0.0.1", 47738))
                {
                    // A plain HTTP request of 18 bytes arrives where the TLS handshake expects a
                    // client hello.
                    client.GetStream().Write(Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\n\r\n"), 0, 18);
                    Assert.True(ServerCloses(client.Client));
                }
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SSLServer_ClosesAConnectionWhoseReadFails()
        {
            RecordingSslServer server = StartSslServer(47739);
            try
            {
                using (var client = new TcpClient())
                using (ConnectTls(client, 47739))
                {
                    // After the handshake, 28 bytes of plain text go straight to the socket,
                    // bypassing the SslStream, so the server's TLS read of that record fails.
                    client.GetStream().Write(Encoding.ASCII.GetBytes("plain text, not a TLS record"), 0, 28);
                    Assert.True(ServerCloses(client.Client));
                    // The read failed before any data was decrypted, so ProcessMessage never
                    // received anything.
                    Assert.Empty(server.Received);
                }
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SSLServer_ClosesAConnectionWhenProcessingFails()
        {
            RecordingSslServer server = StartSslServer(47741);
            // Fail is set before the client connects, so the first ProcessMessage call throws.
            server.Fail = true;
            try
            {
                using (var client = new TcpClient())
                using (SslStream ssl = ConnectTls(client, 47741))
                {
                    // 64 bytes are enough to make the server read and hand data to ProcessMessage.
                    ssl.Write(new byte[64]);
                    ssl.Flush();
                    Assert.True(ServerCloses(client.Client));
                }
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SSLServer_JoinsAShortReadWithTheNextOneWithoutRepeatingIt()
        {
            RecordingSslServer server = StartSslServer(47740);
            try
            {
                byte[] sent = Encoding.ASCII.GetBytes("POST /ipp/print HTTP/1.1\r\nContent-Length: 0\r\n\r\n");
                using (var client = new TcpClient())
                using (SslStream ssl = ConnectTls(client, 47740))
                {
                    // The first 10 bytes are flushed as their own TLS record, and the 300 ms pause
                    // lets the server read them alone before the rest arrives.
                    ssl.Write(sent, 0, 10);
                    ssl.Flush();
                    Thread.Sleep(300);
                    ssl.Write(sent, 10, sent.Length - 10);
                    ssl.Flush();
                    // The pause lets the server read the second record before the connection is
                    // disposed.
                    Thread.Sleep(500);
                }
                lock (server.Received)
                    Assert.Equal(sent, server.Received.ToArray());
            }
            finally { server.Stop(); }
        }
    }
}
