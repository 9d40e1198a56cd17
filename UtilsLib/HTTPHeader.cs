using System.Net;

namespace UtilsLib
{
    /// <summary>
    /// Reply header of the servers: the CJHTTPResponseHeader text with headers named by
    /// HttpResponseHeader.
    /// </summary>
    public class HTTPHeader : CJHTTPResponseHeader
    {
        /// <summary>
        /// Sets the header under its wire name (ContentLength gives "Content-Length"). A header
        /// already present is replaced, so a header that is not cleared between replies still works.
        /// </summary>
        public bool AddProperty(HttpResponseHeader header, string propertyValue)
        {
            var names = new WebHeaderCollection();
            names.Set(header, string.Empty);
            GetProperties()[names.AllKeys[0]] = propertyValue.Trim();
            return true;
        }
    }
}
