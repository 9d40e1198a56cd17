/*
 * Builds one virtual device from the sample device files and sends it binary IPP requests, both
 * straight through IPPMessage and IPPManager and over the TCP server, the IPP listener and the WCF
 * listener. GetPrinterAttributesRequest encodes each request; Answer parses it with Create and
 * routes the result to GenerateResponse or GenerateInvalidRequestResponse.
 * IPPMessage.attributeList and IPPListener.printSupportedProtocol are static and changed by tests,
 * so parallel runs are turned off for this test assembly. Network tests use ports 18632 and 18633
 * and retry connecting until the server accepts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IPPLib;
using IPPLib.Enumerations;
using UtilsLib;
using VdfUtilsLib;
using VirtualDeviceLib;
using Xunit;
using Path = System.IO.Path;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IPPLib.Tests
{
    /// <summary>
    /// IPP requests parsed by IPPMessage and answered by IPPManager for the sample device, directly
    /// and through the WCF and TCP listeners.
    /// </summary>
    public class IPPMessageTests
    {
        /// <summary>
        /// Built once for the class, so every test answers for the same device and its copied
        /// files.
        /// </summary>
        private static readonly CJVirtualDevice device = CreateDevice();

        private static CJVirtualDevice CreateDevice()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            // A lower-case copy without the stored printer reply: the profile code lower-cases the
            // paths it builds, and Get-Printer-Attributes then answers from the LEDM files.
            string vdf = Path.Combine(Path.GetTempPath(), "ippvdf" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdf");
            // Only the .xml files are copied, keeping their paths relative to the vdf folder.
            foreach (string file in Directory.GetFiles(source, "*.xml", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(vdf + file.Substring(source.Length)));
                File.Copy(file, vdf + file.Substring(source.Length));
            }
            var cjvDevice = new CJVirtualDevice(new NetAdapterInfo(nic, IPAddress.Loopback, "host", false), VdfManager.GetVirtualDeviceInfo(vdf));
            cjvDevice.SetDeviceProfileValues(null, "0A1B2C3D4E5F", null);
            return cjvDevice;
        }

        /// <summary>
        /// A Get-Printer-Attributes request of the given version (major, minor) asking for the given attributes.
        /// </summary>
        internal static byte[] GetPrinterAttributesRequest(byte[] version, params string[] requested)
        {
            // Version bytes, then operation 0x000B (Get-Printer-Attributes), request id 7 and tag
            // 0x01, which opens the operation attributes.
            var data = new List<byte>(version) { 0x00, 0x0B, 0x00, 0x00, 0x00, 0x07, 0x01 };
            Action<byte, string, string> add = (tag, name, value) =>
            {
                data.Add(tag);
                // Each attribute is its tag, a big-endian 2-byte name length, the name, a 2-byte
                // value length and the value.
                data.AddRange(new[] { (byte)(name.Length >> 8), (byte)name.Length });
                data.AddRange(Encoding.ASCII.GetBytes(name));
                data.AddRange(new[] { (byte)(value.Length >> 8), (byte)value.Length });
                data.AddRange(Encoding.ASCII.GetBytes(value));
            };
            add(0x47, "attributes-charset", "utf-8");
            add(0x48, "attributes-natural-language", "en");
            add(0x45, "printer-uri", "ipp://127.0.0.1/ipp/print");
            for (int i = 0; i < requested.Length; i++)
            {
                // Only the first requested attribute carries the name; later ones have an empty
                // name, which IPP reads as more values of the same attribute.
                add(0x44, i == 0 ? "requested-attributes" : "", requested[i]);
            }
            // Tag 0x03 ends the attributes.
            data.Add(0x03);
            return data.ToArray();
        }

        private static IPPMessage Answer(byte[] request)
        {
            var manager = new IPPManager(device);
            var message = new IPPMessage(ActionType.Response) { CJDeviceName = device.DeviceInfo.DeviceName };
            ProcessMessageCode code = message.Create(request);
            // A parse failure is answered with the error code Create returned instead of a normal
            // response.
            return code == ProcessMessageCode.ProcessSuccess ? manager.GenerateResponse(message) : manager.GenerateInvalidRequestResponse(message, code);
        }

        [Fact]
        public void GetPrinterAttributes_AnswersFromTheLedmFiles()
        {
            byte[] reply = Answer(GetPrinterAttributesRequest(new byte[] { 1, 1 }, "printer-make-and-model", "marker-levels")).GetAsBuffer();

            // The reply echoes version 1.1, status 0x0000 and the request id 7 from the request.
            Assert.Equal(new byte[] { 0x01, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x07 }, reply.Take(8));
            string text = Encoding.ASCII.GetString(reply);
            Assert.Contains("printer-make-and-model", text);
            Assert.Contains("IXVEVO Virtual Printer 100", text);
            Assert.Contains("marker-levels", text);
        }

        [Fact]
        public void UnsupportedVersion_GetsTheVersionNotSupportedStatus()
        {
            byte[] reply = Answer(GetPrinterAttributesRequest(new byte[] { 0, 0 }, "printer-state")).GetAsBuffer();

            // Version 0.0 is refused with status 0x0503, server-error-version-not-supported.
            Assert.Equal(new byte[] { 0x05, 0x03 }, reply.Skip(2).Take(2));
        }

        [Fact]
        public void UpdateIPAddress_FollowOnPrinterUris_GetTheDeviceAddressAndOnlyIppsGetsPort443()
        {
            // attributeList is static, so it is cleared before this test's URIs are added.
            IPPMessage.attributeList.Clear();
            IPPMessage.attributeList.AddRange(new[] {
                new IPPMessageAttribute(0x45, "printer-uri-supported", "ipp://10.0.0.5/ipp/print"),
                new IPPMessageAttribute(0x45, "", "ipps://10.0.0.5:631/ipp/print"),
                new IPPMessageAttribute(0x45, "", "ipp://10.0.0.5:631/ipp/print") });

            Assert.True(new IPPMessage(ActionType.Response).UpdateIPAddress("127.0.0.1"));

            // The address is replaced in every value, including the unnamed follow-on ones; the
            // ipps port 631 becomes 443, the plain ipp port 631 stays, and a URI without a port
            // gets none.
            Assert.Equal(new[] { "ipp://127.0.0.1/ipp/print", "ipps://127.0.0.1:443/ipp/print", "ipp://127.0.0.1:631/ipp/print" },
                IPPMessage.attributeList.Select(a => Encoding.ASCII.GetString(a.Value)));
        }

        [Fact]
        public void IppServer_StartedAgainAfterStop_AnswersARequest()
        {
            var server = new IPPServer(device, 18633);
            Assert.True(server.Start());
            // One connection before Stop proves the first start accepted before the restart is
            // tried.
            Connect(18633).Close();
            server.Stop();

            Assert.True(server.Start());
            try
            {
                using (TcpClient client = Post(18633, GetPrinterAttributesRequest(new byte[] { 1, 1 }, "printer-state")))
                {
                    // ReadToEnd returns when the server closes, so the whole HTTP reply with its
                    // IPP body is checked.
                    string reply = Encoding.ASCII.GetString(ReadToEnd(client));
                    Assert.StartsWith("HTTP/1.1 200", reply);
                    Assert.Contains("printer-state", reply);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>
        /// Hands a request to ProcessMessage as its server does, without binding port 631, which
        /// the service tests use.
        /// </summary>
        private class UnboundListener : IPPListener
        {
            public UnboundListener(CJVirtualDevice device) : base(device) { }

            public int ReplyLength(byte[] request)
            {
                // Only the reply length is kept; the data and unicast flag are discarded.
                ProcessMessage("test", request, request.Length, out _, out int length, out _);
                return length;
            }
        }

        [Fact]
        public void IppListenerOnPort631_DeviceWithOnlyIpps_RefusesAPlainRequest()
        {
            // printSupportedProtocol is static, so its value is saved and put back in the finally
            // block.
            Constants.PRINT_SUPPORTED_PROTOCOL supported = IPPListener.printSupportedProtocol;
            var listener = new UnboundListener(device);
            try
            {
                // As read from PrintSettings.xml with IPPSupport disabled and IPPSSupport enabled.
                IPPListener.printSupportedProtocol = Constants.PRINT_SUPPORTED_PROTOCOL.IPPS_SUPPORT;
                // A reply length of 0 means the plain ipp request got no answer.
                Assert.Equal(0, listener.ReplyLength(HttpPost(GetPrinterAttributesRequest(new byte[] { 1, 1 }, "printer-state"))));
            }
            finally
            {
                IPPListener.printSupportedProtocol = supported;
            }
        }

        /// <summary>
        /// A connection to the port, made once it accepts.
        /// </summary>
        private static TcpClient Connect(int port)
        {
            // Up to 50 failed attempts are retried 100 ms apart; on the next failure the filter no
            // longer matches and the exception reaches the test.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", port);
                }
                catch (SocketException) when (tries < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// An HTTP POST of the IPP request, sent once the port accepts; the reply is read from
        /// the returned connection.
        /// </summary>
        private static TcpClient Post(int port, byte[] ipp)
        {
            TcpClient client = Connect(port);
            byte[] request = HttpPost(ipp);
            client.GetStream().Write(request, 0, request.Length);
            return client;
        }

        private static byte[] HttpPost(byte[] ipp)
        {
            // Content-Length is the IPP body's length, and the binary body follows the blank line
            // that ends the headers.
            return Encoding.ASCII.GetBytes("POST /ipp/print HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Type: application/ipp\r\nContent-Length: " + ipp.Length + "\r\n\r\n")
                .Concat(ipp).ToArray();
        }

        private static byte[] ReadToEnd(TcpClient client)
        {
            // A read that stalls for 10 s throws instead of hanging the test run.
            client.ReceiveTimeout = 10000;
            using (var reply = new MemoryStream())
            {
                // CopyTo reads until the server closes the connection.
                client.GetStream().CopyTo(reply);
                return reply.ToArray();
            }
        }

        [Fact]
        public void WcfListener_AnswersAPostToIppPrinter()
        {
            var listener = new IPPWcfListener(device, 18632);
            listener.Register();
            try
            {
                using (var client = new HttpClient())
                {
                    var content = new ByteArrayContent(GetPrinterAttributesRequest(new byte[] { 1, 1 }, "printer-state"));
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/ipp");
                    // The WCF listener is reached at /ipp/printer, not the /ipp/print path used
                    // over TCP.
                    HttpResponseMessage response = client.PostAsync("http://127.0.0.1:18632/ipp/printer", content).Result;

                    Assert.Equal("application/ipp", response.Content.Headers.ContentType.MediaType);
                    byte[] reply = response.Content.ReadAsByteArrayAsync().Result;
                    // Bytes 2 and 3 hold the IPP status, and 0x0000 is successful-ok.
                    Assert.Equal(new byte[] { 0x00, 0x00 }, reply.Skip(2).Take(2));
                    Assert.Contains("printer-state", Encoding.ASCII.GetString(reply));
                }
            }
            finally
            {
                listener.Unregister();
            }
        }
    }
}
