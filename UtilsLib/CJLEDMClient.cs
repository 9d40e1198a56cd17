/*
 * Provides two abstract client bases with the same shape: a StatusUpdate event raised through
 * OnStatusUpdate, a protected Message string that starts empty, and a target address and save
 * location set only by the constructor. The address and location are private, so derived classes
 * cannot read them.
 */
using System;
using UtilsLib.Enumerations;
using System.Net;

namespace UtilsLib
{
    public abstract class CJLEDMClient
    {
        #region Events

        public event EventHandler<StatusUpdateEventArgs> StatusUpdate;

        protected virtual void OnStatusUpdate(StatusUpdateEventArgs e)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            EventHandler<StatusUpdateEventArgs> handler = this.StatusUpdate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Properties

        private string IPAddress { get; set; }

        private string SaveLocation { get; set; }

        protected string Message { get; set; }

        #endregion

        #region Constructor

        public CJLEDMClient(string ipAddress, string saveLocation)
        {
            this.Message = "";
            this.IPAddress = ipAddress;
            this.SaveLocation = saveLocation;
        }
        #endregion
    }

    public abstract class CJCDMClient
    {
        #region Events

        public event EventHandler<StatusUpdateEventArgs> StatusUpdate;

        protected virtual void OnStatusUpdate(StatusUpdateEventArgs e)
        {
            EventHandler<StatusUpdateEventArgs> handler = this.StatusUpdate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Properties

        private string IPAddress { get; set; }

        private string SaveLocation { get; set; }

        protected string Message { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor leaves IPAddress and SaveLocation null.
        /// </summary>
        public CJCDMClient()
        {
            this.Message = "";            
        }

        public CJCDMClient(string ipAddress, string saveLocation)
        {
            this.Message = "";
            this.IPAddress = ipAddress;
            this.SaveLocation = saveLocation;
        }
        #endregion
    }
}
