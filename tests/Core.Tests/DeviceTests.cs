using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using IXVEVO.QUALALOR.SchemaLib;
using IXVEVO.QUALALOR.SchemaLib.LEDM;
using IXVEVO.QUALALOR.VirtualDeviceLib;
using UtilsLib;
using VdfUtilsLib;
using VirtualDeviceLib;
using Xunit;
using Path = System.IO.Path;

namespace Core.Tests
{
    /// <summary>
    /// Device profiles, on a copy of the service's sample VDF folder in a lower-case temp folder.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test works on its own copy and may
        /// delete or rewrite files freely.
        /// </summary>
        private readonly string vdf = CopySample();
        private string DeviceFolder { get { return vdf + "/devices/10000001"; } }
        /// <summary>
        /// Selects the profile with ID 10000001 under "devices", the same one DeviceFolder points
        /// at.
        /// </summary>
        private readonly Dictionary<string, string> selected = new Dictionary<string, string> { { "ID", "10000001" }, { "RelativePath", "devices" } };

        private static string CopySample()
        {
            // Guid format "N" gives 32 lower-case hex digits with no hyphens, so the folder name
            // is all lower case.
            string target = Path.Combine(Path.GetTempPath(), "vdf" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdf");
            // Only .xml files are copied. Any other file in the sample folder is absent from the
            // copy.
            foreach (string file in Directory.GetFiles(source, "*.xml", SearchOption.AllDirectories))
            {
                // Cutting the source prefix keeps each file's relative path, e.g. source +
                // "/devices/10000001.xml" becomes target + "/devices/10000001.xml".
                string copy = target + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return target;
        }

        private CJVirtualDevice Device()
        {
            // First throws if the machine has no loopback interface, which fails every test that
            // calls Device.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            return new CJVirtualDevice(new NetAdapterInfo(nic, IPAddress.Loopback, "host1", false), VdfManager.GetVirtualDeviceInfo(vdf));
        }

        [Fact]
        public void Load_DescriptorXml_GivesTheDeviceInfoAndKeepsItsUuid()
        {
            var device = new VirtualDevice(new FileLoader());
            Assert.True(device.Load(vdf, selected));
            VirtualDeviceInfo info = device.GetDeviceInfo();

            Assert.StartsWith("MFG:IXVEVO;MDL:Virtual Printer 100;", info.DeviceID);
            Assert.Equal("Virtual Printer 100", info.DeviceName);
            Assert.Equal("Virtual Printer 100", info.MakeAndModel);
            Assert.Equal("IXVEVO", info.Manufacturer);
            Assert.Equal("VP10000001", info.SerialNumber);
            Assert.Equal("VP100FN2001 || 2024-09-02", info.FwVersion);
            Assert.Equal(ServiceType.Print, info.ServiceList.Single().ServiceType);
            // Guid.Parse throws when the UUID is not a GUID, which fails the test.
            Guid.Parse(info.UUID);

            // Loading the same descriptor again must give the same UUID, so the UUID is kept
            // rather than made anew on each load.
            var again = new VirtualDevice(new FileLoader());
            again.Load(vdf + "/devices/10000001.xml");
            Assert.Equal(info.UUID, again.GetUUID());
            var fromInfo = new VirtualDevice(new FileLoader());
            Assert.True(fromInfo.Load(info));
            Assert.Equal("Virtual Printer 100", fromInfo.GetName());
        }

        [Fact]
        public void Load_ProbeMatch_ReadsTheVendorExtension()
        {
            // With the descriptor gone, Load has to take the device data from the probe match
            // written below.
            File.Delete(vdf + "/devices/10000001.xml");
            Directory.CreateDirectory(vdf + "/devices/WS-Discovery");
            File.WriteAllText(vdf + "/devices/WS-Discovery/Probematch.xml",
                "<wsd:ProbeMatch xmlns:wsd='urn:wsd' xmlns:hpd='urn:hpd' xmlns:pwg='urn:pwg'><hpd:VendorExtension>" +
                "<pwg:DeviceId>MFG:IXVEVO;MDL:Probe Printer;</pwg:DeviceId><pwg:SerialNumber>SN42</pwg:SerialNumber></hpd:VendorExtension></wsd:ProbeMatch>");

            var device = new VirtualDevice(new FileLoader());
            Assert.True(device.Load(vdf, selected));
            VirtualDeviceInfo info = device.GetDeviceInfo();
            Assert.Equal("Probe Printer", info.DeviceName);
            Assert.Equal("IXVEVO", info.Manufacturer);
            Assert.Equal("SN42", info.SerialNumber);
            Assert.Equal(5, info.ServiceList.Count);
        }

        [Fact]
        public void Load_ProductConfigDyn_ReadsTheProductInformation()
        {
            // With neither a descriptor nor a probe match, the data comes from the product
            // configuration, which gives no DeviceID.
            File.Delete(vdf + "/devices/10000001.xml");
            var device = new VirtualDevice(new FileLoader());
            Assert.True(device.Load(vdf, selected));
            VirtualDeviceInfo info = device.GetDeviceInfo();
            Assert.Equal("Virtual Printer 100", info.DeviceName);
            Assert.Equal("IXVEVO", info.Manufacturer);
            Assert.Equal("VP10000001", info.SerialNumber);
            Assert.Equal(string.Empty, info.DeviceID);
        }

        [Fact]
        public void VdfManager_FindsAndSelectsTheProfile()
        {
            Assert.Equal("VP10000001", VdfManager.GetVdfMetaDataList(vdf).Single().SerialNumber);
            Assert.Equal("Virtual Printer 100", VdfManager.GetVirtualDeviceInfo(vdf).DeviceName);
        }

        [Fact]
        public void VdfManager_AFolderWithoutMetaDataGivesNoDevice()
        {
            Assert.NotNull(VdfManager.GetVirtualDeviceInfo(vdf));
            // A second copy, so deleting MetaData.xml leaves the first folder able to give a
            // device.
            string other = CopySample();
            File.Delete(other + "/MetaData.xml");
            Assert.Null(VdfManager.GetVirtualDeviceInfo(other));
        }

        [Fact]
        public void RemoteUtils_GetHostName_AnAddressWithoutReverseRecordKeepsTheAddress()
        {
            // A link-local client address has no reverse DNS record.
            Assert.Equal("fe80::1%1", new RemoteUtils().GetHostName("fe80::1%1"));
            // An empty address gives an empty name rather than an exception.
            Assert.Equal(string.Empty, new RemoteUtils().GetHostName(""));
        }

        [Fact]
        public void CJVirtualDevice_ConnectDisconnectAndProfileValues()
        {
            CJVirtualDevice device = Device();
            device.Connect(ConnectionType.Wireless);
            Assert.Equal(AdapterType.WifiEmbedded, device.NetworkInfo.NetAdapterType);
            Assert.True(device.IsConnected);
            device.Connect(ConnectionType.Wired);
            Assert.Equal(AdapterType.Ethernet, device.NetworkInfo.NetAdapterType);
            device.Disconnect();
            Assert.Equal(AdapterType.Unknown, device.NetworkInfo.NetAdapterType);
            Assert.False(device.IsConnected);

            string uuid = device.DeviceInfo.UUID;
            // An empty first argument leaves the UUID as it was.
            device.SetDeviceProfileValues("", "0A1B2C3D4E5F", "New Model");
            Assert.Equal(uuid, device.DeviceInfo.UUID);
            Assert.Equal("0A1B2C3D4E5F", device.NetworkInfo.MacAddress);
            Assert.Equal("New Model", device.DeviceInfo.MakeAndModel);
        }

        [Fact]
        public void SchemaLib_ReadsAndUpdatesTheLedmFiles()
        {
            CJVirtualDevice device = Device();
            device.Connect(ConnectionType.Wired);
            var profile = new DeviceProfile();
            Assert.True(profile.Load(device));
            Assert.True(profile.IsValid);
            Assert.Equal("IXVEVO Virtual Printer 100", profile.ModelName);

            Status status = new ProductStatusDyn(device).GetCurrentStatusDetails();
            Assert.Equal("ready", status.Category);
            Assert.Equal(new[] { "K:80", "CMY:60" }, new ConsumableConfigDyn(device).GetInkDetails().Select(ink => ink.Code + ":" + ink.Level));

            var config = new ProductConfigDyn(device);
            Assert.Equal("VP100A", config.GetProductNumber());
            Assert.Equal("IXVEVO Virtual Printer 100", config.GetMakeAndModel());

            var adapters = new Adapters(device);
            Assert.Equal("0A1B2C3D4E5F", adapters.GetMACAddress(ConnectionType.Ethernet));
            // The changed MAC must reach Adapters.xml on the next update and be read back from
            // there.
            device.NetworkInfo.SetMacAddress("112233445566");
            Assert.True(adapters.UpdateMacAddressAndConnectionStatus());
            Assert.Equal("112233445566", adapters.GetMACAddress(ConnectionType.Ethernet));

            Directory.CreateDirectory(DeviceFolder + "/IoMgmt");
            // The placeholder host names must be replaced by "host1" from NetAdapterInfo, written
            // in upper case.
            File.WriteAllText(DeviceFolder + "/IoMgmt/IoConfig.xml", "<io:IoConfig xmlns:io='urn:io' xmlns:dd3='urn:dd3'><io:IoDeviceConfig><dd3:Hostname>x</dd3:Hostname><dd3:DefaultHostname>x</dd3:DefaultHostname></io:IoDeviceConfig></io:IoConfig>");
            Assert.True(new IoConfig(device).UpdateHostName());
            Assert.Contains("<dd3:Hostname>HOST1</dd3:Hostname>", File.ReadAllText(DeviceFolder + "/IoMgmt/IoConfig.xml"));
        }

        [Fact]
        public void Adapters_UpdateMarksOnlyTheAdapterInUseAndReportsAFailedSave()
        {
            string file = DeviceFolder + "/IoMgmt/Adapters.xml";
            // Adds a Wi-Fi adapter that is not connected, next to the wired one the device uses.
            File.WriteAllText(file, File.ReadAllText(file).Replace("</io:Adapters>",
                "<io:Adapter><map:ResourceNode><map:ResourceType><io:IoMgmtResourceType>WifiAdapter</io:IoMgmtResourceType></map:ResourceType></map:ResourceNode>" +
                "<io:HardwareConfig><dd:MacAddress>AABBCCDDEEFF</dd:MacAddress><dd:IsConnected>false</dd:IsConnected></io:HardwareConfig></io:Adapter></io:Adapters>"));
            CJVirtualDevice device = Device();
            device.Connect(ConnectionType.Wired);
            device.NetworkInfo.SetMacAddress("112233445566");
            var adapters = new Adapters(device);

            Assert.True(adapters.UpdateMacAddressAndConnectionStatus());
            Assert.Equal("112233445566", adapters.GetMACAddress(ConnectionType.Ethernet));
            Assert.Equal("AABBCCDDEEFF", adapters.GetMACAddress(ConnectionType.Wifi));
            // The Wi-Fi adapter keeps IsConnected false, because only the adapter in use is
            // marked.
            Assert.Contains("<dd:IsConnected>false</dd:IsConnected>", File.ReadAllText(file));

            // Another open handle that shares the file only for reading makes the save fail.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.False(adapters.UpdateMacAddressAndConnectionStatus());
            }
        }

        [Fact]
        public void CalibrationState_AFailedSaveIsReported()
        {
            // A folder where the state file belongs makes every save fail.
            Directory.CreateDirectory(DeviceFolder + "/Calibration/State.xml");
            var state = new CalibrationState(Device());
            // Both setters report the failed save by returning false rather than throwing.
            Assert.False(state.SetCalibrationAction("CalibrationInvalid"));
            Assert.False(state.SetCalibrationAsValid());
        }
    }
}
