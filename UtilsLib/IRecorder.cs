/*
 * Log levels whose paired names share one value, plus a recorder contract reporting success and an
 * error message.
 */
namespace UtilsLib
{
    public enum RecorderLogLevel
    {
        OperationError = 0,
        Error = 0,
        Info = 1,
        Information = 1,
        /// <summary>
        /// Follows Information, so its value is 2.
        /// </summary>
        Debug
    }

    public interface IRecorder
    {
        string OutputPath { get; set; }
        bool Record(string outputPath, out string errorMessage);
        bool IsSupported();
    }
}
