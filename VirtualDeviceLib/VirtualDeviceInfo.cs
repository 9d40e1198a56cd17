using System;
using System.Collections.Generic;

namespace VirtualDeviceLib
{
    #region constants
    //Constants
    public static class Constants
    {
        /// <summary>
        /// Returned as DeviceCategory for every device.
        /// </summary>
        public const string DeviceCategorytype = "Printers Scanners";
        /// <summary>
        /// Prefix used to build a service reference address from a UUID.
        /// </summary>
        public const string DeviceUuidPrefix = "urn:uuid:";
    }
    #endregion

    /// <summary>
    /// Represents all read only details of a virtual device
    /// Used for communicating with CJ Cloud Client
    /// </summary>
    public class VirtualDeviceInfo
    {
        /// <summary>
        /// Virtual device ID as per cj spec
        /// </summary>
        public string DeviceID { get; set; }
        /// <summary>
        /// Virual device name as per CJ spec 
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// Virtual device category
        /// </summary>
        public string DeviceCategory
        {
            get
            {
                return Constants.DeviceCategorytype;
            }
        }
        /// <summary>
        /// Virtual device serial number
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// xml file path of virtual device profile
        /// </summary>
        public string DeviceDirectory { get; set; }
        /// <summary>
        /// Make and model of virtual device
        /// </summary>
        public string MakeAndModel { get; set; }
        /// <summary>
        /// Virtual device description
        /// </summary>
        public string DeviceDescription { get; set; }
        /// <summary>
        /// Virtual device description category as per CJ spec 
        /// </summary>
        public string DeviceDescriptionCategory { get; set; }

        /// <summary>
        /// Firmware version of the device
        /// </summary>
        public string FwVersion { get; set; }

        /// <summary>
        /// Virtual device base directory
        /// </summary>
        public string DeviceBaseDirectory
        {
            get
            {
                // Gives the part of DeviceDirectory before its last slash, with either slash kind
                // counted; for example "a\b\c" gives "a\b".
                if (!string.IsNullOrEmpty(DeviceDirectory))
                {
                    int lastIndex = DeviceDirectory.Replace("\\", "/").LastIndexOf("/");
                    // A separator at index 0 or none at all gives an empty string, not the root.
                    if (lastIndex > 0)
                    {
                        return DeviceDirectory.Substring(0, lastIndex);
                    }
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Virtual device service reference address or reference uri
        /// </summary>
        public string DeviceServiceReferenceAddress { get; set; }
        /// <summary>
        /// Virtual device UUID
        /// </summary>
        public string UUID { get; set; }
        /// <summary>
        /// Virtual device manufacturer
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// Virtual device services.  List of services defined in VirtualDeviceLib.DeviceService 
        /// </summary>
        public List<DeviceService> ServiceList { get; set; }

        /// <summary>
        /// Set UUID
        /// This method will validate the uuid for valid GUID format
        /// </summary>
        /// <param name="newUUID">UUID to be set</param>
        /// <returns>true if provided UUID is a guid</returns>
        public bool SetUUID(string newUUID)
        {
            bool result = false;
            Guid guid;
            // Only strings that Guid.TryParse accepts are stored; the original text is kept, not a
            // reformatted GUID.
            if (!string.IsNullOrEmpty(newUUID) && Guid.TryParse(newUUID, out guid))
            {
                UUID = newUUID;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Set make and model of device
        /// </summary>
        /// <param name="newMakeAndModel">make and model of device</param>
        /// <returns>true is successful</returns>
        public bool SetMakeAndModel(string newMakeAndModel)
        {
            bool result = false;
            // Null or empty input leaves the current value and returns false.
            if (!string.IsNullOrEmpty(newMakeAndModel))
            {
                MakeAndModel = newMakeAndModel;
                result = true;
            }
            return result;
        }
    }
}
