using System;
using UtilsLib;


namespace VirtualDeviceLib
{
    /// <summary>
    /// Contains the virtual device managed to the Cloud
    /// </summary>
    public class CJVirtualDevice : IDisposable
    {
        /// <summary>
        /// Network specified details of the virtual device
        /// </summary>
        public NetAdapterInfo NetworkInfo { get; private set; }
        /// <summary>
        /// Device specific details of the virtual device
        /// </summary>
        public VirtualDeviceInfo DeviceInfo { get; private set; }
        /// <summary>
        /// virtual device connection type
        /// </summary>
        public ConnectionType ConnectionType { get; private set; }
        /// <summary>
        /// virtual device connection status
        /// </summary>
        public ConnectionStatus ConnectionStatus { get; private set; }
        /// <summary>
        /// Virtual device administrator username
        /// </summary>
        public string AdminUsername { get; private set; }
        /// <summary>
        /// Virtual device administrator password
        /// </summary>
        public string AdminPassword { get; private set; }
        /// <summary>
        /// Get connection status of the virtual device
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return ConnectionStatus == ConnectionStatus.Connected;
            }
        }
        /// <summary>
        /// Constructor with the detailes of virtual device profile
        /// </summary>
        /// <param name="networkAdpterDetails"></param>
        /// <param name="virtualDeviceDetails"></param>
        public CJVirtualDevice(NetAdapterInfo networkAdpterDetails, VirtualDeviceInfo virtualDeviceDetails)
        {
            // A new device always starts disconnected with an unknown connection type, whatever
            // the profile holds.
            ConnectionStatus = VirtualDeviceLib.ConnectionStatus.Disconnected;
            ConnectionType = VirtualDeviceLib.ConnectionType.Unknown;
            NetworkInfo = networkAdpterDetails;
            DeviceInfo = virtualDeviceDetails;
        }


        /// <summary>
        /// Constructor with the detailes of virtual device profile
        /// </summary>
        /// <param name="networkAdpterDetails"></param>
        /// <param name="virtualDevice"></param>
        public CJVirtualDevice(NetAdapterInfo networkAdpterDetails, IXVEVO.QUALALOR.VirtualDeviceLib.VirtualDevice virtualDevice)
        {
            // Same starting state as the other constructor; the profile values come from the
            // loaded device, so a device that failed to load gives a null DeviceInfo here.
            ConnectionStatus = VirtualDeviceLib.ConnectionStatus.Disconnected;
            ConnectionType = VirtualDeviceLib.ConnectionType.Unknown;
            NetworkInfo = networkAdpterDetails;
            // GetDeviceInfo returns null when the device's XML did not load, and later calls on
            // DeviceInfo then throw.
            DeviceInfo = virtualDevice.GetDeviceInfo();
        }

        /// <summary>
        /// Connect virtual device to the Cloud.  Currently only sets network details and does not connect to the cloud server.
        /// </summary>
        /// <returns>true if successful</returns>
        public bool Connect(ConnectionType connectionType)
        {
            // Only local state changes here, so this always reports success; the adapter type
            // follows the connection type, and Unknown maps to Others.
            ConnectionType = connectionType;
            ConnectionStatus = VirtualDeviceLib.ConnectionStatus.Connected;
            if (connectionType == VirtualDeviceLib.ConnectionType.Wired)
                this.NetworkInfo.NetAdapterType = AdapterType.Wired;
            else if (connectionType == VirtualDeviceLib.ConnectionType.Wireless)
                this.NetworkInfo.NetAdapterType = AdapterType.WiFi;
            else 
                this.NetworkInfo.NetAdapterType = AdapterType.Others;

            return true;
        }

        /// <summary>
        /// Disconnect virtual device from the cloud.  Currently only sets network details and does not connect to the cloud server.
        /// </summary>
        /// <returns>true if successful</returns>
        public bool Disconnect()
        {
            // Undoes Connect: type back to Unknown, status to Disconnected and adapter type to
            // Others.
            ConnectionType = VirtualDeviceLib.ConnectionType.Unknown;
            ConnectionStatus = VirtualDeviceLib.ConnectionStatus.Disconnected;
            this.NetworkInfo.NetAdapterType = AdapterType.Others;
            return true;
        }
        /// <summary>
        /// Dispose method of the class
        /// </summary>
        public void Dispose()
        {
            // Dispose only resets the connection state, so calling it more than once does no harm.
            Disconnect();       
        }

        /// <summary>
        /// Set virtual device profile values
        /// </summary>
        /// <param name="uuid">device UUID</param>
        /// <param name="makeAndModel">device Make and model</param>
        /// <returns></returns>
        public bool SetDeviceProfileValues(string uuid, string macAddress, string makeAndModel)
        {
            // Null or empty values are skipped so the current value stays; a UUID that is not a
            // GUID is also ignored by SetUUID, yet this method still returns true.
            if (!string.IsNullOrEmpty(uuid))
            {
                DeviceInfo.SetUUID(uuid);
            }

            if (!string.IsNullOrEmpty(macAddress))
            {
                NetworkInfo.SetMacAddress(macAddress);
            }

            if(!string.IsNullOrEmpty(makeAndModel))
            {
                DeviceInfo.SetMakeAndModel(makeAndModel);
            }

            return true;
        }
    }
}
