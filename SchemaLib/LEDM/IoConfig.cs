/*
 * Writes the device's network host name into IoMgmt/IoConfig.xml under the device directory.
 * UpdateHostName reloads the file through the base Load, reads HostName from the device's
 * NetworkInfo and upper-cases it. It then sets Hostname and DefaultHostname under
 * io:IoDeviceConfig and saves. The result is the Save result, or false when the load, the host
 * name or the element lookup fails.
 */
using System;
using System.Reflection;
using System.Xml;
using LogUtilLib;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class IoConfig : LEDMFile
    {
        #region properties
        private CJVirtualDevice CJvDevice { get; set; }
        #endregion

        #region constructor
        public IoConfig(global::VirtualDeviceLib.CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + "\\IoMgmt\\IoConfig.xml")
        {
            this.CJvDevice = cjvDevice;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Copies the device host name, in upper case, into both Hostname and DefaultHostname. An
        /// empty host name returns false without writing anything.
        /// </summary>
        public bool UpdateHostName()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    // A null NetworkInfo throws inside the try, and the catch logs it and gives
                    // false.
                    string hostname = CJvDevice.NetworkInfo.HostName;
                    if (string.IsNullOrEmpty(hostname))
                    {
                        // This early return writes no log entry and leaves the file untouched.
                        return false;
                    }

                    // Upper-casing follows the current culture; for example "printer-01" becomes
                    // "PRINTER-01" in both elements.
                    hostname = hostname.ToUpper();

                    if (this.DoccumentRootElement == null)
                    {
                        log.Error("Cannot load root element. Error : Invalid XML.");
                        return false;
                    }

                    // If io:IoDeviceConfig is missing, the indexer returns null and the second
                    // index throws, which ends up in the catch and returns false.
                    XmlElement ioDeviceConfig_Node_Hostname = this.DoccumentRootElement["io:IoDeviceConfig"]["dd3:Hostname"];
                    // Each element is checked on its own, so a missing Hostname is only logged
                    // while DefaultHostname is still written, and the same holds the other way
                    // round.
                    if (ioDeviceConfig_Node_Hostname == null)
                    {
                        log.Error("Cannot load 'io:IoDeviceConfig'/'dd3:Hostname' element. Error : Invalid XML.");
                    }
                    else
                    {
                        ioDeviceConfig_Node_Hostname.InnerText = hostname;
                    }

                    XmlElement ioDeviceConfig_Node_DefaultHostname = this.DoccumentRootElement["io:IoDeviceConfig"]["dd3:DefaultHostname"];
                    if (ioDeviceConfig_Node_DefaultHostname == null)
                    {
                        log.Error("Cannot load 'io:IoDeviceConfig'/'dd3:DefaultHostname' element. Error : Invalid XML.");
                    }
                    else
                    {
                        ioDeviceConfig_Node_DefaultHostname.InnerText = hostname;
                    }

                    // Returns true also when neither element was found.
                    return this.Save();
                }
                catch (Exception ex)
                {
                    log.Error("Update HostName getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'IoConfig' file");
            }

            // Reached after a failed load or a caught exception. Edits made before the exception
            // stay unsaved, and the next Load discards them.
            return false;
        }
        #endregion
    }
}
