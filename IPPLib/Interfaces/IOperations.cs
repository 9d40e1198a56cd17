/*
 * Declares nine operations that each return an IPPMessage. Some receive only the version-number
 * and request-id bytes, and others receive the whole request message.
 */
using System;
using IPPLib.Enumerations;

namespace IPPLib.Interfaces
{
    public interface IOperations
    {
        IPPMessage CreateJob(Byte[] versionNumber, Byte[] requestId);
        IPPMessage ValidateJob(Byte[] versionNumber, Byte[] requestId);
        IPPMessage GetJobAttributes(Byte[] versionNumber, Byte[] requestId);
        IPPMessage GetPrinterAttributes(IPPMessage ippMessage);
        IPPMessage PrintJob(IPPMessage ippMessage);
        IPPMessage SendDocument(IPPMessage ippMessage);     
        IPPMessage CancelJob(Byte[] versionNumber, Byte[] requestId);
        /// <summary>
        /// GetJobs and PrintUri take the request message plus a separate request-id byte array.
        /// </summary>
        IPPMessage GetJobs(IPPMessage ippRequest, Byte[] reqId);

        IPPMessage PrintUri(IPPMessage ippRequest, Byte[] requestId);
    }
}
