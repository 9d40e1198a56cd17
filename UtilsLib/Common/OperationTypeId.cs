/*
 * Ten print-job operations keyed by fixed one-byte codes, listed out of numeric order, so position
 * carries no meaning.
 */
namespace UtilsLib.Common
{
	public enum OperationTypeId : byte
    {
        ValidateJob = 0x04,
        CreateJob = 0x05,
        GetJobAttributes = 0x09,
        GetPrinterAttributes = 0x0B,
        CancelJob = 0x08,
        PrintJob = 0x02,
        PrintUri = 0x03,
        SendDocument = 0x06,
        SendUri = 0x07,
        GetJobs = 0x0A
    }
}
