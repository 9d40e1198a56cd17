using System;
using System.Reflection;
using System.Xml;

using LogUtilLib;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    /// <summary>
    /// Class to hold device information from common Resolvematch.xml
    /// </summary>
    public class ResolveMatch : LEDMFile
    {
        /// <summary>
        /// CJV device class to hold all device information
        /// </summary>
        public CJVirtualDevice CJvDevice { get; set; }

        /// <summary>
        /// default construct to initialize all member variables
        /// </summary>
        /// <param name="cjvDevice">instance of a virtual device</param>
        public ResolveMatch(CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceBaseDirectory + @"\WS-Discovery\Resolvematch.xml")
        {
            // This file lives under DeviceBaseDirectory, not the per-device directory that the
            // adapter files use.
            CJvDevice = cjvDevice;
        }

        /// <summary>
        /// Update device Mac Address
        /// </summary>
        /// <param name="macAddress">device Mac Address</param>
        /// <returns>true if Mac Address is updated and saved, false otherwise</returns>
        public bool UpdateProbeResolveMac(string macAddress)
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());
            if (Load())
            {
                try
                {
                    // Flag to check if Mac Address is changed
                    bool isMacAdressChanged = false;

                    // Get Document Root element
                    XmlElement root = DoccumentRootElement;
                    if (root == null)
                    {
                        iLog.Error(@"Cannot load root element. Error : Invalid XML.");
                        return false;
                    }

                    foreach (XmlNode node in root.ChildNodes)
                    {
                        // Only direct children of the root named exactly with this prefix are
                        // examined.
                        if (node.Name.Trim() == "hpd:VendorExtension")
                        {
                            // Update Mac Address
                            XmlNode macNode = node?["dd:HardwareAddress"];
                            if (macNode == null)
                            {
                                iLog.Error(
                                    @"Cannot load 'hpd:VendorExtension'/'dd:HardwareAddress' element. Error : Invalid XML.");
                                continue;
                            }

                            // The MAC is written exactly as given, with no case change, unlike
                            // Adapters, which uppercases it.
                            macNode.InnerText = macAddress;
                            isMacAdressChanged = true;
                        }
                    }

                    // Save Mac Address only when its updated
                    if (isMacAdressChanged)
                    {
                        return Save();
                    }
                }
                catch (Exception ex)
                {
                    iLog.Error(@"Update MAC Address getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                iLog.Error(@"Cannot load 'ResolveMatch' file");
            }

            iLog.Error(@"Update MAC Address getting failed.");
            return false;
        }
    }
}
