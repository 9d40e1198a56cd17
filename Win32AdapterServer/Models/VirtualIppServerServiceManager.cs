/*
 * Supplies the IPP server service's folders, executable, install argument and name, and installs a
 * print queue through that executable.
 */
using IXVEVO.PSA.Win32AdapterServer.Helpers;

namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    internal class VirtualIppServerServiceManager: ServiceManagerBase
    {
        protected override string DestinationServiceFolder { get { return $@"HPPSAService\IPPServer"; } }
        protected override string ExecutableName { get { return "POTGSvc.exe"; } }
        protected override string InstallCommandParameter { get { return "install"; } }
        protected override string ServiceName { get { return "HPPSASmartPrinting"; } }
        protected override string SourceServiceFolder { get { return $@"DesktopExtension\RpcServerSvc\IPPServer"; } }

        /// <summary>
        /// Runs the install command only when the service exists and is running. The arguments are
        /// space-separated and unquoted; a null app id or family name becomes an empty string, so
        /// with both null the command is "installPOGQueue" followed by two spaces. True means only
        /// that the executable ran to exit.
        /// </summary>
        internal bool InstallSmartPrintingQueue()
        {
            bool bRet = false;

            try
            {
                bool bServiceRunning = EnsureServiceIsRunning();
                if (bServiceRunning)
                {
                    (string appUserModelId, string packageFamilyname) = AppInfoHelper.GetAppInfo();

                    System.String args = "installPOGQueue " + packageFamilyname + " " + appUserModelId;
                    bRet = ExecuteCommand(args);
                }
            }
            catch (System.Exception)
            {

            }
            return bRet;
        }
    }
}
