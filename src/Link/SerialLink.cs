/*
 * Runs a client link over a serial port, either directly or through a modem dialled with AT
 * commands when a phone number is configured. Connect opens the port on a background thread.
 * Disconnect, the idle timer and Dispose all tear it down under the same lock. _breakFlag lets
 * Disconnect cut short AT waits that are still running. Every byte written or read goes through
 * WriteProxy or ReadProxy, so DataTxRxEventHandler sees AT traffic as well as payload.
 */
namespace SwitchRME.Link
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Text;
    using System.Threading;

    public class SerialLink : Link
    {
        protected bool _breakFlag;
        protected bool _flowEnable;
        protected STFConfig _stfConfig;
        protected bool _isInited;
        protected SerialPort _serialPort;
        protected System.Threading.Timer _noDataTimer;

        public STFConfig StfCfg
        {
            get {
                return _stfConfig;
            }
            set
            {
                // The configuration is frozen after Init. Flow control counts as on when handshake
                // bit 2 is set, which covers the RequestToSend modes of Handshake.
                if (_isInited) return;
                _stfConfig = value;
                _flowEnable = ((value.serialConfig.handshake & 2) != 0);
            }
        }
        public bool IsInited { get { return _isInited; } }
        public override LinkRole Role { get { return LinkRole.Client; } }
        public override ReceiveVariant ReceiveCfg
        {
            get { return ReceiveVariant.Event; }
            // Reception is always event-driven, so assignments are ignored.
            set { }
        }

        public override event EventHandler<DataTxRxArgs> DataTxRxEventHandler;
        public override event EventHandler<DataReceivedArgs> DataReceivedEventHandler;
        public override event EventHandler<EventArgs> ConnectedEventHandler;
        public override event EventHandler<EventArgs> DisconnectedEventHandler;

        protected object _lockSynch = new object();

        public SerialLink(STFConfig stfConfig)
        {
            StfCfg = stfConfig;
            _serialPort = new SerialPort();
            // The timer is created disarmed; -1 for due time and period is Timeout.Infinite.
            _noDataTimer = new System.Threading.Timer(new TimerCallback(NoDataCheck), null, -1, -1);
        }

        public override void Init()
        {
            if (_isInited) return;
            _isInited = true;
        }

        public override void DeInit()
        {
            Disconnect();
            _isInited = false;
        }

        public override void Connect()
        {
            if (!_isInited) return;
            // Connect returns at once. ConnectedEventHandler fires after the attempt even when it
            // fails, so handlers must check the connection state themselves.
            new Thread(() =>
            {
                lock (_lockSynch)
                {
                    _serialPort.PortName = _stfConfig.serialConfig.port;
                    _serialPort.BaudRate = _stfConfig.serialConfig.baudrate;
                    _serialPort.Parity = (Parity)_stfConfig.serialConfig.parity;
                    _serialPort.DataBits = _stfConfig.serialConfig.dataBits;
                    _serialPort.StopBits = (StopBits)_stfConfig.serialConfig.stopBits;
                    _serialPort.Handshake = (Handshake)_stfConfig.serialConfig.handshake;
                    _noDataTimer.Change(-1, -1);
                    if (_flowEnable) _serialPort.DtrEnable = true;
                    try
                    {
                        _serialPort.Open();
                        if (string.IsNullOrEmpty(_stfConfig.phoneNumber))
                        {
                            // Without a phone number the port counts as connected right after
                            // opening, unless flow control is on, in which case DSR and CD must
                            // both be held.
                            if (!_flowEnable || ((_flowEnable && _serialPort.DsrHolding) && _serialPort.CDHolding))
                            {
                                _isConnected = true;
                            }
                        }
                        else if (!_flowEnable || (_flowEnable && _serialPort.DsrHolding))
                        {
                            // _breakFlag is passed by ref so that a Disconnect during dialling (up
                            // to 120 s) ends the wait early and frees the lock.
                            if (SRAt("ATH1", 5000, ref _breakFlag).StartsWith("OK"))
                            {
                                string at = "ATD" + _stfConfig.tonalPulse + _stfConfig.phoneNumber;
                                if (SRAt(at, 120000, ref _breakFlag).StartsWith("CONNECT") 
                                    && (!_flowEnable || (_flowEnable && _serialPort.CDHolding)))
                                {
                                    _isConnected = true;
                                }
                                else
                                {
                                    // On a failed dial the modem is told to hang up; the reply is
                                    // not checked.
                                    SRAt("ATH0", 2000, ref _breakFlag).StartsWith("OK");
                                }
                            }
                        }
                        if (!_isConnected)
                        {
                            _serialPort.Close();
                        }
                        else
                        {
                            _serialPort.PinChanged += _serialPort_PinChanged;
                            _serialPort.DataReceived += _serialPort_DataReceived;
                            // The idle timer is armed only once the link is up; when it fires,
                            // NoDataCheck disconnects.
                            _noDataTimer.Change(_stfConfig.noDataTimeout, -1);
                        }
                    }
                    catch { _serialPort.Close(); }
                }
                this.RaiseEvent(ConnectedEventHandler, new EventArgs());
            }).Start();
        }

        public override void Disconnect()
        {
            if (!_isInited) return;
            // Setting the flag first aborts any SRAt still running in Connect, so the lock below
            // can be taken.
            _breakFlag = true;
            lock (_lockSynch)
            {
                if (_isConnected)
                {
                    _serialPort.DataReceived -= _serialPort_DataReceived;
                    _serialPort.PinChanged -= _serialPort_PinChanged;
                    _noDataTimer.Change(-1, -1);
                    try
                    {
                        if (!string.IsNullOrEmpty(_stfConfig.phoneNumber))
                        {
                            // A separate flag is used because _breakFlag is already true and would
                            // make SRAt return at once.
                            bool bRespRecvFlag = false;
                            bool statusOk = false;
                            for (int i = 0; (i < 3) && !statusOk; i++)
                            {
                                // "+++" switches the modem to command mode and is tried up to
                                // three times before ATH0 hangs up.
                                statusOk = SRAt("+++", 2000, ref bRespRecvFlag).StartsWith("OK");
                            }
                            if (statusOk)
                            {
                                statusOk = SRAt("ATH0", 2000, ref bRespRecvFlag).StartsWith("NO CARRIER");
                            }
                        }
                    }
                    catch { }
                    // The port is closed even if the modem never answered or the line failed.
                    _serialPort.Close();
                    _isConnected = false;
                    this.RaiseEvent(DisconnectedEventHandler, new EventArgs());
                }
            }
            _breakFlag = false;
        }

        public override void Send(byte[] data)
        {
            if (_breakFlag || !_isConnected) return;
            // Only sending restarts the idle timer; received data does not.
            _noDataTimer.Change(_stfConfig.noDataTimeout, -1);
            WriteProxy(data, 0, data.Length);
        }

        #region private helper functions
        /// <summary>
        /// Sends a command and returns the text between the first and last CRLF of the reply, or ""
        /// if fewer than two arrived or the wait was aborted.
        /// </summary>
        private string SRAt(string at, int timeout, ref bool breakFlag)
        {
            if (breakFlag) return "";

            byte[] buffer = null;

            //应该为方便直接输入“ATxxx”,添加上回车
            if (at != "+++") at += '\r';
            buffer = Encoding.ASCII.GetBytes(at);
            WriteProxy(buffer, 0, buffer.Length);
            List<byte> list = new List<byte>();
            List<ushort> crlfIndexes = new List<ushort>();
            ushort startIndex = 0;
            // The port is polled every 100 ms until the timeout runs out or, after a CRLF has been
            // seen, a poll brings no new bytes.
            while ((timeout >= 0) && !breakFlag)
            {
                if (_serialPort.BytesToRead != 0)
                {
                    buffer = new byte[_serialPort.BytesToRead];
                    Array.Resize(ref buffer, ReadProxy(buffer, 0, buffer.Length));
                    list.AddRange(buffer);
                    for (int j = startIndex; j < list.Count; j++)
                    {
                        if (((list[j] == 13) && ((list.Count - j) >= 2)) && (list[j + 1] == 10))
                        {
                            crlfIndexes.Add((ushort)j);
                        }
                    }
                    // Scanning resumes at the last byte so a CR at the end of one chunk still
                    // pairs with an LF in the next.
                    startIndex = (ushort)(list.Count - 1);
                }
                else if (crlfIndexes.Count != 0)
                {
                    break;
                }
                Thread.Sleep(100);
                timeout -= 100;
            }
            if (crlfIndexes.Count > 1)
            {
                // For an echoed reply "ATH1\r\r\nOK\r\n" the CRLFs are at 5 and 9; cutting from 9
                // and then through 6 leaves "OK".
                list.RemoveRange(crlfIndexes[crlfIndexes.Count - 1], list.Count - crlfIndexes[crlfIndexes.Count - 1]);
                list.RemoveRange(0, crlfIndexes[0] + 2);
                buffer = list.ToArray();
            }
            else buffer = null;
            if (buffer != null) return Encoding.ASCII.GetString(buffer);
            else return "";
        }

        private void _serialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
        }

        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (!_breakFlag)
                {
                    List<byte> list = new List<byte>();
                    // The port is drained with 10 ms pauses so that bytes arriving close together
                    // are raised as one event; exceptions are swallowed.
                    while (_serialPort.BytesToRead != 0)
                    {
                        byte[] buffer = new byte[_serialPort.BytesToRead];
                        Array.Resize(ref buffer, ReadProxy(buffer, 0, buffer.Length));
                        list.AddRange(buffer);
                        Thread.Sleep(10);
                    }
                    this.RaiseEvent(DataReceivedEventHandler, new DataReceivedArgs(list.ToArray()));
                }
            }
            catch { }
        }

        private int ReadProxy(byte[] buffer, int offset, int count)
        {
            int readed = _serialPort.Read(buffer, offset, count);
            if (readed > 0)
                this.RaiseEvent(DataTxRxEventHandler, new DataTxRxArgs(DataTxRxArgs.TxRx.Rx, buffer, offset, readed));
            return readed;
        }

        private void WriteProxy(byte[] buffer, int offset, int count)
        {
            _serialPort.Write(buffer, offset, count);
            this.RaiseEvent(DataTxRxEventHandler, new DataTxRxArgs(DataTxRxArgs.TxRx.Tx, buffer, offset, count));
        }

        /// <summary>
        /// Runs on a thread-pool thread when the idle timer expires.
        /// </summary>
        public void NoDataCheck(object obj)
        {
            Disconnect();
        }

        #endregion

        #region IDisposable Support
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The link is disconnected before the port is disposed, so a modem call is
                    // hung up first.
                    Disconnect();
                    _serialPort.Dispose();
                }
                _disposed = true;
            }
        }
        #endregion
    }
}
