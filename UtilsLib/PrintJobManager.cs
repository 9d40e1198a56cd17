/*
 * Reassembles one print job at a time from a stream of packets, passing each accepted piece to
 * PrintJobUtils.SaveBuffer. Static fields hold the state across calls. ProcessPacket classifies a
 * job's first packet by its start pattern, records the format and the end pattern, and saves
 * packets until that end pattern or a packet-length rule ends the job. ProcessPRNPacket and
 * ResetStatusAfterCancel form a separate PRN path driven by Jobstatus. The save methods take their
 * default extension from the current format, and ContinuePrint moves a file saved in temp to the
 * desktop folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LogUtilLib;
using UtilsLib.Common;

namespace UtilsLib
{
    public class PrintJobManager
    {
        public static bool Polling { get; set; } = false;
        /// <summary>
        /// End pattern of the job in progress, chosen when ProcessPacket classifies the job's first
        /// packet and searched for in each later packet; empty until the first classification.
        /// </summary>
        public static byte[] endData = new byte[] { };

        /// <summary>
        /// End pattern for Unirast, URF and unclassified data; for JPEG it is also searched for
        /// after the JPEG end pattern to confirm the image has ended.
        /// </summary>
        public static byte[] EndDelimiter =
                new byte[] {
                    (byte)0x30, (byte)0x0d, (byte)0x0a, (byte)0x0d, (byte)0x0a
                };

        public static byte[] EndDelimiterPdf =
                new byte[] {
                    (byte)0x25, (byte)0x25, (byte)0x45, (byte)0x4f, (byte)0x46
                };

        /// <summary>
        /// When found together with StartPdfData it only changes the log message: both PDF branches
        /// pick the same format and end pattern.
        /// </summary>
        public static byte[] StartPclm =
            new byte[] {
                (byte)0x25, (byte)0x20, (byte)0x20, (byte)0x67, (byte)0x65, (byte)0x6e, (byte)0x50, (byte)0x43, (byte)0x4c, (byte)0x6d
            };

        public static byte[] StartPdfData =
            new byte[] {
                (byte)0x25, (byte)0x50, (byte)0x44, (byte)0x46,
            };

        /// <summary>
        /// Its first five bytes equal the last five of StartPrnData, which is why both PRN paths
        /// keep the start marker out of the end search.
        /// </summary>
        public static byte[] EndDelimiterPrn =
                new byte[] {
                    (byte)0x31, (byte)0x32, (byte)0x33, (byte)0x34, (byte)0x35, (byte)0x58
                };

        public static byte[] StartPrnData =
            new byte[] {
                (byte)0x1B, (byte)0x25, (byte)0x2D, (byte)0x31, (byte)0x32, (byte)0x33, (byte)0x34, (byte)0x35,
            };

        public static byte[] StartJpegData =
        new byte[] {
                (byte)0xFF, (byte)0xD8, (byte)0xFF,
        };

        public static byte[] StartURFData =
                 new byte[]
                 {
                     (byte)0x1F, (byte)0x8B
                 };

        private static byte[] StartUnirastData =
                new byte[]
                {
                    (byte)0x55, (byte)0x4E, (byte)0x49, (byte)0x52, (byte)0x41, (byte)0x53
                };

        /// <summary>
        /// PNG data is filed under the JPEG format and so gets the ".jpeg" extension, but isJpeg
        /// stays false, so the JPEG end check does not apply to it.
        /// </summary>
        public static byte[] StartDelimiterPNG =
                 new byte[]
                 {
                     (byte)0x89, (byte)0x50, (byte)0x4E, (byte)0x47
                 };

        public static byte[] EndDelimiterPNG =
                 new byte[]
                 {
                     (byte)0x42, (byte)0x60, (byte)0x82
                 };

        /// <summary>
        /// Read and written by the PRN path; ProcessPacket only sets it to Processing or
        /// EndDelimiterFound.
        /// </summary>
        public static PrintJobManager.PrintJobStatus Jobstatus;

        public static string Jobid;

        public static bool IsCanceledJob = false;

        /// <summary>
        /// Length of the first packet of a Unirast, URF or unclassified job; a later packet no
        /// longer than this ends the job.
        /// </summary>
        public static int dataLength = 0;

        /// <summary>
        /// True from the packet that classifies a job until the packet that ends it; while it is
        /// false, the next packet is classified as a new job start.
        /// </summary>
        public static bool IsPrintHeaderFound = false;

        public static bool isURF = false;

        public static bool isJpeg = false;

        /// <summary>
        /// Current job format, set by GetPrintDocumentFormat or directly by ProcessPacket, and read
        /// for the file extension and by GetFormatType.
        /// </summary>
        public static DocumentFormatType _documentFormat;

        //Dictionary holding file extension for each type of document format
        public static Dictionary<DocumentFormatType, string> PrintDocumentFormat = new Dictionary<DocumentFormatType, string>
        {
            { DocumentFormatType.ApplicationPCLM    , ".pdf" },  //"application/PCLm";
            { DocumentFormatType.ImageJpeg          , ".jpeg"},  //"image/jpeg";
            { DocumentFormatType.ApplicationOctetStream, ".dat" },
            { DocumentFormatType.TextPlain          , ".prn" },  //"text/plain"; Log with Print
            { DocumentFormatType.ApplicationPCL     , ".prn" },  //application/vnd.hp-PCL"; Log with Print
            { DocumentFormatType.ImageURF           , ".urf" },  //"image/urf";
            { DocumentFormatType.ApplicationPostScript, ".prn" }, //"application/postscript"; Log with Print
            { DocumentFormatType.ImagePwgRaster     , ".pwg" },  //"image/pwg-raster";
            { DocumentFormatType.Unknown            , ".unknown" },
        };

        /// <summary>
        /// The nine distinct values each have an entry in PrintDocumentFormat, so the extension
        /// lookups find a key for any defined value; FORMAT_AUTO shares Unknown's key.
        /// </summary>
        public enum DocumentFormatType
        {
            ApplicationPCLM,
            ImageJpeg,
            ApplicationOctetStream,
            TextPlain,
            ApplicationPCL,
            ImageURF,
            ApplicationPostScript,
            ImagePwgRaster,
            Unknown,
            /// <summary>Format not detected: it is taken from document-format.</summary>
            FORMAT_AUTO = Unknown,
        }

        /// <summary>
        /// Only five distinct values exist and the other names are aliases, so for example
        /// Jobstatus == Waiting holds exactly when it is JobStatusEndDelimiterFound.
        /// </summary>
        public enum PrintJobStatus
        {
            JobStatusReset,
            JobStatusStartDelimiterFound,
            JobStatusEndDelimiterFound,
            JobStatusProcessing,
            JobStatusCanceled,
            Ready = JobStatusReset,
            Invalidjob = JobStatusReset,
            Processing = JobStatusProcessing,
            ReceivingPrintData = JobStatusProcessing,
            MultiDocJob = JobStatusProcessing,
            Waiting = JobStatusEndDelimiterFound,
            ReceivingPrintCompleted = JobStatusEndDelimiterFound,
            SingleDocJob = JobStatusEndDelimiterFound,
            ValidJob = JobStatusStartDelimiterFound,
        }

        /// <summary>
        /// Maps a MIME type string to _documentFormat by exact, case-sensitive match and returns
        /// true whatever the input.
        /// </summary>
        public static bool GetPrintDocumentFormat(string docFormat)
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            logger.Debug(string.Format("Print document format is:'{0}'", docFormat));

            switch (docFormat)
            {
                case "application/PCLm":
                    _documentFormat = PrintJobManager.DocumentFormatType.ApplicationPCLM;
                    break;

                case "application/vnd.hp-PCL":
                    _documentFormat = PrintJobManager.DocumentFormatType.ApplicationPCL;
                    break;

                case "application/octet-stream":
                    _documentFormat = PrintJobManager.DocumentFormatType.ApplicationOctetStream;
                    break;

                case "image/jpeg":
                    _documentFormat = PrintJobManager.DocumentFormatType.ImageJpeg;
                    break;

                case "text/plain":
                    _documentFormat = PrintJobManager.DocumentFormatType.TextPlain;
                    break;

                case "application/postscript":
                    _documentFormat = PrintJobManager.DocumentFormatType.ApplicationPostScript;
                    break;

                case "image/urf":
                    _documentFormat = PrintJobManager.DocumentFormatType.ImageURF;
                    break;

                case "image/pwg-raster":
                    _documentFormat = PrintJobManager.DocumentFormatType.ImagePwgRaster;
                    break;
                // PDF shares the PCLm value, so PDF jobs get the ".pdf" extension.
                case "application/pdf":
                    _documentFormat = PrintJobManager.DocumentFormatType.ApplicationPCLM;
                    break;
                default:
                    // Any other string, including null or empty, gives Unknown and the ".unknown"
                    // extension.
                    _documentFormat = PrintJobManager.DocumentFormatType.Unknown;
                    break;
            };

            return true;
        }

        public static string getFileExtension()
        {
            return PrintDocumentFormat[_documentFormat];
        }

        public static PrintJobManager.DocumentFormatType GetFormatType()
        {
            return _documentFormat;
        }
        /// <summary>
        /// Send packet for processing.
        /// </summary>
        /// <param name="printJobData">Packet received from print driver.</param>
        /// <returns>Success/ Failure</returns>
        public static bool ProcessPacket(byte[] printJobData, string deviceName)
        {
            // Called once per packet. The first packet of a job picks the format and end pattern,
            // each packet is searched for that end pattern, and packets are saved in order until
            // the end is found. Returns false only when no job is in progress and this packet did
            // not start one.
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            bool isSuccess = true;

            int endIndex = -1;
            int startIndex = -1;
            // Offset passed to the end search; it is nonzero only for PRN data, where it is the
            // start marker's length.
            int skipLen = 0;

            // The packet that starts a job is not judged by the packet-length rule below.
            bool isFirstPacket = !IsPrintHeaderFound;

            // A new job starts with both image flags cleared, because a URF job that ends on its
            // end pattern leaves isURF set.
            if (!IsPrintHeaderFound)
            {
                isJpeg = false;
                isURF = false;
            }

            // Packets of two bytes or fewer skip classification and the end search; if a job is in
            // progress they are saved as they are.
            if (printJobData.Length > 2)
            {
                if (IsPrintHeaderFound == false)
                {
                    // An all-zero packet is not taken as a job start, so IsPrintHeaderFound stays
                    // false.
                    if (Array.TrueForAll(printJobData, y => y == 0))
                    {
                        IsPrintHeaderFound = false;
                    }
                    else if (-1 != (startIndex = Common.Common.SearchBytePattern(StartUnirastData, printJobData, 0)))
                    {
                        logger.Debug("Processing Unirast data");
                        dataLength = printJobData.Length;
                        _documentFormat = PrintJobManager.DocumentFormatType.Unknown;
                        IsPrintHeaderFound = true;
                        endData = EndDelimiter;
                    }
                    else if (-1 != (startIndex = Common.Common.SearchBytePattern(StartPdfData, printJobData, 0)) && -1 == (startIndex = Common.Common.SearchBytePattern(StartPclm, printJobData, 0)))
                    {
                        logger.Debug("Processing Pdf Data");
                        GetPrintDocumentFormat("application/PCLm");
                        IsPrintHeaderFound = true;
                        endData = EndDelimiterPdf;
                    }
                    else if (-1 != (startIndex = Common.Common.SearchBytePattern(StartPdfData, printJobData, 0)) && -1 != (startIndex = Common.Common.SearchBytePattern(StartPclm, printJobData, 0)))
                    {
                        logger.Debug("Processing Pdf-Pclm Data");
                        GetPrintDocumentFormat("application/PCLm");
                        IsPrintHeaderFound = true;
                        endData = EndDelimiterPdf;
                    }
                    else if (-1 != (startIndex = Common.Common.SearchBytePattern(StartPrnData, printJobData, 0)))
                    {
                        logger.Debug("Processing Prn Data");
                        GetPrintDocumentFormat("application/postscript");

                        endData = EndDelimiterPrn;
                        IsPrintHeaderFound = true;

                        // Bytes before the start marker are dropped, so the saved job and the end
                        // search both begin at the marker.
                        printJobData = printJobData.Skip(startIndex).ToArray();
                        skipLen = StartPrnData.Length;
                    }
                    else if (-1 != (startIndex = Common.Common.SearchBytePattern(StartJpegData, printJobData, 0)))
                    {
                        logger.Debug("Processing Jpeg Data");
                        GetPrintDocumentFormat("image/jpeg");
                        IsPrintHeaderFound = true;

                        isJpeg = true;

                        printJobData = printJobData.Skip(startIndex).ToArray();

                        endData =
                            new byte[] {
                                (byte)0xff, (byte)0xd9
                            };
                    }
                    else if (-1 != (startIndex = Common.Common.SearchBytePattern(StartURFData, printJobData, 0)))
                    {
                        logger.Debug("Processing URF Data");

                        dataLength = printJobData.Length;

                        GetPrintDocumentFormat("image/urf");
                        IsPrintHeaderFound = true;
                        isURF = true;
                        endData = EndDelimiter;
                    }
                    else if (-1 != (startIndex = Common.Common.SearchBytePattern(StartDelimiterPNG, printJobData, 0)))
                    {
                        logger.Debug("Processing PNG Data");

                        GetPrintDocumentFormat("image/jpeg");

                        printJobData = printJobData.Skip(startIndex).ToArray();

                        IsPrintHeaderFound = true;
                        endData = EndDelimiterPNG;
                    }
                    else
                    {
                        // Any other data that is not all zeros starts a job of unknown format,
                        // ended by EndDelimiter or by the packet-length rule.
                        logger.Debug("Processing Data of unknown format");

                        dataLength = printJobData.Length;
                        _documentFormat = DocumentFormatType.Unknown;
                        IsPrintHeaderFound = true;
                        endData = EndDelimiter;
                    }
                }

                // Runs on every packet, the job's first packet included, so a job that fits in one
                // packet ends here.
                endIndex = Common.Common.SearchBytePatternFromEnd(endData, printJobData, skipLen);
            }

            if (endIndex >= 0)
            {
                //look for sequence 'ffd9' as there can be zeros or the chunked data's end after it
                bool isNotValidJpeg = isJpeg && ((endIndex + 4) < printJobData.Length) && Common.Common.SearchBytePattern(EndDelimiter, printJobData, endIndex) < 0;

                if (!isNotValidJpeg)
                {
                    logger.Debug("Found End of print data");

                    // The saved length runs through the end pattern; for a PDF end pattern at
                    // index 90 that is 90 + 5 = 95 bytes, and any bytes after it are dropped.
                    int printDataBytesSize = endIndex + endData.Length;

                    logger.Debug("PrintDataSize : " + printDataBytesSize);

                    PrintJobUtils.SaveBuffer(Common.Convert.ToSubArray(printJobData, 0, printDataBytesSize));

                    Jobstatus = PrintJobManager.PrintJobStatus.JobStatusEndDelimiterFound;
                    // Clearing the header flag makes the next packet be classified as a new job.
                    IsPrintHeaderFound = false;
                    isJpeg = false;

                    return isSuccess;
                }
            }

            if (endIndex < 0)
            {
                // Packet-length rule for URF, Unirast and unclassified jobs, skipped for the first
                // packet. Example: after a first packet of 4096 bytes, a later packet of 1200
                // bytes, or of exactly 4096, is taken as the last one and saved whole; a larger
                // packet continues the job.
                if (!isFirstPacket && (isURF || _documentFormat == PrintJobManager.DocumentFormatType.Unknown))
                {
                    if (dataLength >= printJobData.Length)
                    {
                        logger.Debug("Found End of print data");
                        PrintJobUtils.SaveBuffer(Common.Convert.ToSubArray(printJobData, 0, printJobData.Length));

                        isURF = false;

                        Jobstatus = PrintJobManager.PrintJobStatus.JobStatusEndDelimiterFound;
                        IsPrintHeaderFound = false;
                        return isSuccess;
                    }
                }
            }

            if (IsPrintHeaderFound)
            {
                Jobstatus = PrintJobManager.PrintJobStatus.JobStatusProcessing;
                // No end yet, so the whole packet is saved and the job continues.
                PrintJobUtils.SaveBuffer(printJobData);
            }
            else
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        public static bool ProcessPRNPacket(byte[] printJobData, string deviceName)
        {
            // PRN-only state machine on Jobstatus. In Reset it waits for StartPrnData, in
            // Processing it saves packets until EndDelimiterPrn, and in Canceled it drops the
            // packet and returns to Reset. After the end is found it saves nothing more until a
            // caller sets Jobstatus back to JobStatusReset. It always returns true.
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            bool isSuccess = true;
            int endIndex = -1;
            int startIndex = -1;

            if (
                (Jobstatus == PrintJobManager.PrintJobStatus.JobStatusReset)
                )
            {
                if (
                            (-1 < (startIndex = Common.Common.SearchBytePattern(StartPrnData, printJobData, 0)))
                        )
                {
                    printJobData = printJobData.Skip(startIndex).ToArray();
                    Jobstatus = PrintJobManager.PrintJobStatus.JobStatusProcessing;
                }
            }

            // A canceled job's packet is discarded and the status returns to Reset, so the next
            // packet is searched for a start marker.
            if (Jobstatus == PrintJobManager.PrintJobStatus.JobStatusCanceled)
            {
                Jobstatus = PrintJobManager.PrintJobStatus.JobStatusReset;
                return true;
            }

            // The packet where the start marker was found gets no end search, because the marker
            // holds the first five bytes of EndDelimiterPrn; it is saved whole below.
            if ((Jobstatus == PrintJobManager.PrintJobStatus.JobStatusProcessing) && (startIndex == -1))
            {
                endIndex = Common.Common.SearchBytePattern(EndDelimiterPrn, printJobData, 0);
            }

            if (endIndex >= 0)
            {
                logger.Debug("Found End of ipp data");
                // The saved length runs through the end pattern: an end found at 200 saves 206
                // bytes.
                int printDataBytesSize = endIndex + EndDelimiterPrn.Length;

                PrintJobUtils.SaveBuffer(Common.Convert.ToSubArray(printJobData, 0, printDataBytesSize));
                Jobstatus = PrintJobManager.PrintJobStatus.JobStatusEndDelimiterFound;
                Jobid = null;
            }
            else if (
                         (endIndex < 0)
                        &&
                        (Jobstatus == PrintJobManager.PrintJobStatus.JobStatusProcessing)
                    )
            {
                // With no end in this packet, it is saved whole while the job is processing;
                // outside a job it is ignored.
                PrintJobUtils.SaveBuffer(printJobData);
            }
            return isSuccess;
        }

        /// <summary>
        /// Leaves the Canceled state only when the packet holds a PRN start marker, and then
        /// returns true; in every other case the status is unchanged and it returns false. The
        /// packet itself is not saved here.
        /// </summary>
        public static bool ResetStatusAfterCancel(byte[] printJobData)
        {
            if (Jobstatus == PrintJobManager.PrintJobStatus.JobStatusCanceled)
            {
                if (
                       (-1 < Common.Common.SearchBytePattern(StartPrnData, printJobData, 0))
                   )
                {
                    Jobstatus = PrintJobManager.PrintJobStatus.JobStatusReset;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The folder is built from the common desktop, a jobs folder and the device name with "//"
        /// separators, and PrintJobUtils.CreateJobID receives that path.
        /// </summary>
        public static void GetJobID(string deviceName)
        {
            PrintJobUtils.CreateJobID(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "//ConnectJetMobile_Jobs//" + deviceName + "//Print//");
        }
        public static bool SaveJobFile(byte[] totalCopies, string deviceName, string documentFileExtension = null)
        {
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "//ConnectJetMobile_Jobs//" + deviceName + "//Print//";

            // An explicit extension wins; otherwise the current format's extension is used, for
            // example ".prn" after PRN data.
            var fileExtension = documentFileExtension ?? PrintDocumentFormat[_documentFormat];

            PrintJobUtils.OpenJobFile(path, fileExtension);

            return (PrintJobUtils.WriteToFile(totalCopies, fileExtension));
        }
        public static bool SaveJobFileInTemp(byte[] totalCopies, string deviceName, string documentFileExtension = null)
        {
            PrintJobManager printObj = new PrintJobManager();
            // GetTempFolderPath trims the trailing separator, so "\\Print\\" is appended; this is
            // the folder ContinuePrint moves the job file from.
            string path = printObj.GetTempFolderPath() + "\\Print\\";

            var fileExtension = documentFileExtension ?? PrintDocumentFormat[_documentFormat];

            PrintJobUtils.OpenJobFile(path, fileExtension);

            return (PrintJobUtils.WriteToFile(totalCopies, fileExtension));
        }

        /// <summary>
        /// Moves JobN&lt;ext&gt; from the temp Print folder to the device's Print folder on the
        /// common desktop, creating that folder if needed. The extension must match the one the
        /// file was saved with, so _documentFormat or the passed extension must not change in
        /// between. Failures are logged, not thrown.
        /// </summary>
        public void ContinuePrint(string deviceName, string documentFileExtension = null)
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            try
            {
                PrintJobUtils utils = new PrintJobUtils();

                var fileExtension = documentFileExtension ?? PrintDocumentFormat[_documentFormat];

                string jobId = utils.GetCurrentJobID();
                string jobpath = GetTempFolderPath() + "\\Print\\Job" + jobId + fileExtension;
                string path = string.Empty;
                path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                path = path + "\\ConnectJetMobile_Jobs\\" + deviceName + "\\Print";
                
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                path = path + "\\Job" + jobId + fileExtension;
                // File.Move throws if the source is missing or the target already exists; the
                // catch below logs the failure and the temp file stays where it is.
                System.IO.File.Move(jobpath, path);

            }
            catch (Exception ex)
            {
                logger.Error("Failed to move job file" + ex.Message);
            }

        }
        public string GetTempFolderPath()
        {
            var tempFolderPath = String.Empty;
            tempFolderPath = System.IO.Path.GetTempPath();
            // Strips surrounding whitespace and leading or trailing slashes and backslashes, so
            // "C:\Temp\" becomes "C:\Temp".
            return tempFolderPath.Trim().TrimStart('\\').TrimStart('/').TrimEnd('\\').TrimEnd('/').Trim();
        }


    }

}
