/*
 * Holds shared string constants: an HTTP scheme prefix, a manufacturer URL, and two
 * space-separated device capability lists, the second adding a fax entry.
 */
namespace IXVEVO.QUALALOR.SchemaLib
{
    public static class Constants
    {
        public const string Http = @"http://";
        public const string DeviceManufacturerUrl = "http://www.hp.com/";

        public const string DeviceFoundationWithoutfax = "PrintFax.Printer.MFP PrintFax.Printer.Inkjet Imaging.Scanner";
        public const string DeviceFoundationWithfax = "PrintFax.Printer.MFP PrintFax.Printer.Inkjet Imaging.Scanner PrintFax.FAX";
    }
}
