/*
 * Reads the print job type from DevMgmt/InternalPrintDyn.xml in the device directory. GetJobType
 * reloads the file through the base Load on each call and returns the trimmed text of the first
 * JobType element. A missing file, unparseable XML, no JobType or an exception all give an empty
 * string.
 */
using System;
using System.Reflection;
using System.Xml;
using LogUtilLib;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class InternalPrintDyn : LEDMFile
    {
        #region properties
        private CJVirtualDevice CJvDevice { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// The file path is built from the device directory before the base constructor runs, so a
        /// null device or DeviceInfo throws here.
        /// </summary>
        public InternalPrintDyn(global::VirtualDeviceLib.CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + "\\DevMgmt\\InternalPrintDyn.xml")
        {
            this.CJvDevice = cjvDevice;
        }
        #endregion

        #region public methods

        /// <summary>
        /// An empty or whitespace-only JobType also trims to an empty string, the same value that
        /// is returned on failure.
        /// </summary>
        public string GetJobType()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (Load())
            {
                try
                {
                    // The "*" namespace matches JobType under any namespace. Only the first match
                    // in document order is used.
                    var result = this.DoccumentRootElement.GetElementsByTagName("JobType", "*");
                    XmlElement jobType = null;

                    if (result != null)
                    {
                        if (result.Count > 0)
                        {
                            // The cast holds because GetElementsByTagName returns only element
                            // nodes.
                            jobType = (XmlElement)result[0];

                        }
                    }

                    if (jobType != null)
                    {
                        return jobType.InnerText.Trim();
                    }
                    else
                    {
                        log.Error("Cannot find Job type.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Get Job type getting failed. Error : " + ex.Message);
                }
            }
            else
            {
                log.Error("Cannot load 'InternalPrintDyn' file");
            }
            // This line is also logged after the specific errors above, so a single failure writes
            // two log entries.
            log.Error("Get Job type getting failed. Unexpected Error.");
            return string.Empty;
        }


        #endregion
    }
}
