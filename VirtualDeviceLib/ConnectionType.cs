namespace VirtualDeviceLib
{
    /// <summary>
    /// Connection type of a virtual device
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// Wired is 0, so a default ConnectionType field reads as wired; Unknown must be set
        /// explicitly.
        /// </summary>
        Ethernet = 0,
        Wired = 0,
        Wifi = 1,
        Wireless = 1,
        Unknown = 2
    }
}
