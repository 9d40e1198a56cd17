using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using IPPLib;
using IXVEVO.QUALALOR.SchemaLib.LEDM;
using LogUtilLib;
using UtilsLib;
using VdfUtilsLib;
using VirtualDeviceLib;

namespace POTGSvc
{
    /// <summary>
    /// Start of the IPP printer service: loads the device that the VDF folder's MetaData.xml
    /// selects, serves IPP for it on the loopback address until Ctrl+C.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// POTGSvc.exe [vdfFolder] [port], or POTGSvc.exe installPOGQueue packageFamilyName appUserModelId
        /// </summary>
        public static int Main(string[] args)
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (args.Length > 0 && args[0] == "installPOGQueue")
            {
                // The caller leaves out values it does not have, so either name may be missing.
                var installer = new IXVEVO.PSA.SmartPrintingInstaller.SmartPrintingInstaller { AddResult = Console.WriteLine };
                return installer.Install(args.ElementAtOrDefault(1), args.ElementAtOrDefault(2)) ? 0 : 1;
            }

            string vdfFolder = string.Empty;
            UtilsLib.Path.GetVdfFolder(ref vdfFolder);
            int port = IPPLib.Constants.IppPort;
            if (args.Length > 0)
            {
                // A relative folder is given as "./folder": Mono maps the backslashes of the paths
                // built on it only then.
                vdfFolder = System.IO.Path.Combine(".", args[0]);
            }
            if (args.Length > 1)
            {
                port = int.Parse(args[1]);
            }

            VirtualDeviceInfo deviceInfo = VdfManager.GetVirtualDeviceInfo(vdfFolder);
            if (deviceInfo == null)
            {
                Console.Error.WriteLine($"No virtual device can be loaded from '{vdfFolder}' (MetaData.xml).");
                log.Error($"No virtual device can be loaded from '{vdfFolder}'.");
                return 1;
            }

            NetworkInterface loopback = NetworkInterface.GetAllNetworkInterfaces()
                .First(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            var device = new CJVirtualDevice(new NetAdapterInfo(loopback, IPAddress.Loopback, Dns.GetHostName(), false), deviceInfo);
            device.Connect(ConnectionType.Wired);
            device.SetDeviceProfileValues(null, new Adapters(device).GetMACAddress(ConnectionType.Ethernet), null);

            using (var stopped = new ManualResetEvent(false))
            using (var ippServer = new IPPServer(device, port))
            using (var ippsServer = IPPListener.printSupportedProtocol == IPPLib.Constants.PRINT_SUPPORTED_PROTOCOL.BOTH
                || IPPListener.printSupportedProtocol == IPPLib.Constants.PRINT_SUPPORTED_PROTOCOL.IPPS_SUPPORT ? new IPPSServer(device) : null)
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
                ippServer.Start();
                ippsServer?.Start();
                Console.WriteLine($"{deviceInfo.DeviceName} listening on ipp://127.0.0.1:{port}/ipp/print"
                    + (ippsServer != null ? $" and ipps://127.0.0.1:{IPPLib.Constants.IppsPort}/ipp/print" : "") + " (Ctrl+C stops).");
                log.Information($"{deviceInfo.DeviceName} listening on port {port}.");

                stopped.WaitOne();
                ippServer.Stop();
                ippsServer?.Stop();
                Console.WriteLine("Stopped.");
            }
            return 0;
        }
    }
}
