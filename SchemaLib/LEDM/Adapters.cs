/*
 * Reads and edits a virtual device's IoMgmt Adapters.xml file. It can write the device's MAC
 * address and a connected flag into the matching adapter, clear every connected flag, or read back
 * the MAC for a requested connection type. Each public method first calls the base Load and works
 * only on the direct children of DoccumentRootElement; the update methods call Save only after
 * they have changed something. Adapters are matched to a type through up to three fallbacks in
 * order: resource type text, port type text, then any adapter. Failures are logged and reported as
 * false or an empty string, and exceptions raised after a successful load are caught rather than
 * rethrown.
 */
using System;
using System.Reflection;
using System.Xml;

using LogUtilLib;
using VirtualDeviceLib;
using UtilsLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    /// <summary>
    /// Class to hold device information from adapters.xml
    /// </summary>
    public class Adapters : LEDMFile
    {
        /// <summary>
        /// CJV device class to hold all device information
        /// </summary>
        private CJVirtualDevice CJvDevice { get; set; }

        /// <summary>
        /// default construct to initialize all member variables
        /// </summary>
        /// <param name="cjvDevice">instance of a virtual device</param>
        public Adapters(CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + @"\IoMgmt\Adapters.xml")
        {
            // Kept so the update method reads the device's current MAC and adapter type when it
            // runs. The base path is built from the device's directory first, so a null device
            // throws before this line.
            CJvDevice = cjvDevice;
        }

        /// <summary>
        /// Update mac address from json file into the LEDM device files
        /// </summary>
        /// <returns>if macaddress got updated in the given file</returns>
        public bool UpdateMacAddressAndConnectionStatus()
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());
            // Nothing in the file is read or changed unless Load returns true; a failed load skips
            // to the final error log and returns false.
            if (Load())
            {
                try
                {
                    // Flag to indicate if a value got updated in the xml
                    bool isMacAddressUpdated = false;
                    // The MAC comes from the device's network info, not from the file, and it is
                    // uppercased on every write below.
                    string macAddress = CJvDevice.NetworkInfo.MacAddress;

                    // A null or empty MAC returns false at once, leaves the file untouched and
                    // skips the final failure log.
                    if (string.IsNullOrEmpty(macAddress))
                    {
                        return false;
                    }

                    // Get Document Root element
                    XmlElement root = DoccumentRootElement;
                    if (root == null)
                    {
                        iLog.Error(@"Cannot load root element. Error : Invalid XML.");
                        return false;
                    }

                    // First pass: only direct children whose qualified name is exactly io:Adapter
                    // are considered, and they are matched by their IoMgmtResourceType text.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (@"io:Adapter" == node.Name.Trim())
                        {
                            // Get io:ResourceType element value
                            XmlElement resourceTypeElem =
                                node[@"map:ResourceNode"]?[@"map:ResourceType"]?[@"io:IoMgmtResourceType"];
                            // An adapter without this path is logged and skipped, so one malformed
                            // entry does not stop the others from being checked.
                            if (resourceTypeElem == null)
                            {
                                iLog.Error(
                                    @"Cannot load 'map:ResourceNode'/'map:ResourceType'/'io:IoMgmtResourceType' element. Error : Invalid XML.");
                                continue;
                            }

                            // Example: "EthernetAdapter" becomes "ethernetadapter" and then
                            // "ethernet", and "WifiAdapter" becomes "wifi". Any other text matches
                            // nothing, and so does a device whose adapter type is neither Ethernet
                            // nor Wifi.
                            string adapterType = resourceTypeElem.InnerText.Trim().ToLower().Replace(@"adapter", "");

                            // Ethernet matches only on an Ethernet device and wifi only on a wifi
                            // device. Several adapters may be updated, since there is no break.
                            if ((@"ethernet" == adapterType && CJvDevice.NetworkInfo.NetAdapterType == AdapterType.Ethernet)
                                || (@"wifi" == adapterType && CJvDevice.NetworkInfo.NetAdapterType == AdapterType.Wifi))
                            {
                                // Update Mac Address
                                var macAddressElem = node[@"io:HardwareConfig"]?[@"dd:MacAddress"];
                                // The MAC is written even when dd:IsConnected is missing, but the
                                // flag then stays false. That write reaches disk only if another
                                // adapter later sets the flag and Save runs.
                                if (macAddressElem != null)
                                {
                                    macAddressElem.InnerText = macAddress.ToUpper();
                                }

                                // Update Connection Status as true
                                var connectionStatusElem = node[@"io:HardwareConfig"]?[@"dd:IsConnected"];
                                if (connectionStatusElem != null)
                                {
                                    connectionStatusElem.InnerText = "true";
                                    isMacAddressUpdated = true;
                                }
                            }
                        }
                    }

                    // Second pass, run only if the first pass changed nothing. Adapters are
                    // matched by local name, so Adapter under any prefix qualifies, and by their
                    // DeviceConnectivityPortType text.
                    if (!isMacAddressUpdated)
                    {
                        foreach (XmlNode node in root.ChildNodes)
                        {
                            if (node.LocalName.Trim().Equals(@"Adapter"))
                            {
                                // Get dd:DeviceConnectivityPortType element value
                                XmlElement ddPortTypeElem =
                                    node[@"io:HardwareConfig"][@"dd:DeviceConnectivityPortType"];
                                if (ddPortTypeElem == null)
                                {
                                    iLog.Error(
                                        @"Cannot load 'io:HardwareConfig'/'dd:DeviceConnectivityPortType' element. Error : Invalid XML.");
                                    continue;
                                }

                                // Example: "EmbeddedEthernet" becomes "ethernet" and
                                // "EmbeddedWifi" becomes "wifi".
                                string adapterType = ddPortTypeElem.InnerText.Trim().ToLower().Replace(@"embedded", "");

                                if ((@"ethernet" == adapterType && CJvDevice.NetworkInfo.NetAdapterType == AdapterType.Ethernet)
                                    || (@"wifi" == adapterType && CJvDevice.NetworkInfo.NetAdapterType == AdapterType.Wifi))
                                {
                                    // Update Mac Address
                                    var macAddressElem = node[@"io:HardwareConfig"]?[@"dd:MacAddress"];
                                    if (macAddressElem != null)
                                    {
                                        macAddressElem.InnerText = macAddress.ToUpper();
                                    }

                                    // Update Connection Status as true
                                    var connectionStatusElem = node[@"io:HardwareConfig"][@"dd:IsConnected"];
                                    if (connectionStatusElem != null)
                                    {
                                        connectionStatusElem.InnerText = "true";
                                        isMacAddressUpdated = true;
                                        // Unlike the first pass, this pass stops at the first
                                        // adapter it marks as connected.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Last resort: the first io:Adapter that has dd:IsConnected receives the MAC
                    // and is marked connected, whatever its type.
                    if (!isMacAddressUpdated)
                    {
                        foreach (XmlNode node in root.ChildNodes)
                        {
                            if (@"io:Adapter" == node.Name.Trim())
                            {
                                // Update Mac Address
                                var macAddressElem = node[@"io:HardwareConfig"]?[@"dd:MacAddress"];
                                if (macAddressElem != null)
                                {
                                    macAddressElem.InnerText = macAddress.ToUpper();
                                }

                                // Update Connection Status as true
                                var connectionStatusElem = node[@"io:HardwareConfig"][@"dd:IsConnected"];
                                if (connectionStatusElem != null)
                                {
                                    connectionStatusElem.InnerText = "true";
                                    isMacAddressUpdated = true;
                                    break;
                                }
                            }
                        }
                    }

                    // The method returns Save's result. If no adapter was updated, it falls
                    // through to the failure log and returns false.
                    if (isMacAddressUpdated)
                    {
                        return Save();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised after loading is logged here; the method then still
                    // logs the generic failure and returns false.
                    iLog.Error(@"Update MacAddress and Connection Status getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                iLog.Error(@"Cannot load 'Adapters' file");
            }

            iLog.Error(@"Update MacAddress and Connection Status getting failed.");
            return false;
        }

        /// <summary>
        /// Update Connection Status to Disconnected from the LEDM device files
        /// </summary>
        /// <returns>if Connection Status got updated in the given file</returns>
        public bool UpdateDisconnectionStatus()
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());
            // As in the other methods, a failed load only logs and returns false.
            if (Load())
            {
                try
                {
                    // Flag to indicate if a value got updated in the xml
                    bool isConnectionStatusUpdated = false;

                    // Get Document Root element
                    XmlElement root = DoccumentRootElement;
                    if (root == null)
                    {
                        iLog.Error(@"Cannot load root element. Error : Invalid XML.");
                        return false;
                    }

                    // Each io:Adapter whose dd:IsConnected reads "true", ignoring case and
                    // surrounding spaces, is set to "false". The loop does not stop early, so
                    // every connected adapter is cleared.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (@"io:Adapter" == node.Name.Trim())
                        {
                            var connectionStatusElem = node[@"io:HardwareConfig"][@"dd:IsConnected"];
                            if (connectionStatusElem != null &&
                                @"true" == connectionStatusElem.InnerText.Trim().ToLower())
                            {
                                connectionStatusElem.InnerText = "false";
                                isConnectionStatusUpdated = true;
                            }
                        }
                    }

                    // If no adapter was connected, nothing is saved and the method returns false.
                    // So a false result does not distinguish an already disconnected file from a
                    // failure.
                    if (isConnectionStatusUpdated)
                    {
                        return Save();
                    }
                }
                catch (Exception ex)
                {
                    iLog.Error(@"Update Disconnection Status getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                iLog.Error(@"Cannot load 'Adapters' file");
            }

            iLog.Error(@"Update Disconnection Status getting failed.");
            return false;
        }

        /// <summary>
        /// Gets the MAC Address to the given connection type from the LEDM device files
        /// </summary>
        /// <returns>Got MAC Address from the given file</returns>
        public string GetMACAddress(ConnectionType connectionType)
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());
            if (Load())
            {
                try
                {
                    // Get Document Root element
                    XmlElement root = DoccumentRootElement;
                    if (root == null)
                    {
                        iLog.Error(@"Cannot load root element. Error : Invalid XML.");
                        return string.Empty;
                    }

                    // First lookup: adapters are matched by local name and by IoMgmtResourceType
                    // text with "adapter" removed, as in the update method. The first match that
                    // has a dd:MacAddress is returned trimmed.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (node.LocalName.Trim().Equals(@"Adapter"))
                        {
                            // Get Adapter Name element value
                            XmlElement adapterNameElem = node[@"map:ResourceNode"]?[@"map:ResourceType"]
                                ?[@"io:IoMgmtResourceType"];
                            if (adapterNameElem == null)
                            {
                                iLog.Error(
                                    @"Cannot load 'map:ResourceNode'/'map:ResourceType'/'io:IoMgmtResourceType' element. Error : Invalid XML.");
                                continue;
                            }

                            string adapterType = adapterNameElem.InnerText.Trim().ToLower().Replace(@"adapter", "");

                            // The requested connectionType is compared here, not the device's own
                            // adapter type, so a caller can ask for either adapter.
                            if ((@"ethernet" == adapterType && connectionType == ConnectionType.Ethernet) ||
                                (@"wifi" == adapterType && connectionType == ConnectionType.Wifi))
                            {
                                var macAddressElem = node[@"io:HardwareConfig"][@"dd:MacAddress"];
                                // A matching adapter without dd:MacAddress does not end the
                                // search; later adapters are still tried.
                                if (macAddressElem != null)
                                {
                                    return macAddressElem.InnerText.Trim();
                                }
                            }
                        }
                    }

                    iLog.Debug(
                        @"Cannot find the MAC Address for the given Adapter type in ['map:ResourceNode'/'map:ResourceType'/'io:IoMgmtResourceType'].");

                    // Second lookup, reached only if the first found nothing. It uses the same
                    // matching against DeviceConnectivityPortType text, with "embedded" removed.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (node.LocalName.Trim().Equals(@"Adapter"))
                        {
                            // Get Adapter Name element value
                            XmlElement portTypeElem =
                                node[@"io:HardwareConfig"][@"dd:DeviceConnectivityPortType"];
                            if (portTypeElem == null)
                            {
                                iLog.Error(
                                    @"Cannot load 'io:HardwareConfig'/'dd:DeviceConnectivityPortType' element. Error : Invalid XML.");
                                continue;
                            }

                            string adapterType = portTypeElem.InnerText.Trim().ToLower().Replace(@"embedded", "");

                            if ((@"ethernet" == adapterType && connectionType == ConnectionType.Ethernet) ||
                                (@"wifi" == adapterType && connectionType == ConnectionType.Wifi))
                            {
                                var macAddressElem = node[@"io:HardwareConfig"][@"dd:MacAddress"];
                                if (macAddressElem != null)
                                {
                                    return macAddressElem.InnerText.Trim();
                                }
                            }
                        }
                    }

                    iLog.Debug(
                        @"Cannot find the MAC Address for the given Adapter type in ['io:HardwareConfig'/'dd:DeviceConnectivityPortType'].");
                    
                    // The third lookup ignores the requested type and returns the first MAC found
                    // on any adapter, so the result may belong to a different connection type.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (node.LocalName.Trim().Equals(@"Adapter"))
                        {
                            var macAddressElem = node[@"io:HardwareConfig"][@"dd:MacAddress"];
                            if (macAddressElem != null)
                            {
                                return macAddressElem.InnerText.Trim();
                            }
                        }
                    }
                    
                    iLog.Debug(
                        @"Cannot find the MAC Address in empty Adapter type.");
                }
                catch (Exception ex)
                {
                    // Exceptions raised after loading are logged and end in an empty string, the
                    // same value returned when nothing is found.
                    iLog.Error(@"Update MacAddress and Connection Status getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                iLog.Error(@"Cannot load 'Adapters' file");
            }

            // The empty string covers every failure case: load failure, a missing root, no MAC
            // found and caught exceptions.
            return string.Empty;
        }
    }
}
