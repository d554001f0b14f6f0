/*
 * Relays data between one software-side link and whichever of two modem links, basic or reserve,
 * is the current work link. Start initialises all three; the software link buffers what it
 * receives and both modem links discard theirs. When the software link connects, the basic modem
 * is tried first and the reserve one on failure. Once one is up, both sides switch to event
 * delivery, which flushes the buffered bytes onward. Losing the work link disconnects the software
 * link, and traffic events from all three links are re-raised with their source marked.
 */
using System;
using System.Windows.Forms;
using SwitchRME.Link;
using System.ComponentModel;

namespace SwitchRME
{
	/// <summary>
	/// Класс, содержащий механизм перекрёстных связей между каналами связи, 
    /// необходимых для работы ATSWPSwitch в режиме резервирования 
    /// </summary>
	public class Double : IDisposable
	{
        protected bool _disposed = false;
		public string label;
        /// <summary>
        /// Start sets it to 1 and Stop to 0; DLListViewItem starts an object at once when it is 1.
        /// </summary>
        public int startMode = 0;
        //----------------------------------------------------
        public event EventHandler<DataTxRxArgs> DataTxRxEventHandler;
        /// <summary>
        /// Calls each subscriber separately, marshalling onto its thread through ISynchronizeInvoke
        /// when the target needs that, such as a form or control, and swallows any handler's
        /// exception so the rest still run.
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
                    catch
                    {
                    }
                }
            }
        }
        private void _DataTxRxEventHandler(object sender, DataTxRxArgs e)
        {
            // Links raise events with themselves as sender, so identity tells which one the
            // traffic came from; the shared args object is tagged in place before forwarding.
            if (sender == softLink)
            {
                e._src = DataTxRxArgs.Src.Software;
            }
            else if (sender == modemBLink)
            {
                e._src = DataTxRxArgs.Src.Basic;
            }
            else if (sender == modemRLink)
            {
                e._src = DataTxRxArgs.Src.Recerve;
            }
            RaiseEvent(DataTxRxEventHandler, e);
        }

        //----------------------------------------------------
        protected Link.Link softLink;
        /// <summary>
        ///канал связи с สบโ-777, общей он для основного Modem.BLink и резервного Modem.RLink каналов связи
        /// </summary>
        public Link.Link SoftLink
        {
            get
            {
                return softLink;
            }
            set
            {
                SetSoftLink(ref this.softLink, value);
            }
        }

		protected Link.Link modemBLink;
        /// <summary>
        ///канал связи с основным модемом
        /// </summary>
		public Link.Link ModemBLink
		{
			get
			{
				return modemBLink;
			}
			set
			{
				SetWorkLink(ref this.modemBLink, value);
			}
		}

        protected Link.Link modemRLink;
        /// <summary>
        ///канал связи с резервным модемом
        /// </summary>
        public Link.Link ModemRLink
		{
			get
			{
				return modemRLink;
			}
			set
			{
				SetWorkLink(ref this.modemRLink, value);
			}
		}

        private void SetSoftLink(ref Link.Link oldLink, Link.Link newLink)
        {
			// Setting the same link again is a no-op; a replaced link is deinitialised before the
			// new one is wired to the software-side handlers.
			if (!ReferenceEquals(oldLink, newLink))
			{
				if (oldLink != null)
				{
					oldLink.DeInit();
				}
				if (newLink != null)
				{
					newLink.DataTxRxEventHandler += _DataTxRxEventHandler;
                    newLink.ConnectedEventHandler += _softLink_ConnectedEventHandler;
                    newLink.DisconnectedEventHandler += _softLink_DisconnectedEventHandler;
                    newLink.DataReceivedEventHandler += _softLink_DataReceivedEventHandler;
				}
				oldLink = newLink;
			}
        }

        private void SetWorkLink(ref Link.Link oldLink, Link.Link newLink)
        {
			// Both modem links get the same work handlers, which tell them apart by sender and act
			// only on the current work link.
			if (!ReferenceEquals(oldLink, newLink))
			{
				if (oldLink != null)
				{
					oldLink.DeInit();
				}
				if (newLink != null)
				{
					newLink.DataTxRxEventHandler += _DataTxRxEventHandler;

					newLink.ConnectedEventHandler += _workLink_ConnectedEventHandler;
					newLink.DisconnectedEventHandler += _workLink_DisconnectedEventHandler;
					newLink.DataReceivedEventHandler += _workLink_DataReceivedEventHandler;
				}
				oldLink = newLink;
			}
        }

        /// <summary>
        /// The basic modem when the software link connects, the reserve one if basic is not
        /// connected, and null once a server-role reserve also fails.
        /// </summary>
        private Link.Link workLink;

        protected bool isStarted = false;
        public bool IsStarted
        {
            get
            {
                return isStarted;
            }
        }

        #region Public Methods
        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Assumes all three links were assigned.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    workLink = null;
                    modemBLink.Dispose();
                    modemRLink.Dispose();
                    softLink.Dispose();
                }
                _disposed = true;
            }
        }

        public void Start() 
        {
            if (isStarted) return;
            try
            {
                InitLinks();
                startMode = 1;
                isStarted = true;
            }
            catch (Exception e) 
            {
                // A failure part-way leaves some links initialised, so all are torn down before
                // rethrowing to the caller, which DLListViewItem reports.
                DeInitLinks();
                throw e;
            }
        }

        public void Stop() 
        {
            if (!isStarted) return;
            DeInitLinks();
            startMode = 0;
            isStarted = false;
        }
        #endregion 

        #region Protected methods
        /// <summary>
        /// Role throws on an uninitialised link, so each Init comes before its Role check. A
        /// server-role modem starts accepting now, while a client-role one is dialled only once the
        /// software link connects.
        /// </summary>
        protected void InitLinks() 
        {
            softLink.Init();
			softLink.ReceiveCfg = Link.Link.ReceiveVariant.Buffering;
            softLink.Connect();
            modemBLink.Init();
			modemBLink.ReceiveCfg = Link.Link.ReceiveVariant.Discard;
			if (modemBLink.Role == Link.Link.LinkRole.Server)
			{
				modemBLink.Connect();
			}
            modemRLink.Init();
			modemRLink.ReceiveCfg = Link.Link.ReceiveVariant.Discard;
			if (modemRLink.Role == Link.Link.LinkRole.Server)
			{
				modemRLink.Connect();
			}
        }

        protected void DeInitLinks()
        {
            // Switching to Discard first drops anything still buffered before the link is torn
            // down.
            softLink.ReceiveCfg = Link.Link.ReceiveVariant.Discard;
            softLink.DeInit();
            modemBLink.ReceiveCfg = Link.Link.ReceiveVariant.Discard;
            modemBLink.DeInit();
            modemRLink.ReceiveCfg = Link.Link.ReceiveVariant.Discard;
            modemRLink.DeInit();
        }
        #endregion 

        #region Private methods
        private void _softLink_ConnectedEventHandler(object sender, EventArgs e)
        {
			// Software data is held from here until a work link connects and switches it to Event.
			softLink.ReceiveCfg = Link.Link.ReceiveVariant.Buffering;
            workLink = modemBLink;
            // A server-role modem is already accepting, so its state is checked at once; a
            // client-role one is dialled, and the outcome arrives later through
            // ConnectedEventHandler, which is raised on failure as well.
            if (workLink.Role == Link.Link.LinkRole.Server)
			{
				this._workLink_ConnectedEventHandler(workLink, new EventArgs());
			}
			else
			{
				workLink.Connect();
			}
        }

        private void _softLink_DisconnectedEventHandler(object sender, EventArgs e)
        {
            softLink.ReceiveCfg = Link.Link.ReceiveVariant.Discard;
            // Only a client-role modem is dropped; a server-role one keeps its connection.
            if (workLink.Role != Link.Link.LinkRole.Server)
            {
                workLink.Disconnect();
            }
        }

        private void _softLink_DataReceivedEventHandler(object sender, DataReceivedArgs e)
        {
            if (workLink.IsConnected)
            {
                workLink.Send(e.Data);
            }
        }

        private void _workLink_ConnectedEventHandler(object sender, EventArgs e)
		{
			Link.Link workLink = sender as Link.Link;
			// Completions from a modem that is not the current work link, such as a late connect
			// of the other one, are ignored.
			if (!ReferenceEquals(workLink, this.workLink))
			{
				return;
			}

			if (ReferenceEquals(workLink, modemBLink))
			{
				// A basic link that is not connected hands over to the reserve one, and the same
				// checks run again for it straight away.
				if (!workLink.IsConnected)
				{
					this.workLink = modemRLink;
                    _workLink_ConnectedEventHandler(this.workLink, new EventArgs());
					return;
				}
			}
			else if (ReferenceEquals(workLink, modemRLink))
			{
				if (!workLink.IsConnected)
				{
					// With both down, a server-role reserve gives up by disconnecting the software
					// link, while a client-role one is redialled; each failed attempt is reported
					// again and lands back here, so retries continue until it connects.
					if (this.workLink.Role == Link.Link.LinkRole.Server)
					{
						this.softLink.Disconnect();
						this.workLink = null;
					}
					else
					{
						this.workLink.Connect();
					}
					return;
				}
			}
            // Switching the software link to Event flushes its buffered bytes through the relay to
            // the work link, then forwards later data as it arrives.
            softLink.ReceiveCfg = Link.Link.ReceiveVariant.Event;
			workLink.ReceiveCfg = Link.Link.ReceiveVariant.Event;
		}

		private void _workLink_DisconnectedEventHandler(object sender, EventArgs e)
		{
			Link.Link workLink = sender as Link.Link;
			if (!ReferenceEquals(workLink, this.workLink))
			{
				return;
			}

			// Losing the current work link also disconnects the software link, so the relay is
			// torn down on both sides.
			workLink.ReceiveCfg = Link.Link.ReceiveVariant.Discard;
			if (softLink.IsConnected)
			{
				softLink.Disconnect();
			}
		}

		private void _workLink_DataReceivedEventHandler(object sender, DataReceivedArgs e)
		{
			Link.Link workLink = sender as Link.Link;
			if (!ReferenceEquals(workLink, this.workLink))
			{
				return;
			}

            // Bytes from the current work link reach the software link only while it is connected;
            // otherwise they are dropped.
            if (softLink.IsConnected)
            {
                softLink.Send(e.Data); 
            }
        }
        #endregion 
    }
}
