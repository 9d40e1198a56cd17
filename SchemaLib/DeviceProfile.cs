using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

using IXVEVO.QUALALOR.SchemaLib.LEDM;
using LogUtilLib;
using UtilsLib;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib
{
    /// <summary>
    /// Class to hold Device properties
    /// </summary>
    public class DeviceProfile
    {
        /// <summary>
        /// Flag to indicate if the device is valid or not
        /// </summary>
        public bool IsValid { get; private set; }
        /// <summary>
        /// Device IP address
        /// </summary>
        public string IPAddress { get; private set; }
        /// <summary>
        /// Device name
        /// </summary>
        public string DeviceName { get; private set; }
        /// <summary>
        /// Device ID
        /// </summary>
        public string DeviceID { get; private set; }
        /// <summary>
        /// Friendly name : hostname (model name)
        /// </summary>
        public string FriendlyName
        {
            // Empty HostName or ModelName still yields the separators, e.g. " ()" before Load has
            // run.
            get { return HostName + " (" + ModelName + ")"; }
        }
        /// <summary>
        /// Device model name
        /// </summary>
        public string ModelName { get; private set; }
        /// <summary>
        /// Device firmware version
        /// </summary>
        public string FirmwareVersion { get; private set; }
        /// <summary>
        /// Device serial number
        /// </summary>
        public string SerialNumber { get; private set; }
        /// <summary>
        /// Device manufacturer name
        /// </summary>
        public string Manufacturer { get; private set; }
        /// <summary>
        /// Device model number
        /// </summary>
        public string ModelNumber { get; private set; }
        /// <summary>
        /// Device category
        /// </summary>
        public string DeviceCategory { get; private set; }
        /// <summary>
        /// Device UUID
        /// </summary>
        public string UUID { get; set; }
        /// <summary>
        /// Host name
        /// </summary>
        public string HostName { get; private set; }
        /// <summary>
        /// Device service reference address
        /// </summary>
        public string ServiceReferenceAddress { get; set; }
        /// <summary>
        /// List of services available in the device
        /// </summary>
        public List<DeviceService> ServiceList { get; private set; }
        /// <summary>
        /// String representation of service list
        /// </summary>
        public string ServiceListToString
        {
            get
            {
                // Returns null rather than an empty string when ServiceList is null; an empty list
                // joins to an empty string.
                if (ServiceList != null)
                {
                    string[] serviceNames = ServiceList.Select(o => o.Name).ToArray();
                    // Names are space-separated in list order, e.g. services "Print" and "Scan"
                    // give "Print Scan".
                    return string.Join(" ", serviceNames);
                }
                return null;
            }
        }
        /// <summary>
        /// Switch adapters hardware address
        /// </summary>
        public string HardwareAddress { get; private set; }
        /// <summary>
        /// Device MAC address
        /// </summary>
        public string MacAddress { get; private set; }
        /// <summary>
        /// Network adapter type
        /// </summary>
        public string NetAdapterTypeTostring { get; private set; }
        /// <summary>
        /// Network adapter type
        /// </summary>
        public AdapterType NetAdapterType { get; private set; }
        /// <summary>
        /// IPv6 Address list if IPV6 configured for that particular Adapter (Ethernet/WiFi)
        /// </summary>
        public List<IPAddress> IPv6AddressList { get; private set; }
        /// <summary>
        /// Custom HTTP header server property
        /// </summary>
        public string ServerProperty { get; private set; }
        /// <summary>
        /// HardwareID - constructed using Device's property (eg) - VEN_03F0&amp;DEV_3550&amp;SUBSYS_7E09
        /// </summary>
        public string HardwareID
        {
            // Built from ModelName and ModelNumber as they stand after Load, so a ModelName with
            // the manufacturer prefix and spaces ends up inside the DEV_ part unchanged.
            get { return "VEN_03F0&amp;DEV_" + ModelName + "&amp;SUBSYS_" + ModelNumber; }
        }
        /// <summary>
        /// Device's Manufacturer URL (eg) - http://www.hp.com/
        /// </summary>
        public string ManufacturerURL
        {
            get { return @"http://www.hp.com/"; }
        }
        /// <summary>
        /// Device's Presentation URL (eg) - http://10.155.87.23/
        /// </summary>
        public string PresentationURL
        {
            get { return "http://" + IPAddress; }
        }
        /// <summary>
        /// Device foundation - gets populated based on the device's services.
        /// Without Fax - PrintFax.Printer.MFP PrintFax.Printer.Inkjet Imaging.Scanner
        /// With Fax - PrintFax.Printer.MFP PrintFax.Printer.Inkjet Imaging.Scanner PrintFax.FAX
        /// </summary>
        public string DeviceFoundation
        {
            get
            {
                // Throws if ServiceList is null, which Load can cause by copying the virtual
                // device's list directly.
                if (ServiceList.Any(o => o.ServiceType == ServiceType.Fax))
                {
                    return "PrintFax.Printer.MFP PrintFax.Printer.Inkjet Imaging.Scanner PrintFax.FAX";
                }
                else
                {
                    return "PrintFax.Printer.MFP PrintFax.Printer.Inkjet Imaging.Scanner";
                }
            }
        }
        /// <summary>
        /// Device Foundation as Device category in detail
        /// </summary>
        public string DeviceCategoryInDetail
        {
            get { return DeviceFoundation; }
        }

        /// <summary>
        /// Default constructor to initialize all members
        /// </summary>
        public DeviceProfile()
        {
            // The profile stays invalid until Load succeeds.
            IsValid = false;

            DeviceCategory = string.Empty;
            FirmwareVersion = string.Empty;
            IPAddress = string.Empty;
            Manufacturer = string.Empty;
            ModelName = string.Empty;
            ModelNumber = string.Empty;
            SerialNumber = string.Empty;
            UUID = string.Empty;
            DeviceID = string.Empty;
            DeviceName = string.Empty;
            HostName = string.Empty;
            ServiceList = new List<DeviceService>();
            ServiceReferenceAddress = string.Empty;
            HardwareAddress = string.Empty;
            MacAddress = string.Empty;
            NetAdapterTypeTostring = string.Empty;
            NetAdapterType = AdapterType.None;
            ServerProperty = string.Empty;
            // Every string starts empty and every list starts empty so the derived properties work
            // before Load is called.
            IPv6AddressList = new List<IPAddress>();
        }

        /// <summary>
        /// Load device's property using a virtual device
        /// </summary>
        /// <param name="cjvDevice">instance of a virtual device</param>
        /// <returns>true if device if valid, false otherwise</returns>
        public bool Load(CJVirtualDevice cjvDevice)
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());

            // Each early return leaves the profile exactly as it was before the call.
            if (cjvDevice == null)
            {
                iLog.Error(@"CJ virtual device is NULL");
                return false;
            }

            if (cjvDevice.DeviceInfo == null || cjvDevice.NetworkInfo == null)
            {
                iLog.Error(@"CJ virtual device's device info / network info is NULL");
                return false;
            }

            // Every Trim below throws if the source value is null; that exception is not caught
            // here.
            IPAddress = cjvDevice.NetworkInfo.IpAddressToString.Trim();

            DeviceCategory = cjvDevice.DeviceInfo.DeviceCategory.Trim();
            Manufacturer = cjvDevice.DeviceInfo.Manufacturer.Trim();
            // The match is exact and case-sensitive, so only this precise spelling is replaced.
            if (Manufacturer.Equals(@"Hewlett-Packard"))
            {
                Manufacturer = "IXVEVO";
            }
            ModelName = cjvDevice.DeviceInfo.DeviceName.Trim();

            // Trim the manufacturer prefix from the simulator's device name.
            if (ModelName.ToUpper().IndexOf("IXVEVO") == 0)
            {
                // TrimStart removes any leading run of these characters, not a fixed prefix, so
                // "HPHP..." loses all of them and "IXVEVO..." is left unchanged because it starts
                // with neither letter.
                ModelName = ModelName.TrimStart('H', 'P');
                ModelName = ModelName.TrimStart('h', 'p');
            }
            // In this pattern "*" applies only to the final "d", so it matches "Hewlett-Packar"
            // followed by any number of "d" characters, in any letter case.
            ModelName = Regex.Replace(ModelName, @"Hewlett-Packard*", "", RegexOptions.IgnoreCase);
            ModelName = Regex.Replace(ModelName, @"Hewlett - Packard*", "", RegexOptions.IgnoreCase);
            // Add the manufacturer name before the model name,
            // because the manufacturer prefix was removed above
            if (Manufacturer.Equals(@"Hewlett-Packard") || Manufacturer.Equals("IXVEVO"))
            {
                // Example: Manufacturer "IXVEVO" and a stripped model "Foo 123" give "IXVEVO Foo
                // 123".
                ModelName = Manufacturer.Trim() + " " + ModelName.Trim();
            }

            SerialNumber = cjvDevice.DeviceInfo.SerialNumber.Trim();
            UUID = cjvDevice.DeviceInfo.UUID.Trim();
            DeviceID = cjvDevice.DeviceInfo.DeviceID.Trim();
            // DeviceName keeps the raw simulator name, while ModelName holds the cleaned form.
            DeviceName = cjvDevice.DeviceInfo.DeviceName.Trim();
            HostName = cjvDevice.NetworkInfo.HostName.Trim().ToUpper();
            // The list is shared with the virtual device rather than copied, so changes made on
            // either side show on the other.
            ServiceList = cjvDevice.DeviceInfo.ServiceList;
            ServiceReferenceAddress = cjvDevice.DeviceInfo.DeviceServiceReferenceAddress.Trim();
            HardwareAddress = cjvDevice.NetworkInfo.HardwareAddress.Trim();
            MacAddress = cjvDevice.NetworkInfo.MacAddress.Trim();
            NetAdapterTypeTostring = cjvDevice.NetworkInfo.NetAdapterTypeToString.Trim();

            NetAdapterType = cjvDevice.NetworkInfo.NetAdapterType;

            IPv6AddressList = cjvDevice.NetworkInfo.IPv6AddressList;

            // Get information from or update values into LEDM files
            ProductConfigDyn productConfigDyn = new ProductConfigDyn(cjvDevice);
            // A constructor never returns null, so this check always passes.
            if (productConfigDyn != null)
            {
                // Update device profile firmware version from LEDM product-config-dyn.xml file
                FirmwareVersion = productConfigDyn.GetFirmwareVersion();

                // Update device profile model number from LEDM product-config-dyn.xml file
                ModelNumber = productConfigDyn.GetModelNumber();

                // Update the device IP to LEDM product-config-dyn.xml file
                productConfigDyn.SetIpAddress(cjvDevice.DeviceInfo.DeviceDirectory, IPAddress);
            }

            // set default custom HTTP header
            ServerProperty = @"gSOAP/2.7";

            // Returns true even when the LEDM values are empty.
            IsValid = true;
            return true;
        }
    }
}
