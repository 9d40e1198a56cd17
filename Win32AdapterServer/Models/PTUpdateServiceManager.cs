namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    /// <summary>
    /// Manages the service whose executable updates the user's default print ticket.
    /// </summary>
    internal class PTUpdateServiceManager : ServiceManagerBase
    {
        protected override string DestinationServiceFolder { get { return $@"HPPSAService\PTUpdate"; } }
        protected override string ExecutableName { get { return "PTUpdateSvc.exe"; } }
        protected override string InstallCommandParameter { get { return "install"; } }
        protected override string ServiceName { get { return "HPPSAPTUpdate"; } }
        protected override string SourceServiceFolder { get { return $@"DesktopExtension\RpcServerSvc\PTUpdate"; } }

        /// <summary>
        /// Runs the installed executable with the update argument in the caller's session, so the
        /// update applies to the current user; true only means the process ran and exited.
        /// </summary>
        internal bool RunUpdatePTProcess()
        {
            bool bRet = false;

            try
            {
                bRet = ExecuteCommand("updatePT");
            }
            catch (System.Exception)
            {

            }
            return bRet;
        }
    }
}
