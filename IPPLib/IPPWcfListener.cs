using IPPLib;
using LogUtilLib;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace IPPLib
{
    /// <summary>
    /// Ipp listner class 
    /// </summary>
    public class IPPWcfListener : IDisposable
    {
        #region / Properties        
        /// <summary>
        /// Gets device object
        /// </summary>
        private VirtualDeviceLib.CJVirtualDevice CJVirtualDevice { get; set; }

        /// <summary>
        /// Gets or sets the IPP host
        /// </summary>
        private ServiceHost IppHost { get; set; }

        /// <summary>
        /// Gets or sets the IPP service URL
        /// </summary>
        private string IppServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets the IPP port
        /// </summary>
        private int IppPort { get; set; }

        /// <summary>
        /// Gets or sets the time to sleep
        /// </summary>
        public int SleepTime { get; set; }

        #endregion / Properties

        #region / Constructor         
        /// <summary>
        /// Initializes a new instance of the <see cref="IPPWcfListener"/> class.
        /// </summary>
        /// <param name="cjvDevice">vdevice object</param>
        public IPPWcfListener(VirtualDeviceLib.CJVirtualDevice cjvDevice)
        {
            SetDefaultValues(cjvDevice);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPWcfListener"/> class.
        /// </summary>
        /// <param name="cjvDevice">VDevice object</param>
        /// <param name="port">Port to listen</param>
        public IPPWcfListener(VirtualDeviceLib.CJVirtualDevice cjvDevice, int port)
        {
            SetDefaultValues(cjvDevice);
            this.IppPort = port;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPWcfListener"/> class.
        /// </summary>
        /// <param name="cjvDevice">VDevice object</param>
        /// <param name="port">Port to listen</param>
        /// <param name="sleepTime">Time of the sleep</param>
        public IPPWcfListener(VirtualDeviceLib.CJVirtualDevice cjvDevice, int port, int sleepTime)
        {
            SetDefaultValues(cjvDevice);
            this.IppPort = port;
            this.SleepTime = sleepTime;
        }       
#endregion / Constructor         

#region / Methods        
        /// <summary>
        /// Register base station IP request listener
        /// </summary>
        public void Register()
        {
            LogManager log = new LogManager(System.Reflection.MethodInfo.GetCurrentMethod());
            log.Debug("Register(+++)");

            if (this.CJVirtualDevice.NetworkInfo != null)
            {
                this.IppServiceUrl = string.Format(@"http://{0}:{1}{2}", this.CJVirtualDevice.NetworkInfo.IpAddressToString, this.IppPort, "/");
            }
            else
            {
                this.IppServiceUrl = string.Format(@"http://{0}:{1}{2}", "127.0.0.1", this.IppPort, "/");
            }

            log.Debug("Trying to configure basic http listner...");

            this.IppHost = new ServiceHost(new IPPService(this.CJVirtualDevice), new Uri(this.IppServiceUrl));
            ServiceBehaviorAttribute serviceBehaviour = this.IppHost.Description.Behaviors.Find<ServiceBehaviorAttribute>();
            serviceBehaviour.IncludeExceptionDetailInFaults = true;
            serviceBehaviour.UseSynchronizationContext = false;

            log.Debug("Configured.");

            // The host already holds a ServiceDebugBehavior; a ServiceThrottlingBehavior only
            // when its configuration adds one.
            this.IppHost.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            if (this.IppHost.Description.Behaviors.Find<ServiceThrottlingBehavior>() == null)
            {
                this.IppHost.Description.Behaviors.Add(new ServiceThrottlingBehavior());
            }
            this.IppHost.AddServiceEndpoint(typeof(IIPPService), new WebHttpBinding(WebHttpSecurityMode.None) { ContentTypeMapper = new UtilsLib.Framework.CustomWebContentTypeMapper() }, string.Empty).Behaviors.Add(new WebHttpBehavior());
            this.IppHost.UnknownMessageReceived += this.UnknownMessageReceived;

            this.IppHost.Description.Behaviors.Find<ServiceThrottlingBehavior>().MaxConcurrentSessions = int.MaxValue;
            this.IppHost.Description.Behaviors.Find<ServiceThrottlingBehavior>().MaxConcurrentCalls = int.MaxValue;
            this.IppHost.Description.Behaviors.Find<ServiceThrottlingBehavior>().MaxConcurrentInstances = int.MaxValue;
            this.IppHost.Open();

            log.Debug("IPPListner registered.");
            log.Debug("Register(---)");
        }

        /// <summary>
        /// UnRegister base station IP request listener
        /// </summary>
        public void Unregister()
        {
            LogManager log = new LogManager(System.Reflection.MethodInfo.GetCurrentMethod());
            log.Debug("Unregister(+++)");
            if (this.IppHost == null)
            {
                return;
            }

            this.IppHost.UnknownMessageReceived -= this.UnknownMessageReceived;
            this.IppHost.Close();
            this.IppHost = null;
            log.Debug("Unregister(---)");
        }

        /// <summary>
        /// Set default values
        /// </summary>
        /// <param name="cjvDevice">device object</param>
        private void SetDefaultValues(VirtualDeviceLib.CJVirtualDevice cjvDevice)
        {
            this.CJVirtualDevice = cjvDevice;
            this.IppHost = null;
            this.IppPort = IPPLib.Constants.IppPort;
            this.SleepTime = 500;
        }

        /// <summary>
        /// Raises when unknown message received
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Message event arguments</param>
        private void UnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e)
        {
        }
        #endregion / Methods    
        #region / IDisposable          
        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            if (this.IppHost != null)
            {
                this.IppHost.Abort();
            }
        }
        #endregion / IDisposable            
    }
}
