/*
 * Wraps a NetAdapterInfo built from a network interface, an IP address, a host name and a wireless
 * flag, and exposes its details through pass-through properties. Only the adapter type can be
 * changed through a property. SetMACAddress forwards a new MAC address to the wrapped object and
 * returns its result. IsAvailable is set true on construction and is otherwise left to the caller.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace UtilsLib
{
    public class CJNetAdapterInfo
    {
        #region Properties

        /// <summary>
        /// Created once in the constructor and never replaced, so every property reads from the
        /// same wrapped object.
        /// </summary>
        private NetAdapterInfo AdapterInformation { get; set; }

        public bool IsAvailable { get; set; }
        #endregion

        #region Common Properties

        public IPAddress IPAddress
        {
            get { return AdapterInformation.IpAddress; }
        }

        public string IPAddressToString
        {
            // Convert.ToString on a null IPAddress returns an empty string rather than throwing.
            get { return System.Convert.ToString(IPAddress); }
        }

        public string HostName
        {
            get { return AdapterInformation.HostName; }
        }

        #endregion

        #region APV6

        public System.Collections.Generic.List<IPAddress> IPv6AddressList
        {
            get { return AdapterInformation.IPv6AddressList; }
        }

        #endregion

        #region NetworkInterface Options

        public string NetworkInterfaceID
        {
            get { return AdapterInformation.NetworkInterfaceId; }
        }

        public string NetworkInterfaceName
        {
            get { return AdapterInformation.NetworkInterfaceName; }
        }

        public string NetworkInterfaceDescription
        {
            get { return AdapterInformation.NetworkInterfaceDescription; }
        }

        public NetworkInterfaceType NetworkInterfaceType
        {
            get { return AdapterInformation.NetworkInterfaceType; }
        }

        public OperationalStatus OperationalStatus
        {
            get { return AdapterInformation.OperationalStatus; }
        }

        public bool IsSupportMulticast
        {
            get { return AdapterInformation.IsSupportMulticast; }
        }

        public bool IsDNSEnabled
        {
            get { return AdapterInformation.IsDnsEnabled; }
        }

        public bool IsDynamicallyDNSEnabled
        {
            get { return AdapterInformation.IsDynamicallyDnsEnabled; }
        }

        public string DNSSuffix
        {
            get { return AdapterInformation.DnsSuffix; }
        }

        public string HardwareAddress
        {
            get { return AdapterInformation.HardwareAddress; }
        }

        public string MACAddress
        {
            get { return AdapterInformation.MacAddress; }
        }


        public bool IsValid
        {
            get { return AdapterInformation.IsValid; }
        }

        #endregion

        #region Properties for UI


        public AdapterType NetAdapterType
        {
            get { return AdapterInformation.NetAdapterType; }
            // Writes go through to the wrapped object, so NetAdapterTypeToString reflects the new
            // value at once.
            set { AdapterInformation.NetAdapterType = value; }
        }

        public string NetAdapterTypeToString
        {
            // Enum.GetName returns the member name, or null when the value is not a defined member
            // of the enum.
            get { return System.Enum.GetName(NetAdapterType.GetType(), NetAdapterType); }
        }

        #endregion

        #region Constructor

        public CJNetAdapterInfo(NetworkInterface nic, IPAddress ipAddress, string hostName, bool IsWireless)
        {
            AdapterInformation = new NetAdapterInfo(nic, ipAddress, hostName, IsWireless);
            // IsAvailable is not derived from the interface's operational status; it starts true
            // and callers set it.
            this.IsAvailable = true;
        }

        #endregion
        #region Methods

        public bool SetMACAddress(string newMacAddress)
        {
            // The success flag comes straight from the wrapped object's SetMacAddress.
            return AdapterInformation.SetMacAddress(newMacAddress);
        }
        #endregion
    }
}
