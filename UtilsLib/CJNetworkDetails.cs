using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace UtilsLib
{
    /// <summary>
    /// Resolves a printer's IPv4 address, host name, hardware address and IPv6 address from either
    /// an IP literal or a host name given to the constructor.
    /// </summary>
    public class CJNetworkDetails
    {
        [DllImport("iphlpapi.dll", EntryPoint = "SendARP", ExactSpelling = true)]
        static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref int PhyAddrLen);
        public string Hostname { get; set; }
        public IPAddress IPV6Addresss { get; set; }
        public string MacAddress { get; set; }
        public IPAddress IPV4Addresss { get; set; }
        IPAddress IPAddress;
        public CJNetworkDetails(string ipOrHostName)
        {
            // An IP literal is used directly. Anything else is resolved through DNS and must yield
            // an IPv4 address. An IPv6 literal leaves the IPv4 address to be resolved from the host
            // name below.
            if (IPAddress.TryParse(ipOrHostName, out IPAddress))
            {
                if (IPAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    IPV4Addresss = IPAddress;

            }
            else
                IPAddress = GETIPV4(ipOrHostName);

            // The hardware address is looked up before the host name, because CompareHost_Mac
            // needs both.
            MacAddress = GetMacAddress(IPAddress).ToString();
            Hostname = GetHostName(IPAddress);
            CompareHost_Mac();
            if (IPV4Addresss == null)

                IPV4Addresss = GETIPV4(Hostname);

            IPV6Addresss = GETIPV6(Hostname);

        }
        public static PhysicalAddress GetMacAddress(IPAddress ipAddress)
        {
            int macAddrLen = 6;
            byte[] macAddress = new byte[6];
            // ARP resolves IPv4 addresses only; any other address has no hardware address here.
            if (ipAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                return PhysicalAddress.None;
            // The address bytes are packed into an int in their existing order, the order the
            // native ARP call expects on little-endian Windows. A non-zero result is a failed lookup.
            if (SendARP(System.BitConverter.ToInt32(ipAddress.GetAddressBytes(), 0), 0, macAddress, ref macAddrLen) != 0)
                return PhysicalAddress.None;

            return new PhysicalAddress(macAddress);

        }
        public string GetHostName(IPAddress ipAddress)
        {
            return Dns.GetHostEntry(ipAddress).HostName;

        }
        public static IPAddress GETIPV4(string hostname)
        {
            // This takes the first IPv4 DNS result. It throws when DNS returns no IPv4 address.
            return Dns.GetHostAddresses(hostname).First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);  // For IPV4 LAN

        }
        public static IPAddress GETIPV6(string hostname)
        {
            // This takes the first IPv6 DNS result, or null when DNS returns no IPv6 address.
            return Dns.GetHostAddresses(hostname).FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);  // For IPV6 LAN

        }

        private void CompareHost_Mac()
        {
            // Example: with MAC "001122AABBCC" and host "PRN001122AABBCC", the host becomes
            // "PRNAABBCC", keeping only the last six characters of the MAC.
            if (Hostname.Contains(MacAddress) && MacAddress.Length > 6)
            {
                Hostname = Hostname.Replace(MacAddress, MacAddress.Substring(MacAddress.Length -6));

            }
        }
    }
}
