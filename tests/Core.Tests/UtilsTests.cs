/*
 * Checks the utility library one piece at a time: logging levels, INI files, network adapter and
 * address helpers, HTTP header text, print-job detection and saving, hex conversion, named queues,
 * XML namespaces and folder creation and moving. Each test works in its own folder or name built
 * from a new GUID and removes what it wrote, so reruns do not see old data. The log test reads the
 * same temp-folder log file that ServerTests counts failures in.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using LogUtilLib;
using UtilsLib;
using Xunit;
using Path = System.IO.Path;

namespace Core.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void LogManager_WritesTheLevelsLogSettingsEnables()
        {
            // The log file is shared across runs, so a fresh marker tells this run's lines from
            // older ones.
            string marker = Guid.NewGuid().ToString("N");
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            log.Information("info " + marker);
            log.Debug("debug " + marker);

            string[] lines = File.ReadAllLines(Path.Combine(Path.GetTempPath(), "CoreTests.log"));
            // The line must also carry the calling class name, taken from the MethodBase passed to
            // LogManager, and the level in braces.
            Assert.Contains(lines, line => line.Contains("info " + marker) && line.Contains("UtilsTests") && line.Contains("{INFORMATION}"));
            // The debug line must be absent, so the log settings in use leave Debug disabled.
            Assert.DoesNotContain(lines, line => line.Contains("debug " + marker));
        }

        [Fact]
        public void IniManager_ReadsBackWhatItSavedAndReplacesAKey()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            // The file is written with bare newlines, and the values read back must still be
            // found.
            File.WriteAllText(file, "[DeviceProfile]\nUUID=old\nHOSTNAME=host\n");
            var ini = new IniManager(file);
            // UUID already exists, so this must replace "old"; the next call adds a section that
            // was not in the file.
            ini.AddSetting("DeviceProfile", "UUID", "new");
            ini.AddSetting("Other", "Key", "value");
            ini.SaveSettings();

            var reread = new IniManager(file);
            Assert.Equal("new", reread.GetSetting("DeviceProfile", "UUID"));
            Assert.Equal("host", reread.GetSetting("DeviceProfile", "HOSTNAME"));
            Assert.Equal("value", reread.GetSetting("Other", "Key"));
            // A missing key gives null or an empty string, not an exception.
            Assert.True(string.IsNullOrEmpty(reread.GetSetting("DeviceProfile", "Missing")));
            File.Delete(file);
        }

        [Fact]
        public void NetAdapterInfo_ReadsARealInterfaceAndKeepsOnlyValidMacAddresses()
        {
            // The loopback adapter exists on every machine, so the test reads a real interface
            // without depending on network hardware.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            var info = new NetAdapterInfo(nic, IPAddress.Loopback, "host", true);

            Assert.Equal("127.0.0.1", info.IpAddressToString);
            Assert.Equal(nic.Id, info.NetworkInterfaceId);
            // With the last constructor argument true, the adapter type comes out as WifiEmbedded.
            Assert.Equal(AdapterType.WifiEmbedded, info.NetAdapterType);
            // Until SetMacAddress is called, MacAddress reads the interface's hardware address.
            Assert.Equal(info.HardwareAddress, info.MacAddress);
            Assert.True(info.IsValid);

            Assert.True(info.SetMacAddress("0a:1b:2c:3d:4e:5f"));
            Assert.False(info.SetMacAddress("not a mac"));
            // The rejected string left the earlier value, stored in upper case with its colons
            // removed.
            Assert.Equal("0A1B2C3D4E5F", info.MacAddress);
        }

        [Fact]
        public void HTTPHeader_WritesWireNamesAndReplacesARepeatedHeader()
        {
            var header = new HTTPHeader();
            header.SetStatusCode(HttpStatusCode.OK);
            header.AddProperty(HttpResponseHeader.ContentLength, "99");
            // A second ContentLength replaces the first, so only "120" appears in the text.
            header.AddProperty(HttpResponseHeader.ContentLength, "120");
            header.AddProperty(HttpResponseHeader.ContentType, "application/ipp");

            // Line breaks are normalised to \n so the comparison holds on Windows and Unix.
            string text = header.Get().Replace(Environment.NewLine, "\n");
            Assert.Equal("HTTP/1.1 200 OK\nContent-Length: 120\nContent-Type: application/ipp\n\n", text);
        }

        [Fact]
        public void ProcessPacket_DetectsAPdfAndSavesItAsAJobFile()
        {
            string device = "CoreTests " + Guid.NewGuid().ToString("N");
            byte[] pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj<<>>endobj\n%%EOF");
            // PrintJobManager keeps job state in static members, so Jobid is reset in case an
            // earlier test left one.
            PrintJobManager.Jobid = null;

            // The packet starts with %PDF and ends with %%EOF, so it is taken as a complete job
            // with its end delimiter found.
            Assert.True(PrintJobManager.ProcessPacket(pdf, device));
            Assert.Equal(PrintJobManager.PrintJobStatus.JobStatusEndDelimiterFound, PrintJobManager.Jobstatus);
            Assert.Equal(".pdf", PrintJobManager.getFileExtension());
            Assert.True(PrintJobManager.SaveJobFile(new byte[] { 0, 0, 0, 1 }, device));

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "/ConnectJetMobile_Jobs/" + device;
            // Single fails unless exactly one file was written under the device's folder, which
            // the GUID in the device name keeps apart from others.
            string saved = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Single();
            Assert.Equal("Job0001.pdf", Path.GetFileName(saved));
            Assert.Equal(pdf, File.ReadAllBytes(saved));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CJNetworkDetails_PicksAddressesByFamilyAndGivesNoMacForIPv6()
        {
            Assert.Equal(IPAddress.Loopback, CJNetworkDetails.GETIPV4("127.0.0.1"));
            // An IPv4 string gives no IPv6 address, so GETIPV6 returns null.
            Assert.Null(CJNetworkDetails.GETIPV6("127.0.0.1"));
            Assert.Equal(IPAddress.IPv6Loopback, CJNetworkDetails.GETIPV6("::1"));
            Assert.Equal(PhysicalAddress.None, CJNetworkDetails.GetMacAddress(IPAddress.IPv6Loopback));
        }

        [Fact]
        public void ToHexByteArray_PadsEveryOddDigitCount()
        {
            // Five hex digits, 12345, are padded to the even count 012345 and split into the bytes
            // 01 23 45.
            Assert.Equal(new byte[] { 0x01, 0x23, 0x45 }, UtilsLib.Common.Convert.ToHexByteArray(0x12345));
            Assert.Equal(new byte[] { 0x01, 0x23, 0x45, 0x67 }, UtilsLib.Common.Convert.ToHexByteArray(0x1234567));
            // ABC has three digits, so it becomes 0ABC, the bytes 0A and BC.
            Assert.Equal(new byte[] { 0x0A, 0xBC }, UtilsLib.Common.Convert.ToHexByteArray(0xABC));
        }

        [Fact]
        public void NamedQueue_ConcurrentConstructionKeepsOneQueuePerName()
        {
            string prefix = Guid.NewGuid().ToString("N");
            // Dividing i by 2 gives each name to exactly two parallel iterations; for example i =
            // 6 and i = 7 both write to prefix + 3.
            System.Threading.Tasks.Parallel.For(0, 100000, i => new NamedQueue(prefix + i / 2).Write(new byte[] { 1 }, 0, 1));

            for (int i = 0; i < 50000; i++)
            {
                // Two one-byte writes per name leave length 2 only if both constructions for that
                // name reached the same queue.
                Assert.Equal(2, new NamedQueue(prefix + i).Length);
            }
        }

        [Fact]
        public void GetNamespacesUsedIn_ListsOnlyNamespaceDeclarations()
        {
            var doc = new System.Xml.XmlDocument();
            // The document has one prefixed namespace declaration, an ordinary id attribute and
            // the reserved xml:lang attribute.
            doc.LoadXml("<root xmlns:a=\"urn:a\" id=\"7\" xml:lang=\"en\"><a:x/></root>");

            var namespaces = UtilsLib.Common.Common.GetNamespacesUsedIn(doc);
            Assert.Equal("urn:a", namespaces["a"]);
            // Only the xmlns:a declaration counts; id and xml:lang are not namespace declarations.
            Assert.Single(namespaces);
        }

        [Fact]
        public void CreateDirectoryTree_ReportsCreatedExistingAndFailedFolders()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A new folder gives true whether or not the second argument is false.
            Assert.True(UtilsLib.Path.CreateDirectoryTree(folder, false));
            Assert.True(Directory.Exists(folder));
            // With false as the second argument, a folder that already exists gives false; with
            // the default, the same folder gives true.
            Assert.False(UtilsLib.Path.CreateDirectoryTree(folder, false));
            Assert.True(UtilsLib.Path.CreateDirectoryTree(folder));

            string file = Path.Combine(folder, "file");
            File.WriteAllText(file, "x");
            // A path below a regular file cannot be created, so the call reports failure.
            Assert.False(UtilsLib.Path.CreateDirectoryTree(Path.Combine(file, "sub")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MoveFolderContent_KeepsTheSourceWhenASubfolderFailsToCopy()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "source"), destination = Path.Combine(root, "destination");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            // The destination already holds sub/a.txt, which makes copying the source's subfolder
            // fail.
            Directory.CreateDirectory(Path.Combine(destination, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "new");
            File.WriteAllText(Path.Combine(destination, "sub", "a.txt"), "old");

            // The move reports failure, and the source file keeps its content instead of being
            // removed.
            Assert.False(UtilsLib.Path.MoveFolderContent(source, destination));
            Assert.Equal("new", File.ReadAllText(Path.Combine(source, "sub", "a.txt")));
            Directory.Delete(root, true);
        }
    }
}
