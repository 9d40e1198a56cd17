using System;
using System.Net;
using System.Reflection;
using System.Xml;

using LogUtilLib;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    /// <summary>
    /// Class to hold device information from common protocols.xml for Wifi0
    /// </summary>
    public class Wifi0 : LEDMFile
    {
        /// <summary>
        /// CJV device class to hold all device information
        /// </summary>
        public CJVirtualDevice CJvDevice { get; set; }

        /// <summary>
        /// default construct to initialize all member variables
        /// </summary>
        /// <param name="cjvDevice">instance of a virtual device</param>
        public Wifi0(CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + @"\IoMgmt\Adapters\" + @"Wifi0\" + @"Protocols.xml")
        {
            // The file path is fixed at construction, so later changes to CJvDevice do not move
            // it.
            CJvDevice = cjvDevice;
        }
        
        /// <summary>
        /// Update Wifi0's IP in the LEDM file
        /// </summary>
        /// <param name="address">device IP address</param>
        /// <returns>true if Wifi0's IP is updated and saved, false otherwise</returns>
        public bool UpdateWifi0Ip(IPAddress address)
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());
            if (Load())
            {
                try
                {
                    // Flag to check if IP is changed
                    bool isIpChanged = false;

                    // Get Document Root element
                    XmlElement root = DoccumentRootElement;
                    if (root == null)
                    {
                        iLog.Error(@"Cannot load root element. Error : Invalid XML.");
                        return false;
                    }

                    // Every io:Protocol child gets the same address; protocols without the full
                    // path are skipped.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        if (node.Name.Trim() == "io:Protocol")
                        {
                            // Update io:IPv4Addresses
                            XmlNode ipNode = node?["io:Addresses"]?["io:IPv4Addresses"]?["io:IPv4Address"]?[
                                "dd:IPv4Address"];
                            if (ipNode == null)
                            {
                                iLog.Error(
                                    @"Cannot load 'io:Addresses'/'io:IPv4Addresses'/'io:IPv4Address'/'dd:IPv4Address' element. Error : Invalid XML.");
                                continue;
                            }

                            // A null address throws here and the catch turns it into a false
                            // result.
                            ipNode.InnerText = address.ToString();
                            isIpChanged = true;
                        }
                    }

                    // Save IPv4Address only when its updated
                    if (isIpChanged)
                    {
                        return Save();
                    }
                }
                catch (Exception ex)
                {
                    iLog.Error(@"Update IP Address getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                iLog.Error(@"Cannot load 'Wifi0' file");
            }

            iLog.Error(@"Update IP Address getting failed.");
            return false;
        }
    }
}
