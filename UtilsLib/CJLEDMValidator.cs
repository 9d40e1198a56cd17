/*
 * Supplies validator subclasses with a StatusUpdate event; OnStatusUpdate copies the delegate
 * before the null check and raises it with this instance as sender.
 */
using LogUtilLib;
using UtilsLib.Common;
using System;

namespace UtilsLib
{
    public abstract class CJLEDMValidator
    {
        #region Event

        protected virtual void OnStatusUpdate(StatusUpdateEventArgs e)
        {
            EventHandler<StatusUpdateEventArgs> handler = this.StatusUpdate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<StatusUpdateEventArgs> StatusUpdate;
        #endregion
    }
}
