/*
 * Collects MIME type strings for request bodies as writable static fields, including SOAP XML with
 * a quoted UTF-8 charset.
 */
namespace UtilsLib
{
    public static class ContentType
    {
        public static string ApplicationXml = "application/xml";
        public static string ApplicationSoapXml = "application/soap+xml";
        public static string ApplicationIpp = "application/ipp";
        public static string ApplicationSoapXmlCharsetUtf8 = "application/soap+xml;charset=\"utf-8\"";
    }
}
