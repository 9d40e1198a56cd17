/*
 * Holds the parts of an HTTP response header and renders them as text. A response handler fills it
 * through the setter methods and AddProperty. Get then builds the status line, one line per added
 * property and a closing blank line. Server, content type and length are kept only as separate
 * fields, and Get writes them only if they were also added as properties. Until SetStatusCode is
 * called, the header is HTTP/1.1 with status 404.
 */
using System.Collections.Generic;
using System.Net;
using System;

namespace UtilsLib
{
    public class CJHTTPResponseHeader
    {
        private const string EndOfLine = "\r\n";
        private const string EndOfHeader = "\r\n";

        #region Properties

        private Version _version { get; set; }
        private HttpStatusCode _statusCode { get; set; }

        private string _server { get; set; }
        public string Server
        {
            get { return _server; }
        }
        private string _contentType { get; set; }
        public string ContentType
        {
            get { return _contentType; }
        }
        private Dictionary<string, string> properties;

        private long _contentLength { get; set; }
        public long ContentLength
        {
            get { return _contentLength; }
        }
        #endregion

        #region Private Properties

        private string Version
        {
            get
            {
                // Convert.ToString on HttpVersion.Version11 gives 1.1, so this yields HTTP/1.1.
                return "HTTP/" + Convert.ToString(_version);
            }
        }

        public string StatusCode
        {
            get

            {
                // Both the enum's numeric value and its member name are used, so NotFound renders
                // as 404 NotFound.
                int statusCodeNumber = Convert.ToInt32(_statusCode);
                string statusCodeString = Convert.ToString(_statusCode);
                return Convert.ToString(statusCodeNumber) + " " + statusCodeString;
            }
        }

        public int StatusCodeNumber
        {
            get { return Convert.ToInt32(_statusCode); }
        }

        #endregion

        #region Constructor

        public CJHTTPResponseHeader()
        {
            _version = HttpVersion.Version11;
            _statusCode = HttpStatusCode.NotFound;
            _contentLength = 0;
            _contentType = "";
            _server = "";

            properties = new Dictionary<string, string>();
        }

        #endregion

        #region Set Methods

        public void SetStatusCode(HttpStatusCode statusCode)
        {
            _statusCode = statusCode;
        }

        public void SetServername(string server)
        {
            _server = server;
        }

        public void SetContentType(string contentType)
        {
            _contentType = contentType;
        }

        public void SetContentLength(long contentLength)
        {
            _contentLength = contentLength;
        }

        public bool AddProperty(string propertyName, string propertyValue)
        {
            // Dictionary.Add throws ArgumentException for a name already present, and Trim throws
            // on a null value, so true is returned only when the property was stored.
            properties.Add(propertyName, propertyValue.Trim());
            return true;
        }

        public Dictionary<string, string> GetProperties()
        {
            return properties;
        }
        #endregion

        #region Get Methods

        public string Get()
        {
            string headerData = "";
            headerData += Version + " " + StatusCode + EndOfLine;

            foreach (KeyValuePair<string, string> property in properties)
            {
                headerData += Convert.ToString(property.Key) + ": " + property.Value + EndOfLine;
            }
            // The second CRLF leaves an empty line that ends the header block.
            headerData += EndOfHeader;
            // Every CRLF is swapped for Environment.NewLine, so the line ending depends on the
            // platform the code runs on.
            headerData = headerData.Replace(EndOfLine, System.Environment.NewLine);
            return headerData;
        }
        #endregion

        #region Clear Method

        public void Clear()
        {
            // Only version, status and properties are reset; server, content type and content
            // length keep their last values.
            _version = HttpVersion.Version11;
            _statusCode = HttpStatusCode.NotFound;

            properties.Clear();
        }
        #endregion
    }
}
