using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace IXVEVO.QUALALOR.VirtualDeviceLib
{
    public class RemoteUtils : IRemoteClient
    {
        /// <summary>
        /// Get IncomingMessageProperties 
        /// </summary>
        /// <returns>RemoteEndpointMessageProperty</returns>
        public RemoteEndpointMessageProperty GetIncomingMessageProperties()
        {
            // Returns null when the incoming message has no remote endpoint property.
            return OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
        }

        /// <summary>
        /// Get host name using the IP Address
        /// </summary>
        /// <param name="ip">remote device IP</param>
        /// <returns>Host name</returns>
        public string GetHostName(string ip)
        {
            if (!string.IsNullOrEmpty(ip))
            {
                // Does a DNS reverse lookup that blocks; an address without a reverse record
                // keeps the address itself as its name.
                try
                {
                    return Dns.GetHostEntry(ip).HostName;
                }
                catch (SocketException)
                {
                    return ip;
                }
            }
            return string.Empty;
        }
    }
}
