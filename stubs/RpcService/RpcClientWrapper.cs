// Stand-in for the client of the system-level RPC service, a separate Windows service that is not
// part of this code. Instead of calling that service it does the service's two jobs in process:
// SetVirtualPrinterCaps writes the capabilities JSON as printer attributes into the IPP service's
// device, and InstallSmartPrintingQueue installs the queue through the IPP service's executable.
// The reply is the request's JSON with its Returns filled, as the service answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IPPLib;
using IXVEVO.PSA.Win32AdapterShared;
using LogUtilLib;
using Newtonsoft.Json;
using VdfUtilsLib;
using VirtualDeviceLib;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    /// <summary>
    /// One connection to the RPC service: Initialize, then Execute once per request.
    /// </summary>
    internal class RpcClientWrapper : IDisposable
    {
        private ILog log;
        private string vdfFolder;

        /// <summary>
        /// Takes the IPP service's default device profile folder, the one it serves without
        /// arguments.
        /// </summary>
        internal void Initialize()
        {
            log = new LogManager(MethodBase.GetCurrentMethod());
            UtilsLib.Path.GetVdfFolder(ref vdfFolder);
        }

        /// <summary>
        /// Returns the request with Result "true" or "false" and ErrorCode filled; Returns is
        /// created when the request has none.
        /// </summary>
        internal string Execute(string request)
        {
            CommandWorkerArgs args = JsonConvert.DeserializeObject<CommandWorkerArgs>(request);
            bool bRet = false;

            try
            {
                switch (args.FunctionName)
                {
                    case CommandWorkerArgsKeys.FunctionNames.SetVirtualPrinterCaps:
                        bRet = SetVirtualPrinterCaps(args.Parameters[CommandWorkerArgsKeys.ParameterNames.CapsJsonPath]);
                        break;
                    case CommandWorkerArgsKeys.FunctionNames.InstallSmartPrintingQueue:
                        bRet = new VirtualIppServerServiceManager().InstallSmartPrintingQueue();
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in Execute: " + ex.Message);
            }

            args.Returns = args.Returns ?? new Dictionary<string, string>();
            args.Returns[CommandWorkerArgsKeys.ReturnNames.Result] = bRet.ToString().ToLower();
            args.Returns[CommandWorkerArgsKeys.ReturnNames.ErrorCode] = bRet ? string.Empty : CommandWorkerArgsKeys.ErrorCodes.UnknownError;
            return JsonConvert.SerializeObject(args);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Writes IPP/IPPMessage.bin of the device the VDF folder selects, which the IPP service
        /// answers Get-Printer-Attributes from.
        /// </summary>
        private bool SetVirtualPrinterCaps(string capsJsonPath)
        {
            VirtualDeviceInfo device = VdfManager.GetVirtualDeviceInfo(vdfFolder);
            if (device == null)
            {
                log.Error("No device selected in " + vdfFolder);
                return false;
            }

            string ippMessageFilePath = Path.Combine(device.DeviceBaseDirectory, IPPLib.Constants.Filename);
            return new IPPCapsForPSA().UpdateIPPCapsForPSA(File.ReadAllText(capsJsonPath), ippMessageFilePath, log);
        }
    }
}
