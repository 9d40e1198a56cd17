using System;
using System.Reflection;
using System.Xml;

using LogUtilLib;
using VirtualDeviceLib;
using UtilsLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    /// <summary>
    /// Class to hold device information from calibration state
    /// </summary>
    public class CalibrationState : LEDMFile
    {
        /// <summary>
        /// CJV device class to hold all device information
        /// </summary>
        private CJVirtualDevice CJvDevice { get; set; }

        /// <summary>
        /// default construct to initialize all member variables
        /// </summary>
        /// <param name="cjvDevice">instance of a virtual device</param>
        public CalibrationState(CJVirtualDevice cjvDevice)
            : base(cjvDevice.DeviceInfo.DeviceDirectory + @"\Calibration\State.xml")
        {
            CJvDevice = cjvDevice;
        }

        /// <summary>
        /// Set Calibration Action text into State.xml
        /// </summary>
        /// <param name="action">Action text (Valid, Invalid or Processing)</param>
        /// <returns>returns true / false</returns>
        public bool SetCalibrationAction(string action)
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());

            // Set the file as valid if action is empty.
            if (string.IsNullOrEmpty(action))
            {
                return SetCalibrationAsValid();
            }

            // Re-check whether the parent folder is available. While stress testing found folder were not accessible occassionaly
            Path.CreateDirectory(FileName, true);

            // The lock is static, so it serialises writes across every instance in this process,
            // not across processes.
            lock (FileAccessLock)
            {
                try
                {
                    // Save data as xml into file
                    XmlDocument doc = new XmlDocument();
                    // The action is inserted as raw markup, so a value containing '<' or '&' makes
                    // LoadXml throw, which is logged and gives false.
                    doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" +
                                "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. --> \r\n" +
                                "<CalibrationState xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08 MarkingAgentCalibration_025.xsd\">" +
                                $"{action.Trim()}" +
                                "</CalibrationState>");
                    doc.Save(FileName);
                }
                catch (Exception ex)
                {
                    // Log error
                    iLog.Error(@"New job file saving failed. " + ex.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Set Calibration Action as Calibration Valid  into State.xml as default.
        /// </summary>
        /// <returns>returns true / false</returns>
        public bool SetCalibrationAsValid()
        {
            ILog iLog = new LogManager(MethodInfo.GetCurrentMethod());

            // Re-check whether the parent folder is available. While stress testing found folder were not accessible occassionaly
            Path.CreateDirectory(FileName, true);

            lock (FileAccessLock)
            {
                try
                {
                    // Save data as xml into file
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" +
                                "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. --> \r\n" +
                                "<CalibrationState xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08 MarkingAgentCalibration_025.xsd\">" +
                                "CalibrationValid" +
                                "</CalibrationState>");
                    doc.Save(FileName);
                }
                catch (Exception ex)
                {
                    // Log error
                    iLog.Error(@"New job file saving failed. " + ex.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shared by every CalibrationState instance, whichever file each one points to.
        /// </summary>
        private static readonly object FileAccessLock = new object();
    }
}
