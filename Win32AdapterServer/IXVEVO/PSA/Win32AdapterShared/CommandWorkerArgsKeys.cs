/*
 * String keys shared by requests and replies. Each constant's value equals its own name through
 * nameof, so the keys match the plain literals some workers use, such as "Queue" or "Result".
 */
namespace IXVEVO.PSA.Win32AdapterShared
{
    internal static class CommandWorkerArgsKeys
    {
        /// <summary>
        /// Fixed ErrorCode values put into replies; other failures report an exception message
        /// instead.
        /// </summary>
        internal static class ErrorCodes
        {
            internal const string FunctionResultIsNull = nameof(FunctionResultIsNull);
            internal const string ServiceIsNotRunning = nameof(ServiceIsNotRunning);
            internal const string UnknownError = nameof(UnknownError);
        }

        /// <summary>
        /// Values compared against a request's FunctionName to choose User or System handling.
        /// </summary>
        internal static class FunctionNames
        {
            internal const string GetUserDefaultPT = nameof(GetUserDefaultPT);
            internal const string InstallSmartPrintingQueue = nameof(InstallSmartPrintingQueue);
            internal const string IsPSAQueueAvailable = nameof(IsPSAQueueAvailable);
            internal const string SetUserDefaultPT = nameof(SetUserDefaultPT);
            internal const string SetVirtualPrinterCaps = nameof(SetVirtualPrinterCaps);
            internal const string UpdateUserDefaultPT = nameof(UpdateUserDefaultPT);
        }

        /// <summary>
        /// Keys into a request's Parameters dictionary.
        /// </summary>
        internal static class ParameterNames
        {
            internal const string AppUserModelId = nameof(AppUserModelId);
            internal const string CapsJsonPath = nameof(CapsJsonPath);
            internal const string PackageFamilyName = nameof(PackageFamilyName);
            internal const string PcXmlPath = nameof(PcXmlPath);
            internal const string PtXmlPath = nameof(PtXmlPath);
            internal const string Queue = nameof(Queue);
        }

        /// <summary>
        /// Keys into a request's Returns dictionary; Result holds "true" or "false" in lowercase.
        /// </summary>
        internal static class ReturnNames
        {
            internal const string ErrorCode = nameof(ErrorCode);
            internal const string PcXmlPath = nameof(PcXmlPath);
            internal const string PtXmlPath = nameof(PtXmlPath);
            internal const string Result = nameof(Result);
        }
    }
}
