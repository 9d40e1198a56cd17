namespace VirtualDeviceLib
{
    /// <summary>
    /// Connection status of a virtual device
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Connected is 0, so a default ConnectionStatus field reads as connected, not
        /// disconnected.
        /// </summary>
        Connected = 0,
        Disconnected = 1
    }
}
