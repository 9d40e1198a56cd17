/*
 * Lists this machine's network adapter addresses by walking every interface the OS reports,
 * filtering by interface type and address, and wrapping each surviving address with its adapter
 * and the local host name. EnumAdapters and EnumerateCJAdapters apply the same filter and differ
 * only in the wrapper type they build. EnumerateActiveCJAdapters widens the type filter to PPP and
 * keeps only the address equal to the shared ipAddress property, which callers set beforehand.
 * Each method logs and swallows any exception, returning whatever entries it gathered before the
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using LogUtilLib;

namespace UtilsLib
{
    public static class NetAdapters
    {
        //While Polling, Its causing an issue because IP address is different from actual printer because of Network change and its accessing another printer.
        //So, we are appending IP address to NetAdapterInfo and then checking if the IP address is different then we will stop Polling and it will start from beginning.
        public static string ipAddress { get; set; }

        /// <summary>
        /// Enumerate Network adapters.
        /// </summary>
        /// <returns>List of Network adapters.</returns>
        public static List<NetAdapterInfo> EnumAdapters()
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            var adapters = new List<NetAdapterInfo>();

            try
            {
                // Fetched once per call and stored on every entry, so all entries carry the same
                // local host name.
                var computerName = Dns.GetHostName();
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only Wi-Fi and Ethernet interfaces qualify; loopback, tunnel and other types
                    // are skipped.
                    if ((adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                    || (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                    {
                        foreach (var unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses)
                        {
                            if ((unicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                && (!unicastIPAddressInformation.Address.ToString().StartsWith("169.254")))
                            {
                                // One entry per qualifying address, so an adapter holding two IPv4
                                // addresses yields two entries.
                                adapters.Add(new NetAdapterInfo(adapter, unicastIPAddressInformation.Address, computerName, false));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the walk; entries added before it are still returned, so the
                // list may be partial.
                logger.Error("Cannot enumerate network adapters. Error : " + ex.Message);
            }

            return adapters;
        }

        /// <summary>
        /// Same walk and filter as EnumAdapters, building CJNetAdapterInfo entries instead.
        /// </summary>
        public static List<CJNetAdapterInfo> EnumerateCJAdapters()
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            var cjAdapters = new List<CJNetAdapterInfo>();

            try
            {
                var computerName = Dns.GetHostName();
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if ((adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                    || (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                    {
                        foreach (var unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses)
                        {
                            if ((unicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                && (!unicastIPAddressInformation.Address.ToString().StartsWith("169.254")))
                            {
                                cjAdapters.Add(new CJNetAdapterInfo(adapter, unicastIPAddressInformation.Address, computerName, false));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Cannot enumerate CJ network adapters. Error : " + ex.Message);
            }

            return cjAdapters;
        }

        public static List<CJNetAdapterInfo> EnumerateActiveCJAdapters()
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            var activecjAdapters = new List<CJNetAdapterInfo>();

            try
            {
                var computerName = Dns.GetHostName();
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // PPP is accepted here in addition to Wi-Fi and Ethernet.
                    if ((adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                    || (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                    || (adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp))
                    {
                        GatewayIPAddressInformationCollection gateway = adapter.GetIPProperties().GatewayAddresses;
                        foreach (var unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses)
                        {
                            if (gateway != null)
                            {
                                // Unlike the other two methods, link-local addresses are not
                                // excluded; only an exact text match with ipAddress is kept.
                                if (unicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                                    && ipAddress == unicastIPAddressInformation.Address.ToString())
                                {
                                    activecjAdapters.Add(new CJNetAdapterInfo(adapter, unicastIPAddressInformation.Address, computerName, false));
                                }
                            }                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Cannot enumerate CJ network adapters. Error : " + ex.Message);
            }

            return activecjAdapters;
        }
    }

}
