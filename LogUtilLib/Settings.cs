/*
 * Reads logging options once per process from an XML settings file and exposes them as read-only
 * flags that LogManager and LogWriter consult on every call. The first access to Instance builds
 * the object under a lock: Initialize resets every option to its default, then LoadLOGSettings
 * fills them from two sections of the root element, one for the main log and one for the recorder
 * log. Each section's details are read only when its own IsEnabled element holds "true". The four
 * level getters combine the per-level flag with the "All" flag and the main enabled flag, so
 * callers never need to check IsEnabled separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace LogUtilLib
{
    /// <summary>
    /// Loaded once from the XML file. When the file is missing or can't be parsed every flag stays
    /// false, so nothing is logged.
    /// </summary>
    public class Settings
    {
        #region SINGLETON
        private static readonly object _initLock = new object();
        private static Settings _instance;

        /// <summary>
        /// Every read takes the lock, even after the instance exists; the constructor takes the
        /// same lock again, which Monitor allows on the same thread, so the nested lock does not
        /// deadlock.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                lock (_initLock)
                {
                    if (_instance == null)
                        _instance = new Settings();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Initialize must run before LoadLOGSettings, because the loaders only switch options on
        /// or overwrite them, and rely on the defaults for everything the file leaves out.
        /// </summary>
        private Settings()
        {
            lock (_initLock)
            {
                Initialize();
                LoadLOGSettings();
            }
        }
        #endregion

        private bool _iserrorlevelenabled;
        private bool _iswarninglevelenabled;
        private bool _isinformationlevelenabled;
        private bool _isdebuglevelenabled;

        /// <summary>
        /// Returns true once the document has loaded, whatever the sections held, and false when
        /// the file can't be read; the constructor ignores the result either way.
        /// </summary>
        private bool LoadLOGSettings()
        {
            // Resolved against the process's current working directory, which need not be the
            // folder the assembly was loaded from.
            string SettingsFileName = GetSettingsFilePath();

            if (SettingsFileName != string.Empty)
            {
                XmlDocument doc = new XmlDocument();
                // Stops DTDs and external entities in the settings file from being resolved.
                doc.XmlResolver = null;

                try
                {
                    // A missing file, a locked file or malformed XML all throw here and are
                    // absorbed by the catch below, leaving every option at its default and so
                    // disabling all logging.
                    doc.Load(SettingsFileName);
                }
                catch
                {
                    //Do not handle any exception, as Logger can not help for this scenario.
                    doc = null;
                }

                if (doc == null)
                    return false;

                //Take root node...
                XmlElement Rootelement = doc.DocumentElement;

                //Check wheather Log is enabled...
                IsEnabled = IsLogEnabled(Rootelement);

               // The recorder section is read whether or not the main log is enabled.
               IsRecorderEnabled = IsRecorderLogEnabled(Rootelement);

                // IsValidLog becomes true whenever the main log is enabled, even if the detail
                // sections below are absent and their loaders return false.
                if (IsEnabled)
                {
                    //Load Log file details
                    LoadLogFileDetails(Rootelement);

                    //Load level details
                    LoadLevelDetails(Rootelement);

                    //Load log file including details
                    LoadLogFileIncludingDetails(Rootelement);

                    //Everything is okay, is valid to log
                    IsValidLog = true;
                }

                // Runs independently of the main log, so a file that enables only the recorder
                // section still fills RecoderFileName and the recorder levels.
                if(IsRecorderEnabled)
                {
                    LoadRecorderLogFileDetails(Rootelement);
                    LoadRecorderLogLevel(Rootelement);
                }

                return true;
            }

            return false;
        }

        private bool IsLogEnabled(XmlElement rootLogelement)
        {
            if (rootLogelement == null)
                return false;

            // A root without this section disables the main log; the loaders called later index
            // this section directly and depend on this check having found it.
            if (rootLogelement["POTGSVC"] == null)
                return false;

            //Is Enabled...
            var IsEnabledElement = rootLogelement["POTGSVC"]["IsEnabled"];

            // Only the text "true" in any letter case, with surrounding spaces allowed, enables
            // it; "yes" or "1" leaves it false.
            if (IsEnabledElement != null)
            {
                //IsEnabledFlag Tag Has Value..
                if (IsEnabledElement.InnerText.Trim().ToLower().Equals("true"))
                    return true;
            }

            return false;
        }

        private bool LoadLogFileDetails(XmlElement rootLogelement)
        {
            if (rootLogelement == null)
                return false;

            if (rootLogelement["POTGSVC"]["LogFileDetails"] == null)
                return false;

            //FileName
            var filenNameElemet = rootLogelement["POTGSVC"]["LogFileDetails"]["FileName"];
            // When the FileName element is absent, FileName stays empty and LogWriter.Write
            // returns at once, so main log messages are dropped silently.
            if (filenNameElemet != null)
            {
                FileName = filenNameElemet.InnerText.Trim();

                // An empty name falls back to the default, which has no extension and so gets none
                // added.
                if (FileName == string.Empty)
                    FileName = Constants.DEFUALT_LOG_FILE_NAME;

                //backslash and forware slash removal form begining
                FileName = FileName.TrimStart('\\');
                FileName = FileName.TrimStart('/');

                //backslash and forware slash removal form end
                FileName = FileName.TrimEnd('\\');
                FileName = FileName.TrimEnd('/');

                FileName = FileName.Trim();

                // A name with no dot or a leading dot is kept unchanged, with no ".log" added.
                if (FileName.LastIndexOf('.') > 0)
                {
                    // Example: "Trace.TXT" gives the extension "txt", so the name is kept as is;
                    // "app.v2.bak" gives "bak" and gets ".log" appended.
                    string Extension = FileName.Substring(FileName.LastIndexOf('.') + 1).Trim().ToLower();

                    // Any other extension gets ".log" appended, e.g. "app.dat" becomes
                    // "app.dat.log".
                    if (Extension != "txt" && Extension != "log" && Extension != "xml")
                        FileName = FileName + ".log";
                }
            }

            //Size
            var fileSizeElemet = rootLogelement["POTGSVC"]["LogFileDetails"]["FilesizeInMB"];
            // When FilesizeInMB is absent the default set by Initialize stays in force.
            if (fileSizeElemet != null)
            {
                string value = fileSizeElemet.InnerText.Trim().ToLower();

                if (value != string.Empty)
                {
                    // Text that is not a number, values out of range and values of 2 or less are
                    // ignored and the default of 10 stays.
                    int Size;
                    if (int.TryParse(value, out Size) && Size > Constants.MINIMUM_LOG_FILE_SIZE)
                        FileSizeInMB = Size;
                }
            }

            return true;
        }

        private bool LoadLevelDetails(XmlElement rootLogelement)
        {
            if (rootLogelement == null)
                return false;

            // Without a LevelList every level flag stays false, so only InAnyLevel can write to
            // the main log.
            var levelListElement = rootLogelement["POTGSVC"]["LevelList"];

            if (levelListElement == null)
                return false;

            // Only each child's text is compared, not its element name, and the comparison ignores
            // case and surrounding spaces; text that matches no Common.Level value is skipped.
            foreach (XmlNode LevelTag in levelListElement.ChildNodes)
            {
                if (LevelTag != null)
                {
                    string LevelToLogTag = LevelTag.InnerText.Trim().ToLower();

                    // The checks are separate ifs, not else-ifs; each tag matches at most one
                    // level name anyway.
                    if (LevelToLogTag == Common.Level.ALL.ToLower())
                    {
                        // With this set, all four level getters return true while IsEnabled holds,
                        // whatever else the list contains.
                        IsAllLevelEnabled = true;
                        // A level listed twice is added to LevelList twice, while its flag is
                        // simply set true again.
                        LevelList.Add(Common.Level.ALL);
                    }

                    if (LevelToLogTag == Common.Level.DEBUG.ToLower())
                    {
                        IsDebugLevelEnabled = true;
                        LevelList.Add(Common.Level.DEBUG);
                    }

                    if (LevelToLogTag == Common.Level.ERROR.ToLower())
                    {
                        IsErrorLevelEnabled = true;
                        LevelList.Add(Common.Level.ERROR);
                    }

                    if (LevelToLogTag == Common.Level.INFORMATION.ToLower())
                    {
                        IsInformationLevelEnabled = true;
                        LevelList.Add(Common.Level.INFORMATION);
                    }

                    if (LevelToLogTag == Common.Level.WARNING.ToLower())
                    {
                        IsWarningLevelEnabled = true;
                        LevelList.Add(Common.Level.WARNING);
                    }
                }
            }

            return true;
        }

        private bool LoadLogFileIncludingDetails(XmlElement rootLogelement)
        {
            if (rootLogelement == null)
                return false;

            // Without this section every prefix part stays off, so LogManager writes only the
            // level marker and the message, e.g. " {ERROR} text".
            var IncludeDetails = rootLogelement["POTGSVC"]["IncludeDetails"];

            if (IncludeDetails == null)
                return false;

            var DateChecker = IncludeDetails["Date"];

            if (DateChecker != null)
            {
                //Date Tag Has Value..
                if (DateChecker.InnerText.Trim().ToLower().Equals("true"))
                    IsIncludeDate = true;
            }

            // Turning this on has an effect only because LogManager fills the application name
            // from the calling method's module when logging is enabled.
            var ApplicationNameChecker = IncludeDetails["ApplicationName"];

            if (ApplicationNameChecker != null)
            {
                //ApplicationName Tag Has Value..
                if (ApplicationNameChecker.InnerText.Trim().ToLower().Equals("true"))
                    IsIncludeApplicationName = true;
            }

            var NamespaceChecker = IncludeDetails["Namespace"];

            if (NamespaceChecker != null)
            {
                //Namespace Tag Has Value..
                if (NamespaceChecker.InnerText.Trim().ToLower().Equals("true"))
                    IsIncludeNamespace = true;
            }

            var ClassNameChecker = IncludeDetails["ClassName"];

            if (ClassNameChecker != null)
            {
                //ClassName Tag Has Value..
                if (ClassNameChecker.InnerText.Trim().ToLower().Equals("true"))
                    IsIncludeClassName = true;
            }

            var FunctionNameChecker = IncludeDetails["FunctionName"];

            if (FunctionNameChecker != null)
            {
                //FunctionName Tag Has Value..
                if (FunctionNameChecker.InnerText.Trim().ToLower().Equals("true"))
                    IsIncludeFunctionName = true;
            }

            return true;
        }

        private string GetSettingsFilePath()
        {
            return Path.Combine(Environment.CurrentDirectory, Constants.SETTINGS_FILE_NAME);
        }

        private bool IsRecorderLogEnabled(XmlElement rootLogelement)
        {
            if (rootLogelement == null)
                return false;

            // Same rules as IsLogEnabled, read from the recorder section instead of the main one.
            if (rootLogelement["CJRecorderLog"] == null)
                return false;

            //Is Enabled...
            var IsEnabledElement = rootLogelement["CJRecorderLog"]["IsEnabled"];

            if (IsEnabledElement != null)
            {
                //IsEnabledFlag Tag Has Value..
                if (IsEnabledElement.InnerText.Trim().ToLower().Equals("true"))
                    return true;
            }

            return false;
        }

        private bool LoadRecorderLogFileDetails(XmlElement rootLogelement)
        {
            if (rootLogelement == null)
                return false;

            //FileName
            var filenNameElemet = rootLogelement["CJRecorderLog"]["RecorderFileName"];

            // When RecorderFileName is absent the method returns false and RecoderFileName stays
            // empty, so WriteRecorderlog writes nothing.
            if (filenNameElemet != null)
            {
                RecoderFileName = filenNameElemet.InnerText.Trim();

                if (RecoderFileName == string.Empty)
                    RecoderFileName = Constants.DEFUALT_LOG_FILE_NAME;

                //backslash and forware slash removal form begining
                RecoderFileName = RecoderFileName.TrimStart('\\');
                RecoderFileName = RecoderFileName.TrimStart('/');

                //backslash and forware slash removal form end
                RecoderFileName = RecoderFileName.TrimEnd('\\');
                RecoderFileName = RecoderFileName.TrimEnd('/');

                RecoderFileName = RecoderFileName.Trim();

                // Example: "rec.dat" gives the extension "dat", becomes "rec.dat.log" here and
                // then "\rec.dat.log" below.
                if (RecoderFileName.LastIndexOf('.') > 0)
                {
                    string Extension = RecoderFileName.Substring(RecoderFileName.LastIndexOf('.') + 1).Trim().ToLower();

                    if (Extension != "txt" && Extension != "log" && Extension != "xml")
                        RecoderFileName = RecoderFileName + ".log";
                }

                // The leading backslash makes the name rooted when it is later combined with the
                // temp path.
                RecoderFileName = "\\" + RecoderFileName;

                return true;
            }

            return false;
        }

        private bool LoadRecorderLogLevel(XmlElement rootLogelement)
        {
            if (rootLogelement == null)
                return false;

            // Unlike the main level list, this one has no All or Warning handling, so such entries
            // enable nothing here and IsRecorderLogLevelEnabled returns false for them.
            var levelListElement = rootLogelement["CJRecorderLog"]["LogLevel"];

            if (levelListElement == null)
                return false;

            foreach (XmlNode LevelTag in levelListElement.ChildNodes)
            {
                if (LevelTag != null)
                {
                    string LevelToLogTag = LevelTag.InnerText.Trim().ToLower();

                    if (LevelToLogTag == Common.Level.DEBUG.ToLower())
                    {
                        IsRecorderDebugLevelEnabled = true;

                    }

                    if (LevelToLogTag == Common.Level.ERROR.ToLower())
                    {
                        IsRecorderErrorLevelEnabled = true;

                    }

                    if (LevelToLogTag == Common.Level.INFORMATION.ToLower())
                    {
                        IsRecorderInfoLevelEnabled = true;

                    }
                  
                }
            }

            return true;
        }


        #region PROPERTIES

        public bool IsEnabled { get; private set; }
        public bool IsRecorderEnabled { get; private set; }
        public string FileName { get; private set; }
        public string RecoderFileName { get; private set; }
        public int FileSizeInMB { get; private set; }
        /// <summary>
        /// Compared by LogWriter against the file length after each write to decide when to rename
        /// the file.
        /// </summary>
        public long FileSize
        {
            get
            {
                // Megabytes to bytes; e.g. 10 gives 10485760 bytes.
                return Convert.ToInt64(FileSizeInMB) * 1024 * 1024;
            }
        }

        /// <summary>
        /// Holds the configured main log level names in file order, duplicates included.
        /// </summary>
        private List<string> LevelList { get; set; }

        /// <summary>
        /// The setter writes the backing field with no check, while the getter also requires
        /// IsEnabled, so a level can be stored as on and still read as off.
        /// </summary>
        public bool IsErrorLevelEnabled
        {
            get
            {
                // All four level getters return false while logging is disabled, whatever the
                // level list held.
                if (!IsEnabled)
                    return false;

                return (IsAllLevelEnabled || _iserrorlevelenabled);
            }
            set
            {
                _iserrorlevelenabled = value;
            }
        }

        public bool IsWarningLevelEnabled
        {
            get
            {
                if (!IsEnabled)
                    return false;

                return (IsAllLevelEnabled || _iswarninglevelenabled);
            }
            set
            {
                _iswarninglevelenabled = value;
            }
        }

        public bool IsInformationLevelEnabled
        {
            get
            {
                if (!IsEnabled)
                    return false;

                return (IsAllLevelEnabled || _isinformationlevelenabled);
            }
            set
            {
                _isinformationlevelenabled = value;
            }
        }

        public bool IsDebugLevelEnabled
        {
            get
            {
                if (!IsEnabled)
                    return false;

                return (IsAllLevelEnabled || _isdebuglevelenabled);
            }
            set
            {
                _isdebuglevelenabled = value;
            }
        }

        /// <summary>
        /// Set only by an "All" entry in the main level list; the recorder level flags never
        /// consult it.
        /// </summary>
        private bool IsAllLevelEnabled { get; set; }

        public bool IsIncludeDate { get; private set; }
        public bool IsIncludeApplicationName { get; private set; }
        public bool IsIncludeNamespace { get; private set; }
        public bool IsIncludeClassName { get; private set; }
        public bool IsIncludeFunctionName { get; private set; }

        public bool IsRecorderDebugLevelEnabled { get; private set; }
        public bool IsRecorderErrorLevelEnabled { get; private set; }
        public bool IsRecorderInfoLevelEnabled { get; private set; }

        /// <summary>
        /// True only when the main log section was enabled at load time; a disabled or unreadable
        /// file leaves it false.
        /// </summary>
        public bool IsValidLog { get; private set; }

        #endregion

        /// <summary>
        /// Every option is reset here, so whatever the file leaves out keeps exactly these values
        /// for the life of the process.
        /// </summary>
        private void Initialize()
        {
            IsEnabled = false;
            IsRecorderEnabled = false;
            IsValidLog = false;
            LevelList = new List<string>();

            FileName = string.Empty;
            RecoderFileName = string.Empty;
            // Applies when FilesizeInMB is absent, empty, not a number or 2 or less.
            FileSizeInMB = 10;

            IsAllLevelEnabled = false;           

            // Uses the public setters, so these write the backing fields directly without checking
            // IsEnabled.
            IsDebugLevelEnabled = false;
            IsErrorLevelEnabled = false;
            IsInformationLevelEnabled = false;
            IsWarningLevelEnabled = false;

            IsIncludeApplicationName = false;
            IsIncludeClassName = false;
            IsIncludeDate = false;
            IsIncludeFunctionName = false;
            IsIncludeNamespace = false;

            IsRecorderDebugLevelEnabled = false;
            IsRecorderErrorLevelEnabled = false;
            IsRecorderInfoLevelEnabled = false;
        }
    }
}
