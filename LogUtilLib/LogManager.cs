/*
 * Builds formatted log lines for one calling method and hands them to the LogWriter singleton. The
 * constructor captures module, namespace, type and method names from a MethodBase only while
 * logging is enabled. Each level method checks its Settings flag and skips empty messages before
 * WriteLogMessage assembles the date, caller prefix, level tag and message. Include flags and
 * level flags are read from Settings.Instance on each call, so every part of a line can be
 * switched off on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LogUtilLib
{
    public class LogManager : ILog
    {        
        /// <summary>
        /// Day, unpadded month, year and 12-hour time with milliseconds and an AM/PM marker, then "
        /// : ".
        /// </summary>
        public string Date
        {
            get
            {
                if (!LogSettings.IsIncludeDate)
                    return string.Empty;

                return string.Format("{0:dd-M-yyyy hh:mm:ss:fff:tt}", DateTime.Now) + " : ";
            }
        }

        private string _applicationName {get; set;}
        public string ApplicationName
        {
            get
            {
                if (!LogSettings.IsIncludeApplicationName)
                    return string.Empty;

                return _applicationName + " :: ";
            }
        }      

        private string _namespace { get; set; }
        public string Namespace
        {
            get
            {
                if (!LogSettings.IsIncludeNamespace)
                    return string.Empty;

                return _namespace + " : ";
            }
        }      

        private string _className { get; set; }
        public string ClassName
        {
            get
            {
                if (!LogSettings.IsIncludeClassName)
                    return string.Empty;

                return _className + " : ";
            }
        }      

        private string _functionName { get; set; }
        public string FunctionName
        {
            get
            {
                if (!LogSettings.IsIncludeFunctionName)
                    return string.Empty;

                return _functionName + "() ";
            }
        }      

        private Settings LogSettings { get { return Settings.Instance; } }

        public LogManager(MethodBase methodBase)
        {
            // All parts start empty, so with a null MethodBase or logging disabled the properties
            // emit only their separators.
            _applicationName = string.Empty;
            _namespace = string.Empty;
            _className = string.Empty;
            _functionName = string.Empty;

            if (methodBase != null)
            {
                if (LogSettings.IsEnabled)
                {
                    _applicationName = methodBase.ReflectedType.Module.Name.Trim();

                    // Drops the last extension, so "App.Core.dll" becomes "App.Core"; the > 0 test
                    // keeps a name with no dot or with only a leading dot unchanged.
                    if (_applicationName.LastIndexOf('.') > 0)
                        _applicationName = _applicationName.Substring(0, _applicationName.LastIndexOf('.'));

                    _namespace = methodBase.ReflectedType.Namespace;
                    _className = methodBase.ReflectedType.Name;
                    _functionName = methodBase.Name;
                }
            }            
        }

        #region REPEATED CODE - AVOID

        //Error level
        public void Error(string message)
        {
            // The level flag is checked first, then null or empty messages are dropped; every
            // level method below repeats this pattern.
            if (!LogSettings.IsErrorLevelEnabled)
                return;

            if (string.IsNullOrEmpty(message))
                return;

            WriteLogMessage(Common.Level.ERROR, message);
        }

        //Debug level
        public void Debug(string message)
        {
            if (!LogSettings.IsDebugLevelEnabled)
                return;

            if (string.IsNullOrEmpty(message))
                return;
            
            WriteLogMessage(Common.Level.DEBUG, message);
        }

        public void Debug(string message, List<string> list)
        {
            if (!LogSettings.IsDebugLevelEnabled)
                return;

            // Returns only when both the message and the list are empty; list must be non-null
            // because its Count is read even when message has text.
            if (string.IsNullOrEmpty(message) && list.Count <= 0)
                return;
            if (list.Count > 0)
            {
                // Items are joined with ", " and appended straight after message, so "Ids: " with
                // {"a", "b"} gives "Ids: a, b".
                message += list.Aggregate((a, x) => a + ", " + x);
            }
            WriteLogMessage(Common.Level.DEBUG, message);
        }

        //Warning level
        public void Warning(string message)
        {
            if (!LogSettings.IsWarningLevelEnabled)
                return;

            if (string.IsNullOrEmpty(message))
                return;

            WriteLogMessage(Common.Level.WARNING, message);
        }

        //Information level
        public void Information(string message)
        {
            if (!LogSettings.IsInformationLevelEnabled)
                return;

            if (string.IsNullOrEmpty(message))
                return;

            WriteLogMessage(Common.Level.INFORMATION, message);
        }      
        
        /// <summary>
        /// Gated only by the overall enabled flag rather than by a level flag, and tagged {ALL}.
        /// </summary>
        public void InAnyLevel(string message)
        {
            if (!LogSettings.IsEnabled)
                return;

            if (string.IsNullOrEmpty(message))
                return;

            WriteLogMessage(Common.Level.ALL, message);
        }

        private void WriteLogMessage(string level, string Message)
        {
            // "Error" becomes " {ERROR} ", spaced on both sides so it sits between the prefix and
            // the message.
            level = level.Trim().ToUpper();
            level = " {" + level + "} ";

            //[Namespace][Class]
            string NamespaceClass = ApplicationName + Namespace + ClassName + "" + FunctionName;

            // With the method name excluded, "App :: Ns : Cls : " trims to "App :: Ns : Cls :",
            // loses its trailing colon, trims again and becomes "[App :: Ns : Cls]"; when every
            // include flag is off the string is empty and no brackets are written.
            if (!string.IsNullOrEmpty(NamespaceClass))
            {
                NamespaceClass = NamespaceClass.Trim().TrimEnd(':').Trim();
                NamespaceClass = "[" + NamespaceClass + "]";
            }

            LogWriter.Instance.Write(Date + NamespaceClass + level + Message.Trim() + Environment.NewLine, Settings.Instance.FileName);
        }


        /// <summary>
        /// Writes to the separate recorder file with only the date prefix; no enabled or level flag
        /// is checked here, so callers can gate it with IsRecorderLogLevelEnabled.
        /// </summary>
        public void WriteRecorderlog(string Message)
        {
            LogWriter.Instance.Write(Date + Message.Trim() + Environment.NewLine, Settings.Instance.RecoderFileName);
        }
        #endregion

        public bool IsRecorderLogLevelEnabled(string level)
        {           
            bool FromConfig = false;

            // Matching is exact and case-sensitive against the Common.Level values; Warning, All
            // or any other string falls through and returns false.
            switch (level)
            {                
                case "Error":
                    if (Settings.Instance.IsRecorderErrorLevelEnabled)
                    {
                        FromConfig = true;
                    }
                    break;
                case "Information":
                    if (Settings.Instance.IsRecorderInfoLevelEnabled)
                    {
                        FromConfig = true;
                    }
                    break;
                case "Debug":
                    if (Settings.Instance.IsRecorderDebugLevelEnabled)
                    {
                        FromConfig = true;
                    }
                        
                    break;
            }
            return FromConfig;
        }
    }
}
