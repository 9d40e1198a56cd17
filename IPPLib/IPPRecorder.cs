/*
 * Records a printer's IPP attributes. It sends one request asking for every attribute to the
 * printer's IPP port at /ipp/printer, checks that the reply parses as an IPP response, and writes
 * the raw reply to IPP\IPPMessage.bin under the chosen output path. Sending is done through the
 * CJTCPClient base class, and the reply arrives in the OnResponseReceive override; Record must set
 * OutputPath before sending because that override saves there. Progress and errors are reported
 * both through OnStatusUpdate and through the base Message text, which Record returns as its error
 * message. ValidateRecordedIPPMessage checks a recorded reply's printer state and state reasons,
 * and GetSolution turns a bad reason into advice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using IPPLib.Enumerations;
using System.Reflection;
using UtilsLib;
using Common_Utils = UtilsLib.Common;
using UtilsLib.Common;
using UtilsLib.Enumerations;
using LogUtilLib;

namespace IPPLib
{
    public class IPPRecorder : CJTCPClient, IRecorder
    {

        #region privateVariables

        /// <summary>
        /// The address given to the constructor, which is later passed to SetRequestedAttributeAll
        /// when the request is built.
        /// </summary>
        private string IpAddress
        {
            get;
            set;
        }

        public string OutputPath
        {
            get;
            set;
        }
        /// <summary>
        /// Both this and requestId are set again by each Record call before the request message is
        /// built.
        /// </summary>
        public byte[] versionNumber
        {
            get;
            set;
        }
        public byte[] requestId
        {
            get;
            set;
        }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The base is given ipAddress and Constants.IppPort, and the address is also kept here for
        /// building the request body.
        /// </summary>
        public IPPRecorder(string ipAddress)
            : base(ipAddress, Constants.IppPort)
        {
            IpAddress = ipAddress;
        }

        #endregion



        /// <summary>
        /// Fails early, without sending anything, when the path is empty or cannot be created or
        /// the printer is not listening; those early failures return their own short message.
        /// Otherwise errorMessage ends as the base Message text, which OnResponseReceive may have
        /// extended or replaced.
        /// </summary>
        public bool Record(string outputPath, out string errorMessage)
        {
            ILog logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());
            bool status = false;


            if (string.IsNullOrEmpty(outputPath) || !UtilsLib.Path.CreateDirectory(outputPath, false))
            {
                errorMessage = "Invalid output path.";
                logger.Error(errorMessage);
                OnStatusUpdate(new StatusUpdateEventArgs(errorMessage, RecorderLogLevel.Error));
                return false;
            }

            if (!IsSupported())
            {
                errorMessage = "IPP protocol not supported.";
                logger.Error(errorMessage);
                OnStatusUpdate(new StatusUpdateEventArgs(errorMessage, RecorderLogLevel.Error));
                return false;
            }

            // OutputPath must be set before Send, because OnResponseReceive saves the reply there.
            OutputPath = outputPath;

            versionNumber = new byte[] { 0x01, 0x01 };
            requestId = new byte[] { 0x00, 0x00, 0x00, 0x01 };
            IPPMessage ippMessage = new IPPMessage(versionNumber, requestId, ActionType.Request);

            // Sending the first Request with requested attributes asking for all (no attribute). If the printer accepts the (null) request attribute
            // then there will be response containing list of all ipp attributes with their values supported by the printer.
            // Otherwise error response come. 
            ippMessage.SetRequestedAttributeAll(IpAddress); // returns the all attributes supported by the device/printer, which recorded
            byte[] ippInputMessage = ippMessage.GetAsBuffer();
            Dictionary<string, string> httpRequestHeaderFields = new Dictionary<string, string>(); //Not used.

            try
            {
                OnStatusUpdate(new StatusUpdateEventArgs("Sending request for IPP request "
                        + "ALL" + ".", RecorderLogLevel.Info));

                bool sendSucceeded = base.Send(EnumCJWebRequestType.Post, ContentType.ApplicationIpp, httpRequestHeaderFields, EnumCJRecorderProtocolType.IPP, "/ipp/printer",
                                                   ippInputMessage, ippInputMessage.Length, 2000);

                // If the first send fails, the requested-attributes attribute is removed and the
                // request is rebuilt and sent once more, so a printer that rejects that attribute
                // is asked again with a plain request.
                if (!sendSucceeded)
                {
                    ippMessage.Attributes.RemoveAll(item => Encoding.Default.GetString(item.Name) == "requested-attributes");
                    ippInputMessage = ippMessage.GetAsBuffer();
                    httpRequestHeaderFields = new Dictionary<string, string>(); //Not used.

                    OnStatusUpdate(new StatusUpdateEventArgs("Sending request for IPP request "
                            + "ALL" + ".", RecorderLogLevel.Info));

                    sendSucceeded = base.Send(EnumCJWebRequestType.Post, ContentType.ApplicationIpp, httpRequestHeaderFields, EnumCJRecorderProtocolType.IPP, "/ipp/printer",
                                                       ippInputMessage, ippInputMessage.Length, 2000);

                }

                if (sendSucceeded)
                {
                    logger.Debug("IPP sending request succeeded for request " + "'ALL'.");
                    OnStatusUpdate(new StatusUpdateEventArgs("Request succeeded for 'ALL'.", RecorderLogLevel.Info));
                }
                else
                {
                    logger.Error("IPP sending request failed for request " + "'ALL'.");
                    OnStatusUpdate(new StatusUpdateEventArgs("Request failed for 'ALL'.", RecorderLogLevel.Error));
                }

                // status copies the send result; the outcome of OnResponseReceive's save step
                // reaches the caller only through base.Message.
                errorMessage = base.Message;
                status = sendSucceeded;

            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                // An exception leaves status false and appends its message to base.Message, which
                // is then handed back as errorMessage.
                base.Message += "IPP Recording Failed : " + ex.Message + "\r\n";
            }
            errorMessage = base.Message;

            return status;
        }

        /// <summary>
        /// True when the base reports the printer as listening; the address that IsListening writes
        /// back through the ref argument is not used.
        /// </summary>
        public bool IsSupported()
        {

            string ipAddress = string.Empty;
            return base.IsListening(ref ipAddress);
        }

        protected override bool OnResponseReceive(byte[] responseData, int responseSize, CJHTTPResponseHeader responseHeader, string absoluteUri)
        {
            ILog logger = new LogManager(MethodInfo.GetCurrentMethod());
            bool status = false;
            // Replies shorter than 1000 bytes are rejected before parsing, with no status message
            // and no change to base.Message.
            if (responseSize < 1000)
                return false;
            try
            {

                OnStatusUpdate(new StatusUpdateEventArgs("Validating and saving IPP response...", RecorderLogLevel.Info));

                IPPMessage ippResultMessage = new IPPMessage(ActionType.Response);

                // The reply is saved only when Create reports ProcessSuccess; any other result
                // adds an invalid-response note instead.
                ProcessMessageCode ippResultMessageStatus = ippResultMessage.Create(responseData, "");
                if (ippResultMessageStatus == ProcessMessageCode.ProcessSuccess)
                {

                    if (!Save(OutputPath, responseData))
                    {
                        string recordingStatus = "Recording Failed : File saving failed.";

                        base.Message += recordingStatus;
                        logger.Error(recordingStatus);
                        OnStatusUpdate(new StatusUpdateEventArgs("Response saving failed.", RecorderLogLevel.Error));
                    }
                    else
                    {
                        OnStatusUpdate(new StatusUpdateEventArgs("Response saved successfully.", RecorderLogLevel.Info));

                        // On success Message is replaced rather than appended to, so any earlier
                        // text in it is dropped.
                        base.Message = "IPP Recording done successfully.\r\n";
                        logger.Debug("Recording successfully completed.");
                        status = true;
                    }
                }
                else
                {
                    string recordingStatus = "Recording Failed : Invalid IPP response.";

                    base.Message += recordingStatus;
                    logger.Error(recordingStatus);
                    OnStatusUpdate(new StatusUpdateEventArgs("ERROR :- Invalid IPP response.", RecorderLogLevel.Error));
                }

            }
            catch (Exception ex)
            {
                base.Message += "IPP Recording Failed.\r\n";
                logger.Error("Recording Failed" + ex.ToString());
            }
            return status;
        }

        /// <summary>
        /// Writes the whole reply to IPP\IPPMessage.bin under path; File.WriteAllBytes overwrites
        /// an existing file, so each recording replaces the last. Any exception is logged and the
        /// method returns false.
        /// </summary>
        private bool Save(string path, byte[] response)
        {
            ILog logger = new LogManager(MethodInfo.GetCurrentMethod());
            bool isSucess = false;
            try
            {
                string fileName = System.IO.Path.Combine(path, "IPP\\IPPMessage.bin");
                UtilsLib.Path.CreateDirectory(fileName, true);
                File.WriteAllBytes(fileName, response);
                isSucess = true;
            }
            catch (Exception ex)
            {
                logger.Error("Failed writing data to the file " + ex?.ToString());
            }
            return isSucess;
        }

        /// <summary>
        /// Parses the recorded bytes and checks two attributes; the result starts true, and only
        /// the checks that run can make it false. If Create does not report ProcessSuccess, no
        /// check runs and true is returned. A missing printer-state or printer-state-reasons
        /// attribute makes FindIndex return -1, and indexing with -1 throws
        /// ArgumentOutOfRangeException, which the catch turns into false. When stringBuilder is
        /// null, the reasons are not collected.
        /// </summary>
        public bool ValidateRecordedIPPMessage(byte[] outputFile, StringBuilder stringBuilder = null)
        {
            bool isValid = true;

            IPPMessage ippMessage = new IPPMessage(ActionType.Response);

            byte[] StatusCode_printerStateIdle = { 0x00, 0x00, 0x00, 0x03 };
            byte[] None_PrinterStateReason = { 0x6E, 0x6F, 0x6E, 0x65 };
            byte[] StatusCode_printerStateProcessing = { 0x00, 0x00, 0x00, 0x04 };
            byte[] StatusCode_printerStateStopped = { 0x00, 0x00, 0x00, 0x05 };

            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            try
            {
                ProcessMessageCode processResult = ippMessage.Create(outputFile, "");
                if (processResult == ProcessMessageCode.ProcessSuccess)
                {
                    // Any printer-state value other than StatusCode_printerStateIdle fails. A
                    // value equal to StatusCode_printerStateStopped is named Stopped, every other
                    // value is named processing, and only the processing case raises the
                    // wait-and-record-again status message.
                    int resultIndex = ippMessage.Attributes.FindIndex(x => Encoding.ASCII.GetString(x.Name) == "printer-state");
                    if (!Enumerable.SequenceEqual(ippMessage.Attributes[resultIndex].Value, StatusCode_printerStateIdle))
                    {
                        isValid = false;
                        var printerState = Enumerable.SequenceEqual(ippMessage.Attributes[resultIndex].Value, StatusCode_printerStateStopped) ? "Stopped" : "processing";
                        stringBuilder?.Append(string.Format("Invalid IPP printer state : '{0}'.\r\n", printerState));
                        if (printerState == "processing")
                        {
                            OnStatusUpdate(new StatusUpdateEventArgs("\t IPP - FAILED\r\n\t\tIPP state of printer is PROCESSING. Wait untill processing Jobs completes and record again.", RecorderLogLevel.OperationError));
                        }
                    }

                    resultIndex = ippMessage.Attributes.FindIndex(x => Encoding.ASCII.GetString(x.Name) == "printer-state-reasons");
                    // Any reason other than None_PrinterStateReason fails, and the reason text is
                    // decoded as ASCII both for the report and for the advice lookup.
                    if (!Enumerable.SequenceEqual(ippMessage.Attributes[resultIndex].Value, None_PrinterStateReason))
                    {
                        isValid = false;

                        var printerStateReason = Encoding.ASCII.GetString(ippMessage.Attributes[resultIndex].Value);

                        stringBuilder?.Append(string.Format("Error in IPP 'Printer state' reason: '{0}'.\r\n", printerStateReason));

                        // Severity suffixes are stripped so that GetSolution can match the bare
                        // reason. For media-low-warning, the text from the last '-' is -warning,
                        // its first occurrence is at index 9, and removing 8 characters leaves
                        // media-low. The part after the last '-' is removed even when the matched
                        // suffix sits elsewhere, so media-error-x becomes media-error.
                        if (printerStateReason.Contains("-report") || printerStateReason.Contains("-warning") || printerStateReason.Contains("-error"))
                        {
                            string replace_string = printerStateReason.Substring(printerStateReason.LastIndexOf('-'));
                            int index = printerStateReason.IndexOf(replace_string);
                            printerStateReason = printerStateReason.Remove(index, replace_string.Length);
                        }

                        // The advice is converted to upper case before it is reported at the
                        // OperationError level.
                        OnStatusUpdate(new StatusUpdateEventArgs(string.Format("\t IPP - FAILED\r\n\t\t" + GetSolution(printerStateReason).ToUpper()), RecorderLogLevel.OperationError));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("Problem with validating the response." + ex.Message);
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Matches the reason exactly and case-sensitively; any reason not listed, including one
        /// that still carries a suffix, gets the default restart-and-record-again advice.
        /// </summary>
        private string GetSolution(string PrinterStateReason)
        {
            String recordRecommendation = string.Empty;
            switch (PrinterStateReason)
            {
                case "cover-open":
                    recordRecommendation = "One or more covers on the device are open.";
                    break;

                case "door-open":
                    recordRecommendation = "One or more doors on the device are open.";
                    break;

                case "input-tray-missing":
                    recordRecommendation = "One or more input trays are not in the device.";
                    break;

                case "marker-supply-empty":
                    recordRecommendation = "The device is out of at least one marker supply.";
                    break;

                case "marker-supply-low":
                    recordRecommendation = "The device is low on at least one marker supply.";
                    break;

                case "marker-waste-almost-full":
                    recordRecommendation = "The device marker supply waste receptacle is almost full.";
                    break;

                case "marker-waste-full":
                    recordRecommendation = "The device marker supply waste receptacle is full.";
                    break;

                case "media-empty":
                    recordRecommendation = "At least one input tray is empty.";
                    break;

                case "media-jam":
                    recordRecommendation = "The device has a media jam.";
                    break;

                case "media-low":
                    recordRecommendation = "At least one input tray is low on media.";
                    break;

                case "media-needed":
                    recordRecommendation = "A tray has run out of media.";
                    break;

                case "output-area-almost-full":
                    recordRecommendation = "One or more output areas are almost full.";
                    break;

                case "output-area-full":
                    recordRecommendation = "One or more output areas are full.";
                    break;

                case "output-tray-missing":
                    recordRecommendation = "One or more output trays are not in the device.";
                    break;

                case "toner-empty":
                    recordRecommendation = "The device is out of toner.";
                    break;

                case "toner-low":
                    recordRecommendation = "The device is low on toner.";
                    break;
                case "wifi-not-configured":
                    recordRecommendation = "Enable WIFI and record again.";
                    break;
                default:
                    recordRecommendation = "Printer is in Invalid state, Try restarting the device and record again. If issue still exists use different device for recording.";
                    break;
            }
            return recordRecommendation;
        }

        /// <summary>
        /// Gives the protocol label for this recorder.
        /// </summary>
        public override string ToString()
        {
            return "IPP";
        }
    }
}
