using System.Collections.Generic;
using System.IO;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.VirtualDeviceLib
{
    public interface IVdfOperations
    {
        string GetVdfFolder();
        /// <summary>
        /// The full global:: name picks the VirtualDeviceLib namespace, not
        /// IXVEVO.QUALALOR.VirtualDeviceLib.
        /// </summary>
        global::VirtualDeviceLib.VirtualDeviceInfo GetVirtualDeviceInfo(string deviceNameOrSerialNumber, string vdfStorePath, SearchOption option);
        List<VirtualDeviceInfo> EnumerateAndUpdateVirtualDeviceList(long deviceCategCount, List<string> deviceCategoryFolderList);
    }
}
