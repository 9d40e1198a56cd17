using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UtilsLib
{
    /// <summary>
    /// Folder utilities interface
    /// </summary>
	public interface IFolderUtils
    {
        /// <summary>
        /// Writes the resolved folder into the caller's variable through ref rather than returning
        /// it.
        /// </summary>
        void GetVdfFolder(ref string path);
        void GetConnectJetFolder(ref string path);
        void GetTempPath(ref string path);
        bool CreateDirectoryTree(string path, bool ignoreifexists = true);
        /// <summary>
        /// Creates directory tree from a predefined based folder
        /// </summary>
        /// <param name="path">Directory tree to create</param>
        /// <param name="ignoreifexists">true to ignore if already existed</param>
        /// <returns>True if success</returns>
        bool CreateBaseDirectoryTree(string path, bool ignoreifexists = true);
        void Normalize(string sourcePath, ref string destPath);
        /// <summary>
        /// Fills the caller's list through ref, so a different list instance may come back; the
        /// bool reports success.
        /// </summary>
        bool EnumFiles(string path, ref List<string> files);
        bool EnumFilesWithPattern(string path, string searchPattern, ref List<string> files);
        bool EnumFolders(string directoryPath, ref List<string> folders);
        /// <summary>
        /// Returns the formatted path instead of writing through ref, unlike Normalize.
        /// </summary>
        string FormatPath(string path);
        bool DeleteFile(string filePath);
        /// <summary>
        /// With isFilePath true, the path is taken as a file path rather than a folder.
        /// </summary>
        bool CreateDirectory(string path, bool isFilePath = true);
        string GetFileContent(string filePath);
        byte[] GetFileContentAsBytes(string filePath);
        /// <summary>
        /// The returned FileStream is open, and the caller owns and must dispose it.
        /// </summary>
        FileStream GetFileContentAsStream(string filePath);
        bool MoveFolderContent(string source, string destination);
        bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs);
        bool CleanFolder(string folderName);
        bool DeleteFolder(string folderName);
    }
}
