/*
 * Reads MetaData.xml from a folder and flattens it into a list of string-to-string dictionaries,
 * one per group of sibling leaf elements, then exposes the first one as the selected device.
 * Results travel through two static fields rather than return values, so every caller shares the
 * same state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VdfUtilsLib
{
   public class CJDevicesMetadata
    {
        public static List<Dictionary<string, string>> FilteredDeviceDictionaryList;
        public static Dictionary<string, string> SelectedDevice;
        /// <summary>
        /// Copies the first device entry; an empty list or no metadata file leaves SelectedDevice
        /// null.
        /// </summary>
        public static void getSelectedDevice(string MetadataFolder)
        {
            SelectedDevice = null;
            GetDevicesMetadata(MetadataFolder);
            if (FilteredDeviceDictionaryList != null)
            {
                foreach (var Metadata in FilteredDeviceDictionaryList)
                {
                    SelectedDevice = new Dictionary<string, string>(Metadata);
                    break;
                }
            }
        }

        public static void GetDevicesMetadata(string MetadataFolder)
        {
            string strFilePath = Path.Combine(MetadataFolder, "MetaData.xml");
            // A folder without the file leaves no list from an earlier folder behind.
            FilteredDeviceDictionaryList = null;
            if (File.Exists(strFilePath))
            {
                Dictionary<string, string> DeviceDictionary = new Dictionary<string, string>();
                List<Dictionary<string, string>> DeviceDictionaryList = new List<Dictionary<string, string>>();

                XElement xmlDoc = XElement.Load(strFilePath);
                // Depth-two elements with children of their own are dropped first. In
                // <Devices><Device><Name>A</Name><Opt><X/></Opt></Device></Devices>, Opt is
                // removed and only Name remains.
                xmlDoc.Elements().Elements().Where(p => p.HasElements).Remove();
                foreach (var item in xmlDoc.Descendants().Where(p => !p.HasElements))
                {
                    DeviceDictionary.Add(item.Name.LocalName, item.Value);
                    // A leaf with no following sibling closes its group: the pairs are copied into
                    // the list and the working dictionary is cleared, so the example above yields
                    // {Name: A}. A name repeated within one group makes Add throw.
                    if (item.NextNode == null)
                    {
                        DeviceDictionaryList.Add(new Dictionary<string, string>(DeviceDictionary));
                        DeviceDictionary.Clear();
                    }
                }

                FilteredDeviceDictionaryList = DeviceDictionaryList;
            }
        }
    }
}
