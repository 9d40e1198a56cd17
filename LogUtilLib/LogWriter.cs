/*
 * Appends text to files in the system temp folder and renames a file aside once it reaches the
 * size limit from Settings. One shared instance remembers whether it created the current file and
 * that file's last length, guarded by a process-wide lock and a named mutex derived from the path
 * so threads and processes take turns. File errors are swallowed rather than passed to the caller.
 */
using System;
using System.IO;
using System.Threading;

namespace LogUtilLib
{
    public class LogWriter
    {
        #region SINGLETON        

        /// <summary>
        /// Static, so every Write in the process queues here before taking the cross-process mutex;
        /// it also guards the two state properties below.
        /// </summary>
        private static readonly object _initLock = new object();

        private static LogWriter _instance;

        /// <summary>
        /// Set only after this instance itself creates the file; if the file already existed it
        /// stays false and File.Exists is checked on every write.
        /// </summary>
        private bool IsFileExists { get; set; }

        /// <summary>
        /// Whole file length in bytes after the last successful append; a failed append leaves the
        /// previous value in place.
        /// </summary>
        private long CurrentFileSize { get; set; }

        public static LogWriter Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LogWriter();
                return _instance;
            }
        }

        private LogWriter()
        {
            IsFileExists = false;
            CurrentFileSize = 0;
        }
        #endregion

        public void Write(string message, string FileName)
        {
            if (string.IsNullOrEmpty(message))
                return;

            if (string.IsNullOrEmpty(FileName))
                return;

            // FileName may include subfolders under the temp folder, which is why the directory is
            // created below when missing.
            string FullyQualifiedFileName = Path.Combine(Path.GetTempPath(), FileName);


            lock (_initLock)
            {
                // Windows treats a backslash in a mutex name as a namespace separator, so
                // backslashes are stripped; every process writing the same path derives the same
                // name.
                string _mutexName = FullyQualifiedFileName.Replace("\\", "");

                using Mutex _mutex = new Mutex(false, _mutexName);

                try
                {
                    // Blocks with no timeout until no other thread or process holds the mutex.
                    _mutex.WaitOne();

                    //Check file here...

                    if (!IsFileExists)
                    {
                        try
                        {
                            if (!File.Exists(FullyQualifiedFileName))
                            {
                                if (!Directory.Exists(Path.GetDirectoryName(FullyQualifiedFileName)))
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(FullyQualifiedFileName));
                                    }
                                    catch
                                    {
                                        //Logger done not log here...
                                    }
                                }

                                try
                                {
                                    Stream Streamout = null;
                                    // CreateNew throws if another writer created the file first;
                                    // that error is ignored, IsFileExists stays false, and the
                                    // Append open below reuses or creates the file anyway.
                                    using (Streamout = new FileStream(FullyQualifiedFileName, FileMode.CreateNew))
                                    {
                                        Streamout.Close();
                                        Streamout.Dispose();
                                    }
                                    IsFileExists = true;
                                }
                                catch
                                {

                                }
                            }
                        }
                        catch
                        {
                            //Even the exption is thrown ignore this as It will try to create a new log file just 
                            //after exception.
                        }
                    }

                    try
                    {
                        using (FileStream LogFileStream = new FileStream(FullyQualifiedFileName, FileMode.Append, FileAccess.Write))
                        {
                            using (var sw = new StreamWriter(LogFileStream))
                            {
                                sw.Write(message);
                                // Flushed so that Length, read while the stream is still open,
                                // includes this message.
                                sw.Flush();
                                CurrentFileSize = LogFileStream.Length;
                            }
                            LogFileStream.Close();
                            LogFileStream.Dispose();
                        }


                    }
                    catch
                    {

                    }

                    //Check the size here...
                    if (CurrentFileSize >= Settings.Instance.FileSize)
                    {
                        // Example: "log.txt" becomes "log_20240305_140709045.txt"; a name without an
                        // extension gets the timestamp at its end.
                        string NewFileName = Path.Combine(Path.GetDirectoryName(FullyQualifiedFileName), Path.GetFileNameWithoutExtension(FullyQualifiedFileName) + "_"
                          + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + Path.GetExtension(FullyQualifiedFileName));

                        // The limit is compared against the raw byte length, so
                        // Settings.Instance.FileSize is taken as a byte count here.
                        try
                        {
                            FileInfo file = new FileInfo(FullyQualifiedFileName);
                            file.MoveTo(NewFileName);

                            //Once file name is modified create new file.
                            IsFileExists = false;
                            CurrentFileSize = 0;
                        }
                        catch
                        {
                            //either file in use by other process or other exception, leave it without proerpry,
                            //next time single will restablished that scenario
                        }

                    }

                    // Both the normal path and any exception from waiting or writing return
                    // quietly; the finally releases the mutex in either case.
                    return;
                }
                catch
                {
                    return;
                }
                finally
                {
                    // Released before the using declaration disposes the mutex, freeing this path
                    // for the next thread or process.
                    _mutex.ReleaseMutex();
                }
            }


        }


    }
}
