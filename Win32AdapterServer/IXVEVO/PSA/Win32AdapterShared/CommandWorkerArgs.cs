using System.Collections.Generic;

namespace IXVEVO.PSA.Win32AdapterShared
{
    /// <summary>
    /// The message sent over the pipe, one JSON object per line; the JSON names are the property
    /// names, so the client must use the same class.
    /// </summary>
    internal class CommandWorkerArgs
    {
        /// <summary>
        /// One of CommandWorkerArgsKeys.FunctionNames.
        /// </summary>
        public string FunctionName { get; set; }

        /// <summary>
        /// Keyed by CommandWorkerArgsKeys.ParameterNames.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }

        /// <summary>
        /// Keyed by CommandWorkerArgsKeys.ReturnNames and filled by the worker. It stays null when
        /// the request carries none, so such a request gets no error reply.
        /// </summary>
        public Dictionary<string, string> Returns { get; set; }
    }
}
