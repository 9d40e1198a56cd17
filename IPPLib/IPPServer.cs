using IPPLib;
using VirtualDeviceLib;
using LogUtilLib;
using System;
using System.Reflection;
using System.Threading;
using UtilsLib;

namespace IPPLib
{
    /// <summary>
    /// IPP server class
    /// </summary>
    public class IPPServer : IServer, IDisposable
    {
        /// <summary>
        /// lock to synchronize the access
        /// </summary>
        private static readonly object _initLock = new object();

        /// <summary>
        /// Gets or sets CJVirtualDevice object
        /// </summary>
        private CJVirtualDevice CJVirtualDevice { get; set; }

        /// <summary>
        /// Gets or sets thread
        /// </summary>
        private Thread ListnerThread { get; set; }

        /// <summary>
        /// Gets or sets IPP listner
        /// </summary>
        private IPPListener IppListner { get; set; }

        #region / IServer Implementation        
        #region / Properties        
        /// <summary>
        /// Gets a value indicating whether the engine is started
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the engine is valid or not. 
        /// If an exception is thrown in engine constructor, then this would be false, else true
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Only the device and its network info decide validity; whether the listener bound
                // its port is not checked.
                if (this.CJVirtualDevice != null)
                {
                    if (this.CJVirtualDevice.NetworkInfo.IsValid)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        #endregion / Properties

        #region / Constructor        
        /// <summary>
        /// Initializes a new instance of the <see cref="IPPServer"/> class.
        /// </summary>
        /// <param name="cjvdevice">Device object</param>
        public IPPServer(CJVirtualDevice cjvdevice)
        {
            // The listener must be created before SetDefaultValues, which binds the thread to
            // IppListner.Register and would fail on null.
            this.IppListner = new IPPListener(cjvdevice);
            this.SetDefaultValues(cjvdevice);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPServer"/> class.
        /// </summary>
        /// <param name="cjvdevice">Device object</param>
        /// <param name="port">Port to listen</param>
        public IPPServer(CJVirtualDevice cjvdevice, int port)
        {
            // port and sleepTime are passed to the listener only; this class stores neither.
            this.IppListner = new IPPListener(cjvdevice, port);
            this.SetDefaultValues(cjvdevice);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPPServer"/> class.
        /// </summary>
        /// <param name="cjvdevice">Device object</param>
        /// <param name="port">Port to listen</param>
        /// <param name="sleepTime">Sleep time</param> 
        public IPPServer(CJVirtualDevice cjvdevice, int port, int sleepTime)
        {
            this.IppListner = new IPPListener(cjvdevice, port, sleepTime);
            this.SetDefaultValues(cjvdevice);
        }
        #endregion / Constructor

        #region / Methods        
        /// <summary>
        /// Start and listen to IPP request from client
        /// </summary>
        /// <returns>If started true; else false</returns>
        public bool Start()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug("IPP Server Thread starting...");
            // _initLock is static and shared by every IPPServer instance, not held per device.
            lock (_initLock)
            {
                // Stop drops the thread, so a start after a stop makes a new one.
                if (this.ListnerThread == null)
                {
                    this.ListnerThread = new Thread(IppListner.Register);
                }
                // Starting an already started Thread throws ThreadStateException, so calling Start
                // twice without a Stop fails.
                this.ListnerThread.Start();
                this.IsStarted = true;
            }
            return true;
        }

        /// <summary>
        /// Stop IPP server
        /// </summary>
        /// <returns> If sucessfully stopped return true; else false</returns>
        public bool Stop()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug("IPP Server Thread aborting...");
            lock (_initLock)
            {
                try
                {
                    // Thread.Abort is unsupported on .NET Core and later and throws, and a null
                    // thread from a repeated Stop throws as well. The catch still nulls the field,
                    // so the next Start creates a fresh thread.
                    this.ListnerThread.Abort();
                    this.ListnerThread = null;
                }
                catch
                {
                    this.ListnerThread = null;
                }

                log.Debug("IPP Listener Unregistering...");

                try
                {
                    // Unregister errors are ignored, so the stopped state is always recorded.
                    this.IppListner.Unregister();
                }
                catch
                {
                }

                this.IsStarted = false;
            }
            return true;
        }
        #endregion / Methods
        #endregion / IServer Implementation        

        #region / Method        
        /// <summary>
        /// Set Default Values
        /// </summary>
        /// <param name="cjvdevice">Device object</param>
        private void SetDefaultValues(CJVirtualDevice cjvdevice)
        {
            this.CJVirtualDevice = cjvdevice;
            this.IsStarted = false;
            this.ListnerThread = null;
            // The thread is made ahead of time so the first Start has one to run.
            this.ListnerThread = new Thread(IppListner.Register);
        }
        #endregion / Method        

        #region / IDisposable        
        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            // Stop runs only while IsStarted is true, so a server that was never started skips it.
            if (this.IsStarted)
            {
                this.Stop();
            }

            this.IsStarted = false;
            this.ListnerThread = null;

            if (this.CJVirtualDevice != null)
            {
                // The device is disposed before the listener, which was built from the same
                // device.
                this.CJVirtualDevice.Dispose();
            }

            if (this.IppListner != null)
            {
                this.IppListner.Dispose();
            }
        }
        #endregion / IDisposable            
    }
}
