/*
 * Finds device description files and turns them into VirtualDeviceInfo objects.
 * GetLedmDirectoriesAndUsbFiles pairs each matching XML file with a same-named directory, and
 * GetVdfMetaDataList loads a VirtualDevice from each pair, keeping those that report valid.
 * GetVirtualDeviceInfo instead loads the first record of a folder's MetaData.xml, and
 * GetDeviceFolderList lists immediate subdirectories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IXVEVO.QUALALOR.VirtualDeviceLib;
using VirtualDeviceLib;

namespace VdfUtilsLib
{
    public static class VdfManager
    {
        /// <summary>
        /// Matches a run of eight or more digits anywhere in a name, e.g. 12345678 or
        /// dev_0012345678_a.
        /// </summary>
        public const string PatternForLedmFiles = @"\d{8,}";

        public static List<VirtualDeviceInfo> GetVdfMetaDataList(string path)
        {
            var DeviceList = new List<VirtualDeviceInfo>();
            var ledmScopeList = GetLedmDirectoriesAndUsbFiles(path);
            foreach (var xmlToUsbDir in ledmScopeList)
            {
                // The connection path is an empty string when the XML file has no companion
                // directory.
                var device = new VirtualDevice(new FileLoader()) { NetWorkConnectionPath = xmlToUsbDir.Value };
                device.Load(xmlToUsbDir.Key);
                if (device.IsValid)
                {
                    DeviceList.Add(device.GetDeviceInfo());
                }
            }
            return DeviceList;
        }

        public static VirtualDeviceInfo GetVirtualDeviceInfo(string MetaDataFolder)
        {
            VirtualDeviceInfo Info = null;
            // Results come back through static fields; SelectedDevice is null when the folder has
            // no metadata file.
            CJDevicesMetadata.getSelectedDevice(MetaDataFolder);
            if (CJDevicesMetadata.SelectedDevice != null)
            {
                var device = new VirtualDevice(new FileLoader());
                device.Load(MetaDataFolder, CJDevicesMetadata.SelectedDevice);
                Info = device.GetDeviceInfo();
            }
            return Info;
        }

        public static Dictionary<string, string> GetLedmDirectoriesAndUsbFiles(string path)
        {
            var XmlToUsbDirList = new Dictionary<string, string>();
            if (Directory.Exists(path))
            {
                var patternForXmlFiles = "*.xml*";
                var regex = new Regex(PatternForLedmFiles);
                // The *.xml* mask also admits names like 12345678.xml.bak; the regex is tested on
                // the name minus its last extension.
                var xmlList = Directory.GetFiles(path, patternForXmlFiles, SearchOption.AllDirectories)
                                         .Where(p => regex.IsMatch(Path.GetFileNameWithoutExtension(p)));
                foreach (var file in xmlList)
                {
                    // Cutting at the last .xml, ignoring case, gives the companion path:
                    // d/12345678.xml maps to d/12345678 when that folder exists.
                    var usbDirNameToFind = file.Substring(0, file.LastIndexOf(".xml", StringComparison.InvariantCultureIgnoreCase));
                    XmlToUsbDirList.Add(file, Directory.Exists(usbDirNameToFind) ? usbDirNameToFind : string.Empty);
                }
            }
            return XmlToUsbDirList;
        }

       public static List<string> GetDeviceFolderList(string path)
        {
            var folderList = new List<string>();
            // Any failure, such as a missing or unreadable path, yields an empty list instead of
            // an exception.
            try
            {
                folderList.AddRange(Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly));
            }
            catch
            {
            }
            return folderList;
        }
    }
}
