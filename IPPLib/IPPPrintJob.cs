/*
 * Gathers the attributes of an incoming IPP print job and hands its data to PrintJobManager,
 * either from packets sent in the request or from a document downloaded from a URI. Every job
 * property is backed by a static field, so all IPPPrintJob instances read and write the same job
 * state, including the instance created inside the download callback. SetPrintJobProperties fills
 * that state from parsed attributes. ProcessPrintJob feeds data onward and saves the file once
 * PrintJobManager's status is Waiting. Dispose resets part of the state and returns the status to
 * Ready.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Text;
using System.Reflection;
using IPPLib.Enumerations;
using UtilsLib;
using UtilsLib.Common;
using LogUtilLib;
using System.Linq;

namespace IPPLib
{
    /// <summary>
    /// This class is responsible for holding IPP print job attributes and perform the task to process,validate and save the print jobs.
    /// </summary>
    public class IPPPrintJob : IDisposable
    {

        /// <summary>
        /// These fields are static, so there is one set of job values for the whole process, and a
        /// second job's values replace the first's.
        /// </summary>
        private static byte[] jobname;
        private static byte[] _jobOriginatingUsername;
        private static byte[] _totalCopies;
        private static string _printStreamType;
        public static string Devicename;

        private static bool bFoundStartJobTag;
        private static String _jobUri = null;
        private static byte[] _jobId;
        public static string JobStateReason;
        public static Byte[] JobState;
        /// <summary>
        /// The only field held per instance rather than shared.
        /// </summary>
        public string JobfilePath;
        public static string Documentformat;
        public static bool isJobCanceled = false;

        /// <summary>
        /// Each property below only forwards to a static field, so setting it on one instance
        /// changes it for all.
        /// </summary>
        public string JobUri
        {
            get { return _jobUri; }
            set { _jobUri = value; }
        }
        public byte[] JOBState
        {
            get { return JobState; }
            set { JobState = value; }
        }
        public string JOBStateReason
        {
            get { return JobStateReason; }
            set { JobStateReason = value; }
        }
        public byte[] JobId
        {
            get { return _jobId; }
            set { _jobId = value; }
        }
        public string DeviceName
        {
            get { return Devicename; }
            set { Devicename = value; }
        }
        public byte[] JobName
        {
            get { return jobname; }
            set { jobname = value; }
        }
        public byte[] JobOriginatingUserName
        {
            get { return _jobOriginatingUsername; }
            set { _jobOriginatingUsername = value; }
        }
        /// <summary>
        /// returns/sets the document format of the incoming print job
        /// </summary>
        public string DocumentFormat
        {
            get { return Documentformat; }

            set { Documentformat = value; }
        }

        public byte[] NoOfCopies
        {
            get { return _totalCopies; }
            set { _totalCopies = value; }
        }

        public string PrintType
        {
            get { return _printStreamType; }
            set { _printStreamType = value; }
        }

        public bool IsStartJobAttributeFound
        {
            get { return bFoundStartJobTag; }
            set { bFoundStartJobTag = value; }
        }
        public bool IsJobCanceled
        {
            get { return isJobCanceled; }
            set { isJobCanceled = value; }
        }

        /// <summary>
        /// Processes the IPP print job using PrintManager. Internally the print-manager
        /// will assemble the job buffers based on payload which is labelled before calling the fucntion.
        /// </summary>
        /// <param name="printJobDataBuffer"></param>        
        public bool ProcessPrintJob(byte[] printJobDataBuffer)
        {
            bool saveJobFileStatus = false;

            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            // Data is accepted while the status is Ready or Processing: the status is moved to
            // Processing and the buffer goes to ProcessPacket with the device name, and a true
            // result from ProcessPacket marks the call as successful.
            if (PrintJobManager.Jobstatus == PrintJobManager.PrintJobStatus.Ready
                || PrintJobManager.Jobstatus == PrintJobManager.PrintJobStatus.Processing)
            {
                PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.Processing;
                if (PrintJobManager.ProcessPacket(printJobDataBuffer, this.DeviceName))
                {
                    saveJobFileStatus = true;
                }
                log.Debug("Processing IPP print job...");
                // Marks that a job has started; other code reads this through
                // IsStartJobAttributeFound.
                bFoundStartJobTag = true;
            }

            // This check runs after the block above, so one call can both pass on a packet and
            // save the job if the status is Waiting by then. With an automatic format type, the
            // format is first resolved from DocumentFormat, and SaveJobFile's result replaces the
            // earlier success flag.
            if (PrintJobManager.Jobstatus == PrintJobManager.PrintJobStatus.Waiting)
            {
                if (PrintJobManager.GetFormatType() == PrintJobManager.DocumentFormatType.FORMAT_AUTO)
                {
                    PrintJobManager.GetPrintDocumentFormat(this.DocumentFormat);
                }
                saveJobFileStatus = PrintJobManager.SaveJobFile(this.NoOfCopies, this.DeviceName, null);

                bFoundStartJobTag = false;

                // PrintJobManager.Jobid is kept: the job's reply reads it and then frees it.


                log.Debug("IPP print job processed successfully");
                CSharpAnalytics.AutoMeasurement.Client.TrackEvent("IPP Print - " + this.DocumentFormat, "Printing", "IPP Print");


                bFoundStartJobTag = false;
                // DocumentFormat is shared by all instances, so clearing it here keeps it from
                // carrying over into the next job.
                this.DocumentFormat = null;
            }

            return saveJobFileStatus;
        }

        /// <summary>
        /// This function downloads the print job from remote-uri as a byte array
        /// handles the operation asynchronously using WebClient
        /// 
        /// </summary>
        /// <param name="docUri"></param>        
        public bool DownloadRemoteUriData(string docUri, string deviceName)
        {
            // Returns true as soon as the download has started, before any data arrives; saving
            // happens later in DownloadDataCompleted. False means the resource check failed or an
            // exception was thrown, for example by new Uri on a null or malformed docUri.
            IPPRequestValidator ippValidator = new IPPRequestValidator();
            try
            {
                if (ippValidator.ResourceExist(new Uri(docUri)))
                {

                    using (WebClient wc = new WebClient())
                    {
                        wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                        // The lambda captures deviceName because the completion event carries only
                        // the download result.
                        wc.DownloadDataCompleted += (sender, args) =>
                        {
                            DownloadDataCompleted(deviceName, args);

                        };
                        wc.DownloadDataAsync(new Uri(docUri));

                    }
                    // Processing is set once the download has been started, and ProgressChanged
                    // keeps setting it while data arrives.
                    PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.Processing;
                    return true;

                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }



        }

        private static void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.Processing;
        }

        /// <summary>
        /// Runs when the download ends. The new IPPPrintJob reads DocumentFormat and NoOfCopies
        /// from the shared static fields, so it sees the values set for the current job. While the
        /// status is Waiting, nothing is saved. Otherwise the job ID is obtained before the file is
        /// saved and cleared afterwards, and then the status returns to Ready.
        /// </summary>
        private static void DownloadDataCompleted(string deviceName, DownloadDataCompletedEventArgs arg)
        {
            IPPPrintJob printJob = new IPPPrintJob();
            try
            {
                // Reading arg.Result throws when the download ended with an error or was
                // cancelled, which sends control to the catch block.
                if (PrintJobManager.Jobstatus != PrintJobManager.PrintJobStatus.Waiting
                    && arg.Result != null)
                {
                    PrintJobManager.GetJobID(deviceName);
                    PrintJobManager.GetPrintDocumentFormat(printJob.DocumentFormat);
                    PrintJobUtils.SaveBuffer(arg.Result);
                    PrintJobManager.SaveJobFile(printJob.NoOfCopies, deviceName, printJob.DocumentFormat);
                    PrintJobManager.Jobid = null;
                    PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.Ready;
                }

            }
            catch (Exception ex)
            {
                // The download failed, so there is no document to save; the printer is ready for
                // the next job.
                ILog log = new LogManager(MethodInfo.GetCurrentMethod());
                log.Error("Remote document download failed : " + ex.Message);
                PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.Ready;
            }
        }

        /// <summary>
        /// Create JobObject's properties.
        /// </summary>
        /// <param name="attributeObj"></param>
        /// <param name="operationId"></param>
        public void SetPrintJobProperties(IPPMessageAttribute attributeObj, byte operationId)
        {
            // The name bytes are decoded as ASCII and matched exactly; unmatched names, and any
            // operation other than PrintJob, CreateJob or SendDocument, change nothing.
            string attName = Encoding.ASCII.GetString(attributeObj.Name);
            switch (operationId)
            {
                case (byte)OperationId.PrintJob:
                case (byte)OperationId.CreateJob:
                    switch (attName)
                    {
                        case "requesting-user-name":
                            JobOriginatingUserName = attributeObj.Value;
                            break;
                        case "job-name":
                            JobName = attributeObj.Value;
                            break;
                        case "copies":
                            // copies is kept as the raw value bytes, and SaveJobFile later
                            // receives them unconverted.
                            NoOfCopies = attributeObj.Value;
                            break;
                        case "sides":
                            PrintType = Encoding.ASCII.GetString(attributeObj.Value);
                            break;

                        case "document-format":
                            DocumentFormat = Encoding.ASCII.GetString(attributeObj.Value);
                            break;
                    }
                    break;
                // For SendDocument, only the document format is read.
                case (byte)OperationId.SendDocument:
                    if (attName.Equals("document-format"))
                        DocumentFormat = Encoding.ASCII.GetString(attributeObj.Value);
                    break;
            }
        }

        public void Dispose()
        {
            // Resets the shared status to Ready and clears the name, user, copies and cancel flag,
            // plus IPPListener.isWinphone. DocumentFormat, JobId, JobUri, JobState, JobStateReason
            // and DeviceName keep their values.
            PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.Ready;
            JobName = null;
            JobOriginatingUserName = null;
            NoOfCopies = null;
            IsJobCanceled = false;
            IPPListener.isWinphone = false;
        }
    }
}
