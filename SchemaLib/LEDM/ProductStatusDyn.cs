/*
 * Reads and rewrites a device status XML file held under the virtual device's directory, using the
 * load, save, root element and namespace manager of the LEDMFile base. The readers combine alert
 * table entries with top-level Status entries, keep one entry per category with alerts taking
 * precedence, and sort them by severity then priority. The writers either overwrite the category
 * of existing Status elements, or delete the Status and AlertTable elements and append fresh,
 * nearly empty ones that carry over the alert table's modification number. Most methods call Load
 * on entry, and the writers end with Save.
 */
using IXVEVO.QUALALOR.VirtualDeviceLib;
using VirtualDeviceLib;
using LogUtilLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class ProductStatusDyn : LEDMFile
    {
        private CJVirtualDevice CJvDevice { get; set; }
        public ProductStatusDyn(CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + "\\DevMgmt\\ProductStatusDyn.xml")
        {
            CJvDevice = cjvDevice;
        }

        /// <summary>
        /// Returns the single most relevant entry. The combined list is reduced to one entry per
        /// category, and the entry with the smallest Severity wins, with ties going to the smallest
        /// Priority. Returns null on an empty list or on any exception, and logs the same error in
        /// both cases.
        /// </summary>
        public Status GetCurrentStatusDetails()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            try
            {
                List<Status> statuses = new List<Status>();
                statuses = GetAllCurrentStatusDetails();
                // GroupBy keeps groups and their members in input order, and the input is already
                // sorted, so First picks the best-ranked entry of each category; for example, two
                // entries of one category ranked first and third leave only the first.
                statuses = statuses.GroupBy(p => p.Category).Select(g => g.First())
                           .OrderBy(x => x.Severity).ThenBy(x => x.Priority)
                           .ToList();
                // ToList never returns null, so the count check alone decides between returning an
                // entry and returning null.
                if (statuses != null && statuses.Count > 0)
                    return statuses[0];
            }
            catch { }
            log.Error("Cannot Get device current status. Unexpected error");
            return null;
        }

        /// <summary>
        /// Builds the full list: alerts first, then each Status element whose category no alert or
        /// earlier Status already uses. Returns an empty list when the file fails to load or any
        /// step throws, including the exception GetAlertList rethrows; both cases log an error.
        /// </summary>
        public List<Status> GetAllCurrentStatusDetails()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            if (Load())
            {
                try
                {
                    List<Status> alerts = new List<Status>();
                    alerts = GetAlertList();
                    List<Status> statuses = new List<Status>();
                    // Only direct children of the root are scanned, matched by qualified name, so
                    // a Status element written with a different prefix is not found.
                    foreach (XmlNode element in DoccumentRootElement.ChildNodes)
                    {
                        if ("psdyn:Status" == element.Name.Trim())
                        {
                            string category = string.Empty;
                            // A Status without a StringId element gets "-1", and one without a
                            // category gets an empty category, which still takes part in the
                            // category check below.
                            string stringId = "-1";
                            XmlElement categoryElement = element["pscat:StatusCategory"];
                            if (categoryElement != null)
                                category = categoryElement.InnerText.Trim();
                            XmlElement stringIdElement = element["locid:StringId"];
                            if (stringIdElement != null)
                                stringId = stringIdElement.InnerText.Trim();
                            statuses.Add(new Status(category, stringId));
                        }
                    }

                    foreach (Status status in statuses)
                    {
                        // alerts grows inside this loop, so a later Status with the same category
                        // as an earlier one is also skipped. Example: alerts with category A and
                        // statuses A, B, B end with the alert A and a single B.
                        if (alerts.FindIndex(x => x.Category == status.Category) == -1)
                            alerts.Add(status);
                    }
                    // Distinct compares entries using Status's own equality.
                    return alerts.Distinct()
                        .OrderBy(x => x.Severity).ThenBy(x => x.Priority)
                        .ToList();
                }
                catch { }
            }
            else
            {
                log.Error("Cannot load 'ProductStatusDyn' file");
            }
            log.Error("Cannot Get device current status list. Unexpected error");
            return new List<Status>();
        }

        /// <summary>
        /// Reads each Alert child of the first AlertTable element into a Status. Missing child
        /// elements default to an empty id, severity and priority, and to "-1" for the string id
        /// and sequence number. A missing table or a failed load gives an empty list, while an
        /// exception during parsing is rethrown.
        /// </summary>
        private List<Status> GetAlertList()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            List<Status> alerts = new List<Status>();
            if (Load())
            {
                XmlElement alertTable = null;
                try
                {
                    // The element indexer returns the first child with that qualified name, or
                    // null.
                    alertTable = DoccumentRootElement["psdyn:AlertTable"];
                    if (alertTable != null)
                    {
                        foreach (XmlNode element in alertTable.ChildNodes)
                        {
                            if ("psdyn:Alert" == element.Name.Trim())
                            {
                                string alertId = string.Empty;
                                string stringId = "-1";
                                string severity = string.Empty;
                                string priority = string.Empty;
                                string sequenceNumber = "-1";
                                XmlElement alertIdElement = element["ad:ProductStatusAlertID"];
                                if (alertIdElement != null)
                                    alertId = alertIdElement.InnerText.Trim();
                                XmlElement stringIdElement = element["locid:StringId"];
                                if (stringIdElement != null)
                                    stringId = stringIdElement.InnerText.Trim();
                                XmlElement severityElement = element["ad:Severity"];
                                if (severityElement != null)
                                    severity = severityElement.InnerText.Trim();
                                XmlElement priorityElement = element["ad:AlertPriority"];
                                if (priorityElement != null)
                                    priority = priorityElement.InnerText.Trim();
                                XmlElement sequenceNumberElement = element["dd:SequenceNumber"];
                                if (sequenceNumberElement != null)
                                    sequenceNumber = sequenceNumberElement.InnerText.Trim();

                                alerts.Add(new Status(alertId, stringId, severity, priority, sequenceNumber));
                            }
                        }
                    }
                    else
                        log.Debug("Cannot load 'psdyn:AlertTable' element.");
                }
                catch (Exception ex)
                {
                    // The caller reports the failure rather than an incomplete alert list.
                    log.Error("Failed to get alert list. Unexpected error : " + ex.Message);
                    // A bare throw keeps the original stack trace for the caller's catch.
                    throw;
                }
            }
            else
            {
                log.Error("Cannot load 'ProductStatusDyn' file");
            }
            return alerts.Distinct().OrderBy(x => x.Severity).ThenBy(x => x.Priority).ToList();
        }
        /// <summary>
        /// The four setters differ only in the category they pass; each returns ChangeStatus's
        /// result.
        /// </summary>
        public bool SetPrinterStatusAsReady()
        {
            return ChangeStatus("ready", "Ready");
        }
        public bool SetPrinterStatusAsProcessing(string locString = "")
        {
            return ChangeStatus("processing", locString);
        }
        public bool SetPrinterStatusAsScanProcessing(string locString = "")
        {
            return ChangeStatus("scanProcessing", locString);
        }
        public bool SetPrinterStatusAsCalibrating()
        {
            return ChangeStatus("calibrating", "Calibrating...");
        }
        /// <summary>
        /// Overwrites the category text of every Status element whose current category is ready,
        /// processing, scanProcessing or calibrating, leaves any other category as it is, then
        /// saves. Example: categories ready and processing both become calibrating after
        /// SetPrinterStatusAsCalibrating. Returns false for a null or empty category, a failed load
        /// or an exception; otherwise it returns Save's result, even when nothing matched.
        /// </summary>
        private bool ChangeStatus(string statusCategory, string locString = "")
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            if (string.IsNullOrEmpty(statusCategory))
            {
                log.Error("Empty status category.");
                return false;
            }
            if (Load())
            {
                try
                {
                    XmlNamespaceManager nsmgr = GetNamespaceManager();
                    // GetElementsByTagName matches by qualified name at any depth, not only among
                    // the root's direct children as the readers do.
                    XmlNodeList nodelist = DoccumentRootElement.GetElementsByTagName("psdyn:Status");
                    foreach (XmlNode statusNode in nodelist)
                    {
                        if (statusNode != null)
                        {
                            XmlNode child = statusNode.SelectSingleNode("pscat:StatusCategory", nsmgr);
                            if (child != null)
                            {
                                string currentStatus = child.InnerText;
                                // The comparison is exact and untrimmed, so a category with
                                // surrounding whitespace is not replaced.
                                if (currentStatus == "ready" || "processing" == currentStatus || "scanProcessing" == currentStatus || "calibrating" == currentStatus)
                                    child.InnerText = statusCategory;
                            }
                        }
                    }
                    return Save();
                }
                catch (Exception ex)
                {
                    log.Error("Status changing failed. Unexpected error : " + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ProductStatusDyn' file");
            }
            return false;
        }

        /// <summary>
        /// Replaces all Status and AlertTable elements with one new Status holding the given
        /// category and one AlertTable holding only a modification number. The number is read
        /// before the deletes because it lives inside the AlertTable being removed; reading it
        /// afterwards would give an empty string. With IsConnect the number restarts at "0".
        /// Example: an AlertTable with number 7 keeps 7 after UpdateStatus("ready"), but gets 0
        /// when IsConnect is true.
        /// </summary>
        public bool UpdateStatus(string updateStatus, bool IsConnect = false)
        { 
            string modificationNumber = GetModificationNumber();
            if(IsConnect)           
                modificationNumber = "0";
            bool deleted = DeleteTags("psdyn:Status");
            deleted &= DeleteTags("psdyn:AlertTable");
            // Every step runs; the result is true only when all of them succeeded.
            return deleted & UpdateStatusAndAlertTags(updateStatus, modificationNumber);
        }

        /// <summary>
        /// Removes every element with the given qualified name and saves. Each match must be a
        /// direct child of the root, because RemoveChild on the root throws for any other node;
        /// that exception is logged and gives false without saving.
        /// </summary>
        private bool DeleteTags(string TagName)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            if (Load())
            {
                try
                {
                    XmlNamespaceManager nsmgr = GetNamespaceManager();
                    XmlNodeList nodes = DoccumentRootElement.GetElementsByTagName(TagName);
                    // The node list is live and shrinks as nodes are removed, so it is walked from
                    // the end; a forward walk would skip every other node.
                    for (var i = nodes.Count - 1; i >= 0; i--)
                    {
                        if (nodes[i] != null)
                        {
                            DoccumentRootElement.RemoveChild(nodes[i]);
                        }
                    }
                    return Save();
                }
                catch (Exception e)
                {
                    log.Error("Failed to delete tags. Unexpected error : " + e.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ProductStatusDyn' file");
            }
            return false;
        }

        /// <summary>
        /// Builds the new Status and AlertTable elements, with their namespace URIs, in a scratch
        /// document, imports them into the loaded document and appends them after the root's
        /// existing children. It does not call Load, so it writes into whatever document the last
        /// Load left; in UpdateStatus, the deletes load it just before. Returns Save's result, or
        /// false with a logged error on an exception.
        /// </summary>
        public bool UpdateStatusAndAlertTags(string status, string ModificationNumber)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            try
            {                
                XmlDocument tempDoccument = new XmlDocument();
                XmlNamespaceManager nsmgr = GetNamespaceManager();
                XmlNode statesEle = tempDoccument.CreateElement("psdyn:Status",
                    "http://www.hp.com/schemas/imaging/con/ledm/productstatusdyn/2007/10/31");
                XmlNode statuscatEle = tempDoccument.CreateElement("pscat:StatusCategory",
                    "http://www.hp.com/schemas/imaging/con/ledm/productstatuscategories/2007/10/31");
                statuscatEle.InnerText = status;
                statesEle.AppendChild(statuscatEle);

                XmlNode alertTableEle = tempDoccument.CreateElement("psdyn:AlertTable",
                    "http://www.hp.com/schemas/imaging/con/ledm/productstatusdyn/2007/10/31");
                XmlNode modElement = tempDoccument.CreateElement("dd:ModificationNumber",
                "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                modElement.InnerText = ModificationNumber;
                alertTableEle.AppendChild(modElement);

                // Nodes created in another document cannot be appended directly, so deep copies
                // are imported into this file's document first.
                DoccumentRootElement.AppendChild(doccument.ImportNode(statesEle, true));
                DoccumentRootElement.AppendChild(doccument.ImportNode(alertTableEle, true));
                return Save();
            }
            catch (Exception ex)
            {
                log.Error("Failed to update status to ready. Unexpected error : " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads XML from the given path or URI, independently of this object's file, and returns
        /// it reserialized as a string with insignificant whitespace dropped.
        /// </summary>
        public string GetXml(string url)
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.IgnoreWhitespace = true;
            using (XmlReader reader = XmlReader.Create(url, readerSettings))
            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                {
                    xmlWriter.WriteNode(reader, false);
                }
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Returns the Severity text of the first Alert in the first AlertTable. If any element in
        /// the chain is missing, SelectSingleNode returns null and the next call throws, so the
        /// method logs and returns an empty string. A failed load returns an empty string without
        /// logging.
        /// </summary>
        public string GetSeverityDetails()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            string severity = string.Empty;
            if (Load())
            {
                try
                {
                    XmlNamespaceManager nsmgr = GetNamespaceManager();
                    severity = DoccumentRootElement.SelectSingleNode("psdyn:AlertTable", nsmgr)
                                                .SelectSingleNode("psdyn:Alert", nsmgr)
                                                .SelectSingleNode("ad:Severity", nsmgr)
                                                .InnerText;
                }
                catch (Exception ex)
                {
                    log.Error("Failed to get severity details. Unexpected error : " + ex.Message);
                }
            }
            return severity;
        }

        /// <summary>
        /// Tells whether the posted XML has a ProductStatusAlertID under an Alert under an
        /// AlertTable under the root element. The path matches local names only, so any prefix or
        /// namespace passes.
        /// </summary>
        public bool IsStatusRequest(string requestData)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            try
            {
                if (Load())
                {
                    XmlDocument requestDoc = new XmlDocument();
                    requestDoc.LoadXml(requestData);
                    // The selected value is unused; the call only tests the request's shape. A
                    // missing node or malformed XML throws and gives false. If the file fails to
                    // load, the request is not parsed and the method returns false.
                    string alertId = requestDoc.DocumentElement.SelectSingleNode("/*/*[local-name()='AlertTable']/*[local-name()='Alert']/*[local-name()='ProductStatusAlertID']").InnerText;
                    return true;
                }
            }
            catch (Exception)
            {
                log.Debug("Not StatusSimulator request");
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the StringId of the first Status element, falling back to the first alert's
        /// StringId only when the first is present but empty. If the Status element or its StringId
        /// is missing, the chain throws before the fallback, and an empty string is returned after
        /// logging.
        /// </summary>
        public string GetStringID()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            string stringId = string.Empty;
            if (Load())
            {
                try
                {
                    XmlNamespaceManager nsmgr = GetNamespaceManager();
                    stringId = DoccumentRootElement.SelectSingleNode("psdyn:Status", nsmgr)
                                                .SelectSingleNode("locid:StringId", nsmgr)
                                                .InnerText;
                    if (stringId == string.Empty)
                    {
                        stringId = DoccumentRootElement.SelectSingleNode("psdyn:AlertTable", nsmgr)
                                                   .SelectSingleNode("psdyn:Alert", nsmgr)
                                                   .SelectSingleNode("locid:StringId", nsmgr)
                                                   .InnerText;
                    }
                }                
                catch (Exception ex)
                {
                    log.Error("Failed to get severity details. Unexpected error : " + ex.Message);
                }
            }
            return stringId;
        }

        /// <summary>
        /// Returns the text of the first AlertTable's ModificationNumber. If the file fails to load
        /// or any element in the path is missing, it returns an empty string, and UpdateStatus then
        /// writes that empty value into the new AlertTable.
        /// </summary>
        private string GetModificationNumber()
        {
            string ModificationNumber = string.Empty;
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            if (Load())
            {
                try
                {
                    XmlNamespaceManager nsmgr = GetNamespaceManager();
                    ModificationNumber = DoccumentRootElement.SelectSingleNode("psdyn:AlertTable", nsmgr)
                                                       .SelectSingleNode("dd:ModificationNumber", nsmgr)
                                                       .InnerText;
                }
                catch (Exception ex)
                {
                    log.Error("Failed to get ModificationNumber details. Unexpected error : " + ex.Message);
                }
            }
            return ModificationNumber;
        }
    }
}
