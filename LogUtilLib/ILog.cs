/*
 * Logging contract: one method per level, a Debug overload that appends a string list, and
 * InAnyLevel for messages not tied to one level.
 */
using System.Collections.Generic;

namespace LogUtilLib
{
    public interface ILog
    {
        void Error(string message);
        void Warning(string message);
        void Information(string message);
        void Debug(string message);
        void Debug(string message, List<string> list);
        void InAnyLevel(string message);
    }
}
