/*
 * Reads an XML file into an XmlDocument for VirtualDevice's loads, returning null when parsing
 * fails.
 */
using System.IO;
using System.Xml;

namespace IXVEVO.QUALALOR.VirtualDeviceLib
{
    public class FileLoader : IFileLoader
    {
        /// <summary>
        /// Load XML Document from file
        /// </summary>
        /// <param name="fileName">XML File</param>
        /// <returns>XmlDocument</returns>
        public XmlDocument LoadFile(string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A missing file returns an empty document with no DocumentElement, which
            // VirtualDevice.Load also rejects.
            if (File.Exists(fileName))
            {
                try
                {
                    xmlDoc.Load(fileName);
                }
                catch
                {
                    xmlDoc = null;
                }
            }
            return xmlDoc;
        }
    }
}
