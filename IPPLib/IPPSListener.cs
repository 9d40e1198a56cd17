using IPPLib;
using LogUtilLib;
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using UtilsLib;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using IPPLib.Enumerations;
using VirtualDeviceLib;

namespace IPPLib
{
    /// <summary>
    /// IPPS client listner
    /// </summary>
    public class IPPSListener : SSLServer,IDisposable
    {
        /// <summary>
        /// One message object is reused for every request and connection. Create overwrites it,
        /// which is why processing is locked.
        /// </summary>
        IPPMessage requestMessage;
        /// <summary>
        /// Gets the manager object.
        /// </summary>
        private IPPManager Manager { get; set; }

        /// <summary>
        /// Gets or sets CJVirtualDevice object
        /// </summary>
        private CJVirtualDevice CJVirtualDevice { get; set; }

        /// <summary>
        /// _init locker object
        /// </summary>
        private static readonly object _initLock = new object();

        private readonly object _ippMessageProcessingLock = new object();

        /// <summary>
        /// Data found flag
        /// </summary>
        public static bool DataFound = false;

        #region / Constructor        
        /// <summary>
        /// Initializes a new instance of the <see cref="IPPSListener"/> class.
        /// </summary>
        /// <param name="cjvDevice">device object</param>
        public IPPSListener(CJVirtualDevice cjvDevice) : base(cjvDevice.NetworkInfo.IpAddressToString, Constants.IppsPort)
        {
            // This always binds the IPPS port, 443, on the device's address.
            SetDefaultValues(cjvDevice);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPSListener" /> class.
        /// </summary>
        /// <param name="cjvDevice">device object.</param>
        /// <param name="sleepTime">Time of the sleep</param>
        public IPPSListener(CJVirtualDevice cjvDevice, int sleepTime) : base(cjvDevice.NetworkInfo.IpAddressToString, Constants.IppsPort)
        {
            SetDefaultValues(cjvDevice);
        }
        #endregion / Constructor        

        #region / Methods        
        /// <summary>
        /// Register base station IP request listener
        /// </summary>
        public void Register()
        {
            LogManager log = new LogManager(System.Reflection.MethodInfo.GetCurrentMethod());

            log.Debug("Registering...");
            log.Debug("Starting TCP Server...");
            Start();
            log.Debug("Started. Waiting for exit...");
            log.Debug("Register completed");
        }

        /// <summary>
        /// UnRegister base station IP request listener
        /// </summary>
        public void Unregister()
        {
            LogManager log = new LogManager(System.Reflection.MethodInfo.GetCurrentMethod());
            log.Debug("Unregistering...");

            log.Debug("Stopping TCP Server...");
            try
            {
                // Stop failures are ignored so that unregistering always finishes.
                Stop();
            }
            catch
            {
            }

            log.Debug("Exiting TCP Server...");
            log.Debug("TCP Server Exited...");
            log.Debug("Unregisteration completed");
        }

        /// <summary>
        /// Set default values
        /// </summary>
        /// <param name="cjvdevice">device object</param>
        private void SetDefaultValues(CJVirtualDevice cjvdevice)
        {
            this.requestMessage = new IPPMessage(Enumerations.ActionType.Response);
            this.CJVirtualDevice = cjvdevice;
            this.Manager = new IPPManager(this.CJVirtualDevice);
        }

        /// <summary>
        /// This method process the ipp message
        /// </summary>
        /// <param name="uniqueConnectionId">The unique connection id.</param>
        /// <param name="recievedData">The Recieved data object</param>
        /// <param name="length">length of received data</param>
        /// <param name="responseData">data to send</param>
        /// <param name="responseLength">length of data to send</param>
        /// <param name="isUnicastEx">unicast flag</param>
        protected override void ProcessMessage(string uniqueConnectionId,byte[] recievedData, int length, out byte[] responseData, out int responseLength, out bool isUnicastEx)
        {
            var log = new LogManager(System.Reflection.MethodInfo.GetCurrentMethod());

            log.Debug("Message processing...");

            // _initLock is static, so all IPPSListener instances process one message at a time
            // between them. The inner lock is per instance.
            lock (_initLock)
            {
                // The outputs are set before the try, so an exception still returns null data,
                // length 0 and unicast.
                responseData = null;
                responseLength = 0;
                isUnicastEx = true;

                try
                {
                    // lock the synchronization
                    lock (_ippMessageProcessingLock)
                    {
                        IPPMessage responseMessage = null;
                        this.requestMessage.CJDeviceName = this.CJVirtualDevice.DeviceInfo.DeviceName;
                        // ProcessSuccess gives a full response, and ProcessReset (0) gives none.
                        // Any other code gives an error response built from the same request.
                        ProcessMessageCode status = this.requestMessage.Create(recievedData, uniqueConnectionId);
                        if (status == ProcessMessageCode.ProcessSuccess)
                        {
                            log.Debug($"IPP Message creation status for Request is : '{Convert.ToString(status)}'; Request length : '{length}'");
                            responseMessage = this.Manager.GenerateResponse(this.requestMessage);
                        }
                        else if (status != ProcessMessageCode.ProcessReset)
                        {
                            log.Debug($"IPP Message creation status for Request is : '{Convert.ToString(status)}'; Request length : '{length}'");
                            responseMessage = this.Manager.GenerateInvalidRequestResponse(this.requestMessage, status);
                        }

                        if (responseMessage != null)
                        {
                            responseData = responseMessage.GetAsBuffer();
                            responseLength = responseData.Length;
                            log.Debug($"IPP Message length for Response is : '{responseLength}'");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error($"IPP Message processing Exception : '{ex.Message}'");
                }

                // This runs even after an exception. With length 0, SetHeader changes nothing.
                this.SetHeader(responseLength);
            }
        }

        /// <summary>
        /// Sets the header.
        /// </summary>
        /// <param name="contentLength">Length of the content.</param>
        private void SetHeader(int contentLength)
        {
            if (contentLength > 0)
            {
                this.Header.SetStatusCode(HttpStatusCode.OK);
                this.Header.AddProperty(HttpResponseHeader.Server, this.Manager.DeviceProfile.ServerProperty);
                // Content-Length is the length of the response buffer built by ProcessMessage.
                this.Header.AddProperty(HttpResponseHeader.ContentLength, Convert.ToString(contentLength));
                this.Header.AddProperty(HttpResponseHeader.CacheControl, "must-revalidate, max-age=0");
                this.Header.AddProperty(HttpResponseHeader.Pragma, "no-cache");
                this.Header.AddProperty(HttpResponseHeader.ContentType, "application/ipp");
            }
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            // IPPSServer.Dispose also disposes the same device instance, so the device receives
            // Dispose more than once.
            if (this.Manager != null)
            {
                this.Manager.Dispose();
            }
            if (this.CJVirtualDevice != null)
            {
                this.CJVirtualDevice.Dispose();
            }
        }
        #endregion / Methods     
    }
}
