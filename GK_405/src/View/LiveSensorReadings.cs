/*
 * Shows live readings from one vibrating-wire sensor over a serial connection and lets the user
 * store, view, save or clear them, either by hand or on a timed auto-store thread. The constructor
 * finds the logger and project folders from the sensor's data path and fills the sensor list.
 * InitControls then lays out the form, hooks the events and may start the auto-store thread. Every
 * 500 ms the response timer takes the reply text gathered under _mutx and splits it into six
 * readings and a thermistor field; ProcessGk405Reads averages, converts and displays them and
 * keeps the last values for StoreRead. StoreRead runs on both the UI thread and the auto-store
 * thread, so stored data is touched under _autoStoreMutx and controls are updated through Invoke.
 * InitializeRemoteForSensor sends the mode commands to the remote module, and the close paths stop
 * the timer and thread, offer to save, and restore the screen orientation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using GK_405.Model;
using BelveLio;
using BelveLio.Dialogs;
using BelveLio.Resources;
using BelveLio.Serial;
using BelveLio.utils;
using JallaNix.Workspace.AppPrefs;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;
using Microsoft.WindowsCE.Forms;
using System.Diagnostics;

namespace GK_405.View
{
    /// <summary>
    /// Form for live readings. _mutx, _dispMode, _connection, the timers, the unit tables and the
    /// last-reading fields are inherited from LiveReadingsBase.
    /// </summary>
    public class LiveSensorReadings : LiveReadingsBase
    {
        /// <summary>
        /// True when auto-store is configured for the sensor. GetInitialSettings forces it false
        /// when the interval is zero or less.
        /// </summary>
        private bool _autoStore;
        /// <summary>
        /// Polled by the auto-store thread under _autoStoreMutx. Clearing it makes the thread
        /// return within one 15 ms poll.
        /// </summary>
        private volatile bool _autoStoreEnabled;
        private Label _sensorNameLab = new Label();
        private Label _sensorModelLab = new Label();
        private Label _storedReadings = new Label();
        /// <summary>
        /// Data-bound to _sensors in InitDisplaySensorDefined, showing and keyed by each logger's
        /// Name.
        /// </summary>
        private readonly ComboBox _sensorNames = new ComboBox();
        /// <summary>
        /// Auto-store period in whole seconds. DoAutoStore multiplies it by 1000 to get
        /// milliseconds.
        /// </summary>
        private int _autoStoreInterval;
        private Label _autoLabel = new Label();
        /// <summary>
        /// Milliseconds from the start of the auto-store thread to its first store, taken from Sync
        /// so that stores fall on interval boundaries counted from midnight.
        /// </summary>
        private long _firstTimeInt;
        /// <summary>
        /// Temperature-corrected value from AdjustSensorReading, set only in display mode G.
        /// </summary>
        private double _correctedReading;
        private ImageButton _storeData;
        private Sensor _currentSensor;
        /// <summary>
        /// Logger configuration of the sensor being shown. It is reloaded when another sensor is
        /// picked, and it is written by the storage configuration menu.
        /// </summary>
        private DataLoggerConfig _currentLoggerCfg;
        /// <summary>
        /// Entry in the project's logger list whose Id equals _currentLoggerCfg's. It stays null if
        /// none matches, and it is used to preselect the combo box.
        /// </summary>
        private DataLoggerConfig _loggerToDisplay;
        /// <summary>
        /// Mode letter taken from SensorModel.Gk403mode for the sensor's model.
        /// InitializeRemoteForSensor sends it to the module when the display mode is G.
        /// </summary>
        private string _sensorMode = "B";
        /// <summary>
        /// Created only when auto-store starts or the storage dialog is accepted, so each user
        /// checks it for null first.
        /// </summary>
        private volatile Mutex _autoStoreMutx;
        /// <summary>
        /// Set by the "All Reads" menu. The auto-store thread adds a row to it after each store
        /// while it is open.
        /// </summary>
        private DataViewer _dataViewer;
        private Thread _autoStoreThread;
        /// <summary>
        /// Every logger of the project, in project order. It is the combo box's data source, and
        /// _sensors[idx] is looked up by the selected index.
        /// </summary>
        private List<DataLoggerConfig> _sensors;
        #region Class BaseConstructors

        /// <summary>
        /// Only chains to the base constructor. The standard constructor builds on it.
        /// </summary>
        public LiveSensorReadings(SerialPortConnection connect)
            : base(connect)
        {
        }

        #endregion
        #region Standard Constructor

        /// <summary>
        /// dispMode overrides the saved display-mode preference unless it is an empty string.
        /// </summary>
        public LiveSensorReadings(Sensor mySensor, SerialPortConnection connect, string dispMode)
            : this(connect)
        {
            _currentSensor = mySensor;
            InitializeComponent();
            _dispModeOverride = dispMode;
            // With no sensor the form closes at once, and InitControls and the path parsing are
            // never run.
            if (_currentSensor == null)
            {
                MessageBox.Show("Cannot display Live Readings with no sensor defined!", "No sensor defined", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Close();
                return;
            }

            // Walks up from the data path. For A\B\C\ the trailing character is dropped (A\B\C),
            // cutting at the last backslash gives the logger folder A\B, and cutting again gives
            // the project folder A.
            string projFldrPath = _currentSensor.DataPath;
            projFldrPath = projFldrPath.Substring(0, projFldrPath.Length - 1);
            projFldrPath = projFldrPath.Substring(0, projFldrPath.LastIndexOf('\\'));
            _currentLoggerCfg = DataLoggerConfig.createFromConfiguration(projFldrPath);
            projFldrPath = projFldrPath.Substring(0, projFldrPath.LastIndexOf('\\'));
            ProjectConfig myPrj = ProjectConfig.createFromConfiguration(projFldrPath);
            _sensors = new List<DataLoggerConfig>();
            // Every project logger is listed, even when none matches the current one.
            foreach (DataLoggerConfig sensor in myPrj.getDataLoggers())
            {
                _sensors.Add(sensor);
                // Matched by id, so a sensor named otherwise than its logger still finds it.
                if (sensor.Id == _currentLoggerCfg.Id)
                {
                    _loggerToDisplay = sensor;
                }
            }
            // Runs only after _sensors and _loggerToDisplay are filled, because the combo box
            // binding and preselection read them.
            InitControls();
        }

        /// <summary>
        /// Result carried out of the form. The close menus set it, and Form_Closing copies it into
        /// DialogResult.
        /// </summary>
        public DialogResult DefDialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; }
        }

        /// <summary>
        /// The text is set before sizing because SizeControl measures the control's text, or its
        /// items for a combo box.
        /// </summary>
        private void AddControlToContainer(string text, Control ctrl, Panel container)
        {
            ctrl.Text = text;
            container.Controls.Add(ctrl);
            SizeControl(ctrl);
        }

        /// <summary>
        /// Called from the auto-store thread, so it re-enters itself on the UI thread through the
        /// form's Invoke. It does nothing when no viewer was opened or the viewer was closed.
        /// </summary>
        private void AddRowToViewer(Control viewer)
        {
            if (viewer == null || viewer.IsDisposed)
            {
                return;
            }
            if (viewer.InvokeRequired)
            {
                AddRowCallback callback = AddRowToViewer;
                Invoke(callback, new object[] { viewer });
            }
            else
            {
                ((DataViewer) viewer).AddRow(_currentSensor.ValueAtCurrentIdx);

            }
        }

        /// <summary>
        /// Asks only when the sensor holds stored arrays. It saves under _autoStoreMutx so that no
        /// auto-store runs mid-save, and returns true only when the user chose Yes. It never
        /// deletes the data itself.
        /// </summary>
        private bool CheckForDataToSave(string prompt)
        {
            bool found = false;
            if (_currentSensor.Arrays > 0)
            {
                DialogResult savData = MessageBox.Show(prompt, "Unsaved Data", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                       MessageBoxDefaultButton.Button1);
                if (savData == DialogResult.Yes)
                {
                    if (_autoStoreMutx != null)
                    {
                        _autoStoreMutx.WaitOne();
                    }
                    _currentSensor.SaveData();
                    if (_autoStoreMutx != null)
                    {
                        _autoStoreMutx.ReleaseMutex();
                    }
                    MessageBox.Show("Saved " + _currentSensor.Arrays + " stored values.", "Saved data");
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Body of the auto-store thread. Targets are measured from one Stopwatch start, and
        /// elapsed adds a whole interval each time, so late stores do not push later ones back.
        /// With interval 60 and _firstTimeInt 20000, stores happen at 20 s, 80 s, 140 s and so on
        /// after the start.
        /// </summary>
        private void DoAutoStore()
        {
            bool exitFlag = false;
            long wait = _autoStoreInterval * 1000;
            long elapsed = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Polls the enable flag every 15 ms while waiting, so disabling takes effect without
            // waiting out the interval.
            while (sw.ElapsedMilliseconds < _firstTimeInt && !exitFlag)
            {
                _autoStoreMutx.WaitOne();
                exitFlag = !_autoStoreEnabled;
                _autoStoreMutx.ReleaseMutex();
                Thread.Sleep (15);
            }
            if (exitFlag)
            {
                sw.Stop();
                return;
            }
            // The next target counts from the planned first time, not from when the store actually
            // finished.
            elapsed = _firstTimeInt;
            StoreRead();
            AddRowToViewer(_dataViewer);
           
            // Leaves only through the exit flag, or through Abort from Form_Closing.
            while (true)
            {
                elapsed += wait;
                while (sw.ElapsedMilliseconds < elapsed && !exitFlag)
                {
                    _autoStoreMutx.WaitOne();
                    exitFlag = !_autoStoreEnabled;
                    _autoStoreMutx.ReleaseMutex();
                    Thread.Sleep (15);
                }
                if (exitFlag)
                {
                    sw.Stop();
                    return;
                }
                StoreRead();
                AddRowToViewer(_dataViewer);
            }
        }

        /// <summary>
        /// Reads auto-store settings from the sensor and display mode and orientation from the
        /// preferences. It also records the orientation at entry in _wasLandscape so Form_Closing
        /// can restore it.
        /// </summary>
        private void GetInitialSettings()
        {
            Preferences myPrefs = WorkspaceManager.getInstance().Preferences;
            _autoStore = _currentSensor.AutoStoreEnable;
            _autoStoreInterval = _currentSensor.AutoStoreInterval;
            if (_autoStoreInterval <= 0)
            {
                _autoStore = false;
            }
            _dispMode = myPrefs.GetPreference("displayMode", _dispMode);
            // The preference holds bool.ToString(), so only the text "True" selects landscape.
            _landscape = myPrefs.GetPreference("Landscape", _landscape.ToString()) == true.ToString();
            // A non-empty display-mode override from the constructor replaces the saved
            // preference.
            if (_dispModeOverride != "")
            {
                _dispMode = _dispModeOverride;
            }
            // Angle270 is the orientation treated as landscape here and when restoring on close.
            _wasLandscape = (SystemSettings.ScreenOrientation == ScreenOrientation.Angle270);

            if (_landscape)
            {
                if (!_wasLandscape)
                {
                    SystemSettings.ScreenOrientation = ScreenOrientation.Angle270;
                }
                menuChangeViewOrientation.Text = "Portrait Mode";
            }
            else
            {
                if (_wasLandscape)
                {
                    SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
                }
                menuChangeViewOrientation.Text = "Landscape Mode";
            }
        }

        /// <summary>
        /// GetInitialSettings must run first because the layout depends on _landscape and
        /// _autoStore. _mutx is created before the response timer can tick and read it.
        /// </summary>
        private void InitControls()
        {
            AutoScroll = false;
            GetInitialSettings();
            _mutx = new Mutex();
            errorMessage.Visible = false;
            errorMessage.Font = new Font("Tahoma", 9, FontStyle.Regular);
            errorMessage.ForeColor = Color.Red;
            errorMessage.Size = new Size(Width - ScaleX(10), ScaleY(15));
            sensorName.Text = "";
            _sensorNames.Text = "";
            sensorModel.Text = "";
            ValidateVWout(0, "#.00");
            UpdateTherm("");
            ControlBox = false;
            WindowState = FormWindowState.Maximized;
            int i;

            // Adds every unit key except the last. With n keys, i ends at n-1 and
            // InitDisplaySensorDefined adds that last key.
            for (i = 0; i < _unitsMult.Keys.Count - 1; i++)
            {
                _displayMode.Items.Add(" " + _unitsMult.Keys.ElementAt(i));
            }
            // The returned model index is not used here.
            InitDisplaySensorDefined(i);
            _displayMode.Text = " " + _dispMode;
            // The μstrain unit label gets the smaller font, size 10 instead of 11.
            if (_unitsLookup[_dispMode] == "μstrain")
            {
                vwUnits.Font = new Font("Tahoma", 10, FontStyle.Regular);
    
            }
            else
            {
                vwUnits.Font = new Font("Tahoma", 11, FontStyle.Regular);

            }
            _displayMode.TextChanged += displayMode_TextChanged;
            Closing += Form_Closing;
            Load += Form_Load;
            // Replies arrive through this handler. Form_Closing removes it again.
            _connection.RecvdMsgEvent += _myConnect_OnMessageReceived;
            menuCloseApp.Click += menuCloseApp_Click;
            menuViewSensorSelect.Click += menuViewSensorSelect_Click;

            KeyDown += MainForm2_KeyDown;
            // 500 ms per tick. The 120-tick silence limit in _responseTimer_Tick relies on this.
            _responseTimer.Interval = 500;
            _responseTimer.Tick += _responseTimer_Tick;
            _preventSleepTimer.Enabled = true;
            // Auto-store starts with the form when it is configured with a positive interval.
            if (_autoStore)
            {
                // Sync returns seconds, and the thread compares against milliseconds.
                _firstTimeInt = Sync(DateTime.Now, _autoStoreInterval) * 1000;
                _autoStoreEnabled = _autoStore;
                _autoStoreMutx = new Mutex();
                _autoStoreThread = new Thread(DoAutoStore);
                _autoStoreThread.Start();
                Program.Log.Debug("Starting Auto Store thread 1.");
            }
        }

        /// <summary>
        /// Adds the last unit key, binds the sensor list, builds the "Sensor Selected" group and
        /// places the store button. It returns the model index from UpdateDisplayVals; after that
        /// call _dispMode is "G" whatever the preference said.
        /// </summary>
        private int InitDisplaySensorDefined(int i)
        {
            StoringEnable(true);
            _sensorIdx.Visible = false;
            _displayMode.Items.Add(" " + _unitsMult.Keys.ElementAt(i));
            _sensorNames.Items.Clear();
            // The form's binding context fills the list at once, before the combo box has a
            // parent, so it can be sized to the names below.
            _sensorNames.BindingContext = BindingContext;
            _sensorNames.DataSource = _sensors;
            _sensorNames.DisplayMember = "Name";
            _sensorNames.ValueMember = "Name";
            // i now holds the sensor model index, not the unit key index.
            i = UpdateDisplayVals();
            sensorSelectionGroup.TitleText = "Sensor Selected";
            sensorSelectionGroup.Border = true;
            sensorSelectionGroup.Margin = new[] {ScaleY(5), 0, ScaleX(5), ScaleX(5)};
            sensorSelectionGroup.Ypad = ScaleY(5);
            sensorSelectionGroup.Xpad = ScaleX(5);
            AddControlToContainer("Sensor Name: ", _sensorNameLab, sensorSelectionGroup);

            // Because the items are already bound, SizeControl makes the combo as wide as the
            // longest logger name.
            AddControlToContainer(_currentSensor.Name, _sensorNames, sensorSelectionGroup);
            AddControlToContainer("Sensor Model: ", _sensorModelLab, sensorSelectionGroup);
            AddControlToContainer(sensorModel.Text, sensorModel, sensorSelectionGroup);
            AddControlToContainer("Readings Stored: ", storedReadingsLabel, sensorSelectionGroup);
            // Sized for the four-digit "9999" so counts up to that width fit, then reset to "0".
            AddControlToContainer("9999", _storedReadings, sensorSelectionGroup);
            _storedReadings.Text = "0";
            AddControlToContainer("Display Mode: ", _displayModeLab, sensorSelectionGroup);
            AddControlToContainer(_displayMode.Text, _displayMode, sensorSelectionGroup);
            AddControlToContainer("(auto)", _autoLabel, sensorSelectionGroup);
            _autoLabel.ForeColor = Color.Red;
            // Hooked before the preselection below, so changing the index there can run
            // _sensorNames_SelectedIndexChanged.
            _sensorNames.SelectedIndexChanged += _sensorNames_SelectedIndexChanged;

            _sensorNames.SelectedItem = _loggerToDisplay;
            _displayMode.Width = ScaleX(35);
            // The button's height and image depend on _hiRes: 35 with the 48x48 image, otherwise
            // 43 with the dataset image.
            int h = _hiRes ? 35 : 43;
            Bitmap myStore = (Bitmap) (_hiRes? MyResources.GetImage("IMG_Database_48x48") : MyResources.GetImage("IMG_Dataset"));
            // First placed against the group's right edge. OrientControls moves it again for the
            // current orientation.
            _storeData = new ImageButton(true, "Store", myStore)
                {   
                    Top = storedReadingsLabel.Top,
                    Width = ScaleX(40),
                    Left = sensorSelectionGroup.Right - (sensorSelectionGroup.Margin[3] + ScaleX(45)),
                    Height = ScaleY(h),
                    HasBorder = true,
                    Visible = true
                };
            sensorSelectionGroup.Controls.Add(_storeData);
            _storeData.Click += _storeData_Click;
            // "(auto)" shows only while auto-store is on.
            _autoLabel.Visible = _autoStore;

            measurementGroup.Dock = DockStyle.None;
            measurementGroup.Border = true;
            measurementGroup.TitleText = "Measurements";
            measurementGroup.Controls.Add(vwLab1);
            measurementGroup.Controls.Add(thermLab1);
            vwLab.Height = vwLab1.Height = ScaleY(15);
            thermLab.Height = thermLab1.Height = vwLab.Height;

            // Final placement of both groups for the current orientation.
            OrientControls(sensorSelectionGroup.Xpad, sensorSelectionGroup.Ypad);

            return i;
        }

        /// <summary>
        /// Averages the positive readings, turning each into digits unless the mode is A: 400
        /// becomes 1/(400/1e6) = 2500, then 2500²/1000 = 6250. Zero or negative values are skipped.
        /// If none is positive, divisor is 0 and the average is NaN.
        /// </summary>
        private void ProcessGk405Reads(double[] sensorVals, string thermOut)
        {
            double average, total = 0;
            int divisor = 0;

            for (int i = 0; i < sensorVals.Length; i++)
            {
                if (sensorVals[i] > 0)
                {
                    divisor++;
                    if (_dispMode != "A")
                    {   // Convert to digit reading
                        sensorVals[i] = 1 / (sensorVals [i] / 1.0E+6);
                        sensorVals[i] = Math.Pow(sensorVals[i], 2) / 1000;
                    }
                    total += sensorVals[i];
                }
            }
            // A count of positive readings different from GagesPerCell is reported as a possible
            // gage failure or a gage failure, depending on whether the cell has more than one
            // gage.
            if (divisor != _currentSensor.GagesPerCell)
            {
                if (_currentSensor.GagesPerCell > 1)
                {
                    errorMessage.Text = "Possible gage failure in multi-cell sensor";
                }
                else
                {
                    errorMessage.Text = "Gage failure detected!";
                }
                errorMessage.Visible = true;
            }
            else
            {
                errorMessage.Text = "";
                errorMessage.Visible = false;
            }

            // The thermistor text is recalculated for the sensor's thermistor type before any unit
            // change.
            if (_currentSensor.ThermType != SensorModel.ThermTypes.NONE)
            {
                thermOut = _currentSensor.RecalculateThermistorRead(thermOut, _currentSensor.ThermType);
            }

            // The correction works in °C; only the temperature shown is in °F.
            string thermCelsius = thermOut;
            if (_currentSensor.IsConversionToFahrenheitEnabled)
            {
                thermOut = _currentSensor.ConvertToFahrenheit(thermOut); 
            }

            // _lastDigits keeps this average for the zero-reading menu. In mode A it is the
            // unconverted average.
            average = total / divisor;
            _lastDigits = average;
            double outVal = 0;
            string format = "#.00";
            // A and B to F scale by the unit multiplier, with A shown to three decimals. G uses
            // the sensor's correction with the Celsius temperature. Any other mode shows 0.
            switch (_dispMode)
            {
                case "A":
                    outVal = average*_unitsMult[_dispMode];
                    format = "#.000";
                    break;
                case "B":
                case "C":
                case "D":
                case "E":
                case "F":
                    outVal = average * _unitsMult[_dispMode];
                    break;
                case "G":
                    _correctedReading = _currentSensor.AdjustSensorReading(thermCelsius, average);
                    outVal = _correctedReading;
                    break;
            }

            // Kept for StoreRead, already converted in place.
            _lastSensorVals = sensorVals;

            // Parsed with the English culture used for the device's decimal points.
            float temp = float.Parse(thermOut, _englishCulture);
            UpdateThermOut(temp);
            ValidateVWout(outVal, format);
        }

        /// <summary>
        /// Pass in a control. This routine takes care of processing a combo box versus a regular command box. 
        /// This control is then sized based upon its content.
        /// </summary>
        /// <param name="ctrl"></param>
        private void SizeControl(Control ctrl)
        {
            // For a combo box the width is the widest item plus ScaleX(19), and the height is that
            // of the last item measured. An empty combo gets width ScaleX(19) and height 0. Items
            // must be DataLoggerConfig or string.
            int widthMax = 0;
            int height = 0;
            if (ctrl.GetType() == typeof(ComboBox))
            {
                Graphics g = CreateGraphics();
                foreach (var curItem in ((ComboBox)ctrl).Items)
                {
                    SizeF nameSize;
                    if (curItem.GetType() == typeof(DataLoggerConfig) )
                    {
                        DataLoggerConfig sensCfg = (DataLoggerConfig)curItem;
                        nameSize = g.MeasureString(sensCfg.Name, ctrl.Font);
                    }
                    else
                    {
                        string curComboStr = (string) curItem;
                        nameSize = g.MeasureString(curComboStr, ctrl.Font);
                    }
                    widthMax = Math.Max((int)Math.Ceiling(nameSize.Width), widthMax);
                    height = (int) Math.Ceiling(nameSize.Height);
                }
                widthMax += ScaleX(19);  // Add width for drop down arrow...
                ctrl.Width = widthMax;
                ctrl.Height = height;
            }
            else
            {
                // Other controls get the width of their text plus ScaleX(2), rounded up, and the
                // text's height.
                Graphics g = CreateGraphics();
                var textSize = g.MeasureString(ctrl.Text, ctrl.Font);
                ctrl.Width = (int)Math.Ceiling(textSize.Width) + ScaleX(2);
                ctrl.Height = (int) Math.Ceiling(textSize.Height);
            }
        }

        /// <summary>
        /// Records the last displayed reading as a StoredRead stamped with DateTime.Now ticks. It
        /// is called from the UI thread and the auto-store thread, so menu and label updates go
        /// through the Invoke helpers.
        /// </summary>
        private void StoreRead()
        {
            string idText = "N/A";

            UpdateMenuEnabled(menuSaveData, true);
            idText = _currentSensor.Name;
            // Nothing is stored until a reading has been fully shown, with values, VW text and
            // temperature text all set.
            if (_lastSensorVals == null || _lastVwRead == "" || _lastTempRead == "")
            {
                return;
            }
            var tmpStore = new StoredRead(DateTime.Now.Ticks, _lastSensorVals, _lastVwRead, _lastTempRead, idText);
            // Under the auto-store mutex, which a save or a clear holds over the stored data.
            if (_autoStoreMutx != null)
            {
                _autoStoreMutx.WaitOne();
            }
            _currentSensor.StoreValue(tmpStore, true);
            if (_autoStoreMutx != null)
            {
                _autoStoreMutx.ReleaseMutex();
            }
            // Shows the new stored count and beeps for each stored reading.
            UpdateResponseText(_storedReadings, _currentSensor.Arrays.ToString());
            SystemSounds.Beep.Play();
        }


        /// <summary>
        /// Enables or disables the storage menus together, except Save, which is always disabled
        /// here until StoreRead enables it.
        /// </summary>
        private void StoringEnable(bool enable)
        {
            menuConfiguration.Enabled = enable;
            menuClearData.Enabled = enable;
            menuSaveData.Enabled = false;
            menuViewAllReads.Enabled = enable;
            menuStoreZeroRead.Enabled = enable;
        }

        /// <summary>
        /// Return the number of seconds we have to wait for an auto store to start, based on the current second.
        /// </summary>
        /// <param name="currentTime">Current SELSAVIO-405's time.</param>
        /// <param name="scanInterval">Whole number of seconds per interval. We go in the future to the next time interval.
        ///                                </param>
        /// <returns> Whole number of seconds until next start time.</returns>
        private int Sync(DateTime currentTime, int scanInterval)
        {
            // Seconds since midnight. With interval 60 at 10:15:40, secNow is 36940, the next
            // multiple of 60 is 36960, and 20 is returned. An exact multiple returns 0.
            int secNow = (currentTime.Hour * 3600) + (currentTime.Minute * 60) + currentTime.Second;
            int idxInterval = 0;
            while ((scanInterval * idxInterval) < secNow) idxInterval++;
            return (scanInterval * idxInterval) - secNow;
        }

        /// <summary>
        /// Resets the stored-count text, switches the temperature labels to °F when conversion is
        /// on, and shows the model as "Model (Description)". It refreshes _sensorMode and sets
        /// _dispMode to "G", the sensor-defined mode, then returns the model index.
        /// </summary>
        private int UpdateDisplayVals()
        {
            _storedReadings.Text = "0";
            if (_currentSensor.IsConversionToFahrenheitEnabled)
            {
                if (_landscape)
                {
                    thermLab1.Text = string.Format("Output ({0}):", "°F");
                }
                else
                {
                    thermLab.Text = string.Format("Thermistor Output ({0}):", "°F");
                }
            }
            int idx = (int)_currentSensor.Configuration.Model;
            sensorModel.Text = SensorModel.Models[idx] + " (" + SensorModel.Descriptions[idx] + ")";

            SizeControl(sensorModel);
            _sensorMode = SensorModel.Gk403mode[idx];
            _dispMode = "G";
            return idx;
        }

        /// <summary>
        /// A MenuItem is not a Control, so the form's InvokeRequired decides whether to marshal to
        /// the UI thread.
        /// </summary>
        private void UpdateMenuEnabled(MenuItem recip, bool trueFalse)
        {
            if (InvokeRequired)
            {
                SetBoolCallback d = UpdateMenuEnabled;
                Invoke(d, new object[] { recip, trueFalse });
            }
            else
            {
                recip.Enabled = trueFalse;
            }
        }

        /// <summary>
        /// Sets a control's text from any thread by re-entering itself on the control's UI thread.
        /// </summary>
        private void UpdateResponseText(Control recip, string text)
        {
            if (recip.InvokeRequired)
            {
                SetTextCallback d = UpdateResponseText;
                Invoke(d, new object[] { recip, text });
            }
            else
            {
                recip.Text = text;
            }
        }
        #endregion
        #region event handlers


#region LiveReadingsBase Overrides

        /// <summary>
        /// Stops the module's auto-read, sets the unit labels, then sends "V6" plus the mode letter
        /// and waits up to 5 s for an answer. It then clears the reply buffers and sends "VA" with
        /// _displayingCurrent set, so later replies are parsed as live readings.
        /// </summary>
        protected override void InitializeRemoteForSensor()
        {
            int idx = -1;
            int noFixedDigitsInOut = 6;
            string dispModeHold = _dispMode;
            if ((_connection != null) && !_connection.IsClosed)
            {
                // Stop auto-read.
                _connection.Send("VB", false);
                Thread.Sleep(50);
                Program.Log.Debug("Sending \"VB\" to stop auto-read for Sensor Initialization.");
            }

            vwUnits.Text = _unitsLookup[_dispMode];
            if (_landscape)
            {
                vwLab1.Text = string.Format("Output ({0}):", _unitsLookup[_dispMode]);
            }
            else
            {
                vwLab.Text = string.Format("Vibrating Wire Output ({0}):", _unitsLookup[_dispMode]);
            }
            idx = (int) _currentSensor.Configuration.Model;
            sensorName.Visible = false;
            _sensorMode = SensorModel.Gk403mode[idx];
            // Mode G shows the configured output units and sends the sensor's own mode letter. Any
            // other mode is sent as chosen, with a warning when it differs from the sensor's mode.
            if (_dispMode == "G")     // This is the first time we're loading up, set to sensor defined display mode.
            {
                // Custom units with a calculation that is not custom are shown as "eng". Otherwise
                // the abbreviation for the configured units is used.
                if (_currentSensor.Configuration.OutputUnits == UnitType.UnitTypes.CUSTOM)
                {
                    if (_currentSensor.Configuration.OutputCalcType != OutputCalculation.Type.CUSTOM_CALCULATION)
                    {
                        vwUnits.Text = "eng";
                    }
                    else
                    {
                        vwUnits.Text = UnitType.Abbrev[(int) _currentSensor.Configuration.OutputUnits];
                    }
                }
                else
                {
                    vwUnits.Text = UnitType.Abbrev[(int) _currentSensor.Configuration.OutputUnits];
                }
                dispModeHold = _sensorMode;
                if (_landscape)
                {
                    vwLab1.Text = string.Format("Output ({0}):", vwUnits.Text);
                }
                else
                {
                    vwLab.Text = string.Format("Vibrating Wire Output ({0}):", vwUnits.Text);
                }
            }
            else
            {
                if (_dispMode != _sensorMode)
                {
                    errorMessage.Visible = true;
                    errorMessage.Text = "Display mode not optimal for sensor type.";
                }
            }
            // While this is false, _responseTimer_Tick copies each reply into _initResponse
            // instead of parsing it.
            _displayingCurrent = false;

            _remoteResponse = "";
            _initResponse = "";
            _responseTimer.Enabled = true;
            long tickSt = 0;
            long tickCur = 0;
            if ((_connection != null) && !_connection.IsClosed)
            {
                _connection.Send("V6" + dispModeHold, false);
                DateTime tmp = DateTime.Now;
                tickSt = tickCur = tmp.Ticks;
                // A DateTime tick is 100 ns, so 50,000,000 ticks is 5 s. DoEvents lets the
                // response timer run and fill _initResponse meanwhile.
                while ((_initResponse == "") && ((tickCur - tickSt) < 50000000L)) // Timeout if nothing in 5 seconds
                {
                    Application.DoEvents();
                    tickCur = DateTime.Now.Ticks;
                }
                // A reply of at least six characters that starts with the mode letter is only
                // logged. Any other reply, or none, does not stop the setup.
                if ((_initResponse.Length >= noFixedDigitsInOut) && (_initResponse.Substring(0, 1) == dispModeHold))
                {
                    Program.Log.Debug("Received response, " + _initResponse + " from RM.");
                    _initResponse = "";
                }
            }
            _responseTimer.Enabled = false;
            // Cleared under _mutx because the tick handler reads and empties _remoteResponse under
            // the same mutex.
            _mutx.WaitOne();
                    _remoteResponse = "";
                    _initResponse = "";
                    _mutx.ReleaseMutex();

            _displayingCurrent = true;

            if ((_connection != null) && !_connection.IsClosed)
            {
                _connection.Send("VA", false);
            }
            _responseTimer.Enabled = true;
        }

        /// <summary>
        /// Landscape puts name and display mode in one row with the model and stored count below.
        /// Portrait stacks every label under the name. Both then size the two groups, rebuild the
        /// measurement group and set the thermistor label to °C or °F.
        /// </summary>
        protected override void OrientControls(int xPad, int yPad) 
        {
            if (_landscape)
            {
                int deltaWidth = Width - (sensorSelectionGroup.Margin[GroupingPanel.LEFT] + sensorSelectionGroup.Margin[GroupingPanel.RIGHT]);
                deltaWidth -= _sensorNameLab.Width + _sensorNames.Width + _displayModeLab.Width + _displayMode.Width;
                // xPad is a twelfth of the width the controls leave free. For 120 px spare, xPad
                // is 10 and the name label starts at 50, or 40 when not hi-res.
                xPad = deltaWidth/12;
                _sensorNameLab.Location = new Point(xPad*(_hiRes?5:4), ScaleY(22));
                _sensorNames.Location = new Point(_sensorNameLab.Right + xPad, _sensorNameLab.Top);
                _displayModeLab.Location = new Point(_sensorNames.Right + xPad*3, _sensorNameLab.Top);
                _displayMode.Location = new Point(_displayModeLab.Right + xPad, _sensorNameLab.Top);
                _sensorModelLab.Location = new Point(_sensorNameLab.Left, _sensorNameLab.Bottom + yPad);
                sensorModel.Location = new Point(_sensorNames.Left, _sensorModelLab.Top);
                storedReadingsLabel.Text = "Rdgs. Stored: ";
                SizeControl(storedReadingsLabel);
                storedReadingsLabel.Location = new Point(_sensorModelLab.Right - storedReadingsLabel.Width, _sensorModelLab.Bottom + yPad);
                _storedReadings.Location = new Point(sensorModel.Left, storedReadingsLabel.Top);
                _autoLabel.Location = new Point(_storedReadings.Right + xPad, storedReadingsLabel.Top);
                _storeData.Location = new Point(_displayMode.Left - (_storeData.Width + xPad/2), _displayMode.Bottom);


                // The selection group ends one pad below the store button, and the error line and
                // measurement group follow it.
                sensorSelectionGroup.Size = new Size(Width, _storeData.Bottom + yPad);
                errorMessage.Top = sensorSelectionGroup.Bottom + ScaleY(1);
                sensorSelectionGroup.Invalidate();
                measurementGroup.InitialPad = ScaleY(24);
                measurementGroup.InterPad = ScaleY(15);
                measurementGroup.Margin = new[] {ScaleY(0), ScaleY(0), ScaleX(5), ScaleX(5)};
                // The measurement group takes the client height left below the error message.
                measurementGroup.Size = new Size(Width, ClientSize.Height - (errorMessage.Bottom + ScaleY(2)));
                measurementGroup.Location = new Point(Left, errorMessage.Bottom);
                CreateLandscapeMeasurementGroup();
                thermLab1.Text = string.Format("Output (°{0}):", _currentSensor.IsConversionToFahrenheitEnabled ? "F" : "C");
            }
            else
            {
                _sensorNameLab.Location = new Point(xPad*5, yPad*5);
                _sensorNames.Location = new Point(_sensorNameLab.Right + xPad, _sensorNameLab.Top);
                _sensorModelLab.Location = new Point(_sensorNameLab.Left, _sensorNames.Bottom + yPad);
                sensorModel.Location = new Point(_sensorNames.Left, _sensorModelLab.Top);
                _displayModeLab.Location = new Point(_sensorNameLab.Left, sensorModel.Bottom + yPad);
                _displayMode.Location = new Point(_sensorNames.Left, _displayModeLab.Top);
                storedReadingsLabel.Text = "Readings Stored: ";
                SizeControl(storedReadingsLabel);
                storedReadingsLabel.Location = new Point(_displayModeLab.Right - storedReadingsLabel.Width, _displayMode.Bottom + yPad);
                _storedReadings.Location = new Point(_sensorNames.Left, storedReadingsLabel.Top);
                _autoLabel.Location = new Point(_storedReadings.Right + xPad, storedReadingsLabel.Top);
                _storeData.Location = new Point(Width - (_storeData.Width + 3*xPad), _displayModeLab.Top);
                _storeData.Visible = true;
                sensorSelectionGroup.Size = new Size(Width, _storeData.Bottom + yPad);
                errorMessage.Location = new Point(xPad, sensorSelectionGroup.Bottom + ScaleY(1));
                errorMessage.Width = Width - (2*xPad);
                sensorSelectionGroup.Invalidate();
                measurementGroup.Margin = new[] {ScaleY(5), ScaleY(5), ScaleX(5), ScaleX(5)};
                measurementGroup.Size = new Size(Width, ClientSize.Height - (errorMessage.Bottom + yPad));
                measurementGroup.Location = new Point(Left, errorMessage.Bottom + yPad);
                CreatePortraitMeasurementGroup();
                thermLab.Text = string.Format("Thermistor Output (°{0}):", _currentSensor.IsConversionToFahrenheitEnabled ? "F" : "C");
            }
        }
        #endregion _ LiveReadingsBase Overrides
        /// <summary>
        /// Runs every 500 ms. It takes the accumulated reply under _mutx and either hands it to
        /// InitializeRemoteForSensor or parses seven space-separated fields: six readings and a
        /// thermistor field.
        /// </summary>
        private void _responseTimer_Tick(object sender, EventArgs e)        
        {
            int i = 0;
            string readOut = "";
            string tmpStr = "";
            string[] sensorReading = null;
            string tmpVal = "";
            string thermOut = "";

            _mutx.WaitOne();
            readOut = _remoteResponse.Trim();
            _remoteResponse = "";
            if (readOut == "")
            {
                _ticksWithoutRead++;
                if (_ticksWithoutRead >= 120) // 60 seconds (at 1/2 second per read) with no valid response...
                {
                    // The mutex is released before the modal message so it is not held while the
                    // box waits.
                    _mutx.ReleaseMutex();
                    _responseTimer.Enabled = false;
                    MessageBox.Show("Remote Module has timed-out or the connection has dropped!\nAfter the application closes, press the \"Power On\" button  and restart the program.",
                                    "Communication failure!", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1);
                    Close();
                    return;
                }
            }
            else
            {
                // Any non-empty reply resets the silence count.
                _ticksWithoutRead = 0;
            }
            _mutx.ReleaseMutex();
            // During sensor setup the raw reply is passed on unparsed.
            if (!_displayingCurrent)
            {
                _initResponse = readOut;
                return;
            }
            sensorReading = readOut.Split(' ');
            // Shorter replies are dropped, and the display keeps the previous values.
            if ((sensorReading == null) || (sensorReading.Length < 7))
            {
                return;
            }
            // We are displaying live data 
            _sensorVals = new double[6];
            int divisor = 0;
            int firstZeroIdx = -1;

            int cellsWithZero = 0;
            try
             {
                 // Each reading field is split as four digits, a point and three digits, so
                 // "1234567" parses as 1234.567. The last field is the thermistor and is skipped
                 // here.
                 for (i = 0; i < sensorReading.Length - 1; i++)
                 {
                     tmpStr = sensorReading[i].Substring(0, 4);
                     tmpStr = tmpStr + "." + sensorReading[i].Substring(4, 3);
                     double tmpVal2 = double.Parse(tmpStr, _englishCulture);
                     if (tmpVal2 > 0)
                     {
                         divisor++;
                     }
                     else
                     {
                         if (firstZeroIdx < 0)
                         {
                             firstZeroIdx = i;
                         }
                     }
                     _sensorVals[i] = tmpVal2;
                 }
                if ((firstZeroIdx >= 0) && (firstZeroIdx < divisor))  // There's at least one zero read in there...
                {
                    for (i = 0; i < divisor; i++)
                    {
                        if (_sensorVals[i] == 0.0)
                        {
                            cellsWithZero++;
                        }
                    }
                }
            }
             // A short field or a field past the six readings drops the reply as well.
             catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException || ex is IndexOutOfRangeException)
            {
                Program.Log.Debug("Error parsing sensor read: " + tmpStr);
                return;
            }    
            // The count of positive readings is kept in the inherited _prevDivisor.
            _prevDivisor = divisor;
            // Takes the text after the first '+' of the last field. With no '+', IndexOf gives -1
            // and the whole field is kept.
            tmpVal = sensorReading[sensorReading.Length - 1];
            thermOut = tmpVal.Substring(tmpVal.IndexOf('+') + 1);
            // A thermistor value that is not numeric drops the whole reading.
            if (Utils.IsFloat(thermOut))
            {
                ProcessGk405Reads(_sensorVals, thermOut);
            }
        }

        
        /// <summary>
        /// Stops the timers and the auto-store thread and tells the module to stop auto-read. It
        /// then offers to save, deletes the stored data either way, saves the orientation
        /// preference, and restores the orientation found at start.
        /// </summary>
        private void Form_Closing(object sender, CancelEventArgs e)
        {
            _responseTimer.Enabled = false;
            _preventSleepTimer.Enabled = false;
            if (_autoStoreThread != null)
            {
                _autoStoreThread.Abort();
            }
            _connection.Send("VB", false);
            Thread.Sleep(50);
            Program.Log.Debug("Live Readings closing. Sending \"VB\" to stop auto-read.");
            if(_connection != null)
            {
                _connection.RecvdMsgEvent -= _myConnect_OnMessageReceived;
            }
            Preferences myPrefs = WorkspaceManager.getInstance().Preferences;

            string tmp = "Sensor, " + _currentSensor.Name + ", contains stored data that will be lost if this window is exited. Do you want to save this data?";

            CheckForDataToSave(tmp);
            // Runs whether or not the user saved, so unsaved values are lost on close.
            _currentSensor.DeleteData();
            myPrefs.SetPreference("Landscape", _landscape.ToString());
            if (_wasLandscape)
            {
                SystemSettings.ScreenOrientation = ScreenOrientation.Angle270;
            }
            else
            {
                SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
            }
            DialogResult = _dialogResult;
        }

        /// <summary>
        /// With KeyPreview on, the form sees keys first. Enter stores a reading, and the arrow keys
        /// are taken with no action.
        /// </summary>
        private void MainForm2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    StoreRead();
                    break;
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

        private void _storeData_Click(object sender, EventArgs e)
        {
            StoreRead();
        }

        /// <summary>
        /// Offers to save the old sensor's data, then loads the chosen logger's configuration and
        /// builds a Sensor from its first sensor. The auto-store thread reads _currentSensor, so
        /// later stores go to the new sensor.
        /// </summary>
        private void _sensorNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            int idx = ((ComboBox)sender).SelectedIndex;
            string tmp = "Sensor, " + _currentSensor.Name + ", contains stored data that will be lost when the current sensor is changed. Do you want to save this data?";
            CheckForDataToSave(tmp);
            _currentLoggerCfg = DataLoggerConfig.createFromConfiguration(_sensors[idx].FullPath);
            _currentSensor = new Sensor(_currentLoggerCfg, _currentLoggerCfg.SensorList[0]);
            // UpdateDisplayVals sets mode G, so the user's display mode is saved and put back
            // before the module is set up again.
            tmp = _dispMode;
            UpdateDisplayVals();
            _dispMode = tmp;
            InitializeRemoteForSensor();
        }

        /// <summary>
        /// Opens a viewer over the sensor's stored-read list, with VW units taken from the unit
        /// label and the temperature heading in °C or °F. While it is open, auto-stores add rows to
        /// it.
        /// </summary>
        private void menuViewAllReads_Click(object sender, EventArgs e)
        {
            _dataViewer = null;
            var widths = new int[] { 110, 50, 50 };
            var keys = new string[] { "DateStored", "VibOut", "ThermOut" };
            string[] heads = new string[] { "Date / Time", "VW Rdgs\n(", "Temp\n(deg. C)" };
            if (_currentSensor.IsConversionToFahrenheitEnabled)
            {
                heads[heads.Length - 1] = "Temp\n(deg. F)";
            }
            Cursor.Current = Cursors.WaitCursor;
            heads[1] += vwUnits.Text + ")";
            // The binding list must really be a List<StoredRead>. The cast through object only
            // changes the static type.
            _dataViewer = new DataViewer((List<StoredRead>)(object)_currentSensor.DataBindingSource.List, _currentSensor.Name, heads, keys, widths);
            if (_dataViewer != null)
            {
                _dataViewer.Visible = true;
            }
        }

        /// <summary>
        /// Stops the timer and the auto-store thread, then closes with result Yes.
        /// </summary>
        private void menuViewSensorSelect_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            _responseTimer.Enabled = false;
            if (_autoStoreMutx != null)
            {
                _autoStoreMutx.WaitOne();
                _autoStoreEnabled = false;
                _autoStoreMutx.ReleaseMutex();
                // The thread polls every 15 ms, so 50 ms lets it see the cleared flag.
                Thread.Sleep(50);
            }
            try
            {
                // ReleaseMutex throws ApplicationException when this thread does not own _mutx,
                // which is the normal case here, so the exception is ignored.
                _mutx.ReleaseMutex();
            }
            catch (ApplicationException)
            {
            }
            _dialogResult = DialogResult.Yes;
            Close();
        }

        private void menuClearData_Click(object sender, EventArgs e)
        {
            string sensor = _currentSensor.Name;
            // The default button is No, so only an explicit Yes deletes the data.
            DialogResult radDlgResult = MessageBox.Show("This command will clear all stored data from sensor: " + sensor + ".\nDo you want to continue?", "Clear Data", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (radDlgResult == DialogResult.No)
            {
                return;
            }

            if (_autoStoreMutx != null)
            {
                // Same mutex as the save path. The auto-store thread blocks at its flag check or
                // its store while data is deleted.
                _autoStoreMutx.WaitOne();
            }
            _currentSensor.DeleteData();
            if (_autoStoreMutx != null)
            {
                _autoStoreMutx.ReleaseMutex();
            }
            // Stored count shown as zero after the clear.
            _storedReadings.Text = "0";
        }

        /// <summary>
        /// Saves the stored values and, only when something was saved, deletes them and resets the
        /// count. The message says "Appended" when the logger is in append mode with a non-empty
        /// data file name.
        /// </summary>
        private void menuSaveData_Click(object sender, EventArgs e)
        {
            string outFile = _currentLoggerCfg.DataFileName;
            // The auto-store thread takes this mutex around reading its enable flag and storing a
            // value. Holding it here keeps that thread waiting while the data is saved and cleared.
            if (_autoStoreMutx != null)
            {
                _autoStoreMutx.WaitOne();
            }
            var numSaved = _currentSensor.SaveData();
            if (numSaved > 0)
            {
                _currentSensor.DeleteData();
                _storedReadings.Text = "0";
            }
            if (_autoStoreMutx != null)
            {
                _autoStoreMutx.ReleaseMutex();
            }
            if (numSaved > 0)
            {
                string mesStr = string.Format("Saved {0} stored values.", numSaved);
                if (_currentLoggerCfg.DataFileModeType == DataFileMode.Type.APPEND &&
                    outFile != "")
                {
                    mesStr = string.Format("Appended {0} stored values.", numSaved);
                }
                MessageBox.Show(mesStr, "Saved data", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            else
            {
                MessageBox.Show("No values to save!", "Saved data", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Offers the last average as the sensor's zero reading and saves it to the sensor
        /// configuration on OK.
        /// </summary>
        private void menuStoreZeroRead_Click(object sender, EventArgs e)
        {
            double tmp = _lastDigits;
            DialogResult radDlgResult = MessageBox.Show("Store " + tmp.ToString("0.0") + " as Zero Reading value for sensor " + _currentSensor.Name + "?", "Storing Zero Reading", MessageBoxButtons.OKCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
            if (radDlgResult != DialogResult.Cancel)
            {
                _currentSensor.Configuration.ZeroReading = tmp;
                _currentSensor.Configuration.save();
            }
        }

        /// <summary>
        /// After the settings dialog returns OK, copies the auto-store settings into the logger
        /// configuration and saves it. It stops any running auto-store thread and, if auto-store is
        /// now on, starts a new thread aligned by Sync.
        /// </summary>
        private void menuConfiguration_Click(object sender, EventArgs e)
        {
            var setAutoStore = new AutoStoreSettingsDlg(_currentSensor);
            DialogResult ret = setAutoStore.ShowDialog();
            if (ret != DialogResult.OK)
            {
                return;
            }
            _autoStore = _currentSensor.AutoStoreEnable;
            _autoStoreInterval = _currentSensor.AutoStoreInterval;
            // The choice is kept in the sensor's logger file for the next start.
            _currentLoggerCfg.IsSingleIntervalEnabled = !_autoStore;
            _currentLoggerCfg.IntervalLength = _autoStoreInterval;
            _currentLoggerCfg.save();
            if (_autoStoreMutx == null)
            {
                _autoStoreMutx = new Mutex();
            }
            _autoStoreMutx.WaitOne();
            _autoStoreEnabled = false;
            _autoStoreMutx.ReleaseMutex();
            // The old thread polls every 15 ms, so this gives it time to see the cleared flag
            // before the flag is set again.
            Thread.Sleep(50);
            _autoLabel.Visible = _autoStore;
            if (_autoStore)
            {
                _firstTimeInt = Sync(DateTime.Now, _autoStoreInterval) * 1000;
                _autoStoreThread = new Thread(DoAutoStore);
                _autoStoreMutx.WaitOne();
                // Set before Start so the new thread does not exit on its first check.
                _autoStoreEnabled = true;
                _autoStoreMutx.ReleaseMutex();
                _autoStoreThread.Start();
                Program.Log.Debug("Starting Auto Store thread 2.");
            }
        }

        /// <summary>
        /// Stops the timer and auto-store, sends "O" when the connection is open, releases _mutx if
        /// held, and closes with result Abort.
        /// </summary>
        private void menuCloseApp_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            _responseTimer.Enabled = false;
            if (_autoStoreMutx != null)
            {
                _autoStoreMutx.WaitOne();
                _autoStoreEnabled = false;
                _autoStoreMutx.ReleaseMutex();
            }
            if ((_connection != null) && !_connection.IsClosed)
            {
                _connection.Send("O", false); // Turn off the RM after the response. Bring SELSAVIO-405 back to root menu.
            }
            else
            {
                Program.Log.Debug("Connection null or closed!");
            }
            Thread.Sleep(50);

            try
            {
                _mutx.ReleaseMutex();
            }
            catch (ApplicationException)
            {
            }
            _dialogResult = DialogResult.Abort;
            Close();
        }
        #endregion  // _ Event Handlers

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private MenuItem menuViewAllReads;
        private MenuItem menuClearData;
        /// <summary>
        /// menuItem1, menuItem2, menuItem4 and menuItem6 are menu separators with text "-".
        /// </summary>
        private MenuItem menuItem6;
        private MenuItem menuSaveData;
        private Label sensorName;
        private Label sensorModel;
        private Label storedReadingsLabel;
        private MenuItem menuItem2;
        private MenuItem menuItem1;
        private MenuItem menuStoreZeroRead;
        private MenuItem menuConfiguration;
        private MenuItem menuItem4;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only disposing releases the designer components. The base then disposes the form.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuClearData = new System.Windows.Forms.MenuItem();
            this.menuSaveData = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuStoreZeroRead = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuConfiguration = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuViewAllReads = new System.Windows.Forms.MenuItem();
            this.sensorName = new System.Windows.Forms.Label();
            this.sensorModel = new System.Windows.Forms.Label();
            this.storedReadingsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // menuItem
            // 
            this.menuItem.MenuItems.Add(this.menuItem6);
            this.menuItem.MenuItems.Add(this.menuClearData);
            this.menuItem.MenuItems.Add(this.menuSaveData);
            this.menuItem.MenuItems.Add(this.menuItem2);
            this.menuItem.MenuItems.Add(this.menuStoreZeroRead);
            this.menuItem.MenuItems.Add(this.menuItem1);
            this.menuItem.MenuItems.Add(this.menuConfiguration);
            this.menuItem.MenuItems.Add(this.menuItem4);
            this.menuItem.MenuItems.Add(this.menuCloseApp);
            this.menuItem.Text = "Menu";
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuClearData
            // 
            this.menuClearData.Text = "Clear Data";
            this.menuClearData.Click += new System.EventHandler(this.menuClearData_Click);
            // 
            // menuSaveData
            // 
            this.menuSaveData.Text = "Save Stored Data";
            this.menuSaveData.Click += new System.EventHandler(this.menuSaveData_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "-";
            // 
            // menuStoreZeroRead
            // 
            this.menuStoreZeroRead.Text = "Store Zero Reading Value";
            this.menuStoreZeroRead.Click += new System.EventHandler(this.menuStoreZeroRead_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // menuConfiguration
            // 
            this.menuConfiguration.Text = "Storage Configuration";
            this.menuConfiguration.Click += new System.EventHandler(this.menuConfiguration_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // menuView
            // 
            this.menuView.MenuItems.Add(this.menuViewAllReads);
            this.menuView.MenuItems.Add(this.menuChangeViewOrientation);
            // 
            // menuViewAllReads
            // 
            this.menuViewAllReads.Text = "All Reads for this Sensor ";
            this.menuViewAllReads.Click += new System.EventHandler(this.menuViewAllReads_Click);
            // 
            // sensorName
            // 
            this.sensorName.Location = new System.Drawing.Point(112, 5);
            this.sensorName.Name = "sensorName";
            this.sensorName.Size = new System.Drawing.Size(117, 17);
            this.sensorName.Text = "myNameIsThis";
            // 
            // sensorModel
            // 
            this.sensorModel.Location = new System.Drawing.Point(111, 24);
            this.sensorModel.Name = "sensorModel";
            this.sensorModel.Size = new System.Drawing.Size(117, 15);
            this.sensorModel.Text = "45xx (Piezometer)";
            // 
            // storedReadingsLabel
            // 
            this.storedReadingsLabel.Location = new System.Drawing.Point(112, 42);
            this.storedReadingsLabel.Name = "storedReadingsLabel";
            this.storedReadingsLabel.Size = new System.Drawing.Size(43, 16);
            this.storedReadingsLabel.Text = "456";
            // 
            // LiveSensorReadings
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
            this.Name = "LiveSensorReadings";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
