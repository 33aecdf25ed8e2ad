/*
 * Live display form for a serial remote module, showing up to six vibrating-wire sensor readings
 * and a thermistor value. On construction it restores the saved display mode and screen
 * orientation, lays out the selection and measurement groups, and hooks up the connection, the
 * menus and a 500 ms timer. InitializeRemoteForSensor sends a one-off mode query, pumps events
 * until the timer hands back a reply, and then switches the module to continuous reads. Each timer
 * tick takes the latest response under _mutx and splits it into sensor fields and a thermistor
 * field. It tracks how many cells report, then passes the values to ProcessGk405Reads for
 * conversion, averaging and display. Closing stops the module's reads, saves the mode and
 * orientation, and puts the screen back in its original orientation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Microsoft.WindowsCE.Forms;

using BelveLio;
using BelveLio.Dialogs;
using BelveLio.Serial;
using BelveLio.utils;

using JallaNix.Workspace.Manager;
using JallaNix.Workspace.AppPrefs;


namespace GK_405.View
{
    public class LiveRawReadings : LiveReadingsBase
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Runs only the base constructor; controls are built and wired by the two-argument
        /// constructor, which chains to this one.
        /// </summary>
        public LiveRawReadings(SerialPortConnection connect)
            : base(connect)
        {
        }

        public LiveRawReadings(SerialPortConnection connect, string dispMode)
            : this(connect)
        {
            InitializeComponent();
            // Must be set before InitControls, because GetInitialSettings lets a non-empty
            // override replace the saved display mode.
            _dispModeOverride = dispMode;

            InitControls();
        }

        /// <summary>
        /// Each preference defaults to the field's current value, so a missing key leaves it
        /// unchanged. Landscape is stored as bool text and counts as true only when it equals
        /// true.ToString().
        /// </summary>
        private void GetInitialSettings()
        {
            Preferences pref = WorkspaceManager.getInstance().Preferences;

            _dispMode = pref.GetPreference("displayMode", _dispMode);
            _landscape = pref.GetPreference("Landscape", _landscape.ToString()) == true.ToString();

            if (_dispModeOverride != "")
                _dispMode = _dispModeOverride;

            // The orientation at entry is kept so Form_Closing can restore it. The screen is
            // rotated only when it differs from the preference, and the menu item then offers the
            // other mode.
            _wasLandscape = SystemSettings.ScreenOrientation == ScreenOrientation.Angle270;
            // Assume form was called in portrait mode
            if (_landscape)
            {
                if( !_wasLandscape )
                    SystemSettings.ScreenOrientation = ScreenOrientation.Angle270;
                menuChangeViewOrientation.Text = "Portrait Mode";
            }
            else // currently landscape and needs to portrait
            {
                if( _wasLandscape )
                    SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
                menuChangeViewOrientation.Text = "Landscape Mode";
            }
        }


        private void InitControls()
        {
	        // Overrides the AutoScroll = true set by InitializeComponent, which runs earlier in
	        // the constructor.
	        AutoScroll = false;

            GetInitialSettings();

            _mutx = new Mutex();
            errorMessage.Visible = false;
            errorMessage.Font = new Font("Tahoma", 9, FontStyle.Regular);
            errorMessage.ForeColor = Color.Red;
            errorMessage.Size = new Size(Width - ScaleX(10), ScaleY(15));

            ValidateVWout(0.0, "#.00");
            UpdateTherm("");

            ControlBox = false;
            WindowState = FormWindowState.Maximized;

            // Add display modes
            for (int i = 0; i < _unitsMult.Keys.Count - 1; i++)
                _displayMode.Items.Add(" " + _unitsMult.Keys.ElementAt(i));

            // Update unknowns sensor idx
            InitDisplayUnknownedSensor();

            // The mode items were added with a leading space (every _unitsMult key except the last
            // in enumeration order), so the current mode is shown in the same form.
            _displayMode.Text = " " + _dispMode;
            if (_unitsLookup[_dispMode] == "" + (char)0x3BC + "strain")
                vwUnits.Font = new Font("Tahoma", 10, FontStyle.Regular);
            else
                vwUnits.Font = new Font("Tahoma", 11, FontStyle.Regular);

            // Attached only after the initial text is set, so setting _displayMode.Text above does
            // not fire displayMode_TextChanged.
            _displayMode.TextChanged += displayMode_TextChanged;

            Closing += Form_Closing;
            Load += Form_Load;

            // Subscribed here and removed again in Form_Closing.
            _connection.RecvdMsgEvent += _myConnect_OnMessageReceived;
            menuCloseApp.Click += menuCloseApp_Click;
            menuViewSensorSelect.Click += menuViewSensorSelect_Click;

            KeyDown += MainForm2_KeyDown;

            // Together with the tick handler's 120-tick limit, this interval gives 60 s without
            // data before the form gives up.
            _responseTimer.Interval = 500;
            _responseTimer.Tick += _responseTimer_Tick;

            _preventSleepTimer.Enabled = true;
        }

        private void InitDisplayUnknownedSensor()
        {
            int i = 0;
            int xPad = ScaleX(5);
            int yPad = ScaleY(5);

            // Init setting group box
            sensorSelectionGroup.TitleText = "No Sensor Selected";
            sensorSelectionGroup.Border = true;
            sensorSelectionGroup.Margin = new int[] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };

            // Default list of six cells plus Avg; the tick handler rebuilds it once the module
            // reports how many cells respond.
            for (; i < 6; i++)
                _sensorIdx.Items.Add(" " + (i + 1).ToString());
            _sensorIdx.Items.Add("Avg");
            _sensorIdx.Text = "Avg";

            _displayModeLab.Text = "Display Mode: ";
            _displayModeLab.Width = ScaleX(85);
            _displayModeLab.Height = ScaleY(15);
            sensorSelectionGroup.Controls.Add(_displayModeLab);
            sensorSelectionGroup.Controls.Add(_displayMode);

            _sensorIdxLab.Text = "Sensor Index: ";
            _sensorIdxLab.Width = ScaleX(85);
            _sensorIdxLab.Height = ScaleY(15);
            sensorSelectionGroup.Controls.Add(_sensorIdxLab);
            sensorSelectionGroup.Controls.Add(_sensorIdx);

            _displayMode.Width = ScaleX(50);
            _sensorIdx.Width = ScaleX(50);

            // Measurement Group
            measurementGroup.Dock = DockStyle.None;
            measurementGroup.Border = true;
            measurementGroup.TitleText = "Measurements";
            measurementGroup.Controls.Add(vwLab1);
            measurementGroup.Controls.Add(thermLab1);
            measurementGroup.InitialPad = ScaleY(35);
            measurementGroup.InterPad = 5 * yPad;

            // Keep controls heights the same for 'lab' and 'lab1' so they are interchangeable
            vwLab.Height = vwLab1.Height = ScaleY(15);
            thermLab.Height = thermLab1.Height = vwLab.Height;

            OrientControls(xPad, yPad);
        }

        /// <summary>
        /// Works in two phases keyed by _displayingCurrent. While it is false, each timer tick
        /// stores its raw data in _initResponse instead of parsing it, so this method can wait for
        /// the reply to the one-off query.
        /// </summary>
        protected override void InitializeRemoteForSensor()
        {
            int sensorDigits = 6;
            // DateTime ticks are 100 ns, so 50,000,000 ticks equals 5 s.
            int retryTicks = 50000000; // 5 sec
            string targetVal = _dispMode;

            // stop possible autoread to avoid confusion!!
            if (_connection != null && !_connection.IsClosed)
            {
                _connection.Send("VB", false);
                Thread.Sleep(50);   // allow time for a reply
                Program.Log.Debug("Sending \"VB\" to stop auto-read for Sensor Initialization.");
            }
            // The units text follows the current mode, and only the label used by the current
            // orientation is updated.
            vwUnits.Text = _unitsLookup[_dispMode];
            if( _landscape )
                vwLab1.Text = String.Format("Output ({0}):", _unitsLookup[_dispMode]);
            else 
                vwLab.Text = String.Format("Vibrating Wire Output ({0}):", _unitsLookup[_dispMode]);

            _displayingCurrent = false;
            _remoteResponse = "";
            _initResponse = "";
            _responseTimer.Enabled = true;

            long ticksTime = 0;
            long ticksNow = 0;

            if (_connection != null && !_connection.IsClosed)
            {
                // Since this is a onetime response, use a different query then in the timer loop.
                _connection.Send(String.Format("V6{0}", targetVal), false);
                // The loop pumps messages with Application.DoEvents so timer ticks can run and
                // fill _initResponse. It ends on the first non-empty reply or after retryTicks.
                ticksTime = ticksNow = DateTime.Now.Ticks;

                // wait for the Remote Module to Respond
                while (_initResponse == "" && (ticksNow - ticksTime) < retryTicks)
                {
                    Application.DoEvents();
                    ticksNow = DateTime.Now.Ticks;
                }
                // A reply counts only if it has at least sensorDigits characters and starts with
                // the requested mode letter. A missing or unmatched reply is not logged, and the
                // switch to continuous mode goes ahead anyway.
                if (_initResponse.Length >= sensorDigits &&
                    _initResponse.Substring(0, 1) == targetVal)
                {
                    Program.Log.Debug("Received response, " + _initResponse + " from RM.");
                    _initResponse = "";
                }
            }
            _responseTimer.Enabled = false;

            // Now switch to continuous mode - Use an Auto-Read request
            _mutx.WaitOne();
            // Both buffers are cleared under the mutex, so leftovers from the query are not parsed
            // as continuous data once _displayingCurrent turns true.
            _remoteResponse = "";
            _initResponse = "";
            _mutx.ReleaseMutex();

            _displayingCurrent = true;
            if (_connection != null && !_connection.IsClosed)
                _connection.Send("VA", false);
            _responseTimer.Enabled = true;
        }

        protected override void OrientControls(int xPad, int yPad)
        {
            if (_landscape) 
            {
                // spread controls out
                int padWidth = Width - (sensorSelectionGroup.Margin[GroupingPanel.RIGHT] + sensorSelectionGroup.Margin[GroupingPanel.LEFT]); // remove padding

                // The width left after the margins and the four controls is split into nine gaps:
                // 2 before the first label, 1 after each label and 3 between the pairs use 7,
                // leaving 2 on the right. For example, 320 wide with 5 px margins gives 320 - 10 -
                // 270 = 40, and 40/9 = 4 by integer division.
                padWidth -= _displayModeLab.Width + _displayMode.Width + _sensorIdxLab.Width + _sensorIdx.Width;
                padWidth = padWidth/9;  // 3 sets of 2, show 3 'wide' spaces, 1 per interface

                _displayModeLab.Location = new Point(padWidth * 2, yPad * 5);
                _displayMode.Location = new Point(_displayModeLab.Right + padWidth ,
                                                    _displayModeLab.Top ); 
                
                _sensorIdxLab.Location = new Point(_displayMode.Right + (padWidth*3), 
                                                    _displayModeLab.Top);
                _sensorIdx.Location = new Point(_sensorIdxLab.Right +  padWidth,    
                                                    _displayModeLab.Top );
                
                // Group height is the lowest control plus ScaleY(8); the error line and the
                // measurement group are then placed below it.
                sensorSelectionGroup.Size = new Size(Width, _sensorIdx.Bottom + ScaleY(8));

                errorMessage.Top = sensorSelectionGroup.Bottom + ScaleY(1);
                 
                sensorSelectionGroup.Invalidate();

                // Re-Set group inputs for Landscape Mode
                measurementGroup.InitialPad = ScaleY(35); 
                measurementGroup.InterPad = 5 * yPad;
                measurementGroup.Margin = new int[] { ScaleY(0), ScaleY(3), 
                    ScaleX(5), ScaleX(5) };

                // Resize the measurement group
                measurementGroup.Location = new Point(Left, errorMessage.Bottom);
                measurementGroup.Size = new Size(Width,
                    ClientSize.Height - errorMessage.Bottom);
                CreateLandscapeMeasurementGroup();
            }
            else
            {
                // Portrait stacks the two label/combo pairs in rows, with the combos aligned under
                // each other.
                _displayModeLab.Location = new Point(xPad * 9, yPad * 5);
                _displayMode.Location = new Point(_displayModeLab.Right + (2 * xPad),
                                                    _displayModeLab.Top);
                _sensorIdxLab.Location = new Point(_displayModeLab.Left,
                                                    _displayModeLab.Bottom + 2 * yPad);
                _sensorIdx.Location = new Point(_displayMode.Left,
                                                    _sensorIdxLab.Top);
                // size to fit?
                sensorSelectionGroup.Size = new Size(Width, _sensorIdx.Bottom + ScaleY(8)); 
                
                errorMessage.Location = new Point(xPad,
                                                    (sensorSelectionGroup.Bottom) + yPad);
                errorMessage.Width = Width - (2 * xPad);


                sensorSelectionGroup.Invalidate();

                // Restore Group inputs for port Mode
                measurementGroup.Margin = new int[] { ScaleY(0), ScaleY(5),
                    ScaleX(5), ScaleX(5) };

                // Resize the measurement group
                measurementGroup.Location = new Point(Left, errorMessage.Bottom);
                // The measurement group fills the client area below the error line, less yPad.
                measurementGroup.Size = new Size(Width,
                    ClientSize.Height - (errorMessage.Bottom + yPad));   
                CreatePortraitMeasurementGroup();
            }
        }

        /// <summary>
        /// Converts and shows one parsed frame; only positive cells are converted, summed and
        /// counted, and non-positive cells stay as they are.
        /// </summary>
        private void ProcessGk405Reads(double[] sensorVals, string thermOut)
        {
            double fVw = 0;
            double sum = 0.0;
            string sensorChoice = _sensorIdx.Text;
            int cnt = 0;
            int i;

            for (i = 0; i < sensorVals.Length; i++)
            {
                if (sensorVals[i] > 0)
                {
                    cnt++;
                    if (_dispMode != "A")
                    {   // Do Correction - we don't do it for A - the SELSAVIO-405 displays digits as is for 'A'.
                        // In every mode but A, a value v becomes (1/(v/1,000,000))² / 1000; for
                        // example, 2500 gives 1/0.0025 = 400, then 160,000 / 1000 = 160.
                        sensorVals[i] = 1 / (sensorVals[i] / 1000000.0);
                        sensorVals[i] = Math.Pow(sensorVals[i], 2) / 1000;
                    }
                    sum += sensorVals[i];
                }
            }
            // A chosen index is parsed from the combo text (int.Parse accepts the leading space,
            // so " 3" gives index 2). Avg divides the sum by the positive count and stays 0 when
            // no cell is positive.
            if (sensorChoice != "Avg")
            {
                i = int.Parse(sensorChoice) - 1;
                fVw = sensorVals[i];
            }
            else 
            {
                if (cnt > 0)
                    fVw = sum / cnt;
            }
            // _lastDigits keeps the value before the unit multiplier; modes outside A to F leave
            // dispVw at 0 and fmt empty.
            _lastDigits = fVw;

            double dispVw = 0.0;
            string fmt = "";
            switch (_dispMode)
            {
                case "A":
                    dispVw = fVw * _unitsMult[_dispMode];
                    fmt = "#.000";
                    break;
                case "B":
                case "C":
                case "D":
                case "E":
                case "F":
                    dispVw = fVw * _unitsMult[_dispMode];
                    fmt = "#.00";
                    break;
                default:
                    break;
            }
            // The array was converted in place, so _lastSensorVals holds converted values, not raw
            // ones.
            _lastSensorVals = sensorVals;

            // handle thermometer
            float fTemp = float.Parse(thermOut, _englishCulture);
            // The caller has already checked thermOut with Utils.IsFloat, and it is parsed with
            // the fixed English culture.
            UpdateThermOut(fTemp); 

            ValidateVWout(dispVw, fmt);
        }

        // Process the data received from the Remote Module.
        private void _responseTimer_Tick(object sender, EventArgs e)
        {
            // Each tick takes and clears the shared response under _mutx, so a frame is handled at
            // most once.
            int i = 0;
            string buf = "";
            string data = "";
            string[]tokens = null;

            string thermString = "";

            // Retrieve Data
            _mutx.WaitOne();
            data = _remoteResponse.Trim();
            _remoteResponse = "";

            // An empty tick counts toward the timeout. On the 120th in a row, the mutex is
            // released before the blocking message box, the timer stops and the form closes.
            if (data == "")
            {
                if (++_ticksWithoutRead >= 120)
                {   // 1 minutes
                    _mutx.ReleaseMutex();
                    _responseTimer.Enabled = false;
                    MessageBox.Show("Remote Module has timed-out or the connection has dropped!\n" +
                        "After the application closes, press the \"Power On\" button " +
                        " and restart the program.",
                        "Communication failure!", MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    Close();
                    return;
                }
            }
            _mutx.ReleaseMutex();
            // Any data resets the count of empty ticks in a row.
            if (data != "")
                _ticksWithoutRead = 0;

            // Return during sensor initialization
            if (!_displayingCurrent)
            {
                // During sensor initialization the raw text goes unparsed to _initResponse for
                // InitializeRemoteForSensor.
                _initResponse = data;
                return;
            }

            // Normal Data Processing
            tokens = data.Split(new char[] { ' ' });

            // A frame needs at least six sensor fields plus the trailing thermistor field; shorter
            // frames are dropped.
            if (tokens == null || tokens.Length < 7)     // abort
                return;

            // A fresh six-cell array is made per frame; a seventh sensor field raises
            // IndexOutOfRangeException and the frame is dropped.
            _sensorVals = new double[6];

            int gageTick = -1;      // keep track of first cell with a zero
            int divisor = 0;
            int cellsWithZero = 0;        // counter for cell s with zero value

            double fVw;
            try
            {
                // Break out Sensor readings
                for (; i < tokens.Length - 1; i++)
                {
                    // check for three digit results 
                     buf = tokens[i].Substring(0, 4);
                     // The first seven characters of each field split into 4 whole and 3
                     // fractional digits, so "0123456" becomes "0123.456", which is 123.456.
                     buf = buf + "." + tokens[i].Substring(4, 3);
                     fVw = double.Parse(buf, _englishCulture);
                     // divisor counts positive cells, and gageTick keeps the index of the first
                     // non-positive one.
                     if (fVw > 0)
                         divisor++;
                     else
                         if (gageTick < 0)
                             gageTick = i;
                     _sensorVals[i] = fVw;
                }

                // Check for a Load cell fault in a multicell sensor - fault out
                // in the middle of a sensor
                if (gageTick >= 0 && gageTick < divisor)
                {
                    // A zero before position divisor means a cell dropped out between working
                    // ones, so zeros among the first divisor cells are counted. For example,
                    // [2500, 0, 2600, 0, 0, 0] gives divisor 2, gageTick 1 and cellsWithZero 1, so
                    // _gageCells becomes 3.
                    i = 0;
                    for (; i < divisor; i++)
                        if (_sensorVals[i].Equals(0))
                            cellsWithZero++;
                }
            }
            // A short field or a field past the six cells drops the frame as well.
            catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException || ex is IndexOutOfRangeException)
            {
                Program.Log.Debug("Error parsing sensor read: " + buf);
                return; // abandon
            }

            // This handles a form switch from multi-cell to single or for an error -
            //   where the measured cell count returned is less than the expected count
            //   to a non-error instance
            // This handles detection of a single cell out in a multi-cell sensor. 
            
            if (divisor != _prevDivisor)
            {      
                // Any change in the positive-cell count raises the error message, unless
                // _prevDivisor is -1.
                if ( _prevDivisor != -1)
                {
                    errorMessage.Text = "Possible gage failure in multi-cell sensor";
                    errorMessage.Visible = true;
                    _loadCellError = true;
                }

                // The index list is rebuilt from the responding cells plus any dropped-out ones.
                // Avg is added and selected only for more than one cell; otherwise " 1" is
                // selected, and it is added first if the list is empty.
                _gageCells = divisor + cellsWithZero;
                _sensorIdx.Items.Clear();
                for (i = 1; i <= _gageCells; i++)
                    _sensorIdx.Items.Add(" " + i.ToString());
                
                // set text to Avg!
                if (_gageCells > 1)
                {
                    _sensorIdx.Items.Add("Avg");
                    _sensorIdx.Text = "Avg";
                }
                else
                {
                    if( _sensorIdx.Items.Count == 0 )
                    _sensorIdx.Items.Add(" 1");
                    _sensorIdx.Text = " 1";
                }
            }
            else if ( _loadCellError && divisor == _gageCells )
            {
                // The error clears once the positive count matches _gageCells again.
                _loadCellError = false;
                errorMessage.Text = "";
            }
            _prevDivisor = divisor;

            // Thermistor division 
            thermString = tokens[tokens.Length - 1];
            // Keeps the text after the first '+'; with no '+', IndexOf gives -1 and the whole
            // field is kept.
            thermString = thermString.Substring(thermString.IndexOf('+') + 1);
            // The frame is displayed only when the thermistor text parses as a number.
            if (Utils.IsFloat(thermString))
                ProcessGk405Reads(_sensorVals, thermString);
        }

        /// <summary>
        /// Both timers stop first, so no tick runs during shutdown. The module is told to stop
        /// auto-read and the message handler is unhooked. Mode and orientation are saved for
        /// GetInitialSettings, the entry orientation is restored, and _dialogResult reaches the
        /// caller through DialogResult.
        /// </summary>
        private void Form_Closing(object sender, CancelEventArgs e)
        {   // Turn off timer
            _responseTimer.Enabled = false;
            _preventSleepTimer.Enabled = false;
            _connection.Send("VB", false);
            Thread.Sleep(50);   // Give it time to return before closing form.
            Program.Log.Debug("Live Readings closing. Sending \"VB\" to stop auto-read.");

            if (_connection != null)
                _connection.RecvdMsgEvent -= _myConnect_OnMessageReceived;

            Preferences p = WorkspaceManager.getInstance().Preferences;
            p.SetPreference("displayMode", _dispMode);
            p.SetPreference("Landscape", this._landscape.ToString());
			
            if( _wasLandscape )
				SystemSettings.ScreenOrientation = ScreenOrientation.Angle270;
			else
				SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;

            DialogResult = _dialogResult;
        }

        private void MainForm2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                    break;
                case Keys.Up:
                    break;
                case Keys.Right:
                    break;
                case Keys.Down:
                    break;
            }
        }

        private void menuViewSensorSelect_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // The timer is stopped first so no further tick takes the mutex before the form closes
            // with DialogResult.Yes.
            _responseTimer.Enabled = false;
            // release mutex if signalled...
            try
            {
                // ReleaseMutex throws ApplicationException when this thread does not own the
                // mutex, so that case is ignored.
                _mutx.ReleaseMutex();
            }
            catch (ApplicationException) { }

            _dialogResult = DialogResult.Yes;
            Close();
        }

        private void menuCloseApp_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            _responseTimer.Enabled = false;
            // Sends "O" only on an open connection, then waits 50 ms and closes with
            // DialogResult.Abort.
            if (_connection != null && !_connection.IsClosed)
                _connection.Send("O", false);
            else
                Program.Log.Debug("Connection null or closed!");
            Thread.Sleep(50);   // Give it time to return before closing form.

            // release mutex if signalled...
            try
            {
                _mutx.ReleaseMutex();
            }
            catch (ApplicationException) { }

            _dialogResult = DialogResult.Abort;
            Close();
        }

        #region From Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; InitControls runs after it and sets AutoScroll, ControlBox and
        /// WindowState again.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // menuCloseApp
            // 
            this.menuItem.MenuItems.Add(this.menuCloseApp);
            // 
            // menuChangeViewOrientation
            // 
            this.menuView.MenuItems.Add(this.menuChangeViewOrientation);
            // 
            // LiveRawReadings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "LiveRawReadings";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
