using System;
using System.IO.Ports;
using System.Threading;
using BelveLio.utils;
using NLog;

namespace BelveLio.Serial
{
    // GENERIC SERIAL PORT CONNECTION CLASS (Contains Send/Receive methods) 
    // this handles all basic serial port functions
    // all others inherit from this class
    public class SerialPortConnection
    {
        public SerialPortConnection(string port, int baud)
        {
            this._portName = port;
            this._baudRate = baud;
        }

        public int InterCharDelay
        {
            get { return _interCharDelay; }
            set { _interCharDelay = value; }
        }

        public bool IsClosed
        {
            get
            {
                // Refreshes the cached _isOpen flag from the real port state on every read.
                _isOpen = _port != null && _port.IsOpen;
                return !_isOpen;
            }
        }

        /// <summary>
        /// Close all open connections and kill all open timer threads before exiting
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            return CloseConnection(250);
        }

        #region Public Methods (Send)

        /// <summary>
        /// Opens the connection
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // if port is open close it
            if (_isOpen)
            {
                Close();
            }

            // let's be extra sure it's closed
            if (_port != null && _port.IsOpen)
                _port.Close();

            // Open tears down any previous connection first, then builds a new port. The receive
            // thread and mutex are created only if they are not already present.
            _isStartup = true;

            // open port
            try
            {
                _port = new SerialPort(_portName, _baudRate, Parity.None, 8, StopBits.One);
                _port.Handshake = Handshake.None;
                // Open resets both delays, overwriting any InterCharDelay set beforehand. With the
                // default 5 ms delay, lines are sent one character at a time.
                _interCharDelay = CHAR_XMIT_DELAY;			// was 5
                _interLineDelay = 0;						// was 20

                _port.ReadTimeout = 5000;
                _port.WriteTimeout = 5000;
                // Mono has no DiscardNull; there the port opens without it.
                try { _port.DiscardNull = true; }
                catch (NotImplementedException) { }
                _port.RtsEnable = false;
                _port.DtrEnable = true;
                _port.ReadBufferSize = 4096;				// was 2048

                _port.PinChanged += _port_PinChanged;
                _port.ErrorReceived += _port_ErrorReceived;


                Thread.Sleep(150);
                // Port events are attached before Open so early pin changes are not missed.
                _port.Open();

                if (_port == null)
                {
                    _logger.Error("Error opening port " + _portName);
                    return false;
                }

                _isOpen = true;

                _logger.Debug("Port " + _portName + " is open!");
            }
            catch (System.IO.IOException ioe)
            {
                _logger.Error(ioe.Message);
                var ex = new ConnectionException("ERROR opening connection on port: " + _portName + ".\nPort may be in use: close other app, or use different port." + ioe.Message);
                // Close clears the thread, the mutex and the port, so a failed Open leaves no
                // half-open state behind.
                Close();
                throw ex;
            }
            catch (Exception ex)
            {
                _logger.Error("ERROR opening port " + ex);
                var ex2 = new ConnectionException("ERROR opening connection on port: " + _portName + ".\nOriginal cause: " + ex.Message);
                Close();
                throw ex2;
            }

            if (_mutx == null)
            {
                _mutx = new Mutex();
            }

            // now start new thread for serial port receives:
            try
            {
                // A receive thread that ended when the port dropped is started anew.
                if (_receiveThread == null || !_receiveThread.IsAlive)
                {
                    _receiveThread = new Thread(Receive);
                    _receiveThread.Start();
                    _logger.Debug("Starting Receive thread.");
                    Thread.Sleep(150);
                }
            }
            catch (ThreadStateException)
            {
                _logger.Debug("Error starting Receive thread.");

                if (_port != null && _port.IsOpen)
                    _port.Close();

                throw;
            }

            // clear receive buffer for any garbage chars:
            _mutx.WaitOne();
            _responseString = _responseString.Remove(0, _responseString.Length);
            _responseText = _responseText.Remove(0, _responseText.Length);
            _responseReceived = false;
            _mutx.ReleaseMutex();

            return true;
        }

        /// <summary>
        /// Default to CRLF line termination
        /// </summary>
        /// <param name="message"></param>
        /// <param name="wakeUpCall"></param>
        /// <returns></returns>
        public bool Send(string message, bool wakeUpCall)
        {
            return SendMsg(message, wakeUpCall, true);
        }

        /// <summary>
        /// Allow CRLF or NL only line termination
        /// </summary>
        /// <param name="message"></param>
        /// <param name="wakeUpCall"></param>
        /// <param name="terminate"></param>
        /// <returns></returns>
        public bool Send(string message, bool wakeUpCall, bool terminate)
        {
            return SendMsg(message, wakeUpCall, terminate);
        }

        /// <summary>
        /// Start response timer for checking received text.
        /// </summary>
        public void EnableResponseChecking()
        {
            _inResponseCheckTimer = false;
            _responseCounter = 0;

            // clear out the response text buffer before starting it:
            _responseText = _responseText.Remove(0, _responseText.Length);

            // Polls every 25 ms, starting at once. Each call replaces the timer reference.
            _responseCheckTimer = new Timer(responseCheckTimer_Tick, null, 0, 25);

            _responseChkManOver = true;
        }

        /// <summary>
        /// Kill response timer for checking received text.
        /// </summary>
        public void DisableResponseChecking()
        {
            // special case when we care that the callback has stopped
            if (_responseCheckTimer != null)
            {
                // Busy-waits until an in-flight tick has finished, so that tick cannot hit buffers
                // this thread is about to clear.
                while (_inResponseCheckTimer)
                    Thread.Sleep(0);

                _responseCheckTimer.Dispose();
            }

            _responseCheckTimer = null;

            // tells it not to auto restart itself
            _responseChkManOver = false;
        }
        #endregion

        #region Private Methods (close / send)
        private bool CloseConnection(int delay)
        {
            // Shutdown order: stop the receive loop, wait for the timer callback to finish, abort
            // the thread, then close the mutex and finally the port. Closing the mutex earlier
            // could leave the thread or the timer waiting on a disposed handle.
            _isOpen = false;

            if (_receiveThread != null)
            {
                _logger.Debug("Shutting down receive thread");
                _receiveLooping = false;
                Utils.Sleep(delay);
            }

            // kill any callbacks that look for responses or resend commands:
            _logger.Debug("Disposing of _responseCheckTimer");
            if (_responseCheckTimer != null)
            {
                // special case when we care that the callback has stopped
                while (_inResponseCheckTimer)
                {
                    Thread.Sleep(5);
                }

                _responseCheckTimer.Dispose();
            }

            if (_receiveThread != null)
            {
                _logger.Debug("Aborting receive thread");
                _receiveThread.Abort();
            }

            _receiveThread = null;

            Utils.Sleep(delay);

            _logger.Debug("Closing _mutx");
            if (_mutx != null)
                _mutx.Close();

            _mutx = null;

            _logger.Debug("Closing connection on port " + _portName);
            if (_port != null)
            {
                _port.Close();
                _logger.Debug("Disposing of port " + _portName);
                _port.Dispose();
                Utils.Sleep(delay);
                _port = null;
            }
            // Always returns false, whatever happened during teardown.
            return false;
        }

        /// <summary>
        /// Send message in chunks (including AT* debugging commands)
        /// NOTE:  All AT and PM commands default to sending CRLF
        /// </summary>
        /// <param name="message"></param>
        /// <param name="terminate"></param>
        /// <returns></returns>
        private bool SendMsg(string message, bool wakeUpCall, bool terminate)
        {
            _pendingCommand = message;

            // clear buffer and let's go:
            _responseText = _responseText.Remove(0, _responseText.Length);


            // disable checking for response
            DisableResponseChecking();

            // A wake-up call is refused until _wokeUp is set. The response checking that was just
            // stopped is restarted before returning false.
            if (!_wokeUp)
            {
                if (wakeUpCall)
                {
                    _logger.Debug("Failed to wake up!");
                    // start response checking again
                    EnableResponseChecking();
                    return false;
                }
            }

            // clear serial port buffer:
            bool held = false;
            try
            {
                // The mutex is held while SendLine acquires it again. A Mutex is re-entrant on the
                // same thread, and each WaitOne is paired with its own release.
                _mutx.WaitOne();
                held = true;
                _responseString = _responseString.Remove(0, _responseString.Length);
                _responseText = _responseText.Remove(0, _responseText.Length);
                _responseCounter = 0;
                _responseReceived = false;

                // log each message sent (full serial interface diagnostic)
                _logger.Debug("" + GetType() + " - (3) Sending command: " + message);

                if (terminate)
                {
                    // When terminated, each line ends with a carriage return only.
                    SendLine(message, "\r");
                }
                else
                {
                    SendChars(message);
                }

                _mutx.ReleaseMutex();
                held = false;

                // sending going:  start checking for response!
                EnableResponseChecking();
            }
            catch (Exception e)
            {
                var error = e.Message;
                _logger.Debug("Exception sending command: " + message + " - " + error);
                // A failed send gives the mutex back, so the receive thread and the timer go on.
                if (held)
                    _mutx.ReleaseMutex();
                throw;
            }

            return true;
        }

        private void UpdateResponseText(string txt)
        {
            _responseReceived = true;

            try
            {
                // Listeners run on the timer thread while it holds the mutex. An exception thrown
                // by a listener is logged and swallowed.
                if (_recvdMsgEvent != null)
                    _recvdMsgEvent(this, new TextUpdateEventArgs(txt));
            }
            catch (Exception e)
            {
                var error = e.Message;
                _logger.Debug("UpdateResponseText error: " + error);
            }
        }

        /// <summary>
        /// Send text 1 char at a time
        /// </summary>
        /// <param name="serTxt"></param>
        private void SendChars(string serTxt)
        {
            var chars = serTxt.ToCharArray();
            foreach (var ch in chars)
            {
                var oneChar = new []{ch };
                _port.Write(oneChar, 0, 1);
                _port.BaseStream.Flush();
                // Pauses for _interCharDelay ms after each character. A 10-character command at 5
                // ms takes at least 50 ms to send.
                Thread.Sleep(_interCharDelay);
            }

            // Give a chance for the Receive thread to grab the waiting characters
            Thread.Sleep(0);

            return;
        }

        /// <summary>
        /// Send text 1 line at a time
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="newLine"></param>
        private void SendLine(string txt, string newLine)
        {
            var error = "";
            _port.NewLine = newLine;
            try
            {
                _mutx.WaitOne();

                if (_port.IsOpen)
                {
                    // A delay of zero sends the whole line in one write. Otherwise the line and
                    // its terminator go out one character at a time.
                    if (_interCharDelay == 0)
                    {
                        _port.WriteLine(txt);
                    }
                    else
                    {
                        SendChars(txt + newLine);
                    }

                    _port.BaseStream.Flush();
                }

                _mutx.ReleaseMutex();

                return;
            }
            catch (TimeoutException)
            {
                _logger.Debug(" Timeout Exception while sending line: " + newLine);
                try
                {
                    _mutx.ReleaseMutex();
                }
                catch (System.ApplicationException)
                {
                    _logger.Debug("Exception while releasing Mutex1!");
                }

                throw new ConnectionException("Timeout error.");
            }
            catch (Exception e)
            {
                error = e.Message;
                _logger.Debug("Other exception: " + error);
                try
                {
                    _mutx.ReleaseMutex();
                }
                catch (System.ApplicationException)
                {
                    _logger.Debug("Exception while releasing Mutex2!");
                }
                throw new ConnectionException("Generic error: " + error);
            }
        }
        #endregion

        #region Private Methods (Timer callback/ Receive thread)

        /// <summary>
        /// Moves bytes from the receive thread into _responseText. Each tick delivers at most one
        /// CR LF terminated line, and empty lines are dropped.
        /// </summary>
        private void responseCheckTimer_Tick(Object state)
        {
            int i;
            var sLines = "";

            if (_inResponseCheckTimer)
                return;

            _inResponseCheckTimer = true;
            Mutex mutx = _mutx;
            bool held = false;

            try
            {
                // A tick that comes after CloseConnection finds no mutex, or a closed one; it
                // fails here and still clears _inResponseCheckTimer, on which the next
                // connection's sends wait.
                mutx.WaitOne();
                held = true;

                // keep count of seconds since last serial chars received
                _responseCounter++;

                if (_responseString.Length > 0)
                {
                    _responseText.Append(_responseString.ToString());
                    _responseString = _responseString.Remove(0, _responseString.Length);
                    _responseCounter = 0;
                }

                // al leftover text will be "broken up" into lines and evaluated for responses
                if ((i = _responseText.ToString().IndexOf("\r\n")) >= 0)
                {
                    sLines = _responseText.ToString(0, i);

                    if (sLines != "")
                    {
                        UpdateResponseText(sLines);
                    }

                    _responseText = _responseText.Remove(0, i + 2);
                }

                // 40 ticks × 25 ms = 1 s. Text that has had no line end for that long is delivered
                // as it is.
                if (_responseCounter == 40 && _responseText.Length > 0)
                {
                    _logger.Debug("Dumped _responseText after 1 second.");
                    UpdateResponseText(_responseText.ToString());
                    _responseText = _responseText.Remove(0, _responseText.Length);
                    _responseCounter = 0;
                }

                if (_responseChkManOver)
                {
                    if ((DateTime.Now.Ticks - _responseTimerTicks) > TimeSpan.TicksPerSecond)
                    {
                        _responseTimerTicks = DateTime.Now.Ticks;
                    }
                }
            }
            catch (Exception e)
            {
                sLines = e.Message;
                _logger.Debug("_responseCheckTimer error: " + sLines);
            }

            // Only a tick that holds the mutex releases it; CloseConnection can close it meanwhile.
            try
            {
                if (held)
                    mutx.ReleaseMutex();
            }
            catch (ObjectDisposedException) { }

            _inResponseCheckTimer = false;
        }

        private bool _pinChanging = false;

        void _port_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // Guards against the handler running again while it is already handling a pin change.
            if (_pinChanging)
                return;

            _pinChanging = true;

            // Define a variable to retrieve the type of pin-event that occurs.
            var eventType = e.EventType;

            switch (eventType)
            {
                case SerialPinChange.CtsChanged:
                    break;
                case SerialPinChange.CDChanged:
                    // Try to collect the CDHolding property value.
                    try { var tryIt = _port.CDHolding; }
                    // if port error occurs, it is an indication of connection lost.
                    catch (System.IO.IOException)
                    {

                        _mutx.WaitOne();
                        if (_recvdMsgEvent != null)
                        {
                            _recvdMsgEvent(this, new TextUpdateEventArgs("", TextUpdateEventArgs.EventStatus.CONNECTION_CLOSED));
                        }

                        _logger.Error("Connection on " + _port.PortName + " was dropped!!");
                        _mutx.ReleaseMutex();
                    }
                    break;
            }

            _pinChanging = false;
        }
        void _port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            var sType = e.EventType.ToString();
            _logger.Error("Error received: " + sType);
        }

        /// <summary>
        /// Polls every 5 ms. Null characters are dropped, and the rest is appended under the mutex
        /// for the timer to split into lines.
        /// </summary>
        private void Receive()
        {
            try
            {
                var sb = new System.Text.StringBuilder(64);

                _timeThen = DateTime.Now.Ticks;

                _receiveLooping = true;

                // Cleared by CloseConnection. The loop also ends on its own if the port closes.
                while (_receiveLooping)
                {
                    if (!_port.IsOpen)
                    {
                        Thread.Sleep(5);
                        _receiveLooping = false;
                        continue;
                    }

                    while (_port.BytesToRead > 0 && _receiveLooping)
                    {
                        var ch = (char)_port.ReadChar();

                        if (!ch.Equals('\0'))
                            sb.Append(ch);
                    }

                    if (!_receiveLooping)
                        break;

                    // post the received characters to the main thread
                    _mutx.WaitOne();
                    if (sb.Length > 0)
                    {
                        _responseString.Append(sb.ToString());

                        sb.Remove(0, sb.Length);
                    }
                    _mutx.ReleaseMutex();

                    if ((DateTime.Now.Ticks - _timeThen) > TimeSpan.TicksPerSecond)
                    {
                        _timeThen = DateTime.Now.Ticks;
                    }

                    Thread.Sleep(5);
                }
            }
            catch (System.IO.IOException)
            {
                try
                {
                    _mutx.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                }

                Thread.CurrentThread.Abort();
            }
            catch (ObjectDisposedException)
            {
                if (_receiveThread != null)
                    _receiveThread = null;
            }
        }
        #endregion

        private SerialReceiveEvent _recvdMsgEvent;

        public event SerialReceiveEvent RecvdMsgEvent
        {
            add { _recvdMsgEvent += value; }
            remove { _recvdMsgEvent -= value; }
        }




        protected bool _isOpen;
        protected bool _isStartup = true;
        protected volatile bool _receiveLooping = false;
        protected volatile bool _wokeUp = false;
        protected volatile bool _responseReceived = false;

        protected int _baudRate;
        protected int _elapsedTime;
        protected int _cmdResponseTime;

        private int _interCharDelay;
        protected int _interLineDelay;
        protected int _wakeUpCount;
        protected int _responseCounter;

        protected string _lastMessageSent = "";
        protected string _portName = "";
        protected string _pendingCommand = "";

        protected volatile System.Threading.Mutex _mutx;
        protected SerialPort _port;
        protected Timer _responseCheckTimer;
        protected Thread _receiveThread;

        protected volatile System.Text.StringBuilder _responseString = new System.Text.StringBuilder(64);
        protected System.Text.StringBuilder _responseText = new System.Text.StringBuilder(128);

        private static Logger _logger = LogManager.GetLogger("*");

        // timer handler state
        private static bool _inResponseCheckTimer = false;
        private static bool _responseChkManOver = false;
        private static long _timeThen = 0;

        protected static int CHAR_XMIT_DELAY = 5;
        protected static long _responseTimerTicks = 0;
    }


    /// <summary>
    /// Provisional class that holds info about the event being raised
    /// </summary>
    public class TextUpdateEventArgs : EventArgs
    {
        public enum EventStatus { READING, RECORD_DATA, CONNECTION_CLOSED };

        private EventStatus _myStat;
        private string _myText = "";

        // constructor
        public TextUpdateEventArgs(string msgReceived)
        {
            _myText = msgReceived;
        }

        public TextUpdateEventArgs(string msg, EventStatus status)
        {
            _myText = msg;
            _myStat = status;
        }

        public string TextReceived
        {
            get { return _myText; }
        }

        public EventStatus MyStat
        {
            get
            {
                return _myStat;
            }
            set
            {
                _myStat = value;
            }
        }
    }

    public class ConnectionException : System.IO.IOException
    {
        public ConnectionException(string message)
            : base(message)
        {
        }
    }

}
