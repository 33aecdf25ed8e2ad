using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

using BelveLio;
using BelveLio.Dialogs;
using BelveLio.Serial;

namespace GK_405.View
{
    /// <summary>
    /// Adds a row to a viewer from the thread that owns it.
    /// </summary>
    public delegate void AddRowCallback(Control viewer);

    /// <summary>
    /// Enables or disables a menu item from the thread that owns it.
    /// </summary>
    public delegate void SetBoolCallback(MenuItem recip, bool value);

    /// <summary>
    /// What the live readings screens share: the remote module's connection, the display modes,
    /// the measurement read-outs and the menus. A subclass sets the remote module up for its
    /// display mode and lays out its own controls.
    /// </summary>
    public class LiveReadingsBase : DialogBase
    {
        protected SerialPortConnection _connection;
        /// <summary>
        /// What ShowDialog answers: Yes goes back to sensor selection, Abort closes the program.
        /// </summary>
        protected DialogResult _dialogResult;
        protected string _dispMode = "B";
        protected string _dispModeOverride = "";
        protected string _initResponse = "";
        protected string _remoteResponse = "";
        protected string _lastVwRead = "";
        protected string _lastTempRead = "";

        protected ComboBox _displayMode = new ComboBox();
        protected ComboBox _sensorIdx = new ComboBox();
        protected Label _displayModeLab = new Label();
        protected Label _sensorIdxLab = new Label();
        protected Label errorMessage = new Label();
        protected Label vwUnits = new Label();
        protected Label vwLab = new Label();
        protected Label vwLab1 = new Label();
        protected Label thermLab = new Label();
        protected Label thermLab1 = new Label();
        private Label _vwOut = new Label();
        private Label _thermOut = new Label();

        protected GroupingPanel measurementGroup = new GroupingPanel();
        protected GroupingPanel sensorSelectionGroup = new GroupingPanel();

        protected MenuItem menuItem = new MenuItem();
        protected MenuItem menuView = new MenuItem();
        protected MenuItem menuCloseApp = new MenuItem();
        protected MenuItem menuChangeViewOrientation = new MenuItem();
        protected MenuItem menuViewSensorSelect = new MenuItem();

        protected bool _displayingCurrent;
        protected bool _landscape;
        protected bool _wasLandscape;
        protected bool _loadCellError;

        protected CultureInfo _englishCulture = new CultureInfo("en-US");
        protected double _lastDigits;
        protected double[] _lastSensorVals;
        protected double[] _sensorVals;
        /// <summary>
        /// Cells with a reading in the last frame; -1 before the first.
        /// </summary>
        protected int _prevDivisor = -1;
        protected int _gageCells;
        protected int _ticksWithoutRead;

        protected Mutex _mutx;
        protected System.Windows.Forms.Timer _responseTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Keeps the handheld awake while readings show; a desktop does not sleep on its own.
        /// </summary>
        protected System.Windows.Forms.Timer _preventSleepTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Display modes A to G with the multiplier from digits (period in µs for A) to what is
        /// shown. C, D and E show microstrain with the strain multipliers of the sensor models;
        /// G is the sensor's own conversion.
        /// </summary>
        protected Dictionary<string, double> _unitsMult = new Dictionary<string, double>();
        protected Dictionary<string, string> _unitsLookup = new Dictionary<string, string>();

        public LiveReadingsBase(SerialPortConnection connect)
        {
            _connection = connect;
            InitializeComponent();
        }

        /// <summary>
        /// Asks the remote module for readings in the current display mode.
        /// </summary>
        protected virtual void InitializeRemoteForSensor()
        {
        }

        /// <summary>
        /// Lays the controls out for the current orientation.
        /// </summary>
        protected virtual void OrientControls(int xPad, int yPad)
        {
        }

        /// <summary>
        /// Output and temperature one above the other, each under its label.
        /// </summary>
        protected void CreatePortraitMeasurementGroup()
        {
            vwLab1.Visible = thermLab1.Visible = false;
            vwLab.Visible = thermLab.Visible = true;
            int left = measurementGroup.Margin[GroupingPanel.LEFT] + measurementGroup.Xpad;
            int width = measurementGroup.Width - 2 * left;
            vwLab.Bounds = new Rectangle(left, measurementGroup.InitialPad, width, vwLab.Height);
            PlaceReadout(_vwOut, vwUnits, left, vwLab.Bottom, width);
            thermLab.Bounds = new Rectangle(left, _vwOut.Bottom + measurementGroup.InterPad, width, thermLab.Height);
            PlaceReadout(_thermOut, null, left, thermLab.Bottom, width);
        }

        /// <summary>
        /// Output and temperature side by side, each under its label.
        /// </summary>
        protected void CreateLandscapeMeasurementGroup()
        {
            vwLab.Visible = thermLab.Visible = false;
            vwLab1.Visible = thermLab1.Visible = true;
            int left = measurementGroup.Margin[GroupingPanel.LEFT] + measurementGroup.Xpad;
            int width = (measurementGroup.Width - 3 * left) / 2;
            vwLab1.Bounds = new Rectangle(left, measurementGroup.InitialPad, width, vwLab1.Height);
            PlaceReadout(_vwOut, vwUnits, left, vwLab1.Bottom, width);
            thermLab1.Bounds = new Rectangle(vwLab1.Right + left, vwLab1.Top, width, thermLab1.Height);
            PlaceReadout(_thermOut, null, thermLab1.Left, thermLab1.Bottom, width);
        }

        private void PlaceReadout(Label value, Label units, int left, int top, int width)
        {
            int unitsWidth = units == null ? 0 : ScaleX(60);
            value.Bounds = new Rectangle(left, top + ScaleY(3), width - unitsWidth, ScaleY(30));
            if (units != null)
            {
                units.Bounds = new Rectangle(value.Right, value.Top + ScaleY(8), unitsWidth, ScaleY(20));
            }
        }

        /// <summary>
        /// Shows the temperature read-out as given.
        /// </summary>
        protected void UpdateTherm(string temperature)
        {
            _thermOut.Text = temperature;
        }

        /// <summary>
        /// Shows the temperature with one decimal and keeps it for stored readings.
        /// </summary>
        protected void UpdateThermOut(float temperature)
        {
            _lastTempRead = temperature.ToString("0.0", _englishCulture);
            UpdateTherm(_lastTempRead);
        }

        /// <summary>
        /// Shows the output in the given format, and keeps it for stored readings. A value that is
        /// no number, or -999999 (no value), shows dashes and is not kept.
        /// </summary>
        protected void ValidateVWout(double value, string fmt)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) || value <= -999999)
            {
                _lastVwRead = "";
                _vwOut.Text = "------";
                return;
            }
            // A leading "#." would show zero as ".00".
            _lastVwRead = value.ToString(fmt.Replace("#.", "0."), _englishCulture);
            _vwOut.Text = _lastVwRead;
        }

        protected void Form_Load(object sender, EventArgs e)
        {
            InitializeRemoteForSensor();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// A new display mode asks the remote module again.
        /// </summary>
        protected void displayMode_TextChanged(object sender, EventArgs e)
        {
            string mode = _displayMode.Text.Trim();
            if (mode == _dispMode || !_unitsMult.ContainsKey(mode))
            {
                return;
            }
            _dispMode = mode;
            vwUnits.Font = new Font("Tahoma", _unitsLookup[_dispMode] == "\u03BCstrain" ? 10 : 11, FontStyle.Regular);
            errorMessage.Visible = false;
            InitializeRemoteForSensor();
        }

        /// <summary>
        /// Keeps the last line the remote module sent, for the response timer to take.
        /// </summary>
        protected void _myConnect_OnMessageReceived(object sender, TextUpdateEventArgs e)
        {
            _mutx.WaitOne();
            _remoteResponse = e.TextReceived;
            _mutx.ReleaseMutex();
        }

        private void menuChangeViewOrientation_Click(object sender, EventArgs e)
        {
            _landscape = !_landscape;
            SystemSettings.ScreenOrientation = _landscape ? ScreenOrientation.Angle270 : ScreenOrientation.Angle0;
            menuChangeViewOrientation.Text = _landscape ? "Portrait Mode" : "Landscape Mode";
            OrientControls(ScaleX(5), ScaleY(5));
        }

        private void InitializeComponent()
        {
            string[] modes = { "A", "B", "C", "D", "E", "F", "G" };
            double[] multipliers = { 1.0, 1.0, 4.062, .39102, 3.304, 1.0, 1.0 };
            string[] units = { "\u03BCs", "digits", "\u03BCstrain", "\u03BCstrain", "\u03BCstrain", "digits", "eng" };
            for (int i = 0; i < modes.Length; i++)
            {
                _unitsMult.Add(modes[i], multipliers[i]);
                _unitsLookup.Add(modes[i], units[i]);
            }

            menuViewSensorSelect.Text = "Sensors";
            menuItem.Text = "Menu";
            menuView.Text = "View";
            menuCloseApp.Text = "Exit";
            menuItem.MenuItems.Add(menuView);
            menuChangeViewOrientation.Click += menuChangeViewOrientation_Click;
            mainMenu1.MenuItems.Add(menuViewSensorSelect);
            mainMenu1.MenuItems.Add(menuItem);

            _vwOut.Font = new Font("Tahoma", 18, FontStyle.Bold);
            _thermOut.Font = new Font("Tahoma", 18, FontStyle.Bold);
            _vwOut.TextAlign = ContentAlignment.MiddleRight;
            _thermOut.TextAlign = ContentAlignment.MiddleRight;
            measurementGroup.Controls.Add(vwLab);
            measurementGroup.Controls.Add(thermLab);
            measurementGroup.Controls.Add(_vwOut);
            measurementGroup.Controls.Add(vwUnits);
            measurementGroup.Controls.Add(_thermOut);
            vwLab.Text = "Vibrating Wire Output:";
            thermLab.Text = "Thermistor Output (\u00B0C):";
            vwLab1.Text = "Output:";
            thermLab1.Text = "Output (\u00B0C):";

            Controls.Add(sensorSelectionGroup);
            Controls.Add(errorMessage);
            Controls.Add(measurementGroup);

            _preventSleepTimer.Interval = 30000;
        }
    }
}
