/*
 * Collects one print job at a time in static state and turns it into files on disk. Callers append
 * received bytes with SaveBuffer, set the grayscale and gzip flags from text markers with
 * ProcessMonochrome and IsCompression, and pick the output base path with OpenJobFile. They then
 * call WriteToFile, which strips chunk-size lines, decompresses, optionally converts to grayscale,
 * writes one file or numbered copies, and resets the buffer and flags. Job numbers come from the
 * highest Job file already in the directory and are kept in PrintJobManager.Jobid. The uptime
 * helpers record job times in seconds relative to a stored baseline.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LogUtilLib;
using System.Reflection;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.IO.Compression;
using UtilsLib.Common;
using Convert = UtilsLib.Common.Convert;

namespace UtilsLib
{
    public class PrintJobUtils
    {
        #region "Members"

        /// <summary>
        /// Grows with every SaveBuffer call and is emptied only by Dispose, which WriteToFile calls
        /// after a successful save.
        /// </summary>
        private static byte[] _printJobData = new byte[0];
        /// <summary>
        /// Set by ProcessMonochrome and cleared by WriteToFile after a save.
        /// </summary>
        public static bool IsmonoChrome = false;
        /// <summary>
        /// Set by IsCompression and cleared by WriteToFile once decompression has been tried,
        /// whether or not it worked.
        /// </summary>
        public static bool IsCompressedGzip = false;
        /// <summary>
        /// Baseline set by UpdatePrinterUpTime; the three times below are seconds since it.
        /// </summary>
        public static int _printerUpTime;
        public static int _timeAtCreation;
        public static int _timeAtProcessing;
        public static int _timeAtCompleted;
        #endregion
        /// <summary>
        /// Base path without extension, set by OpenJobFile; WriteToFile appends the extension or a
        /// _CopyN suffix to it.
        /// </summary>
        public static string JobfileName;
        public string JobID;
        /// <summary>
        /// Grayscale conversion and trimming before the jpeg marker happen only when WriteToFile
        /// and RemoveChunkSizeFromData are given exactly this extension.
        /// </summary>
        public const string jobExtension = ".jpeg";

        //File will be saved in PRNJOBdir or specified file path
        public static string CreateJobFile(string printJobDir)
        {
            string jobFilename;
            // An ID already in PrintJobManager.Jobid is reused, so every call names the same file
            // until that ID changes. Jobid is a string, so the 0000 format has no effect and the
            // padding comes from CreateJobID. Jobid "0007" gives printJobDir + "Job0007", joined
            // without a separator, so printJobDir needs its trailing one.
            if (PrintJobManager.Jobid != null)
            {
                jobFilename = string.Format("Job{0:0000}", PrintJobManager.Jobid);
            }
            else
            {
                CreateJobID(printJobDir);
                jobFilename = string.Format("Job{0:0000}", PrintJobManager.Jobid);
            }
            return printJobDir + jobFilename;
        }

        public string GetCurrentJobID()
        {
            return PrintJobManager.Jobid;
        }

        public static void ProcessMonochrome(byte[] data)
        {
            // The whole job is decoded as UTF-8 and searched for the word. The flag is only ever
            // set here, never cleared.
            string dataText = System.Text.Encoding.UTF8.GetString(data);
            if (dataText.Contains("monochrome"))
            {
                IsmonoChrome = true;
            }
        }
        public static void IsCompression(byte[] data)
        {
            string dataText = System.Text.Encoding.UTF8.GetString(data);
            // Both words only need to appear somewhere in the data, not next to each other.
            if (dataText.Contains("compression") && dataText.Contains("gzip"))
            {
                IsCompressedGzip = true;
            }
        }


        //Create JobId
        public static void CreateJobID(string printJobDir)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            long currentJobID = 0;
            if (Directory.Exists(printJobDir))
            {
                List<string> filesCreated = new List<string>();
                const string searchPattern = "Job*";
                Path.EnumFilesWithPattern(printJobDir, searchPattern, ref filesCreated);

                // Each found path has the directory prefix cut off, and the next seven characters
                // are read as a Job name. Files Job0003 and Job0012 give a maximum of 12 and the
                // new ID "0013"; an empty or missing directory gives "0001".
                int count = filesCreated.Count;
                for (long i = 0; i < count; i++)
                {
                    long jobid = GetJobFileIndex(filesCreated.ElementAt((int)i).Substring(printJobDir.Length, 7));
                    if (jobid > currentJobID)
                        currentJobID = jobid;
                }
                PrintJobManager.Jobid = string.Format("{0:0000}", ++currentJobID);
            }
            else
            {
                PrintJobManager.Jobid = string.Format("{0:0000}", ++currentJobID);
            }

            log.Debug(string.Format("print Job Id is:'{0}'", PrintJobManager.Jobid));
        }
        public static int GetJobFileIndex(string fileName)
        {
            int index = 0;
            // Characters 3 to 6 hold the number. Names shorter than 7 characters and non-numeric
            // digits both give 0, so "Job0042" gives 42 and "JobABCD" gives 0.
            if (fileName.Length < 7) return 0;
            string fileIndex = fileName.Substring(3, 4);
            try { index = int.Parse(fileIndex); } catch { }
            return index;
        }

        public static void OpenJobFile(string jobDir, string jobFileExtension)
        {
            JobfileName = CreateJobFile(jobDir);
        }

        /// <summary>
        /// Function for converting colour image to monochrome
        /// </summary>
        /// <param name="jobData">Source image in byte format</param>
        /// <returns>Converted monochrome image in bitmap format</returns>
        public static Bitmap colorToMonochromeConverter(byte[] jobData, string fileName)
        {
            MemoryStream stream = new MemoryStream(jobData);
            Bitmap bmp = new Bitmap(stream);
            Bitmap gbmp = new Bitmap(bmp.Width, bmp.Height); //monochrome image
                                                             // Create a graphics object to draw a monochrome image
            Graphics graphics = Graphics.FromImage(gbmp);

            // Create color matrix object 
            ColorMatrix cm = new ColorMatrix(new float[][]
                    {
                 new float[] {.3f, .3f, .3f, 0, 0},
                 new float[] {.59f, .59f, .59f, 0, 0},
                 new float[] {.11f, .11f, .11f, 0, 0},
                 new float[] {0, 0, 0, 1, 0},
                 new float[] {0, 0, 0, 0, 1}
                    });

            // Create ImageAttributes object and set color matrix
            ImageAttributes ia = new ImageAttributes();
            // Each output channel becomes 0.3R + 0.59G + 0.11B with alpha unchanged, so the result
            // is grayscale, not one-bit. A pure red pixel (255,0,0) becomes about (76,76,76).
            ia.SetColorMatrix(cm);

            // Draw monochrome JPEG blackandWhite image
            graphics.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height),
            0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia);

            // Dispose the Graphics object and the source image
            graphics.Dispose();
            ia.Dispose();
            bmp.Dispose();
            stream.Dispose();

            // The caller owns the returned bitmap; WriteToFile disposes it after saving.
            return gbmp;
        }

        public static bool WriteToFile(byte[] totalCopies, string fileExtnsn)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            string fname = JobfileName;
            Bitmap bitmap = null;
            try
            {
                if (!File.Exists(fname))
                {
                    Path.CreateDirectory(fname, true);
                }

                // Works on the whole accumulated static buffer; the totalCopies argument only
                // carries the copy count.
                var data = RemoveChunkSizeFromData(fileExtnsn);

                // A failed decompression is only logged, so the still-compressed bytes are written
                // as they came.
                if (IsCompressedGzip == true)
                {
                    try
                    {
                        using (MemoryStream createdMemoryStream = new MemoryStream(data))
                        {
                            using (GZipStream gsDecompressnew = new GZipStream(createdMemoryStream, CompressionMode.Decompress))
                            {
                                using (MemoryStream decompressedStream = new MemoryStream())
                                {
                                    gsDecompressnew.CopyTo(decompressedStream);
                                    data = decompressedStream.ToArray();
                                }
                            }
                        }

                        IsCompressedGzip = false;

                    }
                    catch (Exception ex)
                    {
                        IsCompressedGzip = false;
                        log.Error(string.Format("GZip Decompression failed:'{0}'", ex.Message));
                    }
                }
                // Grayscale needs both the .jpeg extension and the flag. The converted bitmap is
                // then saved as JPEG in place of the raw bytes.
                if (jobExtension == fileExtnsn && IsmonoChrome == true)
                {
                    bitmap = colorToMonochromeConverter(data, fname);
                }
                int copies = 1;
                // Convert.ToInteger is given the bytes in reversed order, and the second reverse
                // puts the caller's array back as it was.
                if (totalCopies != null)
                {
                    Array.Reverse(totalCopies);
                    copies = Convert.ToInteger(totalCopies);
                }
                if(totalCopies != null) {
                    Array.Reverse(totalCopies);
                }
                // Only a count above 1 produces numbered files. Three copies of base Job0007 with
                // .jpeg make Job0007_Copy1.jpeg to Job0007_Copy3.jpeg; a count of 1, 0 or less
                // writes a single Job0007.jpeg.
                if (copies > 1)
                {
                    for (int index = 1; index <= copies; index++)
                    {
                        if (bitmap != null)
                        {
                            bitmap.Save(fname + "_Copy" + index.ToString() + fileExtnsn, ImageFormat.Jpeg);
                        }
                        else
                        {
                            File.WriteAllBytes(fname + "_Copy" + index.ToString() + fileExtnsn, data);
                        }
                    }
                }
                else
                {
                    if (bitmap != null)
                    {
                        bitmap.Save(fname + fileExtnsn, ImageFormat.Jpeg);
                    }
                    else
                    {
                        File.WriteAllBytes(fname + fileExtnsn, data);
                    }
                }
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                // The monochrome flag and the buffer are reset only after a successful save, which
                // readies the static state for the next job. On an exception, false is returned
                // and both are kept.
                IsmonoChrome = false;
                log.Debug("File saved successfully");
                Dispose();
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Error in saving files:'{0}'", ex.Message));
            }
            return false;
        }
        public static byte[] RemoveChunkSizeFromData(string fileExtension)
        {
            byte[] data = null;
            byte[] jpegHeaderMarker = new byte[] { 0xff, 0xd8, 0xff };
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            try
            {
                // ISO-8859-1 maps each byte to exactly one char and back, so binary data survives
                // the round trip and string positions equal byte offsets.
                var encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
                string jobText = encoding.GetString(_printJobData);
                // A chunk is its size in hex, CRLF, that many bytes, CRLF; the zero size and a CRLF
                // end the data. The data starts inside the first chunk and may be cut after the
                // format's end marker, so the size lines are the first run in which each chunk ends
                // where the next size line starts, ending nearest the end of the data. Data bytes
                // that only look like a size line stay.
                Regex sizeLine = new Regex("\\G\r\n(?<binaryText>[0-9a-fA-F]{1,7})\r\n(?:\r\n\\z)?");
                List<Match> sizeLines = new List<Match>();
                int bestOverrun = int.MaxValue;
                // A run from a size line already walked is the tail of an earlier run and ends
                // where it does, so it is not walked again.
                HashSet<int> walked = new HashSet<int>();
                // Each CRLF is tried as the first size line. The search stops early once a run
                // ends exactly at the end of the data.
                for (int first = jobText.IndexOf("\r\n"); first >= 0 && bestOverrun > 0; first = jobText.IndexOf("\r\n", first + 1))
                {
                    if (walked.Contains(first))
                    {
                        continue;
                    }
                    List<Match> run = new List<Match>();
                    int at = first;
                    // Each step jumps past the size line and the number of bytes it declares, to
                    // where the next size line must start. For \r\n5\r\nhello\r\n0\r\n\r\n (17
                    // chars), the walk visits 0 and 10 and ends at 17, which is the end, so the
                    // overrun is 0.
                    for (Match match; at < jobText.Length && (match = sizeLine.Match(jobText, at)).Success; at = match.Index + match.Length + System.Convert.ToInt32(match.Groups["binaryText"].Value, 16))
                    {
                        run.Add(match);
                        walked.Add(match.Index);
                    }
                    // A run counts only if its last jump reaches or passes the end. Runs that stop
                    // short, because the next position isn't a size line, are dropped. When two
                    // runs have the same overrun, the earlier one wins.
                    if (run.Count > 0 && at >= jobText.Length && at - jobText.Length < bestOverrun)
                    {
                        sizeLines = run;
                        bestOverrun = at - jobText.Length;
                    }
                }
                // The text between the size lines is copied once, in order.
                var unchunkedText = new System.Text.StringBuilder(jobText.Length);
                int kept = 0;
                // With no accepted run the list is empty and the text is kept whole. In the
                // example above, only "hello" is kept.
                foreach (Match line in sizeLines)
                {
                    unchunkedText.Append(jobText, kept, line.Index - kept);
                    kept = line.Index + line.Length;
                }
                unchunkedText.Append(jobText, kept, jobText.Length - kept);

                data = encoding.GetBytes(unchunkedText.ToString());
                log.Debug("Replaced chunk size successfully");
            }
            catch (Exception ex)
            {
                // After a failure here, data stays null.
                log.Error(string.Format("Error in removing chunk size'{0}'", ex.Message));
            }

            try
            {
                int jpegHeaderIndex = Common.Common.SearchBytePattern(jpegHeaderMarker, data, 0);
                // Bytes before the first jpeg marker are dropped only for the job extension, and
                // only when the marker isn't already at index 0.
                if (jpegHeaderIndex > 0 && fileExtension == jobExtension)
                {
                    data = data.Skip(jpegHeaderIndex).ToArray();
                }
            }
            catch (Exception ex)
            {
                log.Warning(string.Format("Error in removing chunk'{0}'", ex.Message));
            }
            return data;
        }
        public static void SaveBuffer(byte[] printJobData)
        {
            try
            {
                // If CombineByteArrays throws, the assignment is skipped and the buffer keeps its
                // earlier contents.
                _printJobData = Common.Common.CombineByteArrays(_printJobData, printJobData);
            }
            catch { }
        }

        public static void UpdateTimeAtComplete()
        {
            // UpdatePrinterUpTime must run first; with no baseline set, these times hold raw
            // system uptime.
            _timeAtCompleted = GetCurrentUpTime() - _printerUpTime;
        }

        public static void UpdateTimeAtCreation()
        {
            _timeAtCreation = GetCurrentUpTime() - _printerUpTime;
            // The processing time starts equal to the creation time. UpdateTimeAtProcessing copies
            // the creation value again rather than taking a new reading.
            _timeAtProcessing = _timeAtCreation;
        }

        public static void UpdateTimeAtProcessing()
        {
            _timeAtProcessing = _timeAtCreation;
        }

        public static void UpdatePrinterUpTime()
        {
            _printerUpTime = GetCurrentUpTime();
        }

        public static int GetCurrentUpTime()
        {
            try
            {
                // Reads the Windows System Up Time counter in seconds. The TimeSpan round trip
                // leaves the value unchanged, and the int cast drops fractions.
                using (PerformanceCounter upTimeCounter = new PerformanceCounter("System", "System Up Time"))
                {
                    upTimeCounter.NextValue();   //Call this an extra time before reading its value
                    return (int)TimeSpan.FromSeconds(upTimeCounter.NextValue()).TotalSeconds;
                }
            }
            catch
            {
                return 1; //never return 0
            }
        }

        /// <summary>
        /// A static reset of the job buffer and the pattern flag, not an IDisposable
        /// implementation. WriteToFile calls it after each successful save.
        /// </summary>
        public static void Dispose()
        {
            _printJobData = new byte[0];
            firstPatternFound = false;
        }

        

        /// <summary>
        /// Reset by Dispose together with the job buffer.
        /// </summary>
        public static bool firstPatternFound = false;
    }
}
