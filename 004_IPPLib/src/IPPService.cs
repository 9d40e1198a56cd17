using IPPLib.Enumerations;
using LogUtilLib;
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Xml;
using VirtualDeviceLib;

namespace IPPLib
{
    /// <summary>
    /// The service IPPWcfListener hosts: answers each raw IPP request for the listener's device.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class IPPService : IIPPService
    {
        #region Properties

        private IPPManager Manager { get; set; }

        private CJVirtualDevice CJVirtualDevice { get; set; }

        private readonly IPPMessage requestMessage = new IPPMessage(ActionType.Response);

        #endregion

        #region Constructor

        public IPPService(CJVirtualDevice cjvDevice)
        {
            this.CJVirtualDevice = cjvDevice;
            this.Manager = new IPPManager(cjvDevice);
        }

        #endregion

        #region IIPPService

        /// <summary>
        /// Reads the raw request body, runs it through IPPMessage and IPPManager as IPPListener does
        /// and returns the reply as application/ipp; a request that needs no reply gets an empty one.
        /// </summary>
        public Message ProcessRequest(Message request)
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            byte[] replyData = new byte[0];
            try
            {
                XmlDictionaryReader reader = request.GetReaderAtBodyContents();
                reader.ReadStartElement("Binary");
                byte[] requestData = reader.ReadContentAsBase64();

                requestMessage.CJDeviceName = this.CJVirtualDevice.DeviceInfo.DeviceName;
                ProcessMessageCode processMessageStatus = requestMessage.Create(requestData);
                log.Debug($"IPP Message creation status for Request is : '{processMessageStatus}'; Request length : '{requestData.Length}'");
                IPPMessage message = null;
                if (processMessageStatus == ProcessMessageCode.ProcessSuccess)
                {
                    message = this.Manager.GenerateResponse(requestMessage);
                }
                else if (processMessageStatus != ProcessMessageCode.ProcessNoResponseRequired)
                {
                    message = this.Manager.GenerateInvalidRequestResponse(requestMessage, processMessageStatus);
                }
                if (message != null)
                {
                    replyData = message.GetAsBuffer();
                }
            }
            catch (Exception ex)
            {
                log.Error($"IPP Message processing Exception : '{ex.Message}'");
            }
            return WebOperationContext.Current.CreateStreamResponse(new MemoryStream(replyData), "application/ipp");
        }

        #endregion
    }
}
