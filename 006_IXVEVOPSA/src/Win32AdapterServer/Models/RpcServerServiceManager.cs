namespace IXVEVO.PSA.Win32AdapterServer.Models
{
    /// <summary>
    /// Manages the system-level RPC service that carries out the System functions.
    /// </summary>
    internal class RpcServerServiceManager : ServiceManagerBase
    {
        protected override string DestinationServiceFolder { get { return $@"HPPSAService\RpcServer"; } }
        protected override string ExecutableName { get { return "RpcServerSvc.exe"; } }
        protected override string InstallCommandParameter { get { return "install"; } }
        protected override string ServiceName { get { return "HPPSARpcServer"; } }
        protected override string SourceServiceFolder { get { return $@"DesktopExtension\RpcServerSvc"; } }

        /// <summary>
        /// Only starts an existing service and never installs it, so it returns false if the
        /// service is absent.
        /// </summary>
        internal override bool EnsureServiceIsRunning()
        {
            try
            {
                bool bRet = ServiceExists(ServiceName);
                if (bRet)
                {
                    bRet = StartServiceIfNotRunning();
                }

                return bRet;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
