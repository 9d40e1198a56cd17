using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using LogUtilLib;
using Convert = UtilsLib.Common.Convert;
using System.IO;
using System.Text;
using static IPPLib.Constants;
using IPPLib;
using UtilsLib;
using IPPLib.Enumerations;

namespace IPPLib
{
    /// <summary>
    /// Validates IPP request
    /// </summary>
    public class IPPRequestValidator : IDisposable
    {
        /// <summary>
        /// stores the ipp message from which we need to validate
        /// </summary>
        IPPMessage IppMessage = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPRequestValidator" /> class.
        /// </summary>
        /// <param name="request">The request.</param>
        public IPPRequestValidator(IPPMessage request)
        {
            IppMessage = request;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPRequestValidator" /> class.
        /// </summary>
        public IPPRequestValidator()
        {
        }

        /// <summary>
        /// Validates the non operation attributes.
        /// </summary>
        /// <param name="arryData">The array data.</param>
        public ProcessMessageCode ValidateNonOperationAttributes(Byte[] arryData)
        {
            // The IPP header is version (2 bytes) + operation-id (2) + request-id (4) = 8 bytes,
            // so index 8 holds the first group or end tag.
            int attributeTagPosition = 8;

            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            // An end-of-attributes tag straight after the header means the request carries no
            // operation attributes.
            if (Convert.ToSubArray<Byte>(arryData, attributeTagPosition, 1)[0] == IPPRequestMessageAttributeConstant.EndTag)
            {
                log.Debug("No Operation Attributes");
                return IPPLib.Enumerations.ProcessMessageCode.NoOperationAttr;
            }

            // This reads the static IPPMessage.RequestId, not the IppMessage field. A request-id
            // whose bytes are all zero gives Max() == 0 and is rejected.
            if (IPPMessage.RequestId.Max() == 0x00)
            {
                log.Debug("Request-id zero");
                return IPPLib.Enumerations.ProcessMessageCode.InvalidRequestId;
            }

            // This needs the constructor that takes a message. After the parameterless
            // constructor, IppMessage is null and this line throws.
            if (IppMessage.VersionNumber.SequenceEqual(IPPVersions.Version_0_0))
            {
                log.Debug("Invalid Version Number");
                return IPPLib.Enumerations.ProcessMessageCode.InvalidVersion;
            }

            // Passing all checks returns ProcessReset, which is 0 like ProcessNoResponseRequired,
            // rather than ProcessSuccess.
            return IPPLib.Enumerations.ProcessMessageCode.ProcessReset;
        }

        /// <summary>
        /// Validates the ipp request.
        /// </summary>
        /// <param name="arryData">The arry data.</param>
        public ProcessMessageCode ValidateIPPRequest(Byte[] arryData)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            // The fixed offsets assume a standard layout. The charset tag sits at 9, after the
            // group tag at 8. Then 1 tag + 2 length + 18-byte "attributes-charset" + 2 length +
            // 5-byte "utf-8" puts the language tag at 37. With the 27-byte language name and a
            // 2-byte "en", the next tag lands at 71. Any other charset or language value shifts
            // these offsets, and data shorter than 72 bytes throws IndexOutOfRangeException.
            if (arryData[IPPRequestAttributesTagPosition.AttributeNaturalLangauge] != IPPRequestMessageAttributeConstant.AttributeNaturalLangauge &&
                arryData[IPPRequestAttributesTagPosition.AttributeCharSetTag] == IPPRequestMessageAttributeConstant.AttributeCharSetTag)
            {
                log.Debug("No natural language");
                return IPPLib.Enumerations.ProcessMessageCode.NoNaturalLan;
            }

            // Finding the language tag where the charset belongs means the charset is missing or
            // comes after the language.
            if (arryData[IPPRequestAttributesTagPosition.AttributeCharSetTag] == IPPRequestMessageAttributeConstant.AttributeNaturalLangauge)
            {
                log.Debug("No charset or ordering error");
                return IPPLib.Enumerations.ProcessMessageCode.NoChar;
            }

            // The printer-uri is judged missing only when the language tag sits at its expected
            // offset, because only then does offset 71 hold a tag.
            if (arryData[IPPRequestAttributesTagPosition.PrinterUri] == IPPRequestMessageAttributeConstant.EndTag &&
                arryData[IPPRequestAttributesTagPosition.AttributeNaturalLangauge] == IPPRequestMessageAttributeConstant.AttributeNaturalLangauge)
            {
                log.Debug("No printer uri");
                return IPPLib.Enumerations.ProcessMessageCode.NoPrintUri;
            }

            return IPPLib.Enumerations.ProcessMessageCode.ProcessSuccess;
        }

        /// <summary>
        /// Validate SendDocument IPP request
        /// </summary>
        /// <param name="attr">List of IPP Message Attributes</param>
        /// <returns>If last document is missing return LastDocMissing; else ProcessSuccess</returns>
        public ProcessMessageCode ValidateSendDocAttribute(List<IPPAttribute> attr)
        {
            // Net effect: LastDocMissing is returned only when last-document is absent, there are
            // more than five attributes, and this condition holds. Every other path, including an
            // empty list, returns ProcessSuccess.
            if (attr.Exists(x => x.Name == "job-id") == attr.Exists(x => x.Name == "last-document") ||
                attr.Exists(x => x.Name != "requested-attributes"))
            {
                if (attr.Exists(x => x.Name == "last-document") == false && attr.Count > 5)
                {
                    return IPPLib.Enumerations.ProcessMessageCode.LastDocMissing;
                }
                else
                {
                    return IPPLib.Enumerations.ProcessMessageCode.ProcessSuccess;
                }
            }

            return IPPLib.Enumerations.ProcessMessageCode.ProcessSuccess;
        }

        /// <summary>
        /// Validate Print job - document format attribute
        /// </summary>
        /// <param name="attr">List of IPP message attributes</param>
        public ProcessMessageCode ValidatePrintJobOrPrintUri(List<IPPAttribute> attr)
        {
            return IPPLib.Enumerations.ProcessMessageCode.ProcessSuccess;
        }

        /// <summary>
        /// Resource exist or not 
        /// </summary>
        /// <param name="url">job url</param>
        /// <returns>If exist return true; else false</returns>
        public bool ResourceExist(Uri url)
        {
            HttpWebResponse response = null;
            bool result = false;
            // WebRequest.Create throws for a scheme it has no handler for. That exception is not a
            // WebException and is not caught here.
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            try
            {
                // A non-success status makes GetResponse throw WebException, which is logged and
                // leaves the result false. Only a 200 counts.
                response = (HttpWebResponse)request.GetResponse();
                result = response.StatusCode == HttpStatusCode.OK;
            }
            catch(WebException ex)
            {
                log.Debug($"Failed to get the resource {ex.Message}");
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
            return result;
        }

        /// <summary>
        /// Checks the requested uri scheme supported.
        /// </summary>
        /// <param name="docUri">The document uri.</param>
        /// <param name="deviceBaseDirectory">The device base directory.</param>
        /// <param name="macAddress">The mac address.</param>
        /// <param name="ipAdd">The ip address.</param>
        /// <returns>If the scheme is supported return true; else false</returns>
        public bool IsReferenceUriSchemeSupported(string docUri, string deviceBaseDirectory, string macAddress, string ipAdd)
        {
            bool isValid = false;
            var response = new IPPMessage(ActionType.Response);
            List<string> lstAttName = new List<string> { "reference-uri-schemes-supported" };
            try
            {
                var ippMessageFilePath = System.IO.Path.Combine(deviceBaseDirectory, @"IPP\IPPMessage.bin");
                // RelativeOrAbsolute lets a relative string pass, but new Uri on it then throws
                // UriFormatException, which the catch below turns into false.
                if (Uri.IsWellFormedUriString(docUri, UriKind.RelativeOrAbsolute) && File.Exists(ippMessageFilePath))
                {
                    response.ParseDataFromIPPMessageFile(UtilsLib.Path.GetFileContentAsBytes(ippMessageFilePath), lstAttName, macAddress, ipAdd);
                    // The parse fills the static IPPMessage.attributeList, which is searched here.
                    // Each value is decoded as ASCII and compared by ordinal equality with
                    // Uri.Scheme, which is lower case.
                    isValid =
                        IPPMessage.attributeList.FindIndex(x => Encoding.ASCII.GetString(x.Value) == new Uri(docUri).Scheme) != -1;
                }
            }
            catch
            {
                // A missing or unparsable file and a bad URI all return false instead of throwing.
                return false;
            }

            return isValid;
        }

        /// <summary>
        /// Validate GetJob IPP request
        /// </summary>
        /// <param name="ippRequest">IPP Message Request</param>
        /// <param name="hasJobAttrRequest">Checks whether is has job attribute request like job-id, printer-uri and job-name</param>
        /// <param name="hasDefaultAttrRequest">Check whether it has default attribute request</param>
        public void ValidateGetJobRequest(IPPMessage ippRequest, out bool hasJobAttrRequest, out bool hasDefaultAttrRequest)
        {
            hasJobAttrRequest = false;
            hasDefaultAttrRequest = false;

            GenerateRequestedJobAttributesValueList(ippRequest, out List<string> attributeWhichJobs, out List<string> attributeMyJob, out List<string> attributeReqUserName, out List<string> attributeReqAll);

            // Contains is a substring test on the first value only, so "not-completed" makes both
            // this flag and the next one true.
            bool hasWhichJobVal = attributeWhichJobs.Count > 0 && attributeWhichJobs[0].ToString().Contains(IppAttributeName.Completed);
            bool hasWhichJobOverrideVal = attributeWhichJobs.Count > 0 && attributeWhichJobs[0].ToString().Contains(IppAttributeName.NotCompleted);
            bool hasMyJobValAsFalse = attributeMyJob.Count > 0 && attributeMyJob[0].ToString().Contains("not") ? true : false;


            if ((attributeWhichJobs.Count > 0 || attributeReqUserName.Count > 0) && !hasMyJobValAsFalse && hasWhichJobVal)
            {
                if (attributeReqAll.Contains(IppAttributeName.All))
                {
                    hasJobAttrRequest = true;
                }

                hasDefaultAttrRequest = true;
            }

            else if (ippRequest.GetAttributeValues(IppAttributeName.RequestedAttributes).Count > 0 || (hasWhichJobVal && !hasWhichJobOverrideVal))
            {
                hasJobAttrRequest = true;
                hasDefaultAttrRequest = true;
            }

            // A user name with no which-jobs value, and my-jobs not false, still asks for default
            // attributes.
            if (!hasWhichJobVal && !hasWhichJobOverrideVal && attributeReqUserName.Count > 0 && !hasMyJobValAsFalse)
                hasDefaultAttrRequest = true;
        }

        /// <summary>
        /// Generates the requested job attributes value list
        /// </summary>
        /// <param name="ippRequest">IPP message </param>
        /// <param name="attributeWhichJobs">List of attribute which jobs.</param>
        /// <param name="attributeMyJob">The attribute my job.</param>
        /// <param name="attributeReqUserName">Name of the attribute req user.</param>
        /// <param name="attributeReqAll">The attribute req all.</param>
        private void GenerateRequestedJobAttributesValueList(IPPMessage ippRequest, out List<string> attributeWhichJobs, out List<string> attributeMyJob, out List<string> attributeReqUserName, out List<string> attributeReqAll)
        {

            attributeWhichJobs = ippRequest.GetAttributeValues(IppAttributeName.WhichJobs);
            attributeMyJob = ippRequest.GetAttributeValues(IppAttributeName.MyJobs);
            attributeReqUserName = ippRequest.GetAttributeValues(IppAttributeName.RequestingUserName);
            attributeReqAll = ippRequest.GetAttributeValues(IppAttributeName.RequestedAttributes);
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
        }
    }
}
