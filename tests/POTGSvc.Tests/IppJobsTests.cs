/*
 * Drives POTGSvc.exe end to end over IPP: each test starts the service on its own port through
 * RunService, talks to it with hand-built requests, then stops it and checks its exit code and
 * log. Request, Head and Add encode an IPP 1.1 message byte by byte, Ipp posts it over HTTP or
 * HTTPS, and Reply decodes the status and the first value of each named attribute. PrintJob and
 * AssertSaved tie a reply's job-id to the file the service writes under the shared desktop job
 * folder. Job files, copied devices and temp folders are added to leftovers, which Dispose deletes
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IPPLib;
using UtilsLib;
using VdfUtilsLib;
using VirtualDeviceLib;
using Xunit;
using Path = System.IO.Path;

namespace POTGSvc.Tests
{
    /// <summary>
    /// Tests that start POTGSvc bind the fixed ports 631 and 443, so they run alone.
    /// </summary>
    [CollectionDefinition("POTGSvc fixed ports", DisableParallelization = true)]
    public class FixedPortsCollection
    {
    }

    /// <summary>
    /// The IPP jobs, each through POTGSvc.exe started as the README starts it and stopped with Ctrl+C.
    /// </summary>
    [Collection("POTGSvc fixed ports")]
    public class IppJobsTests : IDisposable
    {
        /// <summary>
        /// Tests run POTGSvc.exe with this as working directory, so a relative device argument such
        /// as "vdf" resolves against it.
        /// </summary>
        private static readonly string OutputFolder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Folder where job files of the sample device appear; AssertSaved appends a name such as
        /// Job0007.pdf.
        /// </summary>
        private static readonly string JobFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "/ConnectJetMobile_Jobs/Virtual Printer 100/Print/";

        /// <summary>
        /// A minimal PDF-shaped body; the tests only compare it byte for byte with the saved job
        /// file.
        /// </summary>
        private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj<<>>endobj\ntrailer<<>>\n%%EOF");

        /// <summary>
        /// Short JPEG-format body for the second document format; like Pdf it is only compared byte
        /// for byte with the saved file.
        /// </summary>
        private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x80, 0xC0, 0xFF, 0xD9 };

        /// <summary>
        /// Job files, device copies and temp folders a test leaves, removed after it.
        /// </summary>
        private readonly List<string> leftovers = new List<string>();

        [Fact]
        public void J1_StartsOnTheSampleDeviceAndStopsOnCtrlC()
        {
            // The only check here is that the port takes a TCP connection; RunService itself
            // checks the exit after Ctrl+C.
            RunService("vdf", 47631, port => Assert.True(Accepts(port)));
        }

        [Fact]
        public void J1_FolderWithoutMetaData_ExitsWithTheMessage()
        {
            // A fresh, empty temp folder, so the service finds no MetaData.xml in it.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "novdf" + Guid.NewGuid().ToString("N"))).FullName;
            // Run directly under mono, without script, since the service exits by itself and only
            // its standard error is read.
            var start = new ProcessStartInfo("mono", $"POTGSvc.exe {folder} 47632") { WorkingDirectory = OutputFolder, UseShellExecute = false, RedirectStandardError = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process service = Process.Start(start))
            {
                // Reading standard error to its end before WaitForExit keeps the child from
                // blocking on a full pipe.
                string error = service.StandardError.ReadToEnd();
                service.WaitForExit();
                // Removed before the asserts, so a failing assert does not leave the folder
                // behind.
                Directory.Delete(folder);
                Assert.Equal(1, service.ExitCode);
                Assert.Contains($"No virtual device can be loaded from '{folder}' (MetaData.xml).", error);
            }
        }

        [Fact]
        public void J2_GetPrinterAttributes_RequestedAndAll()
        {
            // Without a stored reply the attributes come from the device's LEDM files.
            RunService(CopySample(), 47633, port =>
            {
                // requested-attributes carries three keyword values: each empty name after the
                // first marks another value of the same attribute. Reply keeps only the first
                // value, so marker-levels is compared as a single number.
                Reply requested = Ipp(port, Request(0x0B, null, 0x44, "requested-attributes", "printer-state", 0x44, "", "printer-make-and-model", 0x44, "", "marker-levels"));
                Assert.Equal(0, requested.Status);
                Assert.Equal(3, requested.Int("printer-state"));
                Assert.Equal("IXVEVO Virtual Printer 100", requested.Text("printer-make-and-model"));
                Assert.Equal(80, requested.Int("marker-levels"));

                Reply all = Ipp(port, Request(0x0B, null, 0x44, "requested-attributes", "all"));
                Assert.Equal(0, all.Status);
                // With "all" and no stored reply, the reply holds just the charset and language
                // attributes.
                Assert.Equal(new[] { "attributes-charset", "attributes-natural-language" }, all.Values.Keys);
            });
        }

        [Fact]
        public void J3_PrintJob_PdfAndJpegAreEachSavedAsTheirOwnJob()
        {
            RunService("vdf", 47634, port =>
            {
                // The JPEG job gets the id right after the PDF one, and each document lands in its
                // own file.
                int pdf = PrintJob(port, Pdf, "application/pdf", ".pdf");
                Assert.Equal(pdf + 1, PrintJob(port, Jpeg, "image/jpeg", ".jpeg"));
            });
        }

        [Fact]
        public void J4_CreateJobThenSendDocument_SavesTheJob()
        {
            RunService("vdf", 47635, port =>
            {
                // Create-Job with only a name; the reply gives a job in state 5 (processing) that
                // still waits for its document.
                Reply created = Ipp(port, Request(0x05, null, 0x42, "job-name", "two steps"));
                int id = created.Int("job-id");
                Assert.Equal($"ipp://127.0.0.1/ipp/print/job-{id:0000}", created.Text("job-uri"));
                Assert.Equal(5, created.Int("job-state"));
                // Send-Document for that id; last-document true closes the job, so its document is
                // saved.
                Reply sent = Ipp(port, Request(0x06, Pdf, 0x21, "job-id", id, 0x49, "document-format", "application/pdf", 0x22, "last-document", true));
                Assert.Equal(0, sent.Status);
                Assert.Equal(id, sent.Int("job-id"));
                AssertSaved(id, ".pdf", Pdf);
            });
        }

        [Fact]
        public void J5_ValidateJob_LeavesLaterJobsTheirOwnIds()
        {
            RunService("vdf", 47636, port =>
            {
                // Validate-Job must succeed without taking a job id, which the consecutive ids of
                // the two Print-Jobs after it show.
                Assert.Equal(0, Ipp(port, Request(0x04, null, 0x49, "document-format", "application/pdf")).Status);
                int first = PrintJob(port, Pdf, "application/pdf", ".pdf");
                Assert.Equal(first + 1, PrintJob(port, Pdf, "application/pdf", ".pdf"));
            });
        }

        [Fact]
        public void J6_GetJobsAndGetJobAttributes_ReportTheLastJob()
        {
            RunService("vdf", 47637, port =>
            {
                int id = PrintJob(port, Pdf, "application/pdf", ".pdf");
                // Get-Jobs asking only for job-id; Reply keeps the first job-id in the reply,
                // which must be the job just printed.
                Reply jobs = Ipp(port, Request(0x0A, null, 0x44, "requested-attributes", "job-id"));
                Assert.Equal(0, jobs.Status);
                Assert.Equal(id, jobs.Int("job-id"));
                Reply job = Ipp(port, Request(0x09, null, 0x21, "job-id", id));
                Assert.Equal(0, job.Status);
                Assert.Equal(id, job.Int("job-id"));
                // 9 is the completed state, as PrintJob also expects.
                Assert.Equal(9, job.Int("job-state"));
            });
        }

        [Fact]
        public void J7_CancelJob_CancelsAnOpenJobButNotACompletedOne()
        {
            RunService("vdf", 47638, port =>
            {
                // Create-Job without a document leaves the job open, so Cancel-Job on it returns
                // success.
                int open = Ipp(port, Request(0x05, null)).Int("job-id");
                Assert.Equal(0, Ipp(port, Request(0x08, null, 0x21, "job-id", open)).Status);
                int completed = PrintJob(port, Pdf, "application/pdf", ".pdf");
                // 0x0404 is the not-possible status: a completed job can no longer be canceled.
                Assert.Equal(0x0404, Ipp(port, Request(0x08, null, 0x21, "job-id", completed)).Status);
            });
        }

        [Fact]
        public void J8_PrintUri_SavesTheServedDocument()
        {
            // Local HTTP server that hands out Pdf as the document the service fetches for
            // Print-URI.
            var documents = new HttpListener();
            documents.Prefixes.Add("http://127.0.0.1:47690/");
            documents.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = documents.GetContext();
                        // The length is set for every method, so a HEAD request learns the size
                        // without receiving a body.
                        context.Response.ContentLength64 = Pdf.Length;
                        if (context.Request.HttpMethod == "GET")
                        {
                            context.Response.OutputStream.Write(Pdf, 0, Pdf.Length);
                        }
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was closed.
                }
            }) { IsBackground = true }.Start();
            try
            {
                // The sample device's stored reply lists the http scheme.
                RunService("vdf", 47639, port =>
                {
                    // Print-URI pointing at the local server; the service downloads the document
                    // into the job file, which AssertSaved polls for.
                    Reply reply = Ipp(port, Request(0x03, null, 0x45, "document-uri", "http://127.0.0.1:47690/document.pdf"));
                    Assert.Equal(0, reply.Status);
                    AssertSaved(reply.Int("job-id"), ".pdf", Pdf);
                    // A later Print-Job gets the next id, so Print-URI took exactly one.
                    Assert.Equal(reply.Int("job-id") + 1, PrintJob(port, Jpeg, "image/jpeg", ".jpeg"));
                });
            }
            finally
            {
                // Closing the listener makes GetContext throw, which ends the serving thread.
                documents.Close();
            }
        }

        [Fact]
        public void J8_PrintUriAndSendUri_WithoutDocumentUri_GetBadRequest()
        {
            RunService("vdf", 47644, port =>
            {
                // Print-URI without document-uri is rejected with bad request (0x0400).
                Assert.Equal(0x0400, Ipp(port, Request(0x03, null)).Status);
                int id = Ipp(port, Request(0x05, null)).Int("job-id");
                // Send-URI for an open job, also without document-uri, gets the same status.
                Assert.Equal(0x0400, Ipp(port, Request(0x07, null, 0x21, "job-id", id, 0x22, "last-document", true)).Status);
            });
        }

        [Fact]
        public void J9_BadVersionAndMissingAttributes_GetTheErrorReplies()
        {
            RunService("vdf", 47640, port =>
            {
                byte[] request = Request(0x0B, null);
                // Version 0.0 instead of 1.1.
                request[0] = request[1] = 0;
                Reply badVersion = Ipp(port, request);
                Assert.Equal(0x0503, badVersion.Status);
                // The reply carries version 0.0, status 0x0503 and the request id 7 of the
                // request.
                Assert.Equal(new byte[] { 0, 0, 5, 3, 0, 0, 0, 7 }, badVersion.Bytes.Take(8));

                // Head ends the operation group after charset and language, so printer-uri is
                // absent.
                List<byte> noPrinterUri = Head(0x0B);
                noPrinterUri.Add(0x03);
                Assert.Equal(0x0400, Ipp(port, noPrinterUri.ToArray()).Status);
            });
        }

        [Fact]
        public void J10_Ipps_AnswersTwoRequestsOnTheTlsServer()
        {
            RunService("vdf", 47642, port =>
            {
                // Waits up to 150 × 200 ms = 30 s for the TLS port, which may open later than the
                // plain one.
                for (int tries = 0; !Accepts(IPPLib.Constants.IppsPort) && tries < 150; tries++)
                {
                    Thread.Sleep(200);
                }
                // Two requests, each on its own connection, since Ipp turns keep-alive off.
                Reply attributes = Ipp("https://127.0.0.1:443/ipp/print", Request(0x0B, null, 0x44, "requested-attributes", "printer-make-and-model"));
                Assert.Equal(0, attributes.Status);
                Assert.True(attributes.Values.ContainsKey("printer-make-and-model"));
                Reply printed = Ipp("https://127.0.0.1:443/ipp/print", Request(0x02, Pdf, 0x49, "document-format", "application/pdf"));
                Assert.Equal(0, printed.Status);
                AssertSaved(printed.Int("job-id"), ".pdf", Pdf);
            });
        }

        [Fact]
        public void J10_Ipps_ServerStartedAgainAfterStop_AnswersARequest()
        {
            // The service never starts a server again, so this one runs here; under Mono its
            // certificate path lies in the working directory, as for the service.
            string folder = Environment.CurrentDirectory;
            // Relative paths such as the "vdf" device resolve against the output folder; the
            // previous directory is put back in finally.
            Environment.CurrentDirectory = OutputFolder;
            try
            {
                // First loopback interface of the machine; First throws if there is none.
                NetworkInterface loopback = NetworkInterface.GetAllNetworkInterfaces().First(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                var device = new CJVirtualDevice(new NetAdapterInfo(loopback, IPAddress.Loopback, "host", false), VdfManager.GetVirtualDeviceInfo(Path.Combine(".", "vdf")));
                device.SetDeviceProfileValues(null, "0A1B2C3D4E5F", null);
                var server = new IPPSServer(device);
                // Start, wait for the port, then stop, so the second Start runs on a server that
                // has already been stopped once.
                Assert.True(server.Start());
                WaitUntilAccepting(IPPLib.Constants.IppsPort);
                server.Stop();

                Assert.True(server.Start());
                try
                {
                    WaitUntilAccepting(IPPLib.Constants.IppsPort);
                    Assert.Equal(0, Ipp("https://127.0.0.1:443/ipp/print", Request(0x0B, null, 0x44, "requested-attributes", "printer-make-and-model")).Status);
                }
                finally
                {
                    // Stopped in finally, so the port is freed for the other fixed-port tests even
                    // when the request fails.
                    server.Stop();
                }
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
        }

        [Fact]
        public void J13_Recorder_RecordsTheServiceAndASecondDeviceAnswersTheSame()
        {
            // The same Get-Printer-Attributes "all" request goes to both devices, and their
            // replies are compared byte for byte.
            byte[] request = Request(0x0B, null, 0x44, "requested-attributes", "all");
            string second = null;
            byte[] first = null;
            // The recorder is given only a host, so the service listens on the library's standard
            // IPP port here.
            RunService("vdf", IPPLib.Constants.IppPort, port =>
            {
                // Copied once the running device has written its UUID, so that both devices share it.
                second = CopySample();
                var recorder = new IPPRecorder("127.0.0.1");
                string error;
                // Records the running service into the copy's devices folder; on failure error
                // holds the reason and becomes the assert message.
                Assert.True(recorder.Record(Path.Combine(second, "devices"), out error), error);
                Assert.True(recorder.ValidateRecordedIPPMessage(File.ReadAllBytes(Path.Combine(second, "devices", "IPP", "IPPMessage.bin"))));
                // Reply of the live device, kept for the comparison after it stops.
                first = Ipp(port, request).Bytes;
            });
            // The copy now holds the recording, so its reply must equal the live one byte for
            // byte.
            RunService(second, 47643, port => Assert.Equal(first, Ipp(port, request).Bytes));
        }

        [Fact]
        public void J13_Recorder_WithNothingListening_ReturnsFalseWithItsMessage()
        {
            string folder = Path.Combine(Path.GetTempPath(), "recorded" + Guid.NewGuid().ToString("N"));
            // Registered before Record, so anything it creates is removed after the test.
            leftovers.Add(folder);
            string error;
            Assert.False(new IPPRecorder("127.0.0.1").Record(folder, out error));
            // With no service on the host, Record returns false and gives this message.
            Assert.Equal("IPP protocol not supported.", error);
        }

        [Fact]
        public void J15_TheLogReceivesTheServiceLines()
        {
            // The returned log is POTGSvc.log from this run's temp folder.
            string log = RunService("vdf", 47641, port => Ipp(port, Request(0x0B, null, 0x44, "requested-attributes", "printer-state")));
            Assert.Contains("[Program : Main()] {INFORMATION} Virtual Printer 100 listening on port 47641.", log);
            Assert.Contains("[IPPManager : GetPrinterAttributes()] {DEBUG} Creating response", log);
        }

        public void Dispose()
        {
            // A folder is removed with everything in it; the File.Delete after it covers entries
            // that are files.
            foreach (string leftover in leftovers)
            {
                if (Directory.Exists(leftover))
                {
                    Directory.Delete(leftover, true);
                }
                File.Delete(leftover);
            }
        }

        #region Helpers

        /// <summary>
        /// Runs POTGSvc.exe in its output folder on a terminal (under Mono, Ctrl+C reaches the
        /// program only there), lets talk use its port, stops it with Ctrl+C and returns its log.
        /// exec leaves no shell between script and mono to die of the Ctrl+C itself.
        /// </summary>
        private string RunService(string vdf, int port, Action<int> talk)
        {
            // Per-run temp folder, set as TMPDIR below so POTGSvc.log lands here; leftovers
            // removes it.
            string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "potgsvc" + Guid.NewGuid().ToString("N"))).FullName;
            leftovers.Add(temp);
            // script -qefc runs the command quietly on a pseudo-terminal, flushes output, returns
            // the child's exit code and writes its transcript to /dev/null.
            var start = new ProcessStartInfo("script", $"-qefc \"exec mono POTGSvc.exe {vdf} {port}\" /dev/null")
            {
                WorkingDirectory = OutputFolder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // Lets Mono resolve paths the service writes with other case or separators.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["TERM"] = "xterm";
            // The log goes to the temp path.
            start.EnvironmentVariables["TMPDIR"] = temp;
            using (Process service = Process.Start(start))
            {
                try
                {
                    // Polls up to 150 × 200 ms = 30 s; a service that exits early fails the test
                    // at once instead of waiting out the tries.
                    for (int tries = 0; !Accepts(port); tries++)
                    {
                        Assert.True(tries < 150 && !service.HasExited, "POTGSvc does not listen.");
                        Thread.Sleep(200);
                    }
                    talk(port);
                }
                catch
                {
                    // Any failure kills the service before rethrowing, so no process stays bound
                    // to the port.
                    service.Kill();
                    throw;
                }
                // Character 0x03 typed into the terminal makes it send Ctrl+C (SIGINT) to mono.
                service.StandardInput.Write('\x03');
                service.StandardInput.Flush();
                // Output is read to its end before WaitForExit, so a full pipe cannot stall the
                // exit.
                string output = service.StandardOutput.ReadToEnd();
                service.WaitForExit();
                // With script -e this is the service's own exit code after Ctrl+C.
                Assert.Equal(0, service.ExitCode);
                Assert.Contains("Stopped.", output);
            }
            // Read only after exit, once the service has written its log.
            return File.ReadAllText(Path.Combine(temp, "POTGSvc.log"));
        }

        private static void WaitUntilAccepting(int port)
        {
            // Up to 50 × 100 ms = 5 s.
            for (int tries = 0; !Accepts(port); tries++)
            {
                Assert.True(tries < 50, "Port " + port + " does not accept.");
                Thread.Sleep(100);
            }
        }

        private static bool Accepts(int port)
        {
            try
            {
                // The TcpClient constructor connects at once; a refused connection throws
                // SocketException and counts as not listening.
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Print-Job of a document: the reply names a completed job whose file holds the document.
        /// </summary>
        private int PrintJob(int port, byte[] document, string format, string extension)
        {
            // Print-Job (0x02) with the document after the attributes; it must succeed, give a
            // job-uri built from the zero-padded id (job-0012 for id 12) and state 9 (completed).
            Reply reply = Ipp(port, Request(0x02, document, 0x49, "document-format", format));
            Assert.Equal(0, reply.Status);
            int id = reply.Int("job-id");
            Assert.Equal($"ipp://127.0.0.1/ipp/print/job-{id:0000}", reply.Text("job-uri"));
            Assert.Equal(9, reply.Int("job-state"));
            AssertSaved(id, extension, document);
            return id;
        }

        private void AssertSaved(int id, string extension, byte[] document)
        {
            // Id 7 with ".pdf" gives Job0007.pdf under JobFolder.
            string file = JobFolder + $"Job{id:0000}{extension}";
            // Print-URI saves the document after its reply.
            for (int tries = 0; !File.Exists(file) && tries < 50; tries++)
            {
                Thread.Sleep(200);
            }
            // Registered before the read, so Dispose removes the file even if the compare fails; a
            // file that never appears makes ReadAllBytes throw and fails the test.
            leftovers.Add(file);
            Assert.Equal(document, File.ReadAllBytes(file));
        }

        /// <summary>
        /// A copy of the sample device without its stored Get-Printer-Attributes reply.
        /// </summary>
        private string CopySample()
        {
            string sample = Path.Combine(OutputFolder, "vdf");
            string device = Path.Combine(Path.GetTempPath(), "vdf" + Guid.NewGuid().ToString("N"));
            leftovers.Add(device);
            // Paths containing "/IPP/" are skipped, which drops the stored reply; the match uses
            // forward slashes, as Unix paths under Mono have.
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories).Where(file => !file.Contains("/IPP/")))
            {
                // The relative part keeps its leading separator, so sample/devices/a.xml becomes
                // device/devices/a.xml; its folder is created before the copy.
                Directory.CreateDirectory(Path.GetDirectoryName(device + file.Substring(sample.Length)));
                File.Copy(file, device + file.Substring(sample.Length));
            }
            return device;
        }

        private static Reply Ipp(int port, byte[] request)
        {
            // Plain HTTP on the given port, under the same printer path the requests name in
            // printer-uri.
            return Ipp($"http://127.0.0.1:{port}/ipp/print", request);
        }

        private static Reply Ipp(string url, byte[] request)
        {
            var http = (HttpWebRequest)WebRequest.Create(url);
            // The shipped certificate of the IPPS server is a self-signed test certificate.
            http.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            http.Method = "POST";
            http.ContentType = "application/ipp";
            // Each request uses its own connection, and a reply must come within 20 s.
            http.KeepAlive = false;
            http.Timeout = 20000;
            using (Stream body = http.GetRequestStream())
            {
                body.Write(request, 0, request.Length);
            }
            // GetResponse throws on HTTP error codes, so the tests rely on IPP errors arriving as
            // HTTP success with the IPP status in the body, where Reply reads it.
            using (WebResponse response = http.GetResponse())
            using (var reply = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(reply);
                return new Reply(reply.ToArray());
            }
        }

        /// <summary>
        /// Version 1.1, the operation, request id 7, and the operation group's charset and language.
        /// </summary>
        private static List<byte> Head(byte operation)
        {
            // The operation id goes into the low byte only, so it must be below 256; 0x01 opens
            // the operation attributes group.
            var data = new List<byte> { 1, 1, 0, operation, 0, 0, 0, 7, 0x01 };
            // Charset and language come first in the group, ahead of printer-uri and the caller's
            // attributes.
            Add(data, 0x47, "attributes-charset", "utf-8");
            Add(data, 0x48, "attributes-natural-language", "en");
            return data;
        }

        /// <summary>
        /// An IPP request: Head, printer-uri, the attributes given as tag, name, value, then the
        /// document.
        /// </summary>
        private static byte[] Request(byte operation, byte[] document, params object[] attributes)
        {
            List<byte> data = Head(operation);
            Add(data, 0x45, "printer-uri", "ipp://127.0.0.1/ipp/print");
            // Attributes are read three at a time as tag, name, value; the tag arrives boxed as
            // int, hence the (byte)(int) unboxing.
            for (int i = 0; i < attributes.Length; i += 3)
            {
                Add(data, (byte)(int)attributes[i], (string)attributes[i + 1], attributes[i + 2]);
            }
            // 0x03 ends the attributes; a document, if any, follows it unchanged.
            data.Add(0x03);
            return data.Concat(document ?? new byte[0]).ToArray();
        }

        private static void Add(List<byte> data, byte tag, string name, object value)
        {
            // The value's type picks its encoding: int as four big-endian bytes (7 → 00 00 00 07),
            // bool as one byte, anything else cast to string and sent as ASCII.
            byte[] bytes = value is int number ? BitConverter.GetBytes(IPAddress.HostToNetworkOrder(number))
                : value is bool flag ? new[] { (byte)(flag ? 1 : 0) }
                : Encoding.ASCII.GetBytes((string)value);
            data.Add(tag);
            // Name and value lengths are two-byte big-endian: "job-id" gives 00 06, and an empty
            // name gives 00 00, which marks another value of the previous attribute.
            data.AddRange(new[] { (byte)(name.Length >> 8), (byte)name.Length });
            data.AddRange(Encoding.ASCII.GetBytes(name));
            data.AddRange(new[] { (byte)(bytes.Length >> 8), (byte)bytes.Length });
            data.AddRange(bytes);
        }

        /// <summary>
        /// An IPP reply: its status and the first value of each named attribute.
        /// </summary>
        private sealed class Reply
        {
            public readonly byte[] Bytes;

            public readonly Dictionary<string, byte[]> Values = new Dictionary<string, byte[]>();

            public Reply(byte[] bytes)
            {
                Bytes = bytes;
                // Parsing starts after version, status and request id (8 bytes) and stops at the
                // end tag 0x03 or the end of the data.
                for (int i = 8; i < bytes.Length && bytes[i] != 0x03;)
                {
                    // Tags below 0x10 open attribute groups and carry no name or value.
                    if (bytes[i] < 0x10)
                    {
                        i++;
                        continue;
                    }
                    // The name length sits in the two bytes after the value tag, and the name
                    // follows it.
                    string name = Encoding.ASCII.GetString(bytes, i + 3, bytes[i + 1] << 8 | bytes[i + 2]);
                    i += 3 + name.Length;
                    int length = bytes[i] << 8 | bytes[i + 1];
                    // Empty names are further values of the previous attribute, and a repeated
                    // name belongs to a later group, such as another job; only the first value of
                    // each name is kept.
                    if (name.Length > 0 && !Values.ContainsKey(name))
                    {
                        Values[name] = bytes.Skip(i + 2).Take(length).ToArray();
                    }
                    i += 2 + length;
                }
            }

            /// <summary>
            /// Bytes 2 and 3 read big-endian; 0 is success, and 04 04 gives 0x0404.
            /// </summary>
            public int Status => Bytes[2] << 8 | Bytes[3];

            /// <summary>
            /// The stored bytes are big-endian: on a little-endian host 00 00 00 05 reads as
            /// 0x05000000, and NetworkToHostOrder turns it back into 5. A missing name throws
            /// KeyNotFoundException.
            /// </summary>
            public int Int(string name) => IPAddress.NetworkToHostOrder(BitConverter.ToInt32(Values[name], 0));

            public string Text(string name) => Encoding.ASCII.GetString(Values[name]);
        }

        #endregion
    }
}
