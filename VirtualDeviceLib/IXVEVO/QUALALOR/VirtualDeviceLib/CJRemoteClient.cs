using System.ServiceModel;
using System.ServiceModel.Channels;

namespace IXVEVO.QUALALOR.VirtualDeviceLib
{
    /// <summary>
    /// Reporesent remote client
    /// </summary>
    public class CJRemoteClient
    {
        #region variables
        private RemoteEndpointMessageProperty remoteClient;
        #endregion

        #region properties
        /// <summary>
        /// Get Host Name
        /// </summary>
        public string HostName { get; private set; }
        /// <summary>
        /// Get IP Address
        /// </summary>
        public string IPAddress
        {
            get
            {
                // With no remote endpoint property the address is empty and the port is 0.
                if (remoteClient == null)
                {
                    return string.Empty;
                }
                return remoteClient.Address;
            }
        }
        /// <summary>
        /// Get port
        /// </summary>
        public int Port
        {
            get
            {
                if (remoteClient == null)
                {
                    return 0;
                }
                return remoteClient.Port;
            }
        }

        /// <summary>
        /// Returns true when remote client object is valid and false when remote client object is null
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (remoteClient != null);
            }
        }
        #endregion

        #region construtor
        /// <summary>
        /// Initialize remote client object using IRemoteClient interface
        /// </summary>
        /// <param name="remoteClient">remote client</param>
        public CJRemoteClient(IRemoteClient remoteClient)
        {
            // Must run inside a WCF operation when RemoteUtils is used, since it reads
            // OperationContext.Current; the host name is looked up from the address just read.
            this.remoteClient = remoteClient.GetIncomingMessageProperties();
            this.HostName = remoteClient.GetHostName(this.IPAddress);
        }
        #endregion
    }
}
