using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace IPPLib
{
    /// <summary>
    /// IIPP Service
    /// </summary>
    [ServiceContract]
    public interface IIPPService
    {
        /// <summary>
        /// Process input message and get a response
        /// </summary>
        /// <param name="request">IPP request in message format</param>
        /// <returns>IPP response in message format</returns>
        [OperationContract(Action = "*", ReplyAction = "*")]
        [WebInvoke(UriTemplate = "/ipp/printer", Method = "POST", BodyStyle = WebMessageBodyStyle.Bare)]
        Message ProcessRequest(Message request);
    }
}
