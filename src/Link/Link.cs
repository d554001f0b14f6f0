/*
 * Defines what every link type provides: Init and DeInit build and release its resources, Connect
 * and Disconnect run a session, Send writes bytes, and four events report traffic, received data
 * and connection changes. The base keeps the shared connected flag, which subclasses set, and a
 * dispose pattern they extend.
 */
using System;
using System.ComponentModel;

namespace SwitchRME.Link
{
    /// <summary>
    /// Абстрактный класс для наследования связи по разным соединениям 
    /// </summary>
    public abstract class Link : IDisposable
    {
        protected bool _disposed = false;
        /// <summary>
        /// Volatile because subclasses update it on socket callback threads while other threads
        /// read it.
        /// </summary>
        protected volatile bool _isConnected = false;
		public bool IsConnected 
        {
			get
			{
				return _isConnected;
			}
		}

        #region Link events model
        public abstract event EventHandler<DataTxRxArgs> DataTxRxEventHandler;
        public abstract event EventHandler<DataReceivedArgs> DataReceivedEventHandler;
        public abstract event EventHandler<EventArgs> ConnectedEventHandler;
        public abstract event EventHandler<EventArgs> DisconnectedEventHandler;
        #endregion

        #region Abstract methods & properties
        public enum LinkRole
		{
            Client,
            Server
        }
        public abstract LinkRole Role { get; }
        /// <summary>
        /// In EthernetLink, Event raises DataReceivedEventHandler, Discard drops incoming data, and
        /// Buffering keeps it until the setting changes to Event, which flushes it, or to Discard,
        /// which clears it.
        /// </summary>
        public enum ReceiveVariant
        { 
            Event,
            Discard,
            Buffering
        }
        public abstract ReceiveVariant ReceiveCfg { get; set; }

        public abstract void Init();
        public abstract void DeInit();
        public abstract void Connect();
        public abstract void Disconnect();
        public abstract void Send(byte[] data);
        #endregion
        #region Dispose model
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the object disposed; subclasses override it to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }
        #endregion 
        #region Protected methods
        /// <summary>
        /// Each subscriber is called on its own, marshalled through ISynchronizeInvoke when its
        /// target requires it, and any exception it throws is swallowed so the remaining ones still
        /// run.
        /// </summary>
        protected virtual void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> e, TEventArgs a) where TEventArgs : EventArgs
        {
            if (e != null)
            {
                foreach (EventHandler<TEventArgs> eh in e.GetInvocationList())
                {
                    try
                    {
                        ISynchronizeInvoke si = eh.Target as ISynchronizeInvoke;
                        if ((si != null) && si.InvokeRequired)
                        {
                            si.Invoke(eh, new object[] { this, a });
                        }
                        else
                        {
                            eh(this, a);
                        }
                    }
                    catch {}
                }
            }
        }
        #endregion 
    }
}
