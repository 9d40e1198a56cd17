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
    }
}
