using System;

namespace UtilsLib
{
    /// <summary>
    /// A recorder's progress message and its level, carried by the StatusUpdate events.
    /// </summary>
    public class StatusUpdateEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public RecorderLogLevel LogLevel { get; private set; }

        public StatusUpdateEventArgs(string message, RecorderLogLevel level)
        {
            Message = message;
            LogLevel = level;
        }
    }
}
