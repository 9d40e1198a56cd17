/*
 * Abstracts XML file loading so VirtualDevice accepts any loader.
 */
using System.Xml;

namespace IXVEVO.QUALALOR.VirtualDeviceLib
{
    public interface IFileLoader
    {
        XmlDocument LoadFile(string fileName);
    }
}
