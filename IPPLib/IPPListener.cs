namespace IPPLib
{
    using System;
    using System.Net;
    using System.Reflection;
    using IPPLib.Enumerations;
    using LogUtilLib;
    using UtilsLib;
    using VirtualDeviceLib;

    public class IPPListener : TcpServer, IDisposable
    {
        /// <summary>
        /// Static lock: it serializes ProcessMessage across every IPPListener instance, not just
        /// this one, so one listener's slow request delays all the others.
        /// </summary>
        private static readonly object _initLock = new object();

        /// <summary>
        /// IPP Port 
        /// </summary>
        private int ippport;

        /// <summary>
        /// IPP Manager
        /// </summary>
        private IPPManager Manager { get; set; }

        /// <summary>
        /// IPP Virtual device.
        /// </summary>
        private CJVirtualDevice CJVirtualDevice { get; set; }

        /// <summary>
        /// Static, so every listener shares it, and the last instance to run SetDefaultValues
        /// decides the protocol check for all of them.
        /// </summary>
        public static Constants.PRINT_SUPPORTED_PROTOCOL printSupportedProtocol;
        public static bool isWinphone = false;
        /// <summary>
        /// Guards the shared requestMessage, which is reused for every request and overwritten by
        /// Create on each call.
        /// </summary>
        private readonly object _ippMessageProcessingLock = new object();
        private IPPMessage requestMessage;
        /// <summary>
        /// Initializes a new instance of the <see cref="IPPListener"/> class.
        /// </summary>
        /// <param name="cjvDevice">The IPP Virtual device.</param>
        public IPPListener(VirtualDeviceLib.CJVirtualDevice cjvDevice) : base(cjvDevice.NetworkInfo.IpAddressToString, Constants.IppPort)
        {
            // The port the server binds, so the port checks in ProcessMessage apply to it.
            this.ippport = Constants.IppPort;
            this.SetDefaultValues(cjvDevice);
        }

        public IPPListener(CJVirtualDevice cjvDevice, int port) : base("127.0.0.1", port)
        {
            this.ippport = port;
            this.SetDefaultValues(cjvDevice);
        }
        /// <summary>
        /// sleepTime is accepted but not used.
        /// </summary>
        public IPPListener(CJVirtualDevice cjvDevice, int port, int sleepTime) : base(cjvDevice.NetworkInfo.IpAddressToString, port)
        {
            this.ippport = port;
            this.SetDefaultValues(cjvDevice);
        }
        /// <summary>
        /// Sets the default valudes for class.
        /// </summary>
        /// <param name="cjvdevice">The IPP/Local virtual device.</param>
        private void SetDefaultValues(CJVirtualDevice cjvdevice)
        {
            // A single message object is made here and reused for all requests. Its state from one
            // request can still be present when the next request is parsed.
            this.requestMessage = new IPPMessage(ActionType.Response);
            this.CJVirtualDevice = cjvdevice;
            this.Manager = new IPPManager(this.CJVirtualDevice);
            printSupportedProtocol = this.Manager.GetSupportedPrintProtocol();
        }

        /// <summary>
        /// Registers this instance.
        /// </summary>
        public void Register()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            log.Debug($"Registering...");
            log.Debug($"Starting TCP Server...");

            this.Start();

            log.Debug($"Started. Waiting for exit...");

            log.Debug($"Register completed");
        }

        /// <summary>
        /// Call this to unregister and stop the processing.
        /// </summary>
        public void Unregister()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            log.Debug($"Unregistering...");
            log.Debug($"Stopping TCP Server...");
            // Errors from Stop are ignored, so Unregister always goes on to log completion.
            try
            {
                this.Stop();
            }
            catch
            {
            }
            log.Debug($"Exiting TCP Server...");
            log.Debug($"TCP Server Exited...");
            log.Debug($"Unregisteration completed");
        }

        /// <summary>
        /// Called after a data receive is done from Tcp Server.
        /// </summary>
        /// <param name="uniqueConnectionId">The id of the connection the data came from.</param>
        /// <param name="recievedData">The data recieved.</param>
        /// <param name="length">The length of the data </param>
        /// <param name="responseData">Data to be filled here if a response is expected else set to null.</param>
        /// <param name="responseLength">Length of the data.</param>
        /// <param name="isUnicastEx">
        /// Indicates whether this is an unicast response or not.
        /// true  = Response will be sent back 
        /// false = Response is not sent back
        /// </param>
        /// <remarks>
        /// if an unicast response is required this function should fill the 'responseData' and 'responseLength'
        /// parameters with proper data or 'isUnicastEx' should be set to false.
        /// </remarks>
        protected override void ProcessMessage(string uniqueConnectionId, byte[] recievedData, int length, out byte[] responseData, out int responseLength, out bool isUnicastEx)
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            log.Debug($"Message processing...");
            lock (_initLock)
            {
                responseData = null;
                responseLength = 0;
                isUnicastEx = true;
                // Refuses the request when the port and the device's protocol disagree: port 631
                // with only IPPS support, port 632 with only plain IPP support, or an unknown
                // protocol. In those cases no response body is built, so responseLength stays 0
                // and SetHeader takes its empty branch.
                if ((ippport == Constants.IppPort && printSupportedProtocol == Constants.PRINT_SUPPORTED_PROTOCOL.IPPS_SUPPORT)
                    || (ippport == 632 && printSupportedProtocol == Constants.PRINT_SUPPORTED_PROTOCOL.IPP_SUPPORT)
                    || printSupportedProtocol == Constants.PRINT_SUPPORTED_PROTOCOL.NONE)
                {
                    responseData = null;
                    isUnicastEx = true;
                }
                else
                {
                    try
                    {
                        lock (_ippMessageProcessingLock)
                        {
                            IPPMessage message = null;
                            requestMessage.CJDeviceName = this.CJVirtualDevice.DeviceInfo.DeviceName;
                            ProcessMessageCode processMessageStatus;
                            processMessageStatus = requestMessage.Create(recievedData, uniqueConnectionId);
                            if (processMessageStatus == ProcessMessageCode.ProcessSuccess)
                            {
                                log.Debug($"IPP Message creation status for Request is : '{Convert.ToString(processMessageStatus.ToString())}'; Request length : '{length}'");
                                message = this.Manager.GenerateResponse(requestMessage);
                            }
                            else if (processMessageStatus != ProcessMessageCode.ProcessNoResponseRequired)
                            {
                                log.Debug($"IPP Message creation status for Request is : '{Convert.ToString(processMessageStatus.ToString())}'; Request length : '{length}'");
                                message = this.Manager.GenerateInvalidRequestResponse(requestMessage, processMessageStatus);
                            }
                            if (message != null)
                            {
                                responseData = message.GetAsBuffer();
                                responseLength = responseData.Length;
                                log.Debug($"IPP Message length for Response is : '{responseLength}'");
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        log.Error($"IPP Message processing Exception : '{Ex.Message}'");
                    }
                }
                // Runs for every request, refused ones included. A zero length produces either no
                // header changes or a Forbidden status.
                this.SetHeader(responseLength);
            }
        }

        private void SetHeader(int contentLength)
        {
            // Sets a 200 status with the IPP content type and no-cache headers only when there is
            // a body. For example, a 120-byte reply gives "Content-Length: 120".
            if (contentLength > 0)
            {
                base.Header.SetStatusCode(HttpStatusCode.OK);
                base.Header.AddProperty(HttpResponseHeader.Server, this.Manager.DeviceProfile.ServerProperty);
                base.Header.AddProperty(HttpResponseHeader.ContentLength, Convert.ToString(contentLength));
                base.Header.AddProperty(HttpResponseHeader.ContentType, "application/ipp");
                base.Header.AddProperty(HttpResponseHeader.CacheControl, "must-revalidate, max-age=0");
                base.Header.AddProperty(HttpResponseHeader.Pragma, "no-cache");
            }
            else
            {
                // Forbidden is set only when the static isWinphone flag is true. Otherwise an
                // empty reply leaves the header as it was.
                if (isWinphone == true)
                {
                    base.Header.SetStatusCode(HttpStatusCode.Forbidden);
                }
            }
        }

        /// <summary>
        /// Disposes the manager first, then the device this listener was given. The caller must not
        /// use that device after this call.
        /// </summary>
        public void Dispose()
        {
            if (this.Manager != null)
            {
                this.Manager.Dispose();
            }
            if (this.CJVirtualDevice != null)
            {
                this.CJVirtualDevice.Dispose();
            }
        }
    }
}
