using System.ServiceModel.Channels;

namespace IXVEVO.QUALALOR.VirtualDeviceLib
{
    /// <summary>
    /// Define interface to get remot client
    /// </summary>
    public interface IRemoteClient
    {
        /// <summary>
        /// The remote endpoint of the current call, or null.
        /// </summary>
        RemoteEndpointMessageProperty GetIncomingMessageProperties();
        /// <summary>
        /// Gives the host name for an address; an empty address gives an empty name.
        /// </summary>
        string GetHostName(string ip);
    }
}
