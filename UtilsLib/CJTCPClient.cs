/*
 * Abstract base for clients that send HTTP requests to one configured host and port and pass the
 * reply to a derived class. Send builds an HttpWebRequest, writes the body for non-GET methods and
 * waits. It then reads the whole response body into memory, copies the status and headers into a
 * CJHTTPResponseHeader and calls the abstract OnResponseReceive, whose return value becomes Send's
 * result. A static lock serializes every Send across all instances, and problems are appended as
 * lines to the protected Message string. The class also offers a TCP reachability probe, template
 * value substitution, and reading and writing of a discovery profile INI file under a given
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text.RegularExpressions;
using UtilsLib.Common;
using UtilsLib.Enumerations;

namespace UtilsLib
{
    public abstract class CJTCPClient
    {
        #region Global Variable

        /// <summary>
        /// This lock is static rather than per instance, so all derived clients share it and only
        /// one request, with its wait, runs at a time.
        /// </summary>
        private static readonly object SendLock = new object();

        #endregion

        #region Properties

        private string IPAddress { get; set; }

        protected string Message { get; set; }

        private int Port { get; set; }

        #endregion

        #region Events

        public event EventHandler<StatusUpdateEventArgs> StatusUpdate;

        /// <summary>
        /// Receives the full body, its length in bytes, the parsed header and the normalized URI;
        /// its return value is what Send returns.
        /// </summary>
        protected abstract bool OnResponseReceive(byte[] responseData, int responseSize, CJHTTPResponseHeader responseHeader, string absoluteUri);

        #endregion

        #region Constructor

        public CJTCPClient(string ipaddress, int port)
        {
            Message = "";

            this.IPAddress = ipaddress;
            this.Port = port;
        }

        #endregion

        #region Set Methods

        protected bool SetPort(int newPort)
        {
            // Zero and negative ports are refused and leave the current port unchanged; no upper
            // bound is checked here.
            if (newPort > 0)
            {
                Port = newPort;
                return true;
            }
            return false;
        }

        protected bool SetIPAddress(string newIPAddress)
        {
            if (!string.IsNullOrEmpty(newIPAddress))
            {
                IPAddress = newIPAddress;
                return true;
            }
            return false;
        }
        #endregion

        #region Send

        protected bool Send(EnumCJWebRequestType requestType, string contentType, Dictionary<string, string> requestHeaders, EnumCJRecorderProtocolType protocolType, string absoluteURI, byte[] data, int dataSize, int sleepTime = 0)
        {
            bool results = false;
            lock (CJTCPClient.SendLock)
            {
                // Validation happens inside the lock; the lock statement releases it when these
                // exceptions propagate.
                if (string.IsNullOrEmpty(contentType))
                {
                    Message += FormatMessage("NULL Content-Type.");
                    throw new ArgumentNullException("NULL Content-Type.", new Exception());
                }

                if (string.IsNullOrEmpty(absoluteURI))
                {
                    Message += FormatMessage("NULL URI.");
                    throw new ArgumentNullException("NULL URI.", new Exception());
                }

                // Backslashes become slashes and leading slashes are dropped, so the URI joins the
                // base address with exactly one slash; for example \dev\info becomes /dev/info and
                // then dev/info.
                absoluteURI = absoluteURI.Replace("\\", "/").Trim().TrimStart('/');

                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(protocolType.ToString().Trim().ToLower() + "://" + IPAddress + ":" + Port.ToString() + "/" + absoluteURI);

                httpWebRequest.Method = requestType.ToString().Trim();
                // The Host header is set to the same host and port the URL uses.
                httpWebRequest.Host = IPAddress + ":" + System.Convert.ToString(Port);
                httpWebRequest.UserAgent = "WSDAPI";

                // GET sends no body, so content type and length are set only for other methods;
                // ContentLength must match the dataSize bytes written below.
                if (requestType != EnumCJWebRequestType.GET)
                {
                    httpWebRequest.ContentType = contentType;

                    httpWebRequest.ContentLength = dataSize;
                }

                if (requestType != EnumCJWebRequestType.GET)
                {
                    try
                    {
                        using (Stream requestStream = httpWebRequest.GetRequestStream())
                        {
                            requestStream.Write(data, 0, dataSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure opening the stream or writing the body surfaces as a single
                        // exception, with the original as its inner exception.
                        Message += FormatMessage("Please check Your IP address and the device");
                        throw new Exception("Server connection failed.", ex);
                    }
                }

                // Every call waits here while still holding the lock, for 1.5 seconds when
                // sleepTime is zero or negative.
                DoWaiting(sleepTime);

                WebResponse webResponse = null;

                try
                {
                    // GetResponse throws WebException for error statuses such as 404 or 500 as
                    // well as for connection failures; all of these are treated as no response,
                    // and Send returns false.
                    webResponse = httpWebRequest.GetResponse();
                }
                catch
                {
                    webResponse = null;
                }

                if (webResponse != null)
                {
                    byte[] responseData = null;
                    // Closing the response stream releases the connection for the next request.
                    using (Stream responseStream = webResponse.GetResponseStream())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        if (responseStream != null)
                        {
                            // A null stream yields an empty array, so OnResponseReceive gets a
                            // non-null buffer.
                            responseStream.CopyTo(ms);
                        }
                        responseData = ms.ToArray();
                    }

                    HttpWebResponse httpWebResponse = (HttpWebResponse)webResponse;
                    CJHTTPResponseHeader responseHeader = new CJHTTPResponseHeader();
                    responseHeader.SetStatusCode(httpWebResponse.StatusCode);
                    responseHeader.SetContentLength(httpWebResponse.ContentLength);
                    responseHeader.SetContentType(httpWebResponse.ContentType);
                    responseHeader.SetServername(httpWebResponse.Server);
                    // Every response header is copied into the property list so
                    // CJHTTPResponseHeader.Get can render it.
                    foreach (string eachHeadKey in httpWebResponse.Headers.AllKeys)
                    {
                        try
                        {
                            // A header that AddProperty throws on is skipped rather than failing
                            // the whole response.
                            responseHeader.AddProperty(eachHeadKey, webResponse.Headers[eachHeadKey]);
                        }
                        catch { }
                    }

                    results = OnResponseReceive(responseData, responseData.Length, responseHeader, absoluteURI);
                }

                else
                {
                    Message += FormatMessage("Failed to receive response.");
                }
            }
            return results;
        }

        protected virtual void OnStatusUpdate(StatusUpdateEventArgs e)
        {
            EventHandler<StatusUpdateEventArgs> handler = this.StatusUpdate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region IsListening

        protected bool IsListening(ref string ErrorMessage)
        {
            ErrorMessage = "";

            // An empty address or a port of zero or less fails before any connection is tried.
            if (string.IsNullOrEmpty(IPAddress) || Port <= 0)
            {
                ErrorMessage += "Invalid IPAddress/Port" + Environment.NewLine;
                return false;
            }

            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    try
                    {
                        // A successful connect is taken to mean something is listening; the
                        // connection is closed at once without sending data.
                        tcpClient.Connect(IPAddress, Port);
                    }
                    catch (SocketException)
                    {
                        ErrorMessage = "Invalid Connection";
                        return false;
                    }
                    tcpClient.Close();
                }
                return true;
            }
            catch
            {
                // Errors other than SocketException, such as a port above 65535, land here and
                // also report Invalid Connection.
                ErrorMessage = "Invalid Connection";
            }
            return false;
        }

        #endregion

        #region GenerateDataForCustomURIFile

        /// <summary>
        /// Rule based framing of response custom template values in web simulator
        /// </summary>
        protected string GenerateResponseUsingTemplateValues(string data, string IPv4, string IPv6, string Hostname, string GUID)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            // Each non-empty value is handed to ReplaceWith with its template token, in the order
            // IPv4, IPv6, host name, GUID; only the IPv4 step is case-sensitive, and null or empty
            // values skip their step.
            if (!string.IsNullOrEmpty(IPv4))
            {
                data = Common.Common.ReplaceWith(data, IPv4,
                    CJTemplateValues.IPAddress, System.Text.RegularExpressions.RegexOptions.None);
            }

            if (!string.IsNullOrEmpty(IPv6))
            {
                data = Common.Common.ReplaceWith(data, IPv6,
                    CJTemplateValues.IP_V6Address, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            if (!string.IsNullOrEmpty(Hostname))
            {
                data = Common.Common.ReplaceWith(data, Hostname,
                      CJTemplateValues.HostName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            if (!string.IsNullOrEmpty(GUID))
            {
                data = Common.Common.ReplaceWith(data, GUID,
                       CJTemplateValues.UUID, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            return data;

        }
        #endregion

        #region UpdateDiscoverySettings

        /// <summary>
        /// Updation of discovery information in ini file.
        /// </summary>
        protected void UpdateDiscoverySettings(string recordedfileBasepath, string GUID, string HostName,
            string IPV4Addr, string IPV6Addr)
        {
            // The path is joined with a backslash, so the INI file sits in a WS-Discovery folder
            // under the base path on Windows.
            string discoveryInitFilepath = recordedfileBasepath
                                  + @"\WS-Discovery\DeviceProfile.ini";

            if (File.Exists(discoveryInitFilepath) == false)
            {
                // A new file gets all four keys, with empty values for null or empty inputs;
                // File.WriteAllText does not create the WS-Discovery folder, so it must already
                // exist.
                File.WriteAllText(discoveryInitFilepath, "[DeviceProfile]" + System.Environment.NewLine
                                + "UUID=" + (!string.IsNullOrEmpty(GUID) ? GUID : string.Empty) + System.Environment.NewLine
                                + "HOSTNAME=" + (!string.IsNullOrEmpty(HostName) ? HostName : string.Empty) + System.Environment.NewLine
                                + "IPV4ADDRESS=" + (!string.IsNullOrEmpty(IPV4Addr) ? IPV4Addr : string.Empty) + System.Environment.NewLine
                                + "IPV6ADDRESS=" + (!string.IsNullOrEmpty(IPV6Addr) ? IPV6Addr : string.Empty) + System.Environment.NewLine);
            }
            else
            {
                IniManager init = new IniManager(discoveryInitFilepath);
                string deviceGUID = init.GetSetting("DeviceProfile", "UUID");
                // Each key is rewritten only when the new value is non-empty and differs, compared
                // case-sensitively, from the stored one; empty inputs keep the stored value.
                if (!string.IsNullOrEmpty(GUID))
                {
                    if (string.IsNullOrEmpty(deviceGUID) || !GUID.Equals(deviceGUID))
                    {
                        init.AddSetting("DeviceProfile", "UUID", GUID);
                    }
                }

                string hostname = init.GetSetting("DeviceProfile", "HOSTNAME");
                if (!string.IsNullOrEmpty(HostName))
                {
                    if (string.IsNullOrEmpty(hostname) || !HostName.Equals(hostname))
                    {
                        init.AddSetting("DeviceProfile", "HOSTNAME", HostName);
                    }
                }

                string ip4 = init.GetSetting("DeviceProfile", "IPV4ADDRESS");
                if (!string.IsNullOrEmpty(IPV4Addr))
                {
                    if (string.IsNullOrEmpty(ip4) || !IPV4Addr.Equals(ip4))
                    {
                        init.AddSetting("DeviceProfile", "IPV4ADDRESS", IPV4Addr);
                    }
                }


                string ip6 = init.GetSetting("DeviceProfile", "IPV6ADDRESS");
                if (!string.IsNullOrEmpty(IPV6Addr))
                {
                    if (string.IsNullOrEmpty(ip6) || !IPV6Addr.Equals(ip6))
                    {
                        init.AddSetting("DeviceProfile", "IPV6ADDRESS", IPV6Addr);
                    }
                }
                // All changes are written in one save after every key is checked.
                init.SaveSettings();
            }
        }

        protected Dictionary<string, string> GetDiscoverysettings(string recordedfileBasepath)
        {
            string discoveryInitFilepath = recordedfileBasepath
                                  + @"\WS-Discovery\DeviceProfile.ini";
            Dictionary<string, string> result = new Dictionary<string, string>();
            // When the file is missing an empty dictionary is returned, so callers must not assume
            // the keys exist.
            if (File.Exists(discoveryInitFilepath) == true)
            {
                IniManager init = new IniManager(discoveryInitFilepath);
                result.Add("UUID", init.GetSetting("DeviceProfile", "UUID"));
                result.Add("HOSTNAME", init.GetSetting("DeviceProfile", "HOSTNAME"));
                result.Add("IPV4ADDRESS", init.GetSetting("DeviceProfile", "IPV4ADDRESS"));
                result.Add("IPV6ADDRESS", init.GetSetting("DeviceProfile", "IPV6ADDRESS"));
                // ADDRESSGUID is read here, but UpdateDiscoverySettings never writes it.
                result.Add("ADDRESSGUID", init.GetSetting("DeviceProfile", "ADDRESSGUID"));
            }
            return result;
        }
        #endregion

        #region HelperMethods

        private void DoWaiting(int SleepTime)
        {
            // A positive SleepTime waits that many milliseconds; anything else falls back to 1500.
            if (SleepTime > 0)
            {
                Thread.Sleep(SleepTime);
            }
            else
            {
                Thread.Sleep(1500);
            }
        }

        private string FormatMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // Each message becomes its own line in Message; null or empty yields nothing.
                return message + Environment.NewLine;
            }
            return string.Empty;
        }

        #endregion HelperMethods

    }
}
