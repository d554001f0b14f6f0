/*
 * Carries bytes over one TCP connection, either as a server that keeps accepting and lets each
 * newly accepted peer replace the current one, or as a client that dials with a fresh socket on
 * each attempt. Init builds the sockets from the configuration and must precede Connect; DeInit
 * closes them. Completion callbacks, Disconnect and re-arming of accept or connect all serialise
 * on _lockSynch, while the lock on _receiveBuffer orders delivery against ReceiveCfg changes. With
 * ATSWP enabled, each new connection must pass a 20-byte ID exchange, and received bytes are
 * unpacked into framed commands rather than passed on raw.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SwitchRME.Link
{
    /// <summary>
    /// Класс организующий связь по ethernet 
    /// </summary>
	public class EthernetLink : Link
	{
		protected object _lockSynch = new object();
        /// <summary>
        /// One receive buffer of this size is reused for every read on the current connection, so
        /// each read yields at most 1024 bytes.
        /// </summary>
        protected const int BUFFER_SIZE = 1024;
        private LinkRole _linkRole = LinkRole.Server;
        /// <summary>
        /// Disconnect raises it outside the lock so an ID wait loop on another thread stops early;
        /// volatile so that loop sees the change.
        /// </summary>
        protected volatile bool _breakFlag = false;
        protected bool _isInited = false;
        protected EthernetConfig _ethernetConfig;
        protected byte[] _buffer = new byte[BUFFER_SIZE];
        /// <summary>
        /// Holds bytes received while ReceiveCfg is Buffering until it switches to Event or
        /// Discard.
        /// </summary>
        private List<byte> _receiveBuffer = new List<byte>();
        protected ReceiveVariant _receiveCfg = ReceiveVariant.Event;
        protected Socket _sTcpSocket;
        protected Socket _cTcpSocket;
        /// <summary>
        /// Reused for every accept or connect; Init fixes its UserToken and RemoteEndPoint.
        /// </summary>
        private SocketAsyncEventArgs _socketConnectEventArg;
        private SocketAsyncEventArgs _socketReceiveEventArg;
        private StreamAnalyser _streamAnalyser;

        #region Link events
        public override event EventHandler<DataTxRxArgs> DataTxRxEventHandler;
        public override event EventHandler<DataReceivedArgs> DataReceivedEventHandler;
        public override event EventHandler<EventArgs> ConnectedEventHandler;
        public override event EventHandler<EventArgs> DisconnectedEventHandler;
        #endregion 
        public EthernetLink(EthernetConfig ethernetConfig)
        {
            _ethernetConfig = ethernetConfig;
            _streamAnalyser = new StreamAnalyser();
        }

        public override void Init()
        {
            if (_isInited) return;
            IPAddress ipAddr;
            // A host that is not a literal IP address, such as a host name, becomes IPAddress.Any.
            if (!IPAddress.TryParse(_ethernetConfig.tcpipConfig.host, out ipAddr)) ipAddr = IPAddress.Any;
            IPEndPoint ipEndPoint = new IPEndPoint(ipAddr, _ethernetConfig.tcpipConfig.port);
            // IPv6 is used only when the OS supports it and the address is IPv6; everything else
            // gets an IPv4 socket.
            var addressFamily = ((Socket.OSSupportsIPv6) && (ipEndPoint.AddressFamily == AddressFamily.InterNetworkV6)) ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
            Socket sTcpSocket = new Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp);
            // socketRole must match "Server" or "Client" exactly; a server binds and listens with
            // a backlog of 4, while a client's single socket fills both fields.
            if (_ethernetConfig.socketRole == "Server")
            {
				_linkRole = LinkRole.Server;
                _sTcpSocket = sTcpSocket;
                _sTcpSocket.Bind(ipEndPoint);
                _sTcpSocket.Listen(4);
            }
            else if (_ethernetConfig.socketRole == "Client")
            {
				_linkRole = LinkRole.Client;
                _cTcpSocket = _sTcpSocket = sTcpSocket;
            }
            _socketConnectEventArg = new SocketAsyncEventArgs();
            _socketConnectEventArg.UserToken = sTcpSocket;
            _socketConnectEventArg.RemoteEndPoint = ipEndPoint;
            _socketConnectEventArg.Completed += SocketEventArg_Completed;

            _isInited = true;
        }

        public override void DeInit()
        {
			if (!_isInited)
			{
				return;
			}
            // Unhooking before disposal keeps a pending accept or connect, aborted by the close
            // below, from being routed back into this object.
            _socketConnectEventArg.Completed -= SocketEventArg_Completed;
            _socketConnectEventArg.Dispose();
            Disconnect();
			if (_sTcpSocket != null)
			{
				_sTcpSocket.Close();
			}
            _isInited = false;
        }

		public override void Connect()
		{
			if (!_isInited)
			{
				return;
			}
			if (_linkRole == LinkRole.Client)
			{
				// Under Mono a reused socket keeps its last connection's pending receive, which takes the next connection's first bytes.
				DeInit();
				Init();
			}
            BeginConnectAsync();
        }

		public override void Disconnect()
		{
			if (!_isInited)
			{
				return;
			}
            // Set before the lock so a pending ID wait ends, whether it sleeps with the lock held
            // or waits with it released.
            _breakFlag = true;
            lock (_lockSynch)
            {
                if (_isConnected)
                {
					_socketReceiveEventArg.Completed -= SocketEventArg_Completed;
					_socketReceiveEventArg.Dispose();
					try
					{
						_cTcpSocket.Shutdown(SocketShutdown.Both);
						// Only a client asks to reuse its socket; a server's accepted socket is
						// closed for good.
						_cTcpSocket.Disconnect(_ethernetConfig.socketRole.Equals("Client"));
					}
					catch (Exception err)
					{
						// A reset connection may refuse these; it is closed all the same.
						Console.Write("Message: " + err.Message + "\r\nTarget: " + err.TargetSite + "\r\nTrace: " + err.StackTrace);
					}
					_cTcpSocket.Close();
					_isConnected = false;
					// Raised while still holding the lock, so handlers run before any other
					// completion is processed.
					this.RaiseEvent(DisconnectedEventHandler, new EventArgs());
                }
            }
        }

        private void SocketEventArg_Completed(object sender, SocketAsyncEventArgs e)
        {
            lock (_lockSynch)
            {
                switch (e.LastOperation)
                {
                    case SocketAsyncOperation.Accept:
                        AcceptCallback(sender, e);
                        break;
                    case SocketAsyncOperation.Connect:
                        ConnectCallback(sender, e);
                        break;
                    case SocketAsyncOperation.Receive:
                        // Only the current connection's receive counts, even once a reset has cleared Connected.
                        if (sender == _cTcpSocket) ReceiveCallback(sender, e);
                        break;
                }
            }
        }

        private void AcceptCallback(object sender, SocketAsyncEventArgs e)
        {
            Connect(sender, e);
        }

        private void ConnectCallback(object sender, SocketAsyncEventArgs e)
        {
            Connect(sender, e);
        }

        private void Connect(object sender, SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                _breakFlag = true;
                // Without ATSWP, every successful accept or connect counts as identified.
                bool identified = true;
                // A connect leaves AcceptSocket null; the client's own socket is the connected one.
                Socket socket = e.AcceptSocket ?? _cTcpSocket;
                // Cleared so the next AcceptAsync on the shared args creates a fresh socket
                // instead of being handed this one.
                e.AcceptSocket = null;
				if (_ethernetConfig.atswpEnable)
				{
					identified = ATSWPIdentify(socket);
				}
				if (identified)
                {
					if (_linkRole == LinkRole.Server)
					{
						// A server holds one connection at a time: a newly identified peer drops
						// the current one, which raises DisconnectedEventHandler before
						// ConnectedEventHandler fires for the new one.
						if (_isConnected)
						{
							Disconnect();
						}
						_cTcpSocket = socket;
					}
					_isConnected = true;
                }
                else
                {
                    // A server raises no event for a rejected peer; a client, still not connected,
                    // then takes the failed-attempt path below.
                    socket.Disconnect(_linkRole == LinkRole.Client);
                    socket.Close();
                }
				if (identified)
				{
					// Created before handlers run, since one may Disconnect at once.
					_socketReceiveEventArg = new SocketAsyncEventArgs();
					_socketReceiveEventArg.UserToken = _cTcpSocket;
					_socketReceiveEventArg.SetBuffer(_buffer, 0, _buffer.Length);
					_socketReceiveEventArg.Completed += SocketEventArg_Completed;
					this.RaiseEvent(ConnectedEventHandler, new EventArgs());

					try
					{
						// A receive that completes synchronously raises no Completed event, so it
						// is handled inline.
						bool pending = _cTcpSocket.ReceiveAsync(_socketReceiveEventArg);
						if (!pending)
						{
							ReceiveCallback(_cTcpSocket, _socketReceiveEventArg);
						}
					}
					catch (Exception err)
					{
						Console.Write("Message: " + err.Message + "\r\nTarget: " + err.TargetSite + "\r\nTrace: " + err.StackTrace);
					}
				}
            }
			if (_linkRole == LinkRole.Server)
			{
				// The server re-arms accept after every completion, successful or not, so it keeps
				// listening for a replacement peer.
				BeginConnectAsync();
			}
			else if (!_isConnected)
			{
				// A failed client attempt gets a fresh socket and is reported too, so handlers must check IsConnected.
				DeInit();
				Init();
				this.RaiseEvent(ConnectedEventHandler, new EventArgs());
			}
        }

        private void ReceiveCallback(object sender, SocketAsyncEventArgs e)
        {
            // Zero bytes on success means the peer closed its side; that and any socket error both
            // end the connection through Disconnect.
            if (e.SocketError == SocketError.Success)
            {
                if (e.BytesTransferred > 0)
                {
                    // Raw bytes are reported before any ATSWP unpacking, so traffic observers see
                    // the data as it arrived.
                    this.RaiseEvent(DataTxRxEventHandler, new DataTxRxArgs(DataTxRxArgs.TxRx.Rx, e.Buffer, 0, e.BytesTransferred));
					if (_ethernetConfig.atswpEnable)
					{
						DriveThroughStreamAnalyser(e.Buffer, 0, e.BytesTransferred);
					}
					else
					{
						RaiseReceive(e.Buffer, 0, e.BytesTransferred);
					}
                    try
                    {
                        // Re-arming here keeps one receive pending; a synchronous completion
                        // recurses, one level per chunk already waiting.
                        bool pending = _cTcpSocket.ReceiveAsync(_socketReceiveEventArg);
                        if (!pending)
                        {
                            ReceiveCallback(_cTcpSocket, _socketReceiveEventArg);
                        }
                    }
                    catch (Exception err)
                    {
						Console.Write("Message: " + err.Message + "\r\nTarget: " + err.TargetSite + "\r\nTrace: " + err.StackTrace);
                    }
                }
                else
                {
                    Disconnect();
                }
            }
            else
            {
                Disconnect();
            }
        }

        private void RaiseReceive(byte[] bytes, int startIndex, int length)
        {
            // The I/O thread and the ReceiveCfg setter take turns with the buffer.
            lock (_receiveBuffer)
            {
                // Event passes the chunk straight to subscribers, Buffering appends it in order,
                // and Discard drops it.
                switch (_receiveCfg)
                {
					case ReceiveVariant.Event:
						this.RaiseEvent(DataReceivedEventHandler, new DataReceivedArgs(bytes, 0, length));
						break;
					case ReceiveVariant.Buffering:
                        for (int i = startIndex; i < (startIndex + length); i++)
                        {
                            _receiveBuffer.Add(bytes[i]);
                        }
						break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reports the bytes as Tx before a blocking send, and returns the count sent, or 0 if the
        /// send threw.
        /// </summary>
        private int SendProxy(byte[] buffer)
        {
            int sended = 0;
            try
            {
				this.RaiseEvent(DataTxRxEventHandler, new DataTxRxArgs(DataTxRxArgs.TxRx.Tx, buffer, 0, buffer.Length));
                sended = _cTcpSocket.Send(buffer);
            }
            catch (Exception e)
            {
				Console.Write("Message: " + e.Message + "\r\nTarget: " + e.TargetSite + "\r\nTrace: " + e.StackTrace);
            }
            return sended;
        }

		private void DriveThroughStreamAnalyser(byte[] bytes, int startIndex, int length)
        {
            byte cmd;
            // Each returned packet is unpacked into a command byte and a payload.
            byte[][] streamATSWP = _streamAnalyser.AnalyseATSWP(bytes, startIndex, length);
			foreach (byte[] atswp in streamATSWP)
			{
				byte[] data = ATSWP.UnpackFromATSWP(atswp, out cmd);
				// Command 0x00 carries user data, matching what Send packs, and is raised as an
				// event whatever ReceiveCfg is.
				if(cmd == 0x00)
				{
					this.RaiseEvent(DataReceivedEventHandler, new DataReceivedArgs(data));
				}
				else if (cmd == 0xC6)
				{
					string idReq = System.Text.Encoding.ASCII.GetString(data);
					// A request is answered only when it equals modemId plus a newline. Example:
					// with modemId "M1", a request of "M1\n" gets selfId back, or "NO_ID" when
					// selfId is empty.
					if (idReq == "NO_ID\n")
					{
						idReq = "";
					}
					string idRpl = (_ethernetConfig.selfId.Length == 0) || (idReq.Length == 0) ? "NO_ID" : _ethernetConfig.selfId;
					if (idReq == _ethernetConfig.modemId + '\n')
					{
						SendProxy(ATSWP.PackToATSWP_C6A(idRpl));
					}
				}
			}
        }

		private bool ATSWPIdentify(Socket socket)
        {
			// An empty modemId needs no exchange and counts as identified at once.
			bool r = _ethernetConfig.modemId.Length == 0;
            _breakFlag = false;
            // Polls every 100 ms for up to 30 s (300 rounds) until 20 bytes are waiting; the first
            // 20-byte read ends the loop, matched or not.
            for (int timeout = 30000; !_breakFlag && !r && timeout > 0; timeout -= 100)
            {
                if (socket.Available >= 20)
                {
                    try
                    {
                        byte[] remoteBuffer = new byte[20];
                        socket.Receive(remoteBuffer, 0, remoteBuffer.Length, SocketFlags.None);
						string remoteIdStr = System.Text.Encoding.ASCII.GetString(remoteBuffer);
						// Only the first modemId.Length characters are compared, e.g. modemId "AB"
						// accepts "AB" followed by 18 padding bytes; a modemId over 20 characters
						// makes Remove throw, which is caught and leaves the peer unidentified.
						if (remoteIdStr.Remove(_ethernetConfig.modemId.Length) == _ethernetConfig.modemId)
                        {
                            remoteBuffer = System.Text.Encoding.ASCII.GetBytes(_ethernetConfig.selfId.PadRight(20, '\x00'));
                            socket.Send(remoteBuffer);
							r = true;
                        }
                    }
                    catch (Exception e)
                    {
						Console.Write("Message: " + e.Message + "\r\nTarget: " + e.TargetSite + "\r\nTrace: " + e.StackTrace);
                    }
                    break;
                }
				// A server waits with the lock released, so its current connection's data still flows.
				else if (_linkRole == LinkRole.Server) System.Threading.Monitor.Wait(_lockSynch, 100);
				else System.Threading.Thread.Sleep(100);
            }
            return r;
        }

        protected void BeginConnectAsync()
        {
            lock (_lockSynch)
            {
                try
                {
                    if (_linkRole == LinkRole.Server)
					{
						// As with receives, a synchronous completion is handled inline.
						bool pending = _sTcpSocket.AcceptAsync(_socketConnectEventArg);
						if (!pending)
						{
							AcceptCallback(_sTcpSocket, _socketConnectEventArg);
						}
                    }
                    else if (_linkRole == LinkRole.Client) 
                    {
                        bool pending = _cTcpSocket.ConnectAsync(_socketConnectEventArg);
                        if (!pending)
                        {
                            // For a client both socket fields name the same socket, so either is a
                            // valid sender.
                            ConnectCallback(_sTcpSocket, _socketConnectEventArg);
                        }
                    }
                }
                catch (Exception e)
                {
					Console.Write("Message: " + e.Message + "\r\nTarget: " + e.TargetSite + "\r\nTrace: " + e.StackTrace);
                }
            }
        }

		#region Link properties and methods
		public bool IsInited
		{
			get
			{
				return _isInited;
			}
		}

		public override LinkRole Role
		{
			get
			{
				// The role is only known after Init has read the configuration.
				if (!_isInited)
				{
					throw new Exception("Link is not initialized");
				}
				return _linkRole;
			}
		}

        public EthernetConfig EthCfg
        {
            get
            {
                return _ethernetConfig;
            }
			set
			{
				// Init builds the sockets from this configuration, so it may change only between
				// DeInit and the next Init.
				if (_isInited)
				{
					throw new Exception("Required to deinitialize a link");
				}
				_ethernetConfig = value;
			}
        }

		public override ReceiveVariant ReceiveCfg
		{
			get
			{
                return _receiveCfg;
			}
            set
            {
                lock (_receiveBuffer)
                {
                    _receiveCfg = value;
                    // Switching to Event hands everything buffered to subscribers as one chunk,
                    // even an empty one, before any newer data, since the receive path waits on
                    // the same lock; Monitor is reentrant, so the nested RaiseReceive can take it
                    // again.
                    if (value == ReceiveVariant.Event)
                    {
                        byte[] bytes = _receiveBuffer.ToArray();
                        _receiveBuffer.Clear();
                        RaiseReceive(bytes, 0, bytes.Length);
                    }
                    else if (value == ReceiveVariant.Discard)
                    {
                        _receiveBuffer.Clear();
                    }
                }
            }
		}

		public override void Send(byte[] data)
		{
			if (_isConnected)
			{
				// Sends are skipped while disconnected; with ATSWP on, data is first wrapped as a
				// command 0x00 packet.
				if (_ethernetConfig.atswpEnable)
				{
					data = ATSWP.PackToATSWP_00(data);
				}
				SendProxy(data);
			}
		}
		#endregion

        #region Protected methods
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // DeInit disconnects and closes the sockets, and does nothing on a link that
                    // was never initialised.
                    DeInit();
                }
                _disposed = true;
            }
        }
        #endregion
    }
}
