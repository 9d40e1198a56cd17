using System;
using System.Collections.Generic;
using System.IO;
using LogUtilLib;

namespace UtilsLib
{
    /// <summary>
    /// Class providing utilities to handle path and folders.
    /// </summary>
    public class Path
    {
        /// <summary>
        /// This lock serialises file access only among callers in this process, not across
        /// processes.
        /// </summary>
        private static readonly object FileAccessLock = new object();
        private const string VdfFolder = "\\ConnectJet\\Client";
        private const string ConnectJetPath = "\\ConnectJet";
        /// <summary>
        /// This is only the name string. The lock above does not use it.
        /// </summary>
        public static string CriticalSectionName { get { return "CJNDF_FILE_ACCESS"; } }

        /// <summary>
        /// Get Path of VDF folder.
        /// </summary>
        /// <param name="path">Complete vdf path.</param>
        public static void GetVdfFolder(ref string path)
        {
            // Example result: "C:\Program Files\NorleZa\POTGSVC\ConnectJet\Client".
            path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "NorleZa\\POTGSVC");
            path += VdfFolder;
        }

        /// <summary>
        /// Get Path of ConnectJet folder.
        /// </summary>
        /// <param name="path">Complete ConnectJet path.</param>
        public static void GetConnectJetFolder(ref string path)
        {
            path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "NorleZa\\POTGSVC");
            path += ConnectJetPath;
        }

        /// <summary>
        /// Temporary folder path getter.
        /// </summary>
        /// <param name="path">Output param. Temporary folder path.</param>
        public static void GetTempPath(ref string path)
        {
            // This expands %temp% itself. The result has no trailing separator, unlike
            // System.IO.Path.GetTempPath.
            path = Environment.ExpandEnvironmentVariables("%temp%");
        }



        /// <summary>
        /// Create complete directory tree.
        /// </summary>
        /// <param name="path">Path upto which to generate the directory tree.</param>
        /// <returns>Status of operation</returns>
        public static bool CreateDirectoryTree(string path, bool ignoreifexists = true)
        {
            bool isSuccess = false;

            // This records whether the folder already existed before any attempt to create it.
            bool exists = Directory.Exists(path);

            try
            {
                if (!exists)
                {
                    Directory.CreateDirectory(path);
                }

                // Created now, or already there and ignoreifexists set. A failed creation stays false.
                isSuccess = !exists || ignoreifexists;
            }
            catch
            {
            }

            return isSuccess;
        }

        /// <summary>
        /// Create directory tree upto the base folder.
        /// </summary>
        /// <param name="path">Complete file path upto which to create the directory tree.</param>
        /// <param name="ignoreifexists">Ignore is directory path already exists - return status for the same.</param>
        /// <returns>Success - Created; Failure - Not created or already exists(depends on ignoreifexists flag).</returns>
        public static bool CreateBaseDirectoryTree(string path, bool ignoreifexists = true)
        {
            bool isSuccess = false;

            string normalizedPath = "";

            if (path.Length > 0)
            {
                UtilsLib.Path.Normalize(path, ref normalizedPath);

                // The last separator is cut off to drop the file name. "C:/jobs/a.prn" becomes
                // "C:\jobs\a.prn", and the folder passed on is "C:\jobs". A path with no separator
                // returns false.
                int index = normalizedPath.LastIndexOf(@"\");
                if (-1 != index)
                {
                    normalizedPath = normalizedPath.Substring(0, index);
                    isSuccess = UtilsLib.Path.CreateDirectoryTree(normalizedPath, ignoreifexists);
                }
            }

            return isSuccess;
        }

        public static void Normalize(string sourcePath, ref string destPath)
        {
            destPath = sourcePath;

            // Reverse path normalization.
            destPath = destPath.Replace("/", "\\");
        }

        /// <summary>
        /// Enumerate list of files in the given folder.
        /// </summary>
        /// <param name="path">Path from where to enumerate the files.</param>
        /// <param name="files">Output param. List of file paths.</param>
        /// <returns>Success/ Failure.</returns>
        public static bool EnumFiles(string path, ref List<string> files)
        {
            bool isSuccess = true;

            try
            {
                string[] fileArray = Directory.GetFiles(path, "*.*");

                foreach (var filePath in fileArray)
                {
                    files.Add(filePath);
                }
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Enumerate list of files in the given folder.
        /// </summary>
        /// <param name="path">Path from where to enumerate the files.</param>
        /// <param name="searchPattern">Search pattern to filter files.</param>
        /// <param name="files">Output param. List of file paths.</param>
        /// <returns>Success/ Failure.</returns>
        public static bool EnumFilesWithPattern(string path, string searchPattern, ref List<string> files)
        {
            bool isSuccess = true;

            try
            {
                string[] fileArray = Directory.GetFiles(path, searchPattern);

                foreach (var filePath in fileArray)
                {
                    files.Add(filePath);
                }
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// List the (sub)folders at the given level.
        /// </summary>
        /// <param name="directoryPath">Path from where to enumerate the folders.</param>
        /// <param name="folders">Output param. List of folder paths.</param>
        /// <returns>Success.</returns>
        public static bool EnumFolders(string directoryPath, ref List<string> folders)
        {
            bool isSuccess = true;

            string[] subFolderArray = Directory.GetDirectories(directoryPath, "*", SearchOption.TopDirectoryOnly);

            foreach (var subFolderName in subFolderArray)
            {
                folders.Add(subFolderName);
            }

            return isSuccess;
        }

        /// <summary>
        /// Removes the xml file extension from the path.
        /// </summary>
        /// <param name="path">Path ending with the xml file extension.</param>
        /// <returns>Path without the extension, or empty if it has none.</returns>
        public static string FormatPath(string path)
        {
            if (path.Length > 0)
            {
                // Example: "C:\cfg\dev.xml" gives "C:\cfg\dev". A path without ".xml", or one that
                // starts with it (index 0), gives an empty string. An empty input is returned
                // unchanged.
                int index = path.LastIndexOf(".xml");
                if (index > 0)
                {
                    path = path.Substring(0, index);
                }
                else
                {
                    return string.Empty;
                }
            }

            return path;
        }

        /// <summary>
        /// Delete File at the given path.
        /// </summary>
        /// <param name="filePath">FqFileName.</param>
        /// <returns>true/false based on status</returns>
        public static bool DeleteFile(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                // Deletes go under the same lock as reads, so a file is not removed mid-read by
                // another thread of this process.
                lock (FileAccessLock)
                {
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        // Returns true also when the file did not exist. Only an exception gives
                        // false.
                        return true;
                    }
                    catch
                    {
                        
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Create folder at the given path.
        /// </summary>
        /// <param name="path">Parent directory.</param>
        /// <returns>true/false based on status</returns>
        public static bool CreateDirectory(string path, bool isFilePath = true)
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());
            if (!string.IsNullOrEmpty(path))
            {
                lock (FileAccessLock)
                {
                    try
                    {
                        //Get Current file path for file creation operations
                        if (isFilePath)
                        {
                            // With isFilePath the last segment is treated as a file name and
                            // dropped. A bare name such as "a.txt" gives an empty folder and
                            // returns false.
                            path = System.IO.Path.GetDirectoryName(path);
                        }

                        if (!string.IsNullOrEmpty(path))
                        {
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            else
                            {
                                logger.Information("Already exists. PATH : " + path);
                            }

                            // Returns true whether the folder was created now or already existed.
                            return true;
                        }
                        else
                        {
                            logger.Error("Empty directory path. PATH : " + path);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Directory creation failed. " + ex.Message);
                    }
                }
            }
            else
            {
                logger.Error("Empty file/folder path.");
            }

            return false;
        }

        /// <summary>
        /// Read file at the given path.
        /// </summary>
        /// <param name="filePath">FqFileName.</param>
        /// <returns>content in the file; null when reading an existing file fails</returns>
        public static string GetFileContent(string filePath)
        {

            if (!string.IsNullOrEmpty(filePath))
            {
                lock (FileAccessLock)
                {
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            return File.ReadAllText(filePath);
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            return string.Empty;
        }

        public static byte[] GetFileContentAsBytes(string filePath)
        {

            if (!string.IsNullOrEmpty(filePath))
            {
                lock (FileAccessLock)
                {
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            return File.ReadAllBytes(filePath);
                        }
                    }
                    catch
                    {

                    }
                }
            }

            return null;
        }

        public static FileStream GetFileContentAsStream(string filePath)
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());
            if (!string.IsNullOrEmpty(filePath))
            {
                try
                {
                    lock (FileAccessLock)
                    {
                        try
                        {
                            if (File.Exists(filePath))
                            {
                                // The lock covers only opening. The caller owns the returned
                                // stream and must dispose it, and reads through it are not
                                // serialised.
                                return File.OpenRead(filePath);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(string.Format("Failed to read file - {0} with exception - {1}", filePath, ex.Message));
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(string.Format("Access violation, multiple access to same file - {0} , exception -  {1} ", filePath, ex.Message));
                }
            }

            // This is also reached when the file is missing or opening failed, not just for an
            // empty path.
            logger.Error("Failed to read data, filepath null");

            return null;
        }

        public static bool MoveFolderContent(string source, string destination)
        {
            var logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(destination))
            {
                // CreateDirectory takes this same lock again. That works because C# locks are
                // re-entrant on the same thread.
                lock (FileAccessLock)
                {
                    //Create destination if not exists
                    if (!CreateDirectory(destination, false))
                    {
                        logger.Error("Invalid Destination path.");
                        return false;
                    }

                    try
                    {
                        // The source is deleted only after the whole copy succeeds. A failed copy
                        // leaves both the source and a partial destination.
                        if (DirectoryCopy(source, destination, true))
                        {
                            return DeleteFolder(source);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Directory creation failed. " + ex.Message);
                    }
                }
            }
            else
            {
                logger.Error("Empty folder path.");
            }

            return false;
        }

        private static bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(sourceDirName);
                // Subfolders are read before the Exists check. A missing source throws here and
                // ends in the catch that returns false.
                DirectoryInfo[] dirs = dir.GetDirectories();

                // If the source directory does not exist, report failure.
                if (!dir.Exists)
                {
                    return false;
                }

                // If the destination directory does not exist, create it.
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                }


                // Get the file contents of the directory to copy.
                FileInfo[] files = dir.GetFiles();

                foreach (FileInfo file in files)
                {
                    // Create the path to the new copy of the file.
                    string temppath = System.IO.Path.Combine(destDirName, file.Name);

                    // Copy the file.
                    file.CopyTo(temppath, false);
                }

                // If copySubDirs is true, copy the subdirectories.
                if (copySubDirs)
                {
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        // Create the subdirectory.
                        string temppath = System.IO.Path.Combine(destDirName, subdir.Name);

                        // Copy the subdirectories; a failed subfolder fails the whole copy.
                        if (!DirectoryCopy(subdir.FullName, temppath, copySubDirs))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch
            {
                    
            }
            return false;

        }

        /// <summary>
        /// Empties a folder bottom-up. DirectoryInfo.Delete without recursion needs the folder to
        /// be empty, so files and children are removed first.
        /// </summary>
        private static bool CleanFolder(string folderName)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(folderName);

                foreach (FileInfo file in dirInfo.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo subDirInfo in dirInfo.GetDirectories())
                {
                    CleanFolder(subDirInfo.FullName);
                    subDirInfo.Delete();
                }
                return true;
            }
            catch
            {
                    
            }
            return false;

        }

        private static bool DeleteFolder(string folderName)
        {
            try
            {
                // The folder itself is removed only after CleanFolder has emptied it.
                if (CleanFolder(folderName))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(folderName);
                    dirInfo.Delete();
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
