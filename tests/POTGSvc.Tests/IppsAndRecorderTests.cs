using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IPPLib;
using Xunit;

namespace POTGSvc.Tests
{
    /// <summary>
    /// Tests that start POTGSvc on the fixed ports 631 and 443 run alone.
    /// </summary>
    [CollectionDefinition("POTGSvc fixed ports", DisableParallelization = true)]
    public class FixedPortsCollection
    {
    }

    /// <summary>
    /// IPP over TLS and the IPP recorder, through POTGSvc.exe started as the README starts it.
    /// </summary>
    [Collection("POTGSvc fixed ports")]
    public class IppsAndRecorderTests
    {
        private static readonly string OutputFolder = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void Ipps_AnswersPrinterAttributesAndPrintsADocument()
        {
            byte[] document = Encoding.ASCII.GetBytes("%PDF-1.4\n%" + Guid.NewGuid() + "\n1 0 obj<<>>endobj\n%%EOF");
            string jobFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "/ConnectJetMobile_Jobs/Virtual Printer 100/Print";
            Process service = Start("vdf", 8631);
            try
            {
                byte[] attributes = Post("https://127.0.0.1:443/ipp/print", Request(0x0B, "printer-make-and-model", "printer-state"));
                byte[] printed = Post("https://127.0.0.1:443/ipp/print", Request(0x02, null).Concat(document).ToArray());

                Assert.Equal(new byte[] { 1, 1, 0, 0 }, attributes.Take(4));
                Assert.Contains("printer-make-and-model", Encoding.ASCII.GetString(attributes));
                Assert.Equal(new byte[] { 1, 1, 0, 0 }, printed.Take(4));
                Assert.Contains("job-id", Encoding.ASCII.GetString(printed));
                string job = Directory.GetFiles(jobFolder).Single(file => File.ReadAllBytes(file).SequenceEqual(document));
                File.Delete(job);
            }
            finally
            {
                Stop(service);
            }
        }

        [Fact]
        public void Recorder_RecordsTheServiceAndASecondDeviceAnswersTheSame()
        {
            byte[] request = Request(0x0B, "all");
            string second = Path.Combine(Path.GetTempPath(), "recorded" + Guid.NewGuid().ToString("N"));
            Process service = Start("vdf", 631);
            byte[] firstReply;
            try
            {
                // The second device is the sample device without its stored reply.
                CopyFolder(Path.Combine(OutputFolder, "vdf"), second);
                Directory.Delete(Path.Combine(second, "devices", "IPP"), true);
                var recorder = new IPPRecorder("127.0.0.1");
                string error;
                Assert.True(recorder.Record(Path.Combine(second, "devices"), out error), error);
                Assert.True(recorder.ValidateRecordedIPPMessage(File.ReadAllBytes(Path.Combine(second, "devices", "IPP", "IPPMessage.bin"))));
                firstReply = Post("http://127.0.0.1:631/ipp/print", request);
            }
            finally
            {
                Stop(service);
            }

            service = Start(second, 8631);
            try
            {
                Assert.Equal(firstReply, Post("http://127.0.0.1:8631/ipp/print", request));
            }
            finally
            {
                Stop(service);
                Directory.Delete(second, true);
            }
        }

        [Fact]
        public void Recorder_WithNothingListening_ReturnsFalseWithItsMessage()
        {
            string error;
            string folder = Path.Combine(Path.GetTempPath(), "recorded-none" + Guid.NewGuid().ToString("N"));
            Assert.False(new IPPRecorder("127.0.0.1").Record(folder, out error));
            Assert.Equal("IPP protocol not supported.", error);
            Directory.Delete(folder, true);
        }

        #region Helpers

        /// <summary>
        /// Starts POTGSvc.exe in its output folder and waits until its IPP and IPPS ports accept.
        /// </summary>
        private static Process Start(string vdf, int port)
        {
            var start = new ProcessStartInfo("mono", $"POTGSvc.exe \"{vdf}\" {port}")
            {
                WorkingDirectory = OutputFolder,
                UseShellExecute = false,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process service = Process.Start(start);
            foreach (int listening in new[] { port, 443 })
            {
                for (int tries = 0; ; tries++)
                {
                    try
                    {
                        using (new TcpClient("127.0.0.1", listening))
                        {
                            break;
                        }
                    }
                    catch (SocketException) when (tries < 150)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            return service;
        }

        /// <summary>
        /// Ctrl+C for the service.
        /// </summary>
        private static void Stop(Process service)
        {
            Process.Start("kill", "-INT " + service.Id).WaitForExit();
            if (!service.WaitForExit(10000))
            {
                service.Kill();
            }
        }

        private static byte[] Post(string url, byte[] ipp)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/ipp";
            // The shipped certificate is a self-signed test certificate.
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            using (Stream body = request.GetRequestStream())
            {
                body.Write(ipp, 0, ipp.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (var reply = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(reply);
                return reply.ToArray();
            }
        }

        /// <summary>
        /// An IPP 1.1 request: requested attributes for Get-Printer-Attributes, a PDF document
        /// format for Print-Job.
        /// </summary>
        private static byte[] Request(byte operation, params string[] requested)
        {
            var data = new List<byte> { 1, 1, 0, operation, 0, 0, 0, 1, 0x01 };
            Add(data, 0x47, "attributes-charset", "utf-8");
            Add(data, 0x48, "attributes-natural-language", "en");
            Add(data, 0x45, "printer-uri", "ipp://127.0.0.1/ipp/print");
            if (requested == null)
            {
                Add(data, 0x49, "document-format", "application/pdf");
            }
            else
            {
                for (int i = 0; i < requested.Length; i++)
                {
                    Add(data, 0x44, i == 0 ? "requested-attributes" : "", requested[i]);
                }
            }
            data.Add(0x03);
            return data.ToArray();
        }

        private static void Add(List<byte> data, byte tag, string name, string value)
        {
            data.Add(tag);
            data.AddRange(new[] { (byte)(name.Length >> 8), (byte)name.Length });
            data.AddRange(Encoding.ASCII.GetBytes(name));
            data.AddRange(new[] { (byte)(value.Length >> 8), (byte)value.Length });
            data.AddRange(Encoding.ASCII.GetBytes(value));
        }

        private static void CopyFolder(string source, string target)
        {
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target + file.Substring(source.Length)));
                File.Copy(file, target + file.Substring(source.Length));
            }
        }

        #endregion
    }
}
