/*
 * Reads and edits the device's ConsumableConfigDyn XML file through the LEDMFile base, which
 * supplies Load, Save, the loaded document and a namespace manager. GetInkDetails turns the
 * ConsumableInfo children of the root into InkInformation items. Updating takes two calls in
 * order. IsStatusAlertCcdReq parses a PUT request body and stores its label, state and selected
 * action in three fields. UpdateCosumableInfo then writes those stored values into the
 * ConsumableInfo with the matching label and saves the file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using LogUtilLib;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class ConsumableConfigDyn : LEDMFile
    {
        #region properties
        private CJVirtualDevice CJvDevice { get; set; }
        #endregion

        #region members
        /// <summary>
        /// These three fields carry one request from IsStatusAlertCcdReq to UpdateCosumableInfo, so
        /// a second parse on the same instance replaces the values of the first.
        /// </summary>
        private string PutReqConsumableLabel;
        private string PutReqConsumableState;
        private string PutReqSelectedAction;
        #endregion

        #region constructor
        public ConsumableConfigDyn(global::VirtualDeviceLib.CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + "\\DevMgmt\\ConsumableConfigDyn.xml")
        {
            this.CJvDevice = cjvDevice;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns an empty list when the file cannot be loaded. An exception during the scan is
        /// logged, and the items gathered before it are still returned.
        /// </summary>
        public List<InkInformation> GetInkDetails()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            List<InkInformation> lst_Inkinfo = new List<InkInformation>();

            if (Load())
            {
                try
                {
                    XmlElement xRootElement = this.DoccumentRootElement;

                    if (xRootElement != null)
                    {
                        // Only direct children of the root are scanned. They are matched by
                        // qualified name, so the element must carry the ccdyn prefix exactly.
                        foreach (XmlNode node in xRootElement.ChildNodes)
                        {
                            if ("ccdyn:ConsumableInfo" == node.Name.Trim())
                            {
                                var color_Node = node["dd:ConsumableLabelCode"];
                                if (color_Node == null)
                                {
                                    log.Error("Cannot load 'dd:ConsumableLabelCode' element. Error : Invalid XML.");
                                    // A ConsumableInfo without a label is skipped, like one
                                    // without a level.
                                    continue;
                                }

                                var consumableLabelCode = color_Node.InnerText.Trim();
                                // Entries labelled CMYK are not reported.
                                if (consumableLabelCode == "CMYK")
                                {
                                    continue;
                                }
                                // The level is required like the label: without it the entry is
                                // logged and dropped.
                                var consumablePercentageLevelRemaining_Node = node["dd:ConsumablePercentageLevelRemaining"];
                                if (consumablePercentageLevelRemaining_Node == null)
                                {
                                    log.Error("Cannot load 'dd:ConsumablePercentageLevelRemaining' element. Error : Invalid XML.");
                                    continue;
                                }

                                var consumablePercentageLevelRemaining = consumablePercentageLevelRemaining_Node.InnerText.Trim();

                                var consumableTypeEnum = string.Empty;
                                var consumableTypeEnum_Node = node["dd:ConsumableTypeEnum"];

                                if (consumableTypeEnum_Node != null)
                                {
                                    consumableTypeEnum = consumableTypeEnum_Node.InnerText.Trim();
                                }
                                else
                                {
                                    log.Error("Cannot load 'dd:ConsumableTypeEnum' element.");
                                }

                                // A missing type element and a blank type both fall back to the
                                // two-argument constructor, so the type is the one optional value.
                                if (string.IsNullOrEmpty(consumableTypeEnum))
                                {
                                    lst_Inkinfo.Add(new InkInformation(consumableLabelCode, consumablePercentageLevelRemaining));
                                }
                                else
                                {
                                    lst_Inkinfo.Add(new InkInformation(consumableLabelCode, consumablePercentageLevelRemaining, consumableTypeEnum));
                                }

                            }
                        }
                    }
                    else
                    {
                        log.Error("Cannot load root element. Error : Invalid XML.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Ink details getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'ConsumableConfigDyn' file");
            }

            return lst_Inkinfo;
        }

        /// <summary>
        /// Returns true only when the body parses and all three nodes are found. A parse error, or
        /// a missing node whose InnerText is then read, is caught and gives false. The local-name()
        /// tests ignore prefixes, so any namespace binding matches, but ConsumableInfo must be a
        /// direct child of the root.
        /// </summary>
        public bool IsStatusAlertCcdReq(string PutReqXml)
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            // Cleared first so that a failed parse does not hand the previous request's values to
            // UpdateCosumableInfo.
            PutReqConsumableLabel = string.Empty;
            PutReqConsumableState = string.Empty;
            PutReqSelectedAction = string.Empty;

            try
            {
                XmlDocument PutReqXMLdoc = new XmlDocument();
                PutReqXMLdoc.LoadXml(PutReqXml);

                XmlNode colorVal = PutReqXMLdoc.DocumentElement.SelectSingleNode("/*/*[local-name()='ConsumableInfo']/*[local-name()='ConsumableLabelCode']");
                PutReqConsumableLabel = colorVal.InnerText;

                XmlNode consumableStateVal = PutReqXMLdoc.DocumentElement.SelectSingleNode("/*/*[local-name()='ConsumableInfo']/*[local-name()='ConsumableStateAvailableActions']/*[local-name()='ConsumableState']");
                PutReqConsumableState = consumableStateVal.InnerText;

                XmlNode selectedActionVal = PutReqXMLdoc.DocumentElement.SelectSingleNode("/*/*[local-name()='ConsumableInfo']/*[local-name()='ConsumableStateAvailableActions']/*[local-name()='SelectedAction']");
                PutReqSelectedAction = selectedActionVal.InnerText;
            }
            catch (Exception)
            {
                log.Debug("Not StatusSimulator request");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the first ConsumableInfo whose label equals the stored label. Returns true only
        /// when it was saved; a failed load, an error or no match gives false.
        /// </summary>
        public bool UpdateCosumableInfo()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            if (Load())
            {
                try
                {
                    // The dd prefix used below resolves only if the root element declares it.
                    // Otherwise the XPath call throws, the exception is caught, and the method
                    // gives false.
                    XmlNamespaceManager nsmgr = GetNamespaceManager();
                    foreach (XmlNode consInfo in this.DoccumentRootElement.GetElementsByTagName("ccdyn:ConsumableInfo"))
                    {

                        // Only the first match is updated, because returning Save ends the loop. A
                        // ConsumableInfo without a label code throws on InnerText, and the catch
                        // turns that into false.
                        if (consInfo.SelectSingleNode("dd:ConsumableLabelCode", nsmgr).InnerText == PutReqConsumableLabel)
                        {
                            XmlNode availableAction = consInfo.SelectSingleNode("dd:ConsumableStateAvailableActions", nsmgr);
                            // The ConsumableState element must already exist under
                            // ConsumableStateAvailableActions; its text is replaced in place.
                            availableAction.SelectSingleNode("dd:ConsumableState", nsmgr).InnerText = PutReqConsumableState;

                            // The element is built in a scratch document and then imported,
                            // because ImportNode yields a copy owned by doccument, which
                            // AppendChild accepts.
                            XmlDocument tempDocument = new XmlDocument();
                            XmlNode tempEle = tempDocument.CreateElement("dd:SelectedAction", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                            tempEle.InnerText = PutReqSelectedAction;
                            XmlNode selectedAction = doccument.ImportNode(tempEle, true);
                            // The new SelectedAction is added after the existing children and no
                            // earlier SelectedAction is removed, so each update adds one more.
                            availableAction.AppendChild(selectedAction);
                            return Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("Failed to update CCD in UpdateCosumableInfo" + ex.Message);
                }
            }
            return false;
        }
        #endregion
    }
}
