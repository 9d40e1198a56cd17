using System.Net.Sockets;
using LogUtilLib;

namespace UtilsLib
{
    /// <summary>
    /// State Object - binds the work client
    /// </summary>
    public class StateObject
    {
        #region Members

        /// <summary>
        /// Accepted TCP Client
        /// </summary>
        public TcpClient workClient;

        /// <summary>
        /// Gets or Sets buffer
        /// </summary>
        public byte[] buffer;

        /// <summary>
        /// Gets or Sets unique Id
        /// </summary>
        public string ID;

        /// <summary>
        /// The raw network stream under the SslStream. Closing the TcpClient closes it.
        /// </summary>
        public NetworkStream DataStream;
        #endregion
    }
}
