/*
 * Wraps one IP address together with a snapshot of its network interface. The constructor copies
 * the interface's name, type, status, DNS settings, IPv6 unicast addresses and physical address
 * into properties, so later changes to the interface are not seen. After construction, only
 * NetAdapterType and, through SetMacAddress, MacAddress can change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace UtilsLib
{
    /// <summary>
    /// One address of a network interface, with the interface's details read once at construction
    /// and the MAC address the virtual device reports.
    /// </summary>
    public class NetAdapterInfo
    {
        #region Properties

        public IPAddress IpAddress { get; private set; }

        public string IpAddressToString
        {
            // Convert.ToString turns a null address into an empty string rather than throwing.
            get { return System.Convert.ToString(IpAddress); }
        }

        public string HostName { get; private set; }

        public List<IPAddress> IPv6AddressList { get; private set; }

        public string NetworkInterfaceId { get; private set; }

        public string NetworkInterfaceName { get; private set; }

        public string NetworkInterfaceDescription { get; private set; }

        public NetworkInterfaceType NetworkInterfaceType { get; private set; }

        public OperationalStatus OperationalStatus { get; private set; }

        public bool IsSupportMulticast { get; private set; }

        public bool IsDnsEnabled { get; private set; }

        public bool IsDynamicallyDnsEnabled { get; private set; }

        public string DnsSuffix { get; private set; }

        /// <summary>
        /// The interface's physical address as 12 hex digits.
        /// </summary>
        public string HardwareAddress { get; private set; }

        /// <summary>
        /// The MAC address the device reports; it starts as the hardware address.
        /// </summary>
        public string MacAddress { get; private set; }

        public bool IsValid
        {
            // The constructor stores a null nic.Id as an empty string, so a missing id also makes
            // the instance invalid.
            get { return IpAddress != null && !string.IsNullOrEmpty(NetworkInterfaceId); }
        }

        public AdapterType NetAdapterType { get; set; }

        public string NetAdapterTypeToString
        {
            // The ?? fallback covers a value with no named member, such as an integer cast to
            // AdapterType outside 0 to 2.
            get { return System.Enum.GetName(typeof(AdapterType), NetAdapterType) ?? string.Empty; }
        }

        #endregion

        #region Constructor

        public NetAdapterInfo(NetworkInterface nic, IPAddress ipAddress, string hostName, bool isWireless)
        {
            IpAddress = ipAddress;
            HostName = hostName ?? string.Empty;
            NetAdapterType = isWireless ? AdapterType.WifiEmbedded : AdapterType.Ethernet;

            // A null nic throws here, after the address, host name and adapter type are already
            // set.
            IPInterfaceProperties properties = nic.GetIPProperties();
            // This list comes from all unicast addresses of the interface, whatever family
            // ipAddress itself is.
            IPv6AddressList = properties.UnicastAddresses
                .Where(address => address.Address.AddressFamily == AddressFamily.InterNetworkV6)
                .Select(address => address.Address).ToList();
            NetworkInterfaceId = nic.Id ?? string.Empty;
            NetworkInterfaceName = nic.Name ?? string.Empty;
            NetworkInterfaceDescription = nic.Description ?? string.Empty;
            NetworkInterfaceType = nic.NetworkInterfaceType;
            OperationalStatus = nic.OperationalStatus;
            IsSupportMulticast = nic.SupportsMulticast;
            IsDnsEnabled = properties.IsDnsEnabled;
            IsDynamicallyDnsEnabled = properties.IsDynamicDnsEnabled;
            DnsSuffix = properties.DnsSuffix ?? string.Empty;
            // Digits are uppercase with no separators; a shorter address gets leading zeros, while
            // a longer one keeps its full length.
            HardwareAddress = nic.GetPhysicalAddress().ToString().PadLeft(12, '0');
            // SetMacAddress later replaces only MacAddress, so HardwareAddress keeps the
            // interface's own value.
            MacAddress = HardwareAddress;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores a MAC address of 12 hex digits (separators ':' or '-' allowed) and returns true;
        /// anything else returns false and keeps the current one.
        /// </summary>
        public bool SetMacAddress(string newMacAddress)
        {
            // For example, "aa:bb:cc:dd:ee:ff" becomes "aabbccddeeff", passes the check and is
            // stored as "AABBCCDDEEFF". A null value becomes empty and fails.
            string digits = (newMacAddress ?? string.Empty).Trim().Replace(":", "").Replace("-", "");
            if (!Regex.IsMatch(digits, "^[0-9A-Fa-f]{12}$"))
                return false;

            MacAddress = digits.ToUpper();
            return true;
        }

        #endregion
    }
}
