/*
 * Runs a probe handshake over a 9600-baud serial port and tracks it with a 250 ms WinForms timer.
 * Commands are sent from the UI thread, which then spins in WaitForStatusChange and pumps messages
 * so the timer's Tick can run. The receive handler stores each reply in _probeResponse, and Tick
 * turns that text into the next status. The waits watch _prevStatus, which becomes WAITING_FOR_ACK
 * on the tick an ack lands and CONNECTED one tick later. Each command therefore clears
 * _probeResponse, sets WAITING_FOR_ACK and lets the status settle before the next one is sent.
 * StartProbeConnection runs the init handshake and then QueryModuleType, which identifies the
 * module and reads its versions.
 */
namespace BelveLio.Connections
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using NLog;
    using BelveLio;
    using BelveLio.utils;
    using BelveLio.Settings.Probe;
    using BelveLio.Serial;
    using JallaNix.Workspace.Configuration;
    using JallaNix.Workspace.Conversions;
    using JallaNix.Workspace.Models;
    using System.Linq;

    public class RemoteModuleConnection
    {
        private static Logger _logger = LogManager.GetLogger("*");
        /// <summary>
        /// The state the next Tick acts on; each Tick shifts the old value into _prevStatus, and
        /// the waits watch _prevStatus.
        /// </summary>
        private ProbeStatus _probeStatus = ProbeStatus.IDLE;
        private ProbeStatus _prevStatus = ProbeStatus.IDLE;
        /// <summary>
        /// When false, StartProbeConnection marks the link connected after the init reply and does
        /// not identify the module.
        /// </summary>
        private bool _query = true;
        private string _prbStatusMsg = "";
        private string _probeLibPath = "";
        private string _firmwareVersion = "";
        /// <summary>
        /// Last text received, written by the receive handler; Tick treats any non-empty value as
        /// the ack, so every sender clears it first.
        /// </summary>
        private string _probeResponse = "";
        private string _serNum = "";
        private string _modelNum = "";
        /// <summary>
        /// Set only inside QueryModuleType, when the digital connect fails or a later wait times
        /// out.
        /// </summary>
        private ComFailStat _failureStat;
        private bool _isConnected;
        /// <summary>
        /// Set when a new probe is saved through the library dialog or a hole is linked to this
        /// probe.
        /// </summary>
        private bool _foundNew;
        /// <summary>
        /// Guards the write of _probeResponse in the receive handler.
        /// </summary>
        private Mutex _mutx = new Mutex();

        private System.Windows.Forms.Timer _probeStatusTimer = new System.Windows.Forms.Timer(); 
        /// <summary>
        /// Counts ticks without a reply in the CONNECTING and WAITING_FOR_ACK states; a reply
        /// resets it, and reaching the limit ends the waits.
        /// </summary>
        private int _timerTicks;

        private HoleConfig _hole;
        private ProbeConfig _currentProbe;
        
        private SerialPortConnection _myCom;
        private SoftwareVersion _probeVersion;
        private SoftwareVersion _reelVersion;

        public event RM_ReceiveEvent RecvdMsgEvent;

        /// <summary>
        /// Same as the three-argument constructor, then sets whether the module type is queried
        /// after connecting.
        /// </summary>
        public RemoteModuleConnection(string myProbeLibPath, HoleConfig myHole, string comm, bool queryModuleType) : this(myProbeLibPath, myHole, comm)
        {
            _query = queryModuleType;
        }
        /// <summary>
        /// Only builds the port and hooks the timer; nothing is opened or sent, and the timer stays
        /// off, until StartProbeConnection.
        /// </summary>
        public RemoteModuleConnection(string myProbeLibPath, HoleConfig myHole, string comm)
        {
            _probeLibPath = myProbeLibPath;
            _hole = myHole;
            _myCom = new SerialPortConnection(comm, 9600);
            _myCom.RecvdMsgEvent += new SerialReceiveEvent(_myCom_RecvdMsgEvent);
            _probeStatusTimer.Interval = 250;
            _probeStatusTimer.Tick += new EventHandler(this.ProbeStatusTimer_Tick);
        }

        public ProbeConfig CurrentProbe { get { return _currentProbe; } }
        public ComFailStat FailureStatus { get { return _failureStat; } }
        public string FirmwareVersion { get { return _firmwareVersion; } }
        public bool FoundNew { get { return _foundNew; } }
        /// <summary>
        /// Check if we are connected to a probe
        /// </summary>
        public bool IsConnected { get { return _isConnected; } }
        public string ModelNumber { get { return _modelNum; } }
        public string ProbeResponse { get { return _probeResponse; } }
        public SoftwareVersion ProbeVersion { get { return _probeVersion; } }
        public SoftwareVersion ReelVersion { get { return _reelVersion; } }
        public ProbeStatus RM_Status { get { return _probeStatus; } }
        public string SerialNumber { get { return _serNum; } }

        /// <summary>
        /// Judges timeout by the tick count alone, so a wait that ended for another reason still
        /// reports a timeout if the count reached the limit. On timeout it warns the user and
        /// closes the port.
        /// </summary>
        private bool HasProbeTimedOut(int timeOutVal)
        {
            if (_timerTicks >= timeOutVal)
            {
                MessageBox.Show("Probe communications timeout! Try to re-connect.", "Probe Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                _myCom.Close();
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sends G and branches on the reply: text with GT: means a digital module, a bare ? an
        /// analog one, anything else ends without connecting. It then asks for firmware with 4 and
        /// sets _isConnected at the end whether or not a version was found. Every early return
        /// leaves _isConnected false.
        /// </summary>
        private void QueryModuleType()
        {
            int idx = 0;
            _firmwareVersion = "";
            _probeResponse = "";
            _myCom.Send("G", false);
            _probeStatus = ProbeStatus.WAITING_FOR_ACK;
            _logger.Debug("GET GAGE PARAMS cmd sent, waiting for ack...");
            // After the ack tick _prevStatus holds WAITING_FOR_ACK; the CONNECTED waits further
            // down move it off that value before the next command.
            if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, Constants.PROBE_TIMEOUT))
            {
                return;
            }
            _logger.Debug("Ack received, checking response...");
            if (_probeResponse.Contains("GT:"))
            {
                // Every false result from the digital connect, including timeouts and a missing
                // serial number, is recorded as UNITS_MISMATCH.
                if (!ConnectToDigitalProbe())
                {
                    _failureStat = ComFailStat.UNITS_MISMATCH;
                    return;
                }
            }
            else if (_probeResponse == "?")
            {
                _logger.Debug("Found analog module!");
                _currentProbe = new ProbeConfig("ANA_PROBE");
                _currentProbe.Type = ProbeType.ANALOG;
            }
            else
            {
                // Neither a digital nor an analog reply: there is no probe to connect to.
                return;
            }
            // get firmware version
            if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, Constants.PROBE_TIMEOUT))
            {
                _logger.Debug("Timed out updating CONNECTED status!");
                _failureStat = ComFailStat.CONNECT_TIMEOUT;
                return;
            }
            // Reaching here, one more tick has moved _prevStatus to CONNECTED; without that wait
            // the next WAITING_FOR_ACK wait would end at once on the stale ack. The reply is
            // cleared so leftover text is not taken as the ack to 4.
            _probeResponse = "";
            _myCom.Send("4", false);
            _probeStatus = ProbeStatus.WAITING_FOR_ACK;
            if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, Constants.PROBE_TIMEOUT))
            {
                _logger.Debug("Timed out waiting for ack on firmware version cmd!");
                _failureStat = ComFailStat.ACK_TIMEOUT;
                return; // this is bad!
            }
            // Example: a reply of "Ver 2.1" gives idx 0, so skipping the three letters and
            // trimming leaves "2.1".
            if ((idx = _probeResponse.ToUpper().IndexOf("VER")) >= 0)
            {
                _firmwareVersion = _probeResponse;
                // The whole reply is kept as the firmware string, and only the part after VER
                // becomes a version object. For a digital probe that is the probe's version, and
                // the reel's is fetched with V; for any other type it is the reel's.
                if (_currentProbe.Type == ProbeType.DIGITAL)
                {
                    _logger.Debug("Digital probe firmware version: " + _firmwareVersion);
                    _probeVersion = new SoftwareVersion(_probeResponse.Substring(idx + "VER".Length).Trim());
                    _reelVersion = GetDigitalReelVersion();
                    if (_reelVersion != null)
                    {
                        _logger.Debug("Digital reel firmware version: " + _reelVersion.ToString());
                    }
                }
                else
                {
                    _logger.Debug("Analog reel firmware version: " + _firmwareVersion);
                    _reelVersion = new SoftwareVersion(_probeResponse.Substring(idx + "VER".Length).Trim());
                }
            }
            else if (_probeResponse.Contains('?') && _currentProbe.Type == ProbeType.DIG_TILTMTR)
            {
                // A tiltmeter that answers 4 with ? has its version read with V instead, and it
                // gets no reel version.
                _probeVersion = GetDigitalReelVersion();
                if (_probeVersion != null)
                {
                    _logger.Debug("Digital tiltmeter probe version: " + _probeVersion.ToString());
                }
                _reelVersion = null;
            }
            _isConnected = true;
        }
        /// <summary>
        /// Runs after the G reply and returns true only when the probe is identified, its units fit
        /// the hole and no wait timed out. It reads serial and model, checks units, adds an unknown
        /// probe to the library through a dialog, compares stored gage settings with the probe's,
        /// and offers to link the probe to the hole. The G reply is copied into gageParams first
        /// because later commands overwrite _probeResponse.
        /// </summary>
        private bool ConnectToDigitalProbe()
        {
            string gageParams = _probeResponse;
            bool rs = false;
            ProbeLibConfig parent = ProbeLibConfig.createFromConfiguration(_probeLibPath);
            _logger.Debug("Probe library path: " + _probeLibPath);
            // Before # is sent, the wait below moves _prevStatus off the WAITING_FOR_ACK left by
            // the G ack.
            _logger.Debug("Found digital module!");
            // update current status
            if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, Constants.PROBE_TIMEOUT))
            {
                return rs;
            }            
            // get probe serial number and model # from GE command
            if (!GetDigitalProbeSerialNum(parent, gageParams))
            {
                return rs;
            }
            if (_hole != null)
            {
                // Example: a hole in feet with model "X-M", or one in meters with "X-E", is
                // refused; a model with neither suffix passes.
                if ((_hole.InputUnits == UnitType.UnitTypes.FEET && _modelNum.Contains("-M")) ||
                    (_hole.InputUnits == UnitType.UnitTypes.METERS && _modelNum.Contains("-E")))
                {
                    MessageBox.Show("Probe units do not match hole units. Please select a different probe or hole and try again",
                        "Mismatched units", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return rs;
                }
            }
            // A null probe after the serial-number lookup is handled as a probe not in the
            // library.
            if (_currentProbe == null)
            {
                // If the port is already closed, the probe stays null here and no dialog is shown.
                if (!_myCom.IsClosed)
                {
                    Thread.Sleep(100);
                    MessageBox.Show("Probe matching serial number: " + _serNum + ", not found in library. Adding to Probe Library.",
                        "New Probe Found", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    // The wait cursor is put back to the default at the end of
                    // StartProbeConnection.
                    Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // If the dialog is not confirmed, this unsaved config built from the G reply
                    // stays the current probe and _foundNew stays false.
                    _currentProbe = ProbeConfig.CreateFromProbeParameters(gageParams, _serNum, _modelNum);
                    ProbePropertiesDialog probePanel = new ProbePropertiesDialog(parent, _currentProbe, true);
                    DialogResult dr = probePanel.ShowDialog();
                    if (dr == DialogResult.Yes || dr == DialogResult.OK)
                    {
                        _logger.Debug("New probe saved. Serial number: " + probePanel.Probe.SerialNumber);
                        _currentProbe = probePanel.Probe;
                        _logger.Debug(string.Format("Serial #: {0}, Model #: {1}", _currentProbe.SerialNumber, _currentProbe.ModelNum));
                        _foundNew = true;
                    }
                    probePanel.Dispose();
                    // Overwrites any earlier copy; with a path of lib, the file lib.prblib is
                    // copied to libprblib.sav.
                    File.Copy(_probeLibPath + ".prblib", _probeLibPath + "prblib.sav", true); // store probe settings
                }
            }
            // found probe in library, check gage parameters
            else
            {
                _logger.Debug("Gage params: " + gageParams);
                //temp probe config to parse gage parameters
                ProbeConfig temp = ProbeConfig.CreateFromProbeParameters(gageParams, "BlahBlah", "BlehBleh");
                // The temp config's serial and model are placeholders; only its six parsed gage
                // values are compared with the library's.
                if (temp.GageFactorA != _currentProbe.GageFactorA || temp.GageFactorB != _currentProbe.GageFactorB ||
                    temp.ZeroReadingA != _currentProbe.ZeroReadingA || temp.ZeroReadingB != _currentProbe.ZeroReadingB || 
                    temp.GageOffsetA != _currentProbe.GageOffsetA || temp.GageOffsetB != _currentProbe.GageOffsetB)
                {
                    _logger.Debug("Found settings mismatch!");
                    ProbeSettingsMismatch mismatchDialog = new ProbeSettingsMismatch(temp, _currentProbe);
                    DialogResult dr = mismatchDialog.ShowDialog();
                    // Yes sends the library probe's gage A and gage B commands to the probe, each
                    // with its own ack wait. No only copies the library file, as for a new probe,
                    // and any other result does nothing.
                    if (dr == DialogResult.Yes)
                    {
                        if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, Constants.PROBE_TIMEOUT))
                        {
                            _logger.Debug("Timed out Connected status1!");
                            return rs;
                        }
                        _probeResponse = "";
                        _myCom.Send(_currentProbe.GageCommandA, false);
                        _probeStatus = ProbeStatus.WAITING_FOR_ACK;
                        if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, Constants.PROBE_TIMEOUT))
                        {
                            _logger.Debug("Timed out waiting for ack on Gage A cmd!");
                            return rs;
                        }
                        if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.CONNECTED, Constants.PROBE_TIMEOUT))
                        {
                            _logger.Debug("Timed out Connected status2!");
                            return rs;
                        }
                        _probeResponse = "";
                        _myCom.Send(_currentProbe.GageCommandB, false);
                        _probeStatus = ProbeStatus.WAITING_FOR_ACK;
                        if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, Constants.PROBE_TIMEOUT))
                        {
                            _logger.Debug("Timed out waiting for ack on Gage B cmd!");
                            return rs; // this is bad!
                        }
                    }
                    else if (dr == DialogResult.No)
                    {
                        File.Copy(_probeLibPath + ".prblib", _probeLibPath + "prblib.sav", true); // store probe settings
                    }
                    mismatchDialog.Dispose();
                }
            }
            if (_hole != null)
            {
                // ??? marks a hole with no probe, and any other differing ID is reported as
                // incorrect; Yes saves the hole with this probe's ID.
                if (_hole.ProbeID == "???" || _hole.ProbeID != _currentProbe.Id)
                {
                    string association = _hole.ProbeID == "???" ? "Unknown" : "Incorrect";
                    string question = string.Format("Hole: {0} has an {1} probe associated with it. {2}", _hole.Name, association.ToLower(),
                        "Would you like to associate the current probe with this hole?");
                    DialogResult dr = MessageBox.Show(question, string.Format("{0} probe association", association),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.Yes)
                    {
                        _hole.ProbeID = _currentProbe.Id;
                        _hole.save();
                        _foundNew = true;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Sends # and expects model,serial; for example "ABC-M,12345" gives model ABC-M and serial
        /// 12345. An empty reply, sixteen F's or no comma closes the port and clears the probe.
        /// With no library the probe is built from the G reply; otherwise it is looked up by
        /// serial.
        /// </summary>
        private bool GetDigitalProbeSerialNum(ProbeLibConfig parent, string gageParams)
        {
            _probeStatus = ProbeStatus.WAITING_FOR_ACK;
            _probeResponse = "";
            _myCom.Send("#", false);
            if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, Constants.PROBE_TIMEOUT))
            {
                return false;
            }
            string serialAndModelNum = _probeResponse.Trim();
            if (serialAndModelNum == "" || serialAndModelNum == "FFFFFFFFFFFFFFFF" || !serialAndModelNum.Contains(","))
            {
                MessageBox.Show("Probe has no serial number! Please contact Caltetix.", "Invalid Serial Number", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                _currentProbe = null;
                _myCom.Close();
                _isConnected = false;
                return false;
            }
            _serNum = serialAndModelNum;
            int comma = serialAndModelNum.IndexOf(',');
            _serNum = serialAndModelNum.Substring(comma + 1);
            _modelNum = serialAndModelNum.Substring(0, comma);
            _currentProbe = parent == null ? ProbeConfig.CreateFromProbeParameters(gageParams, _serNum, _modelNum) : parent.GetProbeWithSerialNum(_serNum);
            return true;
        }
        /// <summary>
        /// Sends V and parses the text after VER as QueryModuleType does; gives null on timeout or
        /// on any reply without VER.
        /// </summary>
        private SoftwareVersion GetDigitalReelVersion()
        {
            int idx = -1;
            _probeResponse = "";
            _myCom.Send("V", false);
            _probeStatus = ProbeStatus.WAITING_FOR_ACK;
            // Forces _prevStatus off WAITING_FOR_ACK. This runs right after the 4 ack, when it
            // still holds that value, and the wait would otherwise end before V is answered. It
            // also makes the ack tick restore CONNECTED.
            _prevStatus = ProbeStatus.CONNECTED;
            if (!WaitForStatusChange(ref _prevStatus, ProbeStatus.WAITING_FOR_ACK, Constants.PROBE_TIMEOUT))
            {
                _logger.Debug("Timed out waiting for ack on firmware version cmd!");
                return null; // this is bad!
            }
            if ((idx = _probeResponse.ToUpper().IndexOf("VER")) >= 0)
            {
                return new SoftwareVersion(_probeResponse.Substring(idx + "VER".Length).Trim());
            }
            _logger.Debug("Unknown response to GetReelVersion cmd: " + _probeResponse);
            return null;
        }
        /// <summary>
        /// Polls every 5 ms and pumps the message loop until status reaches nextStatus or
        /// timeOutVal ticks pass. At 250 ms per tick, PROBE_TIMEOUT (60) ticks is about 15 s. A
        /// timeout shows a message box and closes the port.
        /// </summary>
        private bool WaitForStatusChange(ref ProbeStatus status, ProbeStatus nextStatus, int timeOutVal)
        {
            // _prevStatus is passed by ref so the loop sees each Tick's change to the field, and
            // DoEvents lets the WinForms timer tick on this thread while the loop spins.
            while (status != nextStatus && _timerTicks < timeOutVal)
            {
                Thread.Sleep(5);
                System.Windows.Forms.Application.DoEvents();
            }
            return !HasProbeTimedOut(timeOutVal);
        }
        /// <summary>
        /// Unhooks the receive handler before closing the port, then stops and disposes the timer
        /// and drops the probe and hole.
        /// </summary>
        public void Close()
        {
            _logger.Debug("RemoteModuleConnection closing...");
            if (_myCom != null)
            {
                _logger.Debug("Closing _myCom...");
                _myCom.RecvdMsgEvent -= new SerialReceiveEvent(_myCom_RecvdMsgEvent);
                _myCom.Close();
            }
            _mutx.Close();
            _probeStatusTimer.Enabled = false;
            _probeStatusTimer.Tick -= new EventHandler(this.ProbeStatusTimer_Tick);
            _probeStatusTimer.Dispose();
            _currentProbe = null;
            _hole = null;
        }
        /// <summary>
        /// Passes text straight to the port with the terminate flag and does nothing when the port
        /// is closed. It leaves status and _probeResponse alone, so no ack is awaited.
        /// </summary>
        public void SendCommand(string cmd, bool terminate)
        {
            if (_myCom.IsClosed)
            {
                return;
            }
            _myCom.Send(cmd, false, terminate);
        }
        /// <summary>
        /// Moves the receive handler to a new port at 9600 baud, then runs the usual handshake.
        /// </summary>
        public void StartProbeConnection(string comPort)
        {
            if (_myCom != null)
            {
                _myCom.RecvdMsgEvent -= new SerialReceiveEvent(_myCom_RecvdMsgEvent);
            }
            if (!_myCom.IsClosed)
            {
                _myCom.Close();
            }
            _myCom = new SerialPortConnection(comPort, 9600);
            _myCom.RecvdMsgEvent += new SerialReceiveEvent(_myCom_RecvdMsgEvent);
            StartProbeConnection();
        }
        /// <summary>
        /// Opens the port, sends % and waits for a reply, while Tick resends % on every tick. If
        /// the limit passes, it retries once with a carriage return under a fresh tick count. It
        /// then queries the module type or, with querying off, marks the link connected. An Open
        /// that returns false leaves the status as it was, and a ConnectionException marks it
        /// failed.
        /// </summary>
        public void StartProbeConnection()
        {
            // A new connection starts from no status, as the first one did.
            _prevStatus = ProbeStatus.IDLE;
            _timerTicks = 0;
            _isConnected = false;
            try
            {
                _logger.Debug("Opening connection...");
                if (_myCom.Open())
                {
                    _logger.Debug("Connection open!");
                    _probeStatus = ProbeStatus.CONNECTING;
                    _probeStatusTimer.Enabled = true;
                    _myCom.EnableResponseChecking();
                    _logger.Debug("Sending init cmd...");
                    _myCom.Send("%", false);
                    _logger.Debug("Init cmd sent, waiting for ack...");
                    // Watches _prevStatus, so the loop ends one tick after the reply, once
                    // CONNECTED has settled.
                    while (_prevStatus != ProbeStatus.CONNECTED && _timerTicks < Constants.PROBE_TIMEOUT)
                    {
                        Thread.Sleep(5);
                        System.Windows.Forms.Application.DoEvents();
                    }
                    if (_timerTicks >= Constants.PROBE_TIMEOUT)
                    {
                        // At the limit Tick had stopped the timer and set CONNECTION_FAILED; this
                        // restarts it in CONNECTING with the count at zero.
                        _probeStatusTimer.Enabled = false;
                        _timerTicks = 0;
                        _probeStatus = ProbeStatus.CONNECTING;
                        _probeStatusTimer.Enabled = true;
                        _myCom.Send("\r", false);
                        while (_prevStatus != ProbeStatus.CONNECTED && _timerTicks < Constants.PROBE_TIMEOUT)
                        {
                            Thread.Sleep(5);
                            System.Windows.Forms.Application.DoEvents();
                        }
                        if (HasProbeTimedOut(Constants.PROBE_TIMEOUT))
                        {
                            return;
                        }
                    }

                    if (_query)
                    {
                        _logger.Debug("Ack received, query module type...");
                        QueryModuleType();
                    }
                    else
                    {
                        _isConnected = true;
                    }
                }
            }
            catch (ConnectionException)
            {
                _probeStatus = ProbeStatus.CONNECTION_FAILED;
                // Tick then handles the CONNECTION_FAILED state, which also restores the default
                // cursor.
                _probeStatusTimer.Enabled = true;
                _isConnected = false;
            }
            Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Every reply overwrites _probeResponse, but only once _isConnected is true is it passed
        /// on to RecvdMsgEvent subscribers, so handshake replies stay internal. The mutex is
        /// released before the event is raised, so subscribers run without holding it.
        /// </summary>
        private void _myCom_RecvdMsgEvent(object sender, TextUpdateEventArgs e)
        {

            _mutx.WaitOne();
            _probeResponse = e.TextReceived;
            // if the current probe status is connected, notify the form of the update...
            if (_isConnected)
            {
                _mutx.ReleaseMutex();
                if (RecvdMsgEvent != null)
                {
                    RecvdMsgEvent(this, e);
                }
            }
            else { _mutx.ReleaseMutex(); }
        }
        /// <summary>
        /// Moves the status one step per tick. Branches that copy _prevStatus back into
        /// _probeStatus leave _prevStatus unchanged after the final shift, so only a reply moves
        /// it. Example: waiting from CONNECTED, a tick with no reply keeps _prevStatus CONNECTED.
        /// The reply tick gives _prevStatus WAITING_FOR_ACK and _probeStatus CONNECTED, and the
        /// next tick makes both CONNECTED.
        /// </summary>
        private void ProbeStatusTimer_Tick(object sender, EventArgs e)
        {
            ProbeStatus nextStatus = _probeStatus;

            switch (_probeStatus)
            {
                case ProbeStatus.CONNECTING:
                    // we have received a response from the probe, we have connected
                    if (_probeResponse.Contains("?") || _probeResponse.Contains("parse routine") || _probeResponse.Contains("E2"))
                    {
                        // Any of these texts counts as the init reply; clearing it keeps it from
                        // being taken as the next ack.
                        nextStatus = ProbeStatus.CONNECTED;
                        _probeResponse = "";
                        _timerTicks = 0;
                    }
                    else if (++_timerTicks >= Constants.PROBE_TIMEOUT)
                    {
                        // At the limit the timer stops, so the waits end and HasProbeTimedOut
                        // reports the timeout.
                        _probeStatus = _prevStatus;
                        nextStatus = ProbeStatus.CONNECTION_FAILED;
                        _probeStatusTimer.Enabled = false;
                    }
                    else
                    {
                        _probeStatus = _prevStatus;
                        nextStatus = ProbeStatus.CONNECTING;
                        if (_myCom != null && !_myCom.IsClosed)
                        {
                            _myCom.Send("%", false);
                        }
                    }
                    break;
                case ProbeStatus.CONNECTED:
                    if (_prevStatus == ProbeStatus.IDLE || _prbStatusMsg != "Connected")
                    {
                        _prbStatusMsg = "Connected";
                    }
                    break;
                case ProbeStatus.CONNECTION_FAILED:
                    if (_prevStatus == ProbeStatus.IDLE || _prbStatusMsg != "Connection Failed!")
                    {
                        _prbStatusMsg = "Connection Failed!";
                        Cursor.Current = System.Windows.Forms.Cursors.Default;
                    }
                    break;
                case ProbeStatus.WAITING_FOR_ACK:
                    // Any non-empty text is the ack, and the status returns to the one held before
                    // the command.
                    if (_probeResponse != "")
                    {
                        _timerTicks = 0;
                        nextStatus = _prevStatus;
                    }
                    else if (++_timerTicks >= Constants.PROBE_TIMEOUT)
                    {
                        // _prevStatus still becomes WAITING_FOR_ACK here, which also ends the
                        // waiting loop; the tick count then marks it as a timeout.
                        nextStatus = ProbeStatus.CONNECTION_FAILED;
                        _probeStatusTimer.Enabled = false;
                    }
                    else
                    {
                        _probeStatus = _prevStatus;
                        nextStatus = ProbeStatus.WAITING_FOR_ACK;
                    }
                    break;
                default:
                    break;
            }
            _prevStatus = _probeStatus;
            _probeStatus = nextStatus;
        }
    }
}
