/*
 * Declares enums for message severity, job progress and response status.
 */
namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public enum Severity
    {
        ERROR,
        NONE,
        WARNING,
        INFORMATION,
        /// <summary>
        /// Aliases reuse the uppercase values, so both spellings parse alike.
        /// </summary>
        Error = ERROR,
        Warning = WARNING,
        Info = INFORMATION
    }

    public enum JobStatus
    {
        COMPLETED,
        PROCESSING
    }

    public enum ResponseStatus
    {
        /// <summary>
        /// Values equal the HTTP status codes.
        /// </summary>
        OK = 200,
        BADREQUEST = 400,
        CREATED = 201,
        ACCEPTED = 202,
        SERVICEUNAVAILABLE = 503
    }
}
