/*
 * Answers IPP requests on behalf of one virtual device. GenerateResponse reads the operation from
 * a parsed request and hands it to a handler, which builds an IPPMessage reply carrying job or
 * printer attributes. Printer attributes come either from a saved IPPMessage.bin under the device
 * directory or from the device's live status and ink details. Job attributes come from a small job
 * state machine whose state is static and shared: PrintJobManager.Jobid and Jobstatus,
 * IPPMessage.RequestId and AttributeGroupTag, and flags read and written through IPPPrintJob
 * objects that each method creates afresh. Create-Job or Print-URI reserve a job id, the document
 * is saved under it, and the completed-job reply reports that id and then clears it, so every
 * reply depends on the order in which operations arrive. The object is usable only when IsValid is
 * true after construction.
 */
using IXVEVO.QUALALOR.SchemaLib;
using IXVEVO.QUALALOR.SchemaLib.LEDM;
using IPPLib;
using IPPLib.Enumerations;
using IPPLib.Interfaces;
using LogUtilLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using UtilsLib;
using UtilsLib.Common;
using VirtualDeviceLib;
using static UtilsLib.PrintJobManager;
using TagOfAttributes = IPPLib.Enumerations.IppTagValue;

namespace IPPLib
{
    /// <summary>
    /// Implements IOperations with one instance per virtual device. The instance holds only the
    /// device, its address and its profile; job progress lives in the shared static state that the
    /// handlers read and write.
    /// </summary>
    public class IPPManager : IOperations, IDisposable
    {
        /// <summary>
        /// Whether this object is ready to use or not.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// IP-Address for this object.
        /// </summary>
        public IPAddress Address { get; private set; }

        /// <summary>
        /// The bound device supplies the network address, MAC and IP strings, base directory,
        /// device name, UUID and live status that the replies use. It stays null when construction
        /// rejects the device.
        /// </summary>
        private CJVirtualDevice CJDevice { get; set; }

        /// <summary>
        /// Profile information (ModelInfo,SerialNumber,PrintSettings,SubSystem and supplies list) this object.
        /// </summary>
        public IXVEVO.QUALALOR.SchemaLib.DeviceProfile DeviceProfile { get; private set; }

        /// <summary>
        /// Object constructor
        /// </summary>
        /// <param name="cjvDevice">Virtual device to bind the object to</param>
        public IPPManager(CJVirtualDevice cjvDevice)
        {
            // The object starts invalid with an empty profile, so DeviceProfile is never null,
            // even when the device below is rejected.
            this.IsValid = false;
            this.DeviceProfile = new DeviceProfile();
            ILog Log = new LogManager(MethodInfo.GetCurrentMethod());
            // A null device or invalid network info leaves CJDevice and Address unset and IsValid
            // false. Handlers read CJDevice directly, so they need an instance that passed this
            // check.
            if (cjvDevice != null && cjvDevice.NetworkInfo.IsValid)
            {

                this.CJDevice = cjvDevice;
               
                this.Address = this.CJDevice.NetworkInfo.IpAddress;
                // IsValid becomes true only when the profile loads from the bound device. Network
                // validity alone is not enough.
                if (this.DeviceProfile.Load(cjvDevice))
                {
                    this.IsValid = true;
                }
                // The printer up-time record is refreshed only for an instance that became valid.
                if (this.IsValid) { PrintJobUtils.UpdatePrinterUpTime(); }
            }
        }

        /// <summary>
        /// Resource cleanup method.
        /// </summary>
        public void Dispose()
        {
            // This only marks the object unusable. The bound device and profile stay referenced,
            // and nothing else is released.
            this.IsValid = false;
        }

        /// <summary>
        /// Dispatches a parsed request to one handler per supported operation and returns that
        /// handler's reply. Any operation not listed gets null, so callers must handle a null
        /// reply. Most handlers take the request id from the shared IPPMessage.RequestId rather
        /// than from ippRequest itself.
        /// </summary>
        public IPPMessage GenerateResponse(IPPMessage ippRequest)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug("Response generating...");
            
            IPPMessage response = new IPPMessage(ActionType.Response);
            // Only the second byte of the two-byte operation id is compared and the first byte is
            // not checked, so two ids that differ only in their first byte pick the same handler.
            switch (ippRequest.OperationId[1])
            {

                case  (byte)OperationId.ValidateJob:
                    response = this.ValidateJob(ippRequest.VersionNumber, IPPMessage.RequestId);
                    break;

                case  (byte)OperationId.CreateJob:
                    // Create-Job reserves a job id and opens a multi-document job, then the reply
                    // is held back briefly before it is returned.
                    response = this.CreateJob(ippRequest.VersionNumber, IPPMessage.RequestId);
                    Thread.Sleep(100);
                    break;

                case (byte)OperationId.GetJobAttributes:
                    response = this.GetJobAttributes(ippRequest.VersionNumber, IPPMessage.RequestId);
                    break;

                case (byte)OperationId.GetPrinterAttributes:
                    // Get-Printer-Attributes and the document-carrying operations get the whole
                    // request, because they read its attributes. The simpler job operations get
                    // only the version and the shared request id.
                    response = this.GetPrinterAttributes(ippRequest);
                    break;

                case  (byte)OperationId.CancelJob:
                    response = this.CancelJob(ippRequest.VersionNumber, IPPMessage.RequestId);
                    break;

                case (byte)OperationId.SendDocument:
                    log.Debug(string.Format("IPP operation id of SendDocument:'{0}'", OperationId.SendDocument));
                    response = this.SendDocument(ippRequest);
                    break;

                case (byte)OperationId.PrintJob:
                    log.Debug(string.Format("IPP operation id of PrintJob:'{0}'", OperationId.PrintJob));
                    response = this.PrintJob(ippRequest);
                    break;

                case (byte)OperationId.GetJobs:
                    log.Debug(string.Format("IPP operation id of PrintJob:'{0}'", OperationId.PrintJob));
                    response = this.GetJobs(ippRequest, IPPMessage.RequestId);
                    break;

                case (byte)OperationId.PrintUri:
                    log.Debug(string.Format("IPP operation id of PrintJob:'{0}'", OperationId.PrintJob));
                    response = this.PrintUri(ippRequest,IPPMessage.RequestId);
                    break;

                case (byte)OperationId.SendUri:
                    log.Debug(string.Format("IPP operation id of PrintJob:'{0}'", OperationId.PrintJob));
                    response = this.SendUri(ippRequest, IPPMessage.RequestId);
                    break;

                default:
                    response = null;
                    break;
            }
            return response;
        }

        /// <summary>
        /// To get the details about printer model
        /// </summary>
        /// <returns></returns>
        private List<IPPMessageAttribute> GetModelInformationAttributes()
        {
            // Returns a single text attribute built from the model name that the profile loaded in
            // the constructor.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug("printer-make-and-model : " + DeviceProfile.ModelName);
            return new List<IPPMessageAttribute>
            {
                new IPPMessageAttribute((byte)TagOfAttributes.Text,"printer-make-and-model",DeviceProfile.ModelName)
            };
        }

        /// <summary>
        /// To get the details about supported inks of the printer
        /// </summary>
        /// <param name="inkDetails"></param>
        /// <returns></returns>
        private List<IPPMessageAttribute> GetMarkerNamesAttributes(List<InkInformation> inkDetails)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            List<IPPMessageAttribute> response = new List<IPPMessageAttribute>();

            foreach (InkInformation ink in inkDetails)
            {
                // IPP encodes further values of one attribute with an empty name. Only the first
                // ink therefore carries the name marker-names, and each later ink adds one more
                // value. For example, inks Cyan and Black give marker-names = 'Cyan ink' followed
                // by a nameless 'Black ink'. With no inks the list is empty and the attribute is
                // left out.
                if (response.Count == 0)
                {
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Name,"marker-names", ink.Name + " ink"));
                }
                else
                {
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Name,"", ink.Name + " ink"));
                }
                log.Debug("marker-names : " + ink.Name + " ink");
            }
            return response;
        }

        /// <summary>
        /// To get the details about supported ink colors of the printer
        /// </summary>
        /// <param name="inkDetails"></param>
        /// <returns></returns>

        private List<IPPMessageAttribute> GetMarkerColorsAttributes(List<InkInformation> inkDetails)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            List<IPPMessageAttribute> response = new List<IPPMessageAttribute>();

            foreach (InkInformation ink in inkDetails)
            {
                // Uses the same layout as marker names, with the first value named and the rest
                // nameless, one color per ink in list order. The order must match the other marker
                // lists so a client can pair name, color, type and level by position.
                if (response.Count == 0)
                {
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Name,"marker-colors", ink.Color));
                }
                else
                {
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Name,"", ink.Color));
                }
                log.Debug("marker-colors : " + ink.Color);
            }
            return response;

        }

        /// <summary>
        /// To get the current ink level of the printer
        /// </summary>
        /// <param name="inkDetails"></param>
        /// <returns></returns>
        private List<IPPMessageAttribute> GetMarkerLevelsAttributes(List<InkInformation> inkDetails)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            List<IPPMessageAttribute> response = new List<IPPMessageAttribute>();

            foreach (InkInformation ink in inkDetails)
            {
                // The level is converted to bytes and three zero bytes are put in front of it.
                // When the level converts to a single byte, for example 0x50, the value becomes 00
                // 00 00 50, the four bytes an IPP integer takes.
                byte[] levelBytes = UtilsLib.Common.Convert.ToHexByteArray(ink.Level);
                byte[] padding = new byte[3];
                byte[] inkLevel = Common.CombineByteArrays(padding, levelBytes);

                // Levels follow the same first-named, rest-nameless layout, in the same ink order
                // as names and colors.
                if (response.Count == 0)
                {                   
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.SignedInteger, "marker-levels", inkLevel));
                }
                else
                {
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.SignedInteger, "", inkLevel));
                }
                log.Debug("marker-levels : " + System.Convert.ToString(ink.Level));
            }
            return response;
        }

        /// <summary>
        /// To get the details about supported ink types of the printer
        /// </summary>
        /// <param name="inkDetails"></param>
        /// <returns></returns>
        private List<IPPMessageAttribute> GetMarkerTypesAttributes(List<InkInformation> inkDetails)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            List<IPPMessageAttribute> response = new List<IPPMessageAttribute>();

            foreach (InkInformation ink in inkDetails)
            {
                // Types use the keyword tag, with one value per ink and the same positional layout
                // as the other marker lists.
                if (response.Count == 0)
                {
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Keyword,"marker-types", ink.Type));
                }
                else
                {
                    response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Keyword,"", ink.Type));
                }
                log.Debug("marker-types : " + ink.Type);
            }
            return response;
        }

        /// <summary>
        /// To get the current status of the printer
        /// </summary>
        /// <returns></returns>
        private List<IPPMessageAttribute> GetStatusInformationAttributes()
        {

            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            List<IPPMessageAttribute> response = new List<IPPMessageAttribute>();
            IXVEVO.QUALALOR.SchemaLib.LEDM.Status _currentStatus = null;
            // The device is asked for its current status on every call. Nothing is cached between
            // requests, so two state attributes in one reply each trigger a read.
            _currentStatus = new ProductStatusDyn(CJDevice).GetCurrentStatusDetails();
            // A missing status is replaced by one with an empty category. That category matches no
            // case below, so the printer reports stopped rather than failing.
            if (_currentStatus == null)
            {
                log.Error("Product status is NULL");
                _currentStatus = new IXVEVO.QUALALOR.SchemaLib.LEDM.Status("", "-1");
            }
            byte[] _printerState = null;
            log.Debug(string.Format("Printer status : '{0}'",_currentStatus.Category));
            // Matching uses the lower-cased category, so 'inPowerSave' reaches the idle case.
            // Every category not listed reports stopped, whether it is an error or not.
            switch (_currentStatus.Category.ToLower())
            {
                case "inpowersave":
                case "ready":                   
                    log.Debug("Printer status is 'Idle'");
                    // Each state is a four-byte big-endian integer, the width of an IPP enum
                    // value.
                    _printerState = new byte[] { 0x00, 0x00, 0x00, 0x03 }; //idle mode
                    break;
                case "initializing":
                case "shuttingdown":
                case "processing":
                case "scanprocessing":
                case "copying":
                    log.Debug("Printer status is 'Processing'");
                    _printerState = new byte[] { 0x00, 0x00, 0x00, 0x04 };//Processing mode
                    break;                
                default:
                    log.Debug("Printer status is 'Stopped'");
                    _printerState = new byte[] { 0x00, 0x00, 0x00, 0x05 }; //Stopped
                    break;
            }
            response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Enumirator, "printer-state", _printerState));
            return response;
        }

        /// <summary>
        /// To get the current status reason of the printer
        /// </summary>
        /// <returns></returns>
        private List<IPPMessageAttribute> GetStatusReasonInformationAttributes()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            List<IPPMessageAttribute> response = new List<IPPMessageAttribute>();
            // Unlike printer-state, a missing status adds no attribute at all, so the reply simply
            // leaves printer-state-reasons out.
            IXVEVO.QUALALOR.SchemaLib.LEDM.Status _currentStatus = new ProductStatusDyn(CJDevice).GetCurrentStatusDetails();
            if (_currentStatus == null)
            {
                log.Error("Product status is NULL");
                return response;
            }
            string printerState = GetStateReasons(_currentStatus);
            log.Debug(string.Format("Printer status : '{0}'", _currentStatus.Category));

            log.Debug("printer-state-reasons : " + printerState);
            
            response.Add(new IPPMessageAttribute((byte)TagOfAttributes.Keyword,"printer-state-reasons", printerState));
            return response;
        }

        /// <summary>
        /// Maps a status category to a reason keyword, then adds a suffix chosen by the severity.
        /// For example, category closeDoorOrCover with Error severity gives 'door-open-error', and
        /// cartridgeLow with Warning gives 'marker-supply-low-warning'.
        /// </summary>
        private string GetStateReasons(IXVEVO.QUALALOR.SchemaLib.LEDM.Status status)
        {
            string statusReason = string.Empty;
            // Category matching here is case-sensitive, unlike in GetStatusInformationAttributes,
            // so a category that differs only in case falls to 'other'. Several categories share
            // one keyword, for example cartridgeLow and cartridgeVeryLow.
            switch (status.Category)
            {
                case "cartridgeMissing":
                    statusReason = "marker-toner-cartridge-missing";
                    break;
                case "closeDoorOrCover":
                    statusReason = "door-open";
                    break;
                case "cartridgeExpired":
                case "cartridgeFailure":
                case "replaceCartridgeOut":
                case "cartridgeEmpty":
                    statusReason = "marker-supply-empty";
                    break;
                case "ready":
                    statusReason = "none";
                    break;
                case "trayEmptyOrOpen":
                case "trayEmpty":
                    statusReason = "media-needed";
                    break;
                case "jamInPrinter":
                case "carriageJam":
                    statusReason = "media-jam";
                    break;
                case "cartridgeLow":
                    statusReason = "marker-supply-low";
                    break;
                case "insertOrCloseTray":
                    statusReason = "input-tray-missing";
                    break;
                case "loadTray":
                    statusReason = "media-empty";
                    break;
                case "wasteMarkerCollectorAlmostFull":
                    statusReason = "marker-waste-almost-full";
                    break;
                case "wasteMarkerCollectorFull":
                    statusReason = "marker-waste-full";
                    break;
                case "mediaTooShortToPrint":
                    statusReason = "media-low";
                    break;
                case "inkTooLowToPrime":
                    statusReason = "marker-ink-almost-empty";
                    break;
                case "cartridgeVeryLow":
                    statusReason = "marker-supply-low";
                    break;
                case "unknown":
                    statusReason = "connecting-to-device";
                    break;
                case "primeMotorFailure":
                    statusReason = "interpreter-resource-unavailable";
                    break;
                case "inPowerSave":
                    statusReason = "power-save-mode";
                    break;
                case "processing":
                    statusReason = "printing";
                    break;
                case "scanProcessing":
                    statusReason = "scanning";
                    break;
                case "shuttingDown":
                    statusReason = "shutting-down";
                    break;
                case "singleCartridgeMode":
                    statusReason = "singlecartridgemode";
                    break;
                case "copying":
                    statusReason = "copying";
                    break;
                case "outputBinFullError":
                    statusReason = "output-area-full";
                    break;
                default:
                    statusReason = "other";
                    break;

            }
            // Any severity other than Error, Warning and Info leaves the keyword without a suffix.
            switch (status.Severity)
            {
                case IXVEVO.QUALALOR.SchemaLib.LEDM.Severity.Error:
                    statusReason += "-error";
                    break;
                case IXVEVO.QUALALOR.SchemaLib.LEDM.Severity.Warning:
                    statusReason += "-warning";
                    break;
                case IXVEVO.QUALALOR.SchemaLib.LEDM.Severity.Info:
                    statusReason += "-report";
                    break;
            }
            return statusReason;
        }

        /// <summary>
        /// To set job attribute on each request operation id 
        /// </summary>
        private void SetJobAttributes()
        {
            // Records the current job's id, uri, state and reason on an IPPPrintJob, where later
            // replies read them back through GenerateJobAttributes and JOBState. It is called by
            // CreateJob, PrintUri and GenerateJobCompletedResponse.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            IPPPrintJob ippJob = new IPPPrintJob();
            byte[] jobstate = null;
            // Must run before the URI is built, because the URI below reads PrintJobManager.Jobid.
            // An id already taken (reserved by Create-Job or Print-URI, or the one the job's file
            // was saved under) is kept; otherwise this call takes the next free one.
            if (PrintJobManager.Jobid == null) PrintJobManager.GetJobID((ippJob.DeviceName));
            // A Jobid of '12' gives a uri that ends in /ipp/print/job-12, on the device's own
            // address.
            ippJob.JobUri = string.Format("ipp://{0}/ipp/print/job-{1}", CJDevice.NetworkInfo.IpAddress, PrintJobManager.Jobid);

            if (PrintJobManager.Jobid != null)
            {
                // The id string must parse as a decimal integer, otherwise int.Parse throws here
                // and no job attributes are recorded.
                byte[] jobid = UtilsLib.Common.Convert.ToHexByteArray(int.Parse(PrintJobManager.Jobid));
                byte[] padjobid = new byte[3];
                byte[] newbytes = new byte[2];
                // The id bytes are padded with zeros in front toward the four bytes of an IPP
                // integer. A two-byte id gets two zero bytes and any other length gets three, so a
                // one-byte id such as 0x0C becomes 00 00 00 0C, and 0x01 0x2C becomes 00 00 01 2C.
                if (jobid.Length.Equals(newbytes.Length))
                {
                    ippJob.JobId = Common.CombineByteArrays(newbytes, jobid);
                }
                else
                {
                    ippJob.JobId = Common.CombineByteArrays(padjobid, jobid);
                }
            }

            // An open job (ValidJob or MultiDocJob), or a job whose start attribute was seen, is
            // reported as processing. Anything else is reported completed, including the
            // Invalidjob status that SendDocument sets just before.
            if (PrintJobManager.Jobstatus == PrintJobStatus.ValidJob ||
                PrintJobManager.Jobstatus == PrintJobStatus.MultiDocJob ||
                ippJob.IsStartJobAttributeFound)
            {
                jobstate = Constants.PrintJobState.Processing;
            }
            else
            {
                jobstate = Constants.PrintJobState.Completed;
            }

            ippJob.JOBState = jobstate;
            // The reason is reset to none on every call. GenerateJobCompletedResponse swaps in
            // completed-successfully when the stored state is completed.
            ippJob.JOBStateReason = Constants.PrintJobStateReason.None;
            log.Debug("Job attributes are added successfully");
        }

        /// <summary>
        /// To Generate Response for PrintUri and PrintJob
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <returns></returns>
        private IPPMessage GenerateJobCompletedResponse(IPPMessage ippRequest)
        {            
            // Builds the final reply for Print-Job, Send-Document and the Print-URI and Send-URI
            // paths. It validates the request's attributes, records the job's attributes, and
            // returns job-uri, job-id, job-state and job-state-reasons.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            IPPPrintJob ippJob = new IPPPrintJob();
            IPPRequestValidator ippValidator = new IPPRequestValidator();
            // The reply carries IPPMessage.SendDocReqId as its request id, not the id of the
            // incoming request.
            IPPMessage response = new IPPMessage(ippRequest.VersionNumber, IPPMessage.SendDocReqId, ActionType.Response);
            
            // Send-Document requests are checked by their own validator. Every other operation
            // routed here is checked as Print-Job or Print-URI.
            if (ippRequest.OperationId[1].Equals((byte)OperationId.SendDocument))
            {
                if ((ippValidator.ValidateSendDocAttribute(ippRequest.GetAttributeList()) != ProcessMessageCode.ProcessSuccess))
                {
                    ippJob.IsJobCanceled = true;
                    ippJob.IsStartJobAttributeFound = false;
                    // LastDocMissing matches no named case in GenerateInvalidRequestResponse, so
                    // the client gets the bad-request status. The canceled flag set just before is
                    // the one that GetJobAttributes and CancelJob later test.
                    return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.LastDocMissing);
                }
            }
            else if(ippValidator.ValidatePrintJobOrPrintUri(ippRequest.GetAttributeList()) != ProcessMessageCode.ProcessSuccess)
            {
                ippJob.IsJobCanceled = true;
                ippJob.IsStartJobAttributeFound = false;
                return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.LastDocMissing);
            }

            // The tag is set only after validation passes, so a refused request leaves the shared
            // group tag as the previous handler left it.
            IPPMessage.AttributeGroupTag = new byte[] { (byte)TagOfAttributes.Job };

            // The reply describes this job: its id and uri are set here from the id its file was
            // saved under (or Create-Job or Print-URI reserved), which is then freed for the next
            // job; a Print-URI document saved before this reply has freed it already and the id
            // stored by PrintUri stays. A job whose document is saved reports
            // completed-successfully; an open one reports processing and keeps the stored reason.
            if (PrintJobManager.Jobid != null) SetJobAttributes();
            // Jobid is cleared on every path that gets this far, whether or not SetJobAttributes
            // ran, so the next job takes a fresh id.
            PrintJobManager.Jobid = null;
            byte[] _jobstate = ippJob.JOBState;
            // Only the completed state swaps in the completed-successfully reason. Processing, or
            // any other state, keeps the stored reason.
            string _jobstatereason = _jobstate == Constants.PrintJobState.Completed ? Constants.PrintJobStateReason.CompletedSuccessfully : ippJob.JOBStateReason;

            // The start flag is cleared, so a later SetJobAttributes no longer counts this job as
            // started when it picks the state.
            ippJob.IsStartJobAttributeFound = false;

            response = AddDefaultJobAttributes(response);

            response = AddDefaultJobStateAttributes(response, _jobstate, _jobstatereason);
            
            log.Debug("Received data and generated the response successfully");
            return response;
        }

        /// <summary>
        /// To Generate JobAttributes Like Jobid and Joburi
        /// </summary>
        ///<param name="jobId"></param>
        /// <param name="jobUri"></param>
        public void GenerateJobAttributes(out byte[] jobId, out string jobUri)
        {
            // Supplies job-id and job-uri for replies and prefers the values that SetJobAttributes
            // stored. With no stored id the fallback is 00 00 00 01. With no stored uri one is
            // built from the device address and the current PrintJobManager.Jobid, and a null
            // Jobid leaves nothing after 'job-'.
            IPPPrintJob ippJob = new IPPPrintJob();
            jobId = ippJob.JobId != null ? ippJob.JobId : new byte[] { 0x00, 0x00, 0x00, 0x01 };
            jobUri = ippJob.JobUri == null ? string.Format("ipp://{0}/ipp/print/job-{1}", CJDevice.NetworkInfo.IpAddress, string.Format("{0:0000}", PrintJobManager.Jobid)) : ippJob.JobUri;
        }

        /// <summary>
        /// To Generate GetJobs Response
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <param name="reqId"></param>
        private IPPMessage GenerateJobsResponse(IPPMessage ippRequest, byte[] reqId)
        {

            // Builds the Get-Jobs reply for the one tracked job. The validator reads the request
            // and decides whether the default job attributes, the fuller attribute set, or both
            // are added.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            bool isRequestedAttributesAvailable = false;
            bool isDefaultAttributesNeeded = false;
            // The fuller set is always asked for as 'all', whatever attribute names the request
            // listed.
            List<string> attributes = new List<string>(new string[] { @"all" });
           
            IPPMessage.AttributeGroupTag = new byte[] { (byte)TagOfAttributes.Job };

            IPPRequestValidator ippValidator = new IPPRequestValidator();

            IPPMessage response = new IPPMessage(ippRequest.VersionNumber, IPPMessage.RequestId, ippRequest.OperationId, ActionType.Response, ProcessMessageCode.ProcessSuccess);

            ippValidator.ValidateGetJobRequest(ippRequest, out isRequestedAttributesAvailable, out isDefaultAttributesNeeded);

            if (isDefaultAttributesNeeded)
            {
                response = AddDefaultJobAttributes(response);
            }
            if (isRequestedAttributesAvailable)
            {
                response = AddRequestedJobAttributes(response, attributes);
            }

            // Distinct drops repeated attributes, as IPPMessageAttribute equality defines them,
            // before the reply is returned.
            response.Attributes = response.Attributes.Distinct().ToList();
            log.Debug("Received data and generated the response successfully");
            return response;
        }

        /// <summary>
        /// To Generate CreateJob  Response
        /// </summary>
        /// <param name="versionNumber"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public IPPMessage CreateJob(byte[] versionNumber, byte[] requestId)
        {
            // Answers Create-Job. It reserves an id, replies with job-uri, job-id and a processing
            // state, and marks the job as multi-document so later Send-Document or Print-URI steps
            // treat it as open. Creation and processing times are stamped here for the later
            // time-at attributes.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.CreateJob));

            IPPMessage response = new IPPMessage(versionNumber, requestId, ActionType.Response);
            IPPMessage.AttributeGroupTag = new byte[] { (byte)TagOfAttributes.Job };
            // Reserves the job's id: Send-Document saves the document under it.
            SetJobAttributes();

            response = AddDefaultJobAttributes(response);

            response = AddDefaultJobStateAttributes(response, Constants.PrintJobState.Processing);

            // The status is set after SetJobAttributes, which therefore judged the stored state
            // from the previous status. The reply itself states processing directly.
            PrintJobManager.Jobstatus = PrintJobStatus.MultiDocJob;

            PrintJobUtils.UpdateTimeAtCreation();
            PrintJobUtils.UpdateTimeAtProcessing();

            return response;
        }

        /// <summary>
        /// To Generate ValidatieJob Response
        /// </summary>
        /// <param name="versionNumber"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
       public IPPMessage ValidateJob(byte[] versionNumber, byte[] requestId)
        {
            // Answers Validate-Job with a reply that carries no attributes, without inspecting the
            // request. It also sets the shared group tag to Unsupportedgruop, which stays in place
            // until a later handler sets its own.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation:'{0}'", OperationId.ValidateJob));
            IPPMessage response = new IPPMessage(versionNumber, requestId, ActionType.Response);
            IPPMessage.AttributeGroupTag = new byte[] { (byte)TagOfAttributes.Unsupportedgruop };
            return response;
        }

        /// <summary>
        /// To Generate GetJobAttributes Response
        /// </summary>
        /// <param name="versionNumber"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
       public IPPMessage GetJobAttributes(byte[] versionNumber, byte[] requestId)
        {
            // Reports the single tracked job: the printer uri, job-uri and job-id, a state derived
            // from the shared job status, then name, user and time attributes. Reading a finished
            // job's attributes also closes it, because the completion time is stamped and the job
            // object disposed.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation:'{0}'", OperationId.GetJobAttributes));

            byte[] jobstate = null;
            IPPPrintJob ippJob = new IPPPrintJob();
            bool clearJobAttributes = false;
            // The list holds only an empty string, so AddRequestedJobAttributes skips its 'all'
            // block and adds only the name, user and time attributes.
            List<string> attributes = new List<string>(new string[] { "" });
            IPPMessage response = new IPPMessage(versionNumber, requestId, ActionType.Response);
            IPPMessage.AttributeGroupTag = new byte[] { (byte)TagOfAttributes.Job };

            string printerUriString = string.Format("ipp://{0}/ipp/print", CJDevice.NetworkInfo.IpAddress);
            response.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Uri, "job-printer-uri", printerUriString));
            
            /**
             * job-state
             */
            if (PrintJobManager.Jobstatus == PrintJobStatus.ValidJob ||
                PrintJobManager.Jobstatus == PrintJobStatus.MultiDocJob)
            {
                jobstate = Constants.PrintJobState.Processing;
            }
            else if (PrintJobManager.Jobstatus == PrintJobStatus.Invalidjob ||
                     PrintJobManager.Jobstatus == PrintJobStatus.SingleDocJob)
            {
                clearJobAttributes = true;
                PrintJobUtils.UpdateTimeAtComplete();
                jobstate = Constants.PrintJobState.Completed;
                ippJob.IsStartJobAttributeFound = false;
            }
            else if (ippJob.IsJobCanceled)
            {
                jobstate = Constants.PrintJobState.Canceled;
                ippJob.IsStartJobAttributeFound = false;
            }

            response = AddDefaultJobAttributes(response);

            response = AddDefaultJobStateAttributes(response, jobstate);

            response = AddRequestedJobAttributes(response, attributes);

            response.Attributes = response.Attributes.Distinct().ToList();

            // The job is disposed after the reply is built, so this reply still carries the
            // finished or canceled job's attributes.
            if (clearJobAttributes || ippJob.IsJobCanceled)
            {
                ippJob.Dispose();
            }
            return response;

        }

        /// <summary>
        /// To Generate GetPrinterAttributes Response
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <returns></returns>
        public IPPMessage GetPrinterAttributes(IPPMessage ippRequest)
        {
            // Builds the Get-Printer-Attributes reply, limited to the names in the request's
            // requested-attributes. It uses the device's saved message file when one exists, and
            // otherwise live status and ink data.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.GetPrinterAttributes));

            IPPMessage response = new IPPMessage(ippRequest.VersionNumber, IPPMessage.RequestId, ActionType.Response);
            IPPPrintJob ippJob = new IPPPrintJob();
            // The device name is stored on a job object before any reply data is gathered.
            ippJob.DeviceName = CJDevice.DeviceInfo.DeviceName;

            // The shared request id is captured here and written back before returning, so the
            // reply keeps this request's id even if building it changes IPPMessage.RequestId.
            byte[] prevreqid = IPPMessage.RequestId;
            List<string> requestedAttributevalues = ippRequest.GetAttributeValues("requested-attributes");

            log.Debug("Requested Attributes are : " , requestedAttributevalues);
            
             
            // The saved message is expected at IPP\IPPMessage.bin under the device's base
            // directory. Its presence alone decides which of the two branches below runs.
            string ippMessagePath = System.IO.Path.Combine(CJDevice.DeviceInfo.DeviceBaseDirectory, "IPP\\IPPMessage.bin");
            if (File.Exists(ippMessagePath))
            {
                IPPMessage printerFileMessage = new IPPMessage(ActionType.Response);
                byte[] ippMessageData = UtilsLib.Path.GetFileContentAsBytes(ippMessagePath);
                IPPMessage.AttributeGroupTag = new byte[] { (byte)TagOfAttributes.Printer };
                IPPMessage.UUID = "urn:uuid:" + CJDevice.DeviceInfo.UUID;
                // Parsing filters the file by the requested names and takes the device's MAC and
                // IP strings. When parsing returns false, the reply goes out with no printer
                // attributes.
                if (printerFileMessage.ParseDataFromIPPMessageFile(ippMessageData, requestedAttributevalues, CJDevice.NetworkInfo.MacAddress, CJDevice.NetworkInfo.IpAddressToString))
                {
                    Dictionary<string,string> values = new Dictionary<string, string>();
                    // Two values from the file are overridden. printer-state-message always reads
                    // ready, and printer-state-reasons reads none only while a multi-document job
                    // is open; otherwise the file's own reason stands.
                    values.Add("printer-state-message", "ready");
                    if (PrintJobManager.Jobstatus == PrintJobStatus.MultiDocJob)
                    {
                        values.Add("printer-state-reasons", "none");
                    }
                   
                    printerFileMessage.UpdateAttributeValues(values);
                    printerFileMessage.UpdateIPAddress(CJDevice.NetworkInfo.IpAddress.ToString());
                    // The reply takes its attributes from the static IPPMessage.attributeList
                    // rather than from a list owned by printerFileMessage.
                    response.SetAttribute(IPPMessage.attributeList);
                }              
            }
            else
            {
                // Ink details are fetched once per request, even when no marker attribute is asked
                // for, and the four marker builders share them.
                List<InkInformation> inkDetails = new ConsumableConfigDyn(CJDevice).GetInkDetails();
                foreach (string Requeststring in requestedAttributevalues)
                {
                    List<IPPMessageAttribute> IPPAttributes = new List<IPPMessageAttribute>();

                    // Only these seven names are answered. Any other requested name adds an empty
                    // list, so the reply leaves it out without an error.
                    switch (Requeststring)
                    {
                        case "printer-state":
                            IPPAttributes = this.GetStatusInformationAttributes();
                            break;

                        case "printer-state-reasons":
                            IPPAttributes = this.GetStatusReasonInformationAttributes();
                            break;

                        case "printer-make-and-model":
                            IPPAttributes = this.GetModelInformationAttributes();
                            break;

                        case "marker-names":
                            IPPAttributes = this.GetMarkerNamesAttributes(inkDetails);
                            break;

                        case "marker-colors":
                            IPPAttributes = this.GetMarkerColorsAttributes(inkDetails);
                            break;

                        case "marker-types":
                            IPPAttributes = this.GetMarkerTypesAttributes(inkDetails);
                            break;

                        case "marker-levels":
                            IPPAttributes = this.GetMarkerLevelsAttributes(inkDetails);
                            break;
                    }
                    if (response != null)
                        response.SetAttribute(IPPAttributes);
                }
            }
            IPPMessage.RequestId = prevreqid;
            return response;
        }

        /// <summary>
        ///  To Generate CancelJob Response
        /// </summary>
        /// <param name="versionNumber"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
       public IPPMessage CancelJob(byte[] versionNumber, byte[] requestId)
        {
            // Answers Cancel-Job without reading which job the request names. On every path, the
            // error one included, it marks the tracked job canceled and sets the status back to
            // Invalidjob.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.CancelJob));

            IPPPrintJob ippJob = new IPPPrintJob();
            IPPMessage response = new IPPMessage(versionNumber, requestId, ActionType.Response);
            // With no job open (neither a single- nor a multi-document job), the not-possible
            // error is returned unless the job was already marked canceled.
            if ((PrintJobManager.Jobstatus != PrintJobStatus.SingleDocJob) && (PrintJobManager.Jobstatus != PrintJobStatus.MultiDocJob))
            {
                if (!ippJob.IsJobCanceled)
                    response = new IPPMessage(versionNumber, requestId, Constants.ErrorCodes.ClientErrorNotPossible, ActionType.Response, ProcessMessageCode.NotPossible);
            }
            ippJob.IsJobCanceled = true;
            PrintJobManager.Jobstatus = PrintJobStatus.Invalidjob;
            return response;
        }

        /// <summary>
        /// To Generate PrintJob Response  
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <returns></returns>
       public IPPMessage PrintJob(IPPMessage ippRequest)
        {
            // A pending single-document job is closed and disposed first. Print-Job then goes
            // through the same validation and completed reply as Send-Document.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.PrintJob));

            IPPPrintJob ippJob = new IPPPrintJob();
            if (PrintJobManager.Jobstatus == PrintJobStatus.SingleDocJob)
            {
                PrintJobManager.Jobstatus = PrintJobStatus.Invalidjob;
                ippJob.Dispose();
            }
            return this.GenerateJobCompletedResponse(ippRequest);
        }
       
        /// <summary>
        /// To Generate GetJob Response
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <param name="reqId"></param>
        /// <returns></returns>
       public IPPMessage GetJobs(IPPMessage ippRequest, byte[] reqId)
        {

            // Answers Get-Jobs for the one tracked job, after closing any pending single-document
            // job the same way PrintJob does.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.PrintJob));
            
            IPPPrintJob ippJob = new IPPPrintJob();
            // GetJobID is called on every Get-Jobs request, before the status check, so this
            // request can take a job id just as SetJobAttributes does when none is held.
            PrintJobManager.GetJobID(ippJob.DeviceName);
            if (PrintJobManager.Jobstatus == PrintJobStatus.SingleDocJob)
            {
                PrintJobManager.Jobstatus = PrintJobStatus.Invalidjob;
                ippJob.Dispose();
            }
            return this.GenerateJobsResponse(ippRequest, reqId);
        }

        /// <summary>       
        /// To Generate SendUri Response
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public IPPMessage SendUri(IPPMessage ippRequest, byte[] requestId)
        {
            // Answers Send-URI. The request's document-uri must use a scheme the validator accepts
            // for this device, and the document it points to is downloaded. A failure at any step
            // clears the start flag and returns an error reply; on success the reply comes from
            // GeneratePrintUriResponse.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            IPPPrintJob ippJob = new IPPPrintJob();
            IPPRequestValidator ippValidator = new IPPRequestValidator();
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.SendUri));
            try
            {
                // FindIndex gives -1 when there is no document-uri, and indexing with -1 throws;
                // the catch below turns that into a bad-request reply. The attribute value is read
                // as ASCII.
                string referenceStr = Encoding.ASCII.GetString(ippRequest.Attributes[ ippRequest.Attributes.FindIndex(x => Encoding.ASCII.GetString(x.Name) == "document-uri")].Value);

                if (ippValidator.IsReferenceUriSchemeSupported(referenceStr, this.CJDevice.DeviceInfo.DeviceBaseDirectory, CJDevice.NetworkInfo.MacAddress, CJDevice.NetworkInfo.IpAddressToString))
                {
                    // The document format is the uri's file extension, for example '.pdf' for a
                    // path ending in report.pdf. A uri with no extension gives an empty string.
                    ippJob.DocumentFormat = (System.IO.Path.GetExtension(referenceStr).Trim() ?? ".unknown");
                    if (!ippJob.DownloadRemoteUriData(referenceStr, this.CJDevice.DeviceInfo.DeviceName))
                    {
                        ippJob.IsStartJobAttributeFound = false;
                        return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.DocumentAccessError);
                    }
                }
                else
                {
                    ippJob.IsStartJobAttributeFound = false;
                    return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.UriSchemeNotSupported);
                }
            }
            catch (Exception ex)
            {
                // No document-uri, or a value that cannot be read: the request is refused.
                log.Debug(string.Format("Fail to create response for :'{0}', Error:" + ex.Message, OperationId.SendUri));
                ippJob.IsStartJobAttributeFound = false;
                return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.Unknown);
            }
            IPPMessage message = GeneratePrintUriResponse(ippRequest);
            // After the reply is built, the id that GenerateResponse passed in is written back to
            // the shared request id.
            IPPMessage.RequestId = requestId;
            return message;
        }

        /// <summary>
        /// To Generate PrintUri Response
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
       public IPPMessage PrintUri(IPPMessage ippRequest, byte[] requestId)
        {

            // Answers Print-URI. It checks the uri scheme, and only when no job is open does it
            // reserve an id and download the document. With a job already open nothing is
            // downloaded and the reply depends on the status alone. Unlike SendUri, failures here
            // leave the start flag unchanged.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            IPPPrintJob ippJob = new IPPPrintJob();
            IPPRequestValidator ippValidator = new IPPRequestValidator();
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.PrintUri));
            try
            {
                string referenceStr = Encoding.ASCII.GetString(ippRequest.Attributes[ippRequest.Attributes.FindIndex(x => Encoding.ASCII.GetString(x.Name) == "document-uri")].Value);

                if (!ippValidator.IsReferenceUriSchemeSupported(referenceStr, this.CJDevice.DeviceInfo.DeviceBaseDirectory, CJDevice.NetworkInfo.MacAddress, CJDevice.NetworkInfo.IpAddressToString))
                {
                    return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.UriSchemeNotSupported);
                }
                if (PrintJobManager.Jobstatus == PrintJobStatus.Invalidjob)
                {
                    // Reserves the job's id before the download saves the document under it.
                    SetJobAttributes();
                    // The document format follows the same extension rule as in SendUri.
                    ippJob.DocumentFormat = (System.IO.Path.GetExtension(referenceStr).Trim() ?? ".unknown");
                    if (!ippJob.DownloadRemoteUriData(referenceStr, this.CJDevice.DeviceInfo.DeviceName))
                    {
                        return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.DocumentAccessError);
                    }
                }
            }
            catch (Exception ex)
            {
                // No document-uri, or a value that cannot be read: the request is refused.
                log.Debug(string.Format("Fail to create response for :'{0}', Error:" + ex.Message, OperationId.PrintUri));
                return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.Unknown);
            }
            IPPMessage message = GeneratePrintUriResponse(ippRequest);
            IPPMessage.RequestId = requestId;
            return message;
        }

        /// <summary>
        /// To Generate SendDocument Response
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <returns></returns>
       public IPPMessage SendDocument(IPPMessage ippRequest)
        {
            // Send-Document closes the job. The status becomes Invalidjob before the reply is
            // built, so SetJobAttributes inside GenerateJobCompletedResponse reports completed
            // unless the start flag is set.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.SendDocument));
            PrintJobManager.Jobstatus = PrintJobStatus.Invalidjob;
            return this.GenerateJobCompletedResponse(ippRequest);
        }


        /// <summary>
        /// To Generate PrintUri Response
        /// </summary>
        /// <param name="ippRequest"></param>
        /// <returns></returns>
        public IPPMessage GeneratePrintUriResponse(IPPMessage ippRequest)
        {
            // Chooses the Print-URI or Send-URI reply from the shared job status, and leaves a new
            // status behind on every path.
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            log.Debug(string.Format("Creating response for the operation :'{0}'", OperationId.PrintUri));

            // With no job open, the client is told server-error-busy and the status becomes
            // MultiDocJob. A repeated request then reaches the branch below and gets the completed
            // reply.
            if (PrintJobManager.Jobstatus == PrintJobStatus.Invalidjob)
            {
                PrintJobManager.Jobstatus = PrintJobStatus.MultiDocJob;
                return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.ServerErrorBusy);
            }
            else if ((PrintJobManager.Jobstatus == PrintJobStatus.MultiDocJob) || (PrintJobManager.Jobstatus == PrintJobStatus.SingleDocJob))
            {
                // An open job, single- or multi-document, is closed to Invalidjob and answered
                // with the completed reply.
                PrintJobManager.Jobstatus = PrintJobStatus.Invalidjob;
                return this.GenerateJobCompletedResponse(ippRequest);
            }
            // Any other status, such as ValidJob, is also reset to Invalidjob but is answered with
            // document-access-error.
            PrintJobManager.Jobstatus = PrintJobStatus.Invalidjob;
            return GenerateInvalidRequestResponse(ippRequest, ProcessMessageCode.DocumentAccessError);
        }

        /// <summary>
        /// To Generate Reponse for the given process code
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <param name="processCode"></param>
        /// <returns></returns>
        public IPPMessage GenerateInvalidRequestResponse(IPPMessage requestMessage, ProcessMessageCode processCode)
        {
            // Builds an error reply that carries the shared request id, the status code for the
            // given process code, and the process code itself. Only four codes get their own
            // status; every other one, for example LastDocMissing or Unknown, gets bad-request.
            IPPMessage response = null;
            byte[] versionNumber = new byte[] { 0x00, 0x00 };
            switch (processCode)
            {
                case ProcessMessageCode.InvalidVersion:
                    // Only a version error answers with version bytes 00 00; every other case
                    // echoes the request's version.
                    response = new IPPMessage(versionNumber, IPPMessage.RequestId, Constants.ErrorCodes.VersionNotSupported, IPPLib.Enumerations.ActionType.Response, processCode);
                    break;
                case ProcessMessageCode.ServerErrorBusy:
                    response = new IPPMessage(requestMessage.VersionNumber, IPPMessage.RequestId, Constants.ErrorCodes.ServerErrorBusy, ActionType.Response, processCode);
                    break;
                case ProcessMessageCode.DocumentAccessError:
                    response = new IPPMessage(requestMessage.VersionNumber, IPPMessage.RequestId, Constants.ErrorCodes.ClientErrorDocumentAccessError, ActionType.Response, processCode);
                    break;
                case ProcessMessageCode.UriSchemeNotSupported:
                    response = new IPPMessage(requestMessage.VersionNumber, IPPMessage.RequestId, Constants.ErrorCodes.ClientErrorUriSchemeNotSupported, ActionType.Response, processCode);
                    break;
                default:
                    response = new IPPMessage(requestMessage.VersionNumber, IPPMessage.RequestId, Constants.ErrorCodes.ClientErrorBadRequest, ActionType.Response, processCode);
                    break;
            }
            return response;
        }

        /// <summary>
        /// To Add the job attributes requested by the client
        /// </summary>
        /// <param name="objResponse"></param>
        /// <param name="requestedAttributevalues"></param>
        /// <returns></returns>
        private IPPMessage AddRequestedJobAttributes(IPPMessage objResponse, List<string> requestedAttributevalues)
        {
            // Appends job-name and job-originating-user-name from the job object. When 'all' is
            // requested it then adds job-printer-uri and a job state. Finally it adds the
            // creation, processing and completion times and the current printer up-time.
            IPPPrintJob ippJob = new IPPPrintJob();
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Name,"job-name", ippJob.JobName));

            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Name,"job-originating-user-name", ippJob.JobOriginatingUserName));
            if (requestedAttributevalues.Contains("all"))
            {
                string printerUriString = string.Format("ipp://{0}/ipp/print", CJDevice.NetworkInfo.IpAddress);
                objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Uri, "job-printer-uri", printerUriString));
                // The state stays an empty value when the status matches none of the cases and the
                // job is not canceled.
                byte[] jobstate = new byte[0];
                if (PrintJobManager.Jobstatus == PrintJobStatus.ValidJob ||
                    PrintJobManager.Jobstatus == PrintJobStatus.MultiDocJob)
                {
                    jobstate = Constants.PrintJobState.Processing;
                }
                else if (PrintJobManager.Jobstatus == PrintJobStatus.Invalidjob ||
                         PrintJobManager.Jobstatus == PrintJobStatus.SingleDocJob)
                {
                    jobstate = Constants.PrintJobState.Completed;
                }
                else if (ippJob.IsJobCanceled)
                {
                    jobstate = Constants.PrintJobState.Canceled;
                    ippJob.IsStartJobAttributeFound = false;
                }

                // AddDefaultJobStateAttributes adds to and returns the same message object, so its
                // result need not be kept.
                AddDefaultJobStateAttributes(objResponse, jobstate);
            }

            // The three time attributes come from fields stamped by CreateJob and
            // GetJobAttributes. The up-time is computed at the moment this reply is built.
            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Integer, "time-at-creation", UtilsLib.Common.Convert.ConvertIntToByteArray(PrintJobUtils._timeAtCreation)));
            
            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Integer, "time-at-processing", UtilsLib.Common.Convert.ConvertIntToByteArray(PrintJobUtils._timeAtProcessing)));
           
            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Integer, "time-at-completed", UtilsLib.Common.Convert.ConvertIntToByteArray(PrintJobUtils._timeAtCompleted)));
           
            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Integer, "job-printer-up-time", UtilsLib.Common.Convert.ConvertIntToByteArray(PrintJobUtils.GetCurrentUpTime())));
            return objResponse;
        }

        /// <summary>
        /// To Add the default job attributes in the response
        /// </summary>
        /// <param name="objResponse"></param>
        /// <returns></returns>
        private IPPMessage AddDefaultJobAttributes(IPPMessage objResponse)
        {

            byte[] jobid = null;
            string joburi = null;
            // job-uri is added before job-id, both taken from the stored job values or from the
            // fallbacks in GenerateJobAttributes.
            GenerateJobAttributes(out jobid, out joburi);
            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Uri, "job-uri", joburi));

            /**
             * job-id
             */
            objResponse.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Integer, "job-id", jobid));
            return objResponse;
        }

        /// <summary>
        /// To Add the default job state attributes in the response
        /// </summary>
        /// <param name="ippMessage"></param>
        /// <param name="jobstate"></param>
        /// <returns></returns>
        private IPPMessage AddDefaultJobStateAttributes(IPPMessage ippMessage, byte[] jobstate, string jobStatereason = null)
        {
            // Adds job-state with the given bytes, passing a null jobstate through unchanged, and
            // adds job-state-reasons, which reads none when no reason is given.
            IPPPrintJob ippJob = new IPPPrintJob();
            ippMessage.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Enumirator, "job-state", jobstate));

            ippMessage.Attributes.Add(new IPPMessageAttribute((byte)TagOfAttributes.Keyword, "job-state-reasons", (jobStatereason == null) ? "none" : jobStatereason));
            
            return ippMessage;
        }

        /// <summary>
        /// Reads IPPSupport and IPPSSupport from PrintSettings.xml. Both 'enabled' gives BOTH, only
        /// one gives IPP_SUPPORT or IPPS_SUPPORT, and neither gives NONE. A missing file,
        /// unreadable XML or a missing element all fall back to BOTH; a missing element makes the
        /// InnerText access throw into the catch.
        /// </summary>
        public Constants.PRINT_SUPPORTED_PROTOCOL GetSupportedPrintProtocol()
        {
            ILog Log = new LogManager(MethodInfo.GetCurrentMethod());
            string filePath = "";
            filePath = GetPrintSettingsFilePath();
            if (!string.IsNullOrEmpty(filePath))
            {
                XmlDocument xmlD = new XmlDocument();
                try
                {

                    xmlD.Load(filePath);
                    XmlElement root = xmlD.DocumentElement;
                    // The '//' paths find the first matching element anywhere in the document. The
                    // text must equal 'enabled' exactly, so 'Enabled' or surrounding spaces count
                    // as off.
                    var IPP = root.SelectSingleNode("//IPPSupport");
                    var IPPs = root.SelectSingleNode("//IPPSSupport");
                    if (IPP.InnerText == @"enabled")
                    {
                        if (IPPs.InnerText == @"enabled")
                        { return Constants.PRINT_SUPPORTED_PROTOCOL.BOTH; }
                        else
                        {
                            return Constants.PRINT_SUPPORTED_PROTOCOL.IPP_SUPPORT;
                        }
                    }
                    else
                    {
                        if (IPPs.InnerText == @"enabled")
                        {
                            return Constants.PRINT_SUPPORTED_PROTOCOL.IPPS_SUPPORT;
                        }
                        else
                        {
                            return Constants.PRINT_SUPPORTED_PROTOCOL.NONE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Getting printSettings details failed. Unexpected error : " + ex.Message);
                    return Constants.PRINT_SUPPORTED_PROTOCOL.BOTH;
                }
            }
            return Constants.PRINT_SUPPORTED_PROTOCOL.BOTH;
        }
        public static string GetPrintSettingsFilePath()
        {
            // Looks for PrintSettings.xml first in the application base directory, then beside
            // this assembly, and returns an empty string when neither exists. Paths are joined
            // with backslashes.
            string result = System.AppDomain.CurrentDomain.BaseDirectory.Trim();
            result = result.TrimEnd('\\');
            result += "\\PrintSettings.xml";
            if (File.Exists(result))
            {
                return result;
            }
            string codeBase = Assembly.GetAssembly(typeof(IPPManager)).Location;
            // The file name is stripped from the assembly path. A path with no backslash after its
            // first character is used whole.
            if (codeBase.LastIndexOf('\\') > 0)
            {
                codeBase = codeBase.Substring(0, codeBase.LastIndexOf('\\'));
            }
            codeBase = codeBase + "\\PrintSettings.xml";
            if (File.Exists(codeBase))
            {
                return codeBase;
            }
            return string.Empty;

        }
        
    }
}
