/*
 * Loads one XML description of a device through an injected IFileLoader and answers queries about
 * it. A Load overload must run before any getter. The three-path overload chooses among a
 * descriptor profile, a WS-Discovery probe match and a ProductConfigDyn file, and records the
 * choice in deviceDetails. Every getter then switches on deviceDetails to find its element,
 * catches and logs exceptions, and returns a trimmed empty string on failure. GetDeviceInfo
 * gathers all getters into one VirtualDeviceInfo. GetUUID stores a generated GUID in an .ini file
 * beside the profile path, so the same profile keeps its UUID across instances.
 */
using LogUtilLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using UtilsLib;
using VirtualDeviceLib;
using Path = System.IO.Path;

namespace IXVEVO.QUALALOR.VirtualDeviceLib
{
    /// <summary>
    /// State is shared across calls: every getter reads whichever document the most recent Load
    /// left in xmlDoc, using the kind recorded in deviceDetails.
    /// </summary>
    public class VirtualDevice
    {
        #region variables
        /// <summary>
        /// Null before any Load, or after a parse failure in the loader; this is what IsValid
        /// tests.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// Cached UUID; null makes the next GetUUID read the .ini file, or create it.
        /// </summary>
        private string uuid;
        /// <summary>
        /// Profile .xml path set by every Load; GetUUID and GetFwVersion derive the .ini path and
        /// the DevMgmt folder from it, so a Load must have run before either is called.
        /// </summary>
        private string usbconfigfile;
        private IFileLoader xmlLoader;
        /// <summary>
        /// Only the three-path Load assigns this, so the other overloads keep the previous value;
        /// on a new object it is DescriptorXml, the enum's first value (0).
        /// </summary>
        private DeviceDetails deviceDetails;
        private Dictionary<string, string> selectedDeviceData;
        #endregion

        #region const
        private const string DeviceManufactureNameNodePath = "StringDescriptors/Descriptor/StringDescriptor[1]";
        private const string DeviceNameNodePath = "StringDescriptors/Descriptor/StringDescriptor[2]";
        /// <summary>
        /// XPath relative to the root element, used by GetSerialNumber; positions are one-based, so
        /// [3] is the third StringDescriptor.
        /// </summary>
        private const string DeviceSerialNumNodePath = "StringDescriptors/Descriptor/StringDescriptor[3]";
        /// <summary>
        /// These three paths are relative to the root and are used by GetDeviceDescription,
        /// GetDeviceIdString and GetDeviceDescriptionCategory.
        /// </summary>
        private const string DeviceDescriptionNodePath = "AdditionalInfo/DeviceDescription";
        private const string DeviceIDStringNodePath = "AdditionalInfo/DeviceIDString";
        private const string DeviceCategoryNodePath = "AdditionalInfo/Category";
        #endregion

        #region properties
        /// <summary>
        /// Kind of document held in xmlDoc; the getters pick element names and paths by it.
        /// </summary>
        public enum DeviceDetails
        {
            DescriptorXml,
            ProbeMatch,
            ResolveMatch,
            ProductConfigDyn
        }

        public string NetWorkConnectionPath { get; set; }

        public bool IsValid
        {
            get
            {
                // Tests only for a document, not for its root, so the empty document FileLoader
                // returns for a missing file counts here even though Load returned false.
                return (xmlDoc != null);
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Constructor with file loader.
        /// </summary>
        /// <param name="fileLoader">Loader used to read the USB configuration xml file</param>
        public VirtualDevice(IFileLoader fileLoader)
        {
            // Nothing is loaded yet; usbconfigfile stays null until a Load runs.
            usbconfigfile = null;
            uuid = null;
            xmlDoc = null;
            // Kept for every Load call; a null loader is not checked here and fails only when Load
            // calls it.
            xmlLoader = fileLoader;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the file as the profile, leaving deviceDetails and any cached uuid unchanged from
        /// earlier calls.
        /// </summary>
        public bool Load(string fileName)
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());

            // Stored before loading, so the UUID .ini path and the firmware path follow this file
            // even when the load fails.
            usbconfigfile = fileName;
            xmlDoc = xmlLoader.LoadFile(fileName);
            // Null covers a parse failure in FileLoader; a missing DocumentElement covers the
            // empty document it returns for a missing file.
            if (xmlDoc == null || xmlDoc.DocumentElement == null)
            {
                logger.Error($"Invalid USB configuration file '{fileName}'. Error : Invalid XML.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reloads a device described earlier; a non-null UUID in vDeviceInfo is reused, so GetUUID
        /// then does not touch the .ini file.
        /// </summary>
        public bool Load(VirtualDeviceInfo vDeviceInfo)
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());

            // DeviceDirectory is the profile path without its extension, e.g. D:/vdf/P1 gives
            // D:/vdf/P1.xml.
            usbconfigfile = vDeviceInfo.DeviceDirectory + ".xml";
            xmlDoc = xmlLoader.LoadFile(usbconfigfile);
            // Taken before the validity check, so the UUID is kept even when the file fails to
            // load.
            uuid = vDeviceInfo.UUID;
            if (xmlDoc == null || xmlDoc.DocumentElement == null)
            {
                logger.Error($"Invalid USB configuration file '{usbconfigfile}'. Error : Invalid XML.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// selectedDevice must hold the keys RelativePath and ID; a missing key throws
        /// KeyNotFoundException from the path building below, before any field changes.
        /// </summary>
        public bool Load(string path, Dictionary<string, string> selectedDevice)
        {

            // Example: path C:\vdf, RelativePath Pr\P1 and ID P1 give C:\vdf\Pr\P1\P1.xml.
            string deviceProfile = Path.Combine(path, selectedDevice["RelativePath"], (selectedDevice["ID"] + ".xml"));
            // Same example: C:\vdf\Pr\P1\WS-Discovery\Probematch.xml.
            string probeMatch = Path.Combine(path, selectedDevice["RelativePath"], "WS-Discovery", "Probematch.xml");
            // The profile path without .xml becomes a folder: C:\vdf\Pr\P1\P1.xml gives
            // C:\vdf\Pr\P1\P1\DevMgmt\ProductConfigDyn.xml.
            string productConfig = Path.Combine(deviceProfile.Replace(".xml", ""), @"DevMgmt\ProductConfigDyn.xml");

            selectedDeviceData = new Dictionary<string, string>(selectedDevice);
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());

            // When none of the files exists, no document is kept and the load fails.
            if (File.Exists(deviceProfile))
            {
                // Tried first, so a profile wins over a probe match, which wins over
                // ProductConfigDyn; deviceDetails is set from file existence alone, even if the
                // parse then fails.
                xmlDoc = xmlLoader.LoadFile(deviceProfile);
                deviceDetails = DeviceDetails.DescriptorXml;
            }
            else if (File.Exists(probeMatch))
            {
                xmlDoc = xmlLoader.LoadFile(probeMatch);
                deviceDetails = DeviceDetails.ProbeMatch;
            }
            else if (File.Exists(productConfig))
            {
                xmlDoc = xmlLoader.LoadFile(productConfig);
                deviceDetails = DeviceDetails.ProductConfigDyn;
            }
            else
            {
                // deviceDetails keeps its previous value on this path.
                xmlDoc = null;
            }

            // The UUID ini file and firmware path always come from the profile path, even when
            // another file was loaded; a UUID read for an earlier device is dropped.
            usbconfigfile = deviceProfile;
            uuid = null;
            // Same validity rule as the other overloads, but no error is logged here.
            if (xmlDoc == null || xmlDoc.DocumentElement == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the raw semicolon-separated key:value ID string that GetDeviceIDValues parses
        /// for the name, model and manufacturer.
        /// </summary>
        public string GetDeviceID()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());
            string deviceID = "";
            try
            {
                XmlElement xmlNode;
                // ProductConfigDyn has no ID path here, so it yields an empty string and a logged
                // error.
                switch (deviceDetails)
                {
                    case DeviceDetails.DescriptorXml:
                        // The element indexer returns null for a missing child, so a missing
                        // VirtualDevice or AdditionalInfo throws NullReferenceException, which is
                        // caught below; only a missing DeviceIDString reaches the null branch.
                        xmlNode = xmlDoc["VirtualDevice"]["AdditionalInfo"]["DeviceIDString"];
                        break;
                    case DeviceDetails.ProbeMatch:
                        // The indexer matches by qualified name, so the prefixes wsd, hpd and pwg
                        // must appear exactly as written in the file.
                        xmlNode = xmlDoc["wsd:ProbeMatch"]["hpd:VendorExtension"]["pwg:DeviceId"];
                        break;
                    default:
                        xmlNode = null;
                        break;
                };

                if (xmlNode != null)
                {
                    deviceID = xmlNode.InnerText;
                }
                else
                {
                    logger.Error($"Invalid 'VirtualDevice'/'AdditionalInfo'/'DeviceIDString' element. Error : Invalid XML.");
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get device ID. Error : {ex.Message}");
            }
            return deviceID.Trim();
        }

        /// <summary>
        /// For descriptor and probe match documents the name is the MDL value of the ID string, the
        /// same value GetMakeAndModel returns for them.
        /// </summary>
        public string GetName()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());
            string deviceName = "";
            try
            {
                XmlElement xmlNode;
                switch (deviceDetails)
                {
                    case DeviceDetails.DescriptorXml:
                    case DeviceDetails.ProbeMatch:
                        //DeviceDetails.ProbeMatch data holds device name in ID field. 
                        GetDeviceIDValues().TryGetValue("MDL", out deviceName);
                        // TryGetValue sets deviceName to null when MDL is absent, hence this check
                        // before Trim.
                        if (string.IsNullOrEmpty(deviceName))
                        {
                            return "";
                        }
                        return deviceName.Trim();
                    // MakeAndModelFamily serves as the name for ProductConfigDyn documents.
                    case DeviceDetails.ProductConfigDyn:
                        var node = xmlDoc.DocumentElement;
                        xmlNode = xmlDoc["prdcfgdyn2:ProductConfigDyn"]["prdcfgdyn:ProductInformation"]["dd:MakeAndModelFamily"];
                        if (xmlNode != null)
                        {
                            deviceName = xmlNode.InnerText;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get device Name. Error : {ex.Message}");
            }
            return deviceName.Trim();
        }

        /// <summary>
        /// Takes the MFG value of the ID string for descriptor and probe match documents, and the
        /// first child of Manufacturer/Name for ProductConfigDyn.
        /// </summary>
        public string GetManufacturer()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());
            string deviceManufacturer = "";
            try
            {


                // With nothing loaded this throws before the switch; the outer handler turns that
                // into an empty result.
                var node = xmlDoc.DocumentElement;
                switch (deviceDetails)
                {
                    case DeviceDetails.DescriptorXml:
                    case DeviceDetails.ProbeMatch:
                        try
                        {
                            // TryGetValue leaves null when MFG is absent, which the check below
                            // maps to an empty string.
                            GetDeviceIDValues().TryGetValue("MFG", out deviceManufacturer);
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"Failed to get device Name. Error : {ex.Message}");
                        }
                        if (string.IsNullOrEmpty(deviceManufacturer))
                        {
                            return "";
                        }
                        return deviceManufacturer.Trim();
                    case DeviceDetails.ProductConfigDyn:
                        XmlElement manufacturerNameNode = xmlDoc["prdcfgdyn2:ProductConfigDyn"]["prdcfgdyn:ProductInformation"]["prdcfgdyn:Manufacturer"]["dd:Name"];
                        if (manufacturerNameNode != null)
                        {
                            // An empty Name element has no FirstChild, so this throws and the
                            // outer handler returns an empty string.
                            deviceManufacturer = manufacturerNameNode.FirstChild.InnerText;  // first child is manufacturer
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get Manufacturer. Error : {ex.Message}");
            }
            return deviceManufacturer.Trim();
        }

        /// <summary>
        /// Descriptor profiles use the positional XPath, probe matches VendorExtension/SerialNumber
        /// and ProductConfigDyn ProductInformation/SerialNumber.
        /// </summary>
        public string GetSerialNumber()
        {
             ILog logger = new LogManager(MethodBase.GetCurrentMethod());
             string deviceSerialNum = "";
            try
            {
                switch (deviceDetails)
                {
                    case DeviceDetails.DescriptorXml:
                        // No namespace manager is passed, so the unprefixed XPath matches only
                        // elements in no namespace.
                        XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode(VirtualDevice.DeviceSerialNumNodePath);
                        if (xmlNode != null)
                        {
                            deviceSerialNum = xmlNode.InnerText;
                        }
                        else
                        {
                             logger.Error($"Invalid DeviceSerialNumNodePath element. Error : Invalid XML.");
                        }
                        break;
                    case DeviceDetails.ProbeMatch:
                        XmlElement probeMatchSerialNode = xmlDoc["wsd:ProbeMatch"]["hpd:VendorExtension"]["pwg:SerialNumber"];
                        if (probeMatchSerialNode != null)
                        {
                            deviceSerialNum = probeMatchSerialNode.InnerText;
                        }
                        else
                        {
                             logger.Error($"Invalid DeviceSerialNumNodePath element. Error : Invalid XML.");
                        }
                        break;
                    case DeviceDetails.ProductConfigDyn:
                        var node = xmlDoc.DocumentElement; 
                        XmlElement productConfigSerialNode = xmlDoc["prdcfgdyn2:ProductConfigDyn"]["prdcfgdyn:ProductInformation"]["dd:SerialNumber"];
                        if (productConfigSerialNode != null)
                        {
                            deviceSerialNum = productConfigSerialNode.InnerText;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                 logger.Error($"Failed to get Serial Number. Error : {ex.Message}");
            }
            return deviceSerialNum.Trim(); 
        }

        //GUID
        public string GetUUID()
        {
            // If UUID not generated, read UUID or Generate one and store it in file.
            if (uuid == null)
            {
                // The .ini file holds one UUID section whose single key is Default.
                string uuidKeyName = String.Empty;
                uuidKeyName = "Default";
                // The whole path is lowercased first, so an upper-case extension is also replaced:
                // C:\Vdf\P1.XML gives c:\vdf\p1.ini.
                string usbiniFile = usbconfigfile.ToLower().Replace(".xml", ".ini");
                if (!File.Exists(usbiniFile))
                {
                    // A fresh GUID is written as a two-line ini file, so the next instance loading
                    // this profile reads the same value.
                    uuid = Convert.ToString(Guid.NewGuid());
                    File.WriteAllText(usbiniFile, "[UUID]" + Environment.NewLine + uuidKeyName + "=" + uuid + Environment.NewLine);
                }
                else
                {
                    IniManager iniManager = new IniManager(usbiniFile);

                    uuid = iniManager.GetSetting("UUID", uuidKeyName);
                    // An existing file with an empty or missing Default key gets a new GUID, which
                    // is added and saved in place.
                    if (string.IsNullOrEmpty(uuid))
                    {
                        uuid = Convert.ToString(Guid.NewGuid());

                        iniManager.AddSetting("UUID", uuidKeyName, uuid);

                        iniManager.SaveSettings();
                    }
                }
            }
            // Cached, so later calls skip the file until Load(path, selectedDevice) resets it.
            return uuid;
        }

        public string GetServiceReferenceAddress()
        {
            // Prefixes the UUID from GetUUID, so this can also create the .ini file.
            return "urn:uuid:" + GetUUID();
        }

        /// <summary>
        /// Descriptor profiles yield one DeviceService per interface descriptor with class,
        /// subclass and protocol; any other document kind gets the fixed default list.
        /// </summary>
        public List<DeviceService> GetServiceList()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());
            List<DeviceService> serviceList = new List<DeviceService>();
            if (xmlDoc == null)
            {
                // Callers always get a list, empty on failure, never null.
                logger.Error($"failed to get services list. Error : Invalid XML.");
                return serviceList;
            }

            if (VirtualDevice.DeviceDetails.DescriptorXml == deviceDetails)
            {
                XmlElement configurationDescriptors = xmlDoc["VirtualDevice"]["DeviceDescriptor"]["ConfigurationDescriptors"];
                if (configurationDescriptors == null)
                {
                    logger.Error($"cannot find 'VirtualDevice'/'DeviceDescriptor'/'ConfigurationDescriptors' elements. Error : Invalid XML.");
                    return serviceList;
                }
                // A configuration descriptor without InterfaceDescriptors ends the whole scan and
                // returns the services collected so far.
                foreach (XmlNode ConfigurationDescriptor in configurationDescriptors.ChildNodes)
                {
                    XmlElement interfaceDescriptors = ConfigurationDescriptor["InterfaceDescriptors"];
                    if (interfaceDescriptors == null)
                    {
                        logger.Error($"cannot find 'InterfaceDescriptors' elements. Error : Invalid XML.");
                        return serviceList;
                    }
                    foreach (XmlNode interfaceDescriptor in interfaceDescriptors.ChildNodes)
                    {
                        // The ?. skips entries lacking a Descriptor element, so the plain lookups
                        // below run only when Descriptor exists.
                        XmlElement interfaceClass = interfaceDescriptor["Descriptor"]?["InterfaceClass"];
                        if (interfaceClass != null)
                        {
                            XmlElement interfaceSubClass = interfaceDescriptor["Descriptor"]["InterfaceSubClass"];
                            if (interfaceSubClass != null)
                            {
                                XmlElement interfaceProtocol = interfaceDescriptor["Descriptor"]["InterfaceProtocol"];
                                if (interfaceProtocol != null)
                                {
                                    int newInterfaceProtocol = 0;
                                    // Text that does not parse becomes 0 and is kept; "04" parses
                                    // as 4, and protocol 4 is dropped here.
                                    int.TryParse(interfaceProtocol.InnerText.Trim(), out newInterfaceProtocol);
                                    if (4 != newInterfaceProtocol)
                                    serviceList.Add(new DeviceService(newInterfaceProtocol, interfaceClass.InnerText.Trim(), interfaceSubClass.InnerText.Trim()));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-descriptor documents are not parsed for interfaces; they get the five named
                // services.
                AddDefaultServices(ref serviceList);
            }
            return serviceList;
        }


        /// <summary>
        /// Appends to the caller's list; the name-only constructor leaves ServiceType at Print, the
        /// enum's 0, and isvalid false, so IsValid is false on these entries.
        /// </summary>
        public void AddDefaultServices(ref List<DeviceService> services)
        {
            string[] defaultServices = { "Print9100", "RESTScan", "LEDM", "CIFS", "Fax" };
            foreach (var service in defaultServices)
            {
                services.Add(new DeviceService(service));
            }
        }

        public VirtualDeviceInfo GetDeviceInfo()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());
            if (IsValid)
            {
                // Each getter runs on its own: GetName, GetMakeAndModel and GetManufacturer each
                // re-read and re-parse the ID string, and GetUUID may create the .ini file as a
                // side effect.
                return new VirtualDeviceInfo
                {
                    DeviceID = GetDeviceID(),
                    DeviceName = GetName(),
                    MakeAndModel = GetMakeAndModel(),
                    SerialNumber = GetSerialNumber(),
                    Manufacturer = GetManufacturer(),
                    UUID = GetUUID(),
                    DeviceServiceReferenceAddress = GetServiceReferenceAddress(),
                    DeviceDirectory = UtilsLib.Path.FormatPath(usbconfigfile),
                    ServiceList = GetServiceList(),
                    DeviceDescriptionCategory = GetDeviceDescriptionCategory(),
                    FwVersion = GetFwVersion(),
                    
                };
            }
            else
            {
                logger.Error($"Invalid virtual device.");
            }
            // Null when no document is loaded; CJVirtualDevice's second constructor stores this
            // result as DeviceInfo.
            return null;
        }

        /// <summary>
        /// Reads Version from the ProductConfigDyn file under the profile folder, whichever
        /// document Load chose, and returns null when it is not found.
        /// </summary>
        public string GetFwVersion()
        {
            string fwVersion = null;
            // Example: c:\vdf\pr\p1.xml gives c:\vdf\pr\p1\DevMgmt\ProductConfigDyn.xml.
            string productConfigDynPath = Path.Combine(usbconfigfile.ToLower().Replace(".xml", ""), @"DevMgmt\ProductConfigDyn.xml");
            // The prefixes resolve only through the manager built from the root element's xmlns
            // attributes.
            string xPath = "/prdcfgdyn2:ProductConfigDyn/prdcfgdyn:ProductInformation/dd:Version";
            XmlNode node = GetXmlNodeFromFile(productConfigDynPath, xPath);
            if (node != null)
            {
                // Joins the first and last children of Version: children 1.0 and 2.0 give "1.0 ||
                // 2.0"; with one child both halves are the same.
                fwVersion = string.Format("{0} || {1}", node.FirstChild.InnerText, node.LastChild.InnerText);
            }
            return fwVersion;
        }

        /// <summary>
        /// Any load, namespace or XPath failure is swallowed and yields null, so a missing file and
        /// an unmatched path look the same to the caller.
        /// </summary>
        public XmlNode GetXmlNodeFromFile(string productConfigDynPath, string xPath)
        {
            XmlNode node = null;
            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.Load(productConfigDynPath);
                XmlNamespaceManager namespaceManager = GetNamespaceManager(xmlDocument);
                // A prefix in xPath that the root does not declare throws XPathException, which
                // the empty catch turns into null.
                node = xmlDocument.SelectSingleNode(xPath, namespaceManager);
            }
            catch
            {
            }
            return node;
        }

        /// <summary>
        /// Only declarations on the root element are seen: xmlns:dd has LocalName dd and registers
        /// prefix dd, while the default xmlns has LocalName xmlns and is skipped.
        /// </summary>
        public XmlNamespaceManager GetNamespaceManager(XmlDocument xmlDoc)
        {
            if (xmlDoc != null && xmlDoc.DocumentElement != null)
            {
                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
                XmlElement root = xmlDoc.DocumentElement;

                if (root.HasAttributes)
                {
                    foreach (XmlNode attribute in root.Attributes)
                    {
                        if (!string.IsNullOrEmpty(attribute.LocalName))
                        {
                            if (attribute.LocalName != @"xmlns" && attribute.LocalName != @"xml")
                            {
                                namespaceManager.AddNamespace(attribute.LocalName, attribute.Value);
                            }
                        }
                    }
                }
                return namespaceManager;
            }
            // Null when the document or its root is missing.
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Splits the ID string on ';' and each entry on ':', e.g. "MFG:Maker;MDL:Model 100;" gives
        /// MFG→Maker and MDL→Model 100; entries without ':' are skipped.
        /// </summary>
        private Dictionary<string, string> GetDeviceIDValues()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            try
            {
                string deviceId = this.GetDeviceID();

                if (!string.IsNullOrEmpty(deviceId))
                {
                    string[] devArray = deviceId.Split(';');
                    foreach (string inValue in devArray)
                    {
                        // A value keeps only the text before a second ':', so "K:a:b" maps K to a;
                        // a repeated key makes Add throw, and the catch returns the entries parsed
                        // so far.
                        string[] keyValue = inValue.Split(':');
                        if (keyValue.Length > 1)
                        {
                            dictionary.Add(keyValue[0].Trim(), keyValue[1].Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get DeviceID values. Error : {ex.Message}");
            }
            return dictionary;
        }

        /// <summary>
        /// Same sources as GetName; the null check after the switch turns a missing MDL into an
        /// empty string.
        /// </summary>
        public string GetMakeAndModel()
        {
             ILog logger = new LogManager(MethodBase.GetCurrentMethod());

            string deviceMakeAndModel = "";
            try
            {
                switch (deviceDetails)
                {
                    case DeviceDetails.DescriptorXml:
                    case DeviceDetails.ProbeMatch:
                        //DeviceDetails.ProbeMatch data holds device name in ID field.
                        GetDeviceIDValues().TryGetValue("MDL", out deviceMakeAndModel);
                        break;
                    case DeviceDetails.ProductConfigDyn:
                        var node = xmlDoc.DocumentElement; 
                        XmlElement makeAndModelNode = xmlDoc["prdcfgdyn2:ProductConfigDyn"]["prdcfgdyn:ProductInformation"]["dd:MakeAndModelFamily"];
                        if (makeAndModelNode != null)
                        {
                            deviceMakeAndModel = makeAndModelNode.InnerText;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get device Name. Error : {ex.Message}");
            }
            // TryGetValue leaves null when MDL is missing, hence this check before Trim.
            if (string.IsNullOrEmpty(deviceMakeAndModel))
            {
                return "";
            }
            return deviceMakeAndModel.Trim();
        }


        /// <summary>
        /// Uses the descriptor path for every document kind, ignoring deviceDetails.
        /// </summary>
        public string GetDeviceDescription()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());

            string deviceDescription = "";
            try
            {
                XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode(VirtualDevice.DeviceDescriptionNodePath);
                if (xmlNode != null)
                {
                    deviceDescription = xmlNode.InnerText;
                }
                else
                {
                    logger.Error($"Invalid DeviceDescriptionNodePath element. Error : Invalid XML.");
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get device description. Error : {ex.Message}");
            }
            return deviceDescription.Trim();
        }

        /// <summary>
        /// Reads the same element GetDeviceID reads for descriptor profiles, but by XPath relative
        /// to the root and without regard to deviceDetails.
        /// </summary>
        public string GetDeviceIdString()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());
            string deviceIDString = "";
            try
            {
                XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode(VirtualDevice.DeviceIDStringNodePath);
                if (xmlNode != null)
                {
                    deviceIDString = xmlNode.InnerText;
                }
                else
                {
                    logger.Error($"Invalid DeviceIDString element. Error : Invalid XML.");
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get device Id string. Error : {ex.Message}");
            }
            return deviceIDString.Trim();
        }

        /// <summary>
        /// Only descriptor profiles are read; any other kind returns an empty string without
        /// logging.
        /// </summary>
        public string GetDeviceDescriptionCategory()
        {
            ILog logger = new LogManager(MethodBase.GetCurrentMethod());
            string deviceDescriptionCategory = "";
            try
            {
                if (VirtualDevice.DeviceDetails.DescriptorXml == deviceDetails)
                {
                    XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode(VirtualDevice.DeviceCategoryNodePath);
                    if (xmlNode != null)
                    {
                        deviceDescriptionCategory = xmlNode.InnerText;
                    }
                    else
                    {
                        logger.Error($"Invalid DeviceCategoryNodePath element. Error : Invalid XML.");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to get device description category. Error : {ex.Message}");
            }
            return deviceDescriptionCategory.Trim();
        }
        #endregion
    }
}
