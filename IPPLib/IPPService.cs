/*
 * Answers raw IPP requests for one virtual device. ProcessRequest takes the body bytes out of the
 * WCF message, either from the stream-backed raw message type or from a base64 Binary element. It
 * parses them into the shared requestMessage, has IPPManager build the reply, and wraps the reply
 * bytes in the same kind of raw message with an application/ipp content type. Any exception leaves
 * replyData empty, so the client still gets an empty application/ipp reply.
 */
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

        /// <summary>
        /// Built once per service from the same device, so every request is answered from one
        /// manager and its state.
        /// </summary>
        private IPPManager Manager { get; set; }

        private CJVirtualDevice CJVirtualDevice { get; set; }

        /// <summary>
        /// Parse target reused for every request; the single-instance, single-concurrency behaviour
        /// lets only one call use it at a time.
        /// </summary>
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
                byte[] requestData = ReadRawBody(request);

                // Set before each Create so the parsed message carries the name of the device this
                // listener serves.
                requestMessage.CJDeviceName = this.CJVirtualDevice.DeviceInfo.DeviceName;
                ProcessMessageCode processMessageStatus = requestMessage.Create(requestData);
                log.Debug($"IPP Message creation status for Request is : '{processMessageStatus}'; Request length : '{requestData.Length}'");
                IPPMessage message = null;
                // There are three outcomes: success gets a full reply, ProcessNoResponseRequired
                // leaves message null, and any other status gets an error reply built from that
                // status.
                if (processMessageStatus == ProcessMessageCode.ProcessSuccess)
                {
                    message = this.Manager.GenerateResponse(requestMessage);
                }
                else if (processMessageStatus != ProcessMessageCode.ProcessNoResponseRequired)
                {
                    message = this.Manager.GenerateInvalidRequestResponse(requestMessage, processMessageStatus);
                }
                // A null message keeps replyData as the zero-length array, which becomes an empty
                // body.
                if (message != null)
                {
                    replyData = message.GetAsBuffer();
                }
            }
            catch (Exception ex)
            {
                log.Error($"IPP Message processing Exception : '{ex.Message}'");
            }
            // Runs after the try, so a reply is sent even when parsing or reply building threw.
            Message reply = CreateRawReply(replyData);
            var httpResponse = new HttpResponseMessageProperty();
            httpResponse.Headers[System.Net.HttpResponseHeader.ContentType] = "application/ipp";
            reply.Properties.Add(HttpResponseMessageProperty.Name, httpResponse);
            return reply;
        }

        #endregion

        #region Raw bodies

        /// <summary>
        /// Mono's web encoder carries a raw body as its own stream-backed message type; elsewhere the
        /// body is a Binary element holding base64.
        /// </summary>
        private static readonly Type monoRawMessage = typeof(WebOperationContext).Assembly.GetType("System.ServiceModel.Dispatcher.WebMessageFormatter+RawMessage");

        private static byte[] ReadRawBody(Message request)
        {
            // Off Mono monoRawMessage is null and GetType never returns null, so the base64 XML
            // path is taken.
            if (request.GetType() == monoRawMessage)
            {
                using (var body = new MemoryStream())
                {
                    ((Stream)monoRawMessage.GetProperty("Stream").GetValue(request)).CopyTo(body);
                    return body.ToArray();
                }
            }
            XmlDictionaryReader reader = request.GetReaderAtBodyContents();
            // Throws when the body is not a Binary element; ProcessRequest catches this and
            // replies empty.
            reader.ReadStartElement("Binary");
            return reader.ReadContentAsBase64();
        }

        private static Message CreateRawReply(byte[] replyData)
        {
            // Uses the same type test as ReadRawBody, so the reply has the form the active web
            // encoder expects.
            Message reply = monoRawMessage != null
                ? (Message)Activator.CreateInstance(monoRawMessage, new MemoryStream(replyData))
                : Message.CreateMessage(MessageVersion.None, null, new RawBodyWriter(replyData));
            // Raw format makes the web encoder write the body bytes as they are instead of as XML
            // or JSON.
            reply.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Raw));
            return reply;
        }

        /// <summary>
        /// Writes the reply bytes as the raw body of a web message.
        /// </summary>
        private class RawBodyWriter : BodyWriter
        {
            private readonly byte[] data;

            /// <summary>
            /// Passing true makes the writer buffered, so its body can be written more than once.
            /// </summary>
            public RawBodyWriter(byte[] data) : base(true)
            {
                this.data = data;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                // A Binary element holding base64 is the form the raw web encoder turns back into
                // plain bytes.
                writer.WriteStartElement("Binary");
                writer.WriteBase64(data, 0, data.Length);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
