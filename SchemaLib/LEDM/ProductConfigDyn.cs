/*
 * Reads product details from DevMgmt/ProductConfigDyn.xml in the device directory and updates its
 * EWS address list and UUID. Every method reloads the file through the base Load and walks
 * prefixed child elements from the root by indexer, so the prefixes must match the file as
 * written. Getters return trimmed text and fall back to an empty string. Setters edit the loaded
 * document and return the Save result, or false. Failures are logged, and most paths also write a
 * generic error line before returning the fallback.
 */
using System;
using System.Net;
using System.Xml;
using LogUtilLib;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class ProductConfigDyn : LEDMFile
    {
        #region properties
        private CJVirtualDevice CJvDevice { get; set; }
        #endregion

        #region constructor
        public ProductConfigDyn(global::VirtualDeviceLib.CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + "\\DevMgmt\\ProductConfigDyn.xml")
        {
            this.CJvDevice = cjvDevice;
        }
        #endregion

        #region public methods
        public string GetProductNumber()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    // A missing ProductInformation makes the second indexer run on null and throw,
                    // and the catch logs it. A missing ProductNumber alone reaches the null check
                    // and returns early without the generic line.
                    XmlElement dd_ProductNumber = this.DoccumentRootElement["prdcfgdyn:ProductInformation"]["dd:ProductNumber"];
                    if (dd_ProductNumber == null)
                    {
                        log.Error("Cannot load 'prdcfgdyn:ProductInformation'/'dd:ProductNumber' element. Error : Invalid XML.");
                        return string.Empty;
                    }

                    return dd_ProductNumber.InnerText.Trim();
                }
                catch (Exception ex)
                {
                    log.Error("Cannot Get product number. Unexpected error" + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ProductConfigDyn' file");
            }
            // Written after both a failed load and a caught exception, so each of those failures
            // logs two lines.
            log.Error("Cannot Get product number. Unexpected error");
            return string.Empty;
        }

        /// <summary>
        /// Keeps the first child and the old last child of EWS and replaces the rest with one
        /// ResourceURI per local IP. The ipAddress and directory parameters are not read.
        /// </summary>
        public bool SetIpAddress(string deviceInfoDeviceDirectory, String ipAddress)
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    // A missing ProductSettings gives null through ?. instead of throwing.
                    XmlElement ewsNode = this.DoccumentRootElement["prdcfgdyn2:ProductSettings"]?["prdcfgdyn:EWS"];
                    if (ewsNode == null)
                    {
                        log.Error("Cannot load 'prdcfgdyn:DeviceInformation'/'dd:ResourceURI' element. Error : Invalid XML.");
                        return false;
                    }

                    // OwnerDocument supplies CreateNode for the new entries; if it were null the
                    // document would be saved unchanged.
                    if (ewsNode.OwnerDocument != null)
                    {

                        // Clone first, because the loop below removes the original last child. An
                        // EWS element with no children throws here.
                        XmlNode lastNode = ewsNode.LastChild.Clone();

                        // Removes children from the end until one is left. With 4 child nodes, i
                        // runs 4, 3, 2 and three are removed. Count includes every node type, such
                        // as comments, not just elements.
                        for (int i = ewsNode.ChildNodes.Count; i > 1; i--)
                        {
                            ewsNode.RemoveChild(ewsNode.LastChild);
                        }

                        // Puts the cloned old last child straight after the first, giving the
                        // order first, old last; the addresses below go between them.
                        ewsNode.InsertAfter(lastNode, ewsNode.FirstChild);

                        // Addresses come from resolving this machine's own host name, not from any
                        // device setting, and a DNS failure throws into the catch. With no
                        // addresses, only the first child and the old last child remain.
                        foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList.ToList())
                        {
                            XmlNode resourceUri = ewsNode.OwnerDocument.CreateNode(XmlNodeType.Element, "dd:ResourceURI", ewsNode.GetNamespaceOfPrefix("dd"));

                            // An IPv6 address goes in brackets, as a URL needs.
                            resourceUri.InnerText = ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "http://[" + ip + "]" : "http://" + ip;
                            // Each insert goes straight after the first child, so the addresses
                            // end up in reverse order, ahead of the kept last node.
                            ewsNode.InsertAfter(resourceUri, ewsNode.FirstChild);

                        }
                    }
                    // The Save result is returned, so a write error gives false after the edits.
                    return this.Save();
                }
                catch (Exception ex)
                {
                    log.Error("Cannot Set ResourceURI. Unexpected error" + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ProductConfigDyn' file");
            }
            log.Error("Cannot Set ResourceURI. Unexpected error");
            return false;
        }

        /// <summary>
        /// Returns exactly the ProductNumber text, so the model and product number never differ
        /// here.
        /// </summary>
        public string GetModelNumber()
        {
            return this.GetProductNumber();
        }

        public string GetFirmwareVersion()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    // A missing intermediate element throws; the catch logs it and an empty
                    // string is returned.
                    XmlElement dd_Version_Revision = this.DoccumentRootElement["prdcfgdyn:ProductInformation"]["dd:Version"]["dd:Revision"];
                    // This is null only when ProductInformation and Version both exist but
                    // Revision does not.
                    if (dd_Version_Revision == null)
                    {
                        log.Error("Cannot load 'prdcfgdyn:ProductInformation'/'dd:Version'/'dd:Revision' element. Error : Invalid XML.");
                        return string.Empty;
                    }

                    return dd_Version_Revision.InnerText.Trim();
                }
                catch (Exception ex)
                {
                    log.Error("Cannot Get firmware version. Unexpected error" + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ProductConfigDyn' file");
            }
            log.Error("Cannot Get firmware version. Unexpected error");
            return string.Empty;
        }

        /// <summary>
        /// There is no null-conditional here, so a missing ProductInformation throws into the
        /// catch, which logs it before the generic line. The result is still an empty string.
        /// </summary>
        public string GetUUID()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    XmlElement dd_UUID = this.DoccumentRootElement["prdcfgdyn:ProductInformation"]["dd:UUID"];
                    if (dd_UUID == null)
                    {
                        log.Error("Cannot load 'prdcfgdyn:ProductInformation'/'dd:UUID' element. Error : Invalid XML.");
                        return string.Empty;
                    }

                    return dd_UUID.InnerText.Trim();
                }
                catch (Exception ex)
                {
                    log.Error("Cannot Get UUID. Unexpected error" + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ProductConfigDyn' file");
            }
            log.Error("Cannot Get UUID. Unexpected error");
            return string.Empty;
        }


        /// <summary>
        /// The MAC is only lowercased, with no format check. A null value throws on ToLower, and
        /// the catch logs it before the method returns false.
        /// </summary>
        public bool UpdateUuidWithMac(string networkInfoMacAddress)
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    // The null-conditional sends a missing ProductInformation to the null check
                    // below instead of to the catch.
                    XmlElement uUID_Node = this.DoccumentRootElement["prdcfgdyn:ProductInformation"]?["dd:UUID"];
                    if (uUID_Node == null)
                    {
                        log.Error("Cannot load 'prdcfgdyn:ProductInformation'/'dd:UUID' element. Error : Invalid XML.");
                        return false;
                    }
                    // Replaces everything after the last '-' with the lowercased MAC, for example
                    // "a-b-c" with "AB12" gives "a-b-ab12". A UUID without '-' makes Remove(-1)
                    // throw, and the method returns false.
                    uUID_Node.InnerText = uUID_Node.InnerText.Remove(uUID_Node.InnerText.LastIndexOf('-')) + "-" + networkInfoMacAddress.ToLower();

                    // False here means the edit was made in memory but not written.
                    return this.Save();
                }
                catch (Exception ex)
                {
                    log.Error("Cannot Get UUID. Unexpected error" + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ProductConfigDyn' file");
            }
            log.Error("Cannot Get UUID. Unexpected error");
            return false;
        }


        /// <summary>
        /// The catch here discards the exception without logging it, so after a failure only the
        /// generic line below records anything.
        /// </summary>
        public string GetMakeAndModel()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    XmlElement dd_MakeAndModel = this.DoccumentRootElement["prdcfgdyn:ProductInformation"]["dd:MakeAndModel"];
                    if (dd_MakeAndModel == null)
                    {
                        log.Error("Cannot load 'prdcfgdyn:ProductInformation'/'dd:MakeAndModel' element. Error : Invalid XML.");
                        return string.Empty;
                    }

                    return dd_MakeAndModel.InnerText.Trim();
                }
                catch
                {
                }
            }
            else
            {
                log.Error("Cannot load 'ProductConfigDyn' file");
            }

            // Covers both a failed load and a swallowed exception.
            log.Error("Cannot Get Make and Model. Unexpected error");

            return string.Empty;
        }
        #endregion
    }
}
