/*
 * Runs a per-sensor setup wizard, either for all channels of a data logger or for one sensor on an
 * addressable string, and writes the results back to the parent on save. The constructors pick the
 * parent and the starting index. InitControls then loads working copies into _sensors, gives each
 * one a tab, and places a GenericSensorPane on the selected tab. Next and Previous buttons, the
 * '>' and '<' keys and tab changes all replace the single live pane through UpdateAndRemovePage
 * and MakeNewSensorPane, which share _currentSensorIndex to know which sensor and tab are in use.
 * The steps run generic, sensor conversion, units conversion, then temperature correction, and
 * SaveSensor validates the working copies before handing them to the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using BelveLio.utils;
using NLog;
using CalcType = JallaNix.Workspace.Models.OutputCalculation.Type;
using DataLoggerModels = JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels;
using SensorModels = JallaNix.Workspace.Models.SensorModel.SensorModels;
using ThermTypes = JallaNix.Workspace.Models.SensorModel.ThermTypes;

namespace BelveLio.Settings.Sensor
{
  /// <summary>
  /// Main sensor properties dialog. Controls sensor wizard and calculates
  /// individual sensor configuration.
  /// </summary>
  public class SensorPropertiesDialog : PropertiesDialog
  {
    /// <summary>
    /// Unit the InitialTemp values in _sensors are currently held in; it is compared with the
    /// temperature pane's choice to decide whether ConvertTemperatureUnits must run.
    /// </summary>
    private bool _isCelsius = true;
    /// <summary>
    /// Carries the choice made on the SensorConversionPane over to the UnitsConversionPane, which
    /// is built fresh on every step.
    /// </summary>
    private bool _conversionsDisabled;
    /// <summary>
    /// Set only when an existing string sensor is edited, so SaveSensor overwrites its slot rather
    /// than adding a new sensor.
    /// </summary>
    private bool _editing;
    /// <summary>
    /// Index into both _sensors and tabControl1's pages for the sensor whose pane is shown; in the
    /// string path it is 0 after loading, as only one sensor and one tab exist.
    /// </summary>
    private int _currentSensorIndex;
    private DataLoggerConfig _parentDataLogger;
    private AddressableStringConfig _parentString;
    private DialogPane _sensorPane;
    /// <summary>
    /// Working copies; the parent's lists are touched only in SaveSensor, so cancelling leaves them
    /// as they were.
    /// </summary>
    private List<SensorConfig> _sensors = new List<SensorConfig>();
    private static Logger _logger = LogManager.GetLogger("*");
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Used to add all sensors in new Datalogger.
    /// </summary>
    public SensorPropertiesDialog(
      TreeNode parentNode,
      DataLoggerConfig parentConfig)
      : this(parentNode, parentConfig, 0)
    {
      // Set after the chained constructor has run InitControls; the logger path never reads Text,
      // so this order does no harm here.
      Text = "Add Sensors";
    }

    /// <summary>
    /// Handles edit and adding one sensor.
    /// </summary>
    public SensorPropertiesDialog(TreeNode parentNode, 
      DataLoggerConfig parentLogger, 
      int sensorIndex)
    {
      // Fields must be set before InitControls, which reads them to load the sensors.
      _parentNode = parentNode;
      _parentDataLogger = parentLogger;
      _currentSensorIndex = sensorIndex;

      Text = "Edit Sensor Settings";
      InitializeComponent();
      InitControls();
    }

    /// <summary>
    /// Used to add new sensor for String dataloggers.
    /// </summary>
    public SensorPropertiesDialog(
      TreeNode parentNode,
      AddressableStringConfig parentConfig)
      : this(parentNode, parentConfig, int.MaxValue)
    {
      Text = "Add Sensor";
    }
    /// <summary>
    /// Used to edit sensor for String dataloggers.
    /// </summary>
    public SensorPropertiesDialog(TreeNode parentNode,
      AddressableStringConfig parentConfig, 
      int sensorIndex)
    {
      // An index at or past the end of the list means adding: it is clamped to Count so the new
      // sensor takes the next slot, e.g. a list of 3 with int.MaxValue gives index 3. A null
      // parent or null list falls through to editing with the given index.
      if (((parentConfig != null) 
        && (parentConfig.SensorList != null))
        && (sensorIndex >= parentConfig.SensorList.Count))
      {
        _currentSensorIndex = parentConfig.SensorList.Count;
        // GetSensorFromString tells adding from editing by whether Text contains "Add", so Text
        // has to be set before InitControls runs below.
        Text = "Add Sensor";
      }
      else
      {
        _currentSensorIndex = sensorIndex;
        Text = "Edit Sensor Settings";
      }
      _parentNode = parentNode;
      _parentString = parentConfig;
      InitializeComponent();
      InitControls();
    }

    /// <summary>
    /// Converts all temperature values in sensors from C to F or F to C.
    /// </summary>
    private void ConvertTemperatureUnits(bool toFahrenheit)
    {
      // The defaults describe Celsius to Fahrenheit, F = C * 1.8 + 32.
      double coefficient = 1.8;
      double celsiusOffset = 0;
      double fahrenheitOffset = 32;
      _isCelsius = !toFahrenheit;

      if (!toFahrenheit)
      {
        // Reverse case, C = (F - 32) * 5/9; 5/9.0 keeps the division in floating point, as 5/9
        // would be the integer 0. Round trip: 20 C gives 20 * 1.8 + 32 = 68 F, and 68 F gives (68
        // - 32) * 5/9 = 20 C.
        coefficient = 5/9.0;
        celsiusOffset = 32;
        fahrenheitOffset = 0;
      }

      double temp;

      foreach (SensorConfig sensor in _sensors)
      {
        // Every working sensor is converted and flagged, whatever tab it is on, so all of them
        // share one unit.
        sensor.IsConvertTempToF = toFahrenheit;
        temp = sensor.InitialTemp - celsiusOffset;
        sensor.InitialTemp = ((temp*coefficient) + fahrenheitOffset);
      }
    }

    /// <summary>
    /// Creates Default sensor config.
    /// </summary>
    private SensorConfig CreateDefaultSensor()
    {
      return CreateDefaultSensor(SensorConfig.generateNewId());
    }

    /// <summary>
    /// Creates default Sensor config and sets unique ID.
    /// </summary>
    private SensorConfig CreateDefaultSensor(string sensorId)
    {
      var newSensor = new SensorConfig(sensorId);

      // Names follow the one-based tab label, e.g. index 2 gives "Channel3".
      newSensor.Name = string.Format("Channel{0}", _currentSensorIndex + 1);
      newSensor.IsSensorEnabled = true;
      newSensor.SensorIndex = _currentSensorIndex;
      newSensor.Type = SensorType.Channel;
      newSensor.Model = SensorModels.GAGE_INVALID;

      return newSensor;
    }

    private void DisplayNextPane()
    {
      // The last pane has none after it, and stays.
      if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane))
      {
        return;
      }
      // Pushes the pane's edits into the sensor and detaches the pane, so this must run before the
      // next pane is built from that sensor.
      TabPage tp = UpdateAndRemovePage();

      if (_sensorPane.GetType() == typeof(GenericSensorPane))
      {
        MakeNewSensorPane(typeof(SensorConversionPane), tp);
        return;
      }

      if (_sensorPane.GetType() == typeof(SensorConversionPane))
      {
        // The choice is read from the outgoing pane and handed to the new UnitsConversionPane,
        // which has no other way to see it.
        _conversionsDisabled = ((SensorConversionPane)_sensorPane).ConversionDisabled;
        MakeNewSensorPane(typeof(UnitsConversionPane), tp);
        ((UnitsConversionPane)_sensorPane).ConversionDisabled = _conversionsDisabled;
        return;
      }

      if (_sensorPane.GetType() == typeof(UnitsConversionPane))
      {
        MakeNewSensorPane(typeof(TemperatureCorrectionPane), tp);
        // The new pane's starting unit becomes the baseline that DisplayPreviousPane and tab
        // changes compare against to detect a switch.
        _isCelsius = ((TemperatureCorrectionPane)_sensorPane).IsCelsius;
      }
    }

    private void DisplayPreviousPane()
    {
      // The first pane has none before it, and stays.
      if (_sensorPane.GetType() == typeof(GenericSensorPane))
      {
        return;
      }
      // As on a tab change, the stored temperatures follow a change of units before the pane's
      // own values are taken.
      if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane)
        && _isCelsius != ((TemperatureCorrectionPane)_sensorPane).IsCelsius)
      {
        ConvertTemperatureUnits(!((TemperatureCorrectionPane)_sensorPane).IsCelsius);
      }

      TabPage tp = UpdateAndRemovePage();

      if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane))
      {
        // Restore the saved conversion choice, as on the forward step, since the units pane is
        // built fresh.
        MakeNewSensorPane(typeof(UnitsConversionPane), tp);
        ((UnitsConversionPane)_sensorPane).ConversionDisabled = _conversionsDisabled;
        return;
      }

      if (_sensorPane.GetType() == typeof(UnitsConversionPane))
      {
        MakeNewSensorPane(typeof(SensorConversionPane), tp);
        return;
      }

      if (_sensorPane.GetType() == typeof(SensorConversionPane))
      {
        MakeNewSensorPane(typeof(GenericSensorPane), tp);
      }
    }

    /// <summary>
    /// Derives the next ID from one made of "G" plus ten digits read as month, day, hour, minute
    /// and second, by adding one second, e.g. "G0131235959" gives "G0201000000". Any other form, or
    /// digits that are not a valid time, gives null.
    /// </summary>
    private string generateNextId(string sensorId)
    {
      if (sensorId.StartsWith("G"))
      {
        string newSensorId = sensorId.Substring(1);
        if ((Utils.IsNumber(newSensorId)) && (newSensorId.Length == 10))
        {
          try
          {
            // en-US is fixed so the parse does not depend on the machine's culture.
            CultureInfo provider = new CultureInfo("en-US", true);
            DateTime time = DateTime.ParseExact(newSensorId, "MMddHHmmss", provider);
            time = time.AddSeconds(1);
            newSensorId = time.ToString("MMddHHmmss");
          }
          catch (ParseException)
          {
            _logger.Debug("Parse error when creating new sensor ID");
            return null;
          }
          catch (FormatException)
          {
            _logger.Debug("Parse error when creating new sensor ID");
            return null;
          }

          return "G" + newSensorId;
        }
      }
      return null;
    }

    private void GetSensorsFromLogger()
    {
      bool isTempToF = false;
      bool convertToF = false;
      int numSensors = 0;
      SensorConfig newSensor = null;
      SensorModels baseModel = SensorModels.GAGE_INVALID;

      // Existing sensors are cloned with their own IDs so edits stay off the logger until save.
      foreach (SensorConfig sensor in _parentDataLogger.SensorList)
      {
        _sensors.Add(sensor.clone(sensor.Id));
      }

      // Channel count per logger model; MICROLOG also sets the base model used for its default
      // sensors.
      switch (_parentDataLogger.Model)
      {
        case DataLoggerModels.CR800:
        case DataLoggerModels.CR850:
          numSensors = 1;
          break;

        case DataLoggerModels.MICROLOG:
          numSensors = 2;
          baseModel = SensorModels.CS451_Signal;
          break;

        case DataLoggerModels.CR1000:
          numSensors = 4;
          break;

        case DataLoggerModels.CR3000:
          numSensors = 16;
          break;

        default:
          numSensors = 1;
          break;
      }

      //Create Default sensors
      if (_sensors.Count < numSensors)
      {
        // CreateDefaultSensor reads _currentSensorIndex for the name and index, so it is set to
        // each slot in turn and restored afterwards.
        int tempSensorIndex = _currentSensorIndex;
        // One ID is generated and then stepped by generateNextId for each further default, e.g. a
        // CR1000 with one sensor gets three defaults whose IDs are one second apart when the first
        // ID has the form generateNextId accepts.
        string sensorId = SensorConfig.generateNewId();
        for (int i = _sensors.Count; i < numSensors; i++)
        {
          _currentSensorIndex = i;
          newSensor = CreateDefaultSensor(sensorId);

          if (_parentDataLogger.Model == DataLoggerModels.MICROLOG)
          {
            // Enum arithmetic: slot 0 gets CS451_Signal and slot 1 the member after it.
            newSensor.Model = (baseModel) + i;
            newSensor.OutputCalcType = CalcType.LINEAR;
            newSensor.MeasureType = MeasurementType.VOLTAGE;
            newSensor.InputUnits = UnitType.UnitTypes.VOLT;
            newSensor.OutputUnits = UnitType.UnitTypes.VOLT;
          }

          _sensors.Add(newSensor);
          sensorId = generateNextId(sensorId);
        }

        _currentSensorIndex = tempSensorIndex;
      }

      // If any shown sensor's Fahrenheit flag differs from the first one's, every sensor not yet
      // in Fahrenheit is converted below, so the dialog works in one unit.
      isTempToF = _sensors[0].IsConvertTempToF;

      for (int i = 0; i < numSensors; i++)
      {
        if (isTempToF != _sensors[i].IsConvertTempToF)
        {
          convertToF = true;
        }
        // One tab per channel; the tab index equals the sensor index.
        MakeNewTabPage(i);
      }

      if (convertToF)
      {
        foreach (SensorConfig sensor in _sensors)
        {
          if (!sensor.IsConvertTempToF)
          {
            // Same formula as ConvertTemperatureUnits, e.g. 25 C becomes 77 F.
            sensor.InitialTemp = ((sensor.InitialTemp * 1.8) + 32);
            sensor.IsConvertTempToF = true;
          }
        }
      }
    }

    private void GetSensorFromString()
    {
      SensorConfig newSensor = null;
      _sensors.Clear();

      //Add New Sensor
      if (_parentString.SensorList.Count == 0)
      {
        // An empty string list always starts by adding sensor 0, whatever the constructor set.
        _currentSensorIndex = 0;
        newSensor = CreateDefaultSensor();
        _sensors.Add(newSensor);
        MakeNewTabPage(_currentSensorIndex);
        return;
      }

      if (Text.Contains("Add"))
      {
        // The new sensor goes after the existing ones, and its index and name use this position.
        _currentSensorIndex = _parentString.SensorList.Count;

        newSensor = CreateDefaultSensor();
        _sensors.Add(newSensor);
      }
      //Edit Sensor
      else
      {
        // Edits a clone of the stored sensor, so cancelling leaves the string's list unchanged.
        newSensor = _parentString.SensorList[_currentSensorIndex];
        _sensors.Add(newSensor.clone(newSensor.Id));
        _editing = true;
      }
      // The tab is labelled with the sensor's own position, but only this one sensor is in
      // _sensors and only one tab exists, so the index is then reset to 0 for all later lookups.
      MakeNewTabPage(_currentSensorIndex);
      _currentSensorIndex = 0;
    }

    private void InitControls()
    {
      //Get New or Existing Sensors
      TabPage selectedPg = null;

      tabControl1.Visible = true;
      // Cleared before loading because the loaders append tabs.
      tabControl1.TabPages.Clear();

      if (_parentDataLogger != null)
      {
        GetSensorsFromLogger();
      }
      else if (_parentString != null)
      {
        GetSensorFromString();
      }
      else
      {
        //No sensors to edit...
        DialogResult = DialogResult.Cancel;
        Close();
      }

      tabControl1.Height = ClientSize.Height;
      // Selection is set before SelectedIndexChanged is attached below, so it does not trigger a
      // pane rebuild while _sensorPane is still null.
      tabControl1.SelectedIndex = _currentSensorIndex;
      // Tabs use a font two points smaller than the dialog's.
      tabControl1.Font = new Font(Font.Name, Font.Size - 2, Font.Style);

      //Init Sensor Panel
      _sensorPane = new GenericSensorPane(this, _parentDataLogger, _sensors[_currentSensorIndex]);
      // The wizard always starts on the GenericSensorPane for the selected sensor.
      selectedPg = tabControl1.TabPages[_currentSensorIndex];
      selectedPg.Controls.Add(_sensorPane);
      selectedPg.Visible = true;

      // The pane's events are attached here and again for each new pane in MakeNewSensorPane;
      // UpdateAndRemovePage and Closing detach them.
      Keyboard.EnabledChanged += new EventHandler(Keyboard_EnabledChanged);
      _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
      _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
      _sensorPane.GotFocusEvent += new FocusChangedEvent(_sensorPane_GotFocusEvent);
      _sensorPane.LostFocusEvent += new FocusChangedEvent(_sensorPane_LostFocusEvent);

      tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
      menuCancel.Click += new EventHandler(menuCancel_Click);
      menuSaveSettings.Click += new EventHandler(menuSave_Click);
      Activated += new EventHandler(SensorPropertiesDialog_Activated);
      KeyPress += new KeyPressEventHandler(SensorPropertiesDialog_KeyPress);
      Closing += new CancelEventHandler(SensorPropertiesDialog_Closing);
    }

    /// <summary>
    /// Creates a new pane for the sensor setup.
    /// </summary>
    /// <param name="sensorPaneType">Type of sensor pane to create.</param>
    /// <param name="tp">Tab Page sensor pane will be placed in.</param>
    private void MakeNewSensorPane(Type sensorPaneType, TabPage tp)
    {
      //Kill old Sensor pane
      _sensorPane.Dispose();
      // The pane is built by reflection with the arguments (dialog, parent logger, current
      // sensor), through a constructor that takes three parameters. For string dialogs the logger
      // argument is null.
      ConstructorInfo[] constructorInfoObj = sensorPaneType.GetConstructors();
      if (constructorInfoObj != null)
      {
        foreach (ConstructorInfo i in constructorInfoObj)
        {
          object paneObj = null;
          if (i.GetParameters().Length == 3)
          {
            paneObj = i.Invoke(new object[] { this, _parentDataLogger, 
              _sensors[_currentSensorIndex] });
            // The new pane becomes the live one and gets the same handlers InitControls attached.
            _sensorPane = (DialogPane)paneObj;
            _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
            _sensorPane.GotFocusEvent += new FocusChangedEvent(_sensorPane_GotFocusEvent);
            _sensorPane.LostFocusEvent += new FocusChangedEvent(_sensorPane_LostFocusEvent);
            tp.Controls.Add(_sensorPane);
          }
        }
      }
    }

    /// <summary>
    /// Create New Tab Page for New Sensor.
    /// </summary>
    /// <param name="i">Tab number.</param>
    private void MakeNewTabPage(int i)
    {
      TabPage tp = new TabPage();
      tabControl1.Controls.Add(tp);
      tp.Visible = false;
      // Labels are one-based: sensor index 0 shows "1".
      tp.Text = (i + 1).ToString();
      tp.Visible = true;
    }

    private bool SaveSensor()
    {
      string caption = "Unable to Save Sensors";
      string sensorLabel = "";
      // The live pane's fields are committed to its sensor first, so the checks below see the
      // latest input.
      _sensorPane.UpdateSettings();
      // A MICROLOG logger has at least two working sensors, so indexes 0 and 1 exist; the pair
      // checks apply only when both channels are enabled.
      if ((_parentDataLogger != null) && (_parentDataLogger.Model == DataLoggerModels.MICROLOG))
      {
        SensorConfig tanSensor = _sensors[0];
        SensorConfig aSensor = _sensors[1];
        if (string.IsNullOrEmpty(tanSensor.Name))
        {
          MessageBox.Show("Sensor 1 must have a valid name!", caption);
          return false;
        }

        if (tanSensor.IsSensorEnabled && aSensor.IsSensorEnabled)
        {
          if (tanSensor.Model == SensorModels.Microlog_Angle)
          {
            MessageBox.Show("Both sensors cannot be enabled in this configuration. Check sensor models for channels 1 & 2.", caption);
            return false;
          }

          if (tanSensor.Name == aSensor.Name)
          {
            MessageBox.Show("Both sensors cannot have the same name!", caption);
            return false;
          }

          if (string.IsNullOrEmpty(aSensor.Name))
          {
            MessageBox.Show("Sensor 2 must have a valid name!", caption);
            return false;
          }

          // Each channel-A model requires its matching channel-B model on sensor 2.
          if ((tanSensor.Model == SensorModels.ATANX)
            && (aSensor.Model != SensorModels.ATANY))
          {
            MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"61xx-2 A-Axis\" and \"61xx-2, B-Axis\". Check sensor models for channels 1 & 2.", caption);
            return false;
          }

          if ((tanSensor.Model == SensorModels.CS451_Signal)
            && (aSensor.Model != SensorModels.CS451_Reference))
          {
            MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"Internal - Channel A\" and \"Internal - Channel B\". Check sensor models for channels 1 & 2.", caption);
            return false;
          }

          if ((tanSensor.Model == SensorModels.CR10X_ChanA)
            && (aSensor.Model != SensorModels.CR10X_ChanB))
          {
            MessageBox.Show("Sensor settings do not match! If both sensors are enabled the sensor models must be set as a pair, i.e., \"61xx-1, Logger ChA\" and \"61xx-1, Logger ChB\". Check sensor models for channels 1 & 2.", caption);
            return false;
          }
        }
      }
      else
      {
        // For other parents each sensor is checked in list order, and the first failure stops the
        // save with a message naming the sensor by its one-based index.
        var names = new List<string>();
        foreach (SensorConfig sensor in _sensors)
        {
          names.Add(sensor.Name);
          sensorLabel = string.Format("for Sensor {0}", sensor.SensorIndex + 1);
          // Trim requires a non-null Name; a name made only of spaces counts as empty.
          if (string.IsNullOrEmpty(sensor.Name.Trim()))
          {
            MessageBox.Show(string.Format("Invalid name {0}!", sensorLabel), caption);
            return false;
          }

          if (sensor.IsSensorEnabled && sensor.OutputCalcType.Equals(CalcType.UNKNOWN))
          {
            MessageBox.Show(string.Format("Output calculation method not specified {0}!", sensorLabel), caption);
            return false;
          }

          // Linear sensors need zero reading, gage factor and offset to be numbers; all others
          // need the three polynomial coefficients instead.
          if (sensor.IsLinear)
          {
            if (double.IsNaN(sensor.ZeroReading))
            {
              MessageBox.Show(string.Format("Illegal Zero Reading {0}!", sensorLabel), caption);
              return false;
            }

            if (double.IsNaN(sensor.GageFactor))
            {
              MessageBox.Show(string.Format("Illegal Gage Factor {0}!", sensorLabel), caption);
              return false;
            }

            if (double.IsNaN(sensor.Offset))
            {
              MessageBox.Show(string.Format("Illegal Gage Offset {0}!", sensorLabel), caption);
              return false;
            }
          }
          else
          {
            if (double.IsNaN(sensor.PolynomialCoefficientA))
            {
              MessageBox.Show(string.Format("Illegal Polynomial Coefficient A {0}!", sensorLabel), caption);
              return false;
            }
            if (double.IsNaN(sensor.PolynomialCoefficientB))
            {
              MessageBox.Show(string.Format("Illegal Polynomial Coefficient B {0}!", sensorLabel), caption);
              return false;
            }
            if (double.IsNaN(sensor.PolynomialCoefficientC))
            {
              MessageBox.Show(string.Format("Illegal Polynomial Coefficient C {0}!", sensorLabel), caption);
              return false;
            }
          }

          if (sensor.ThermistorType == ThermTypes.CUSTOM)
          {
            // Custom thermistor coefficients must be numbers and must also be non-zero.
            if (double.IsNaN(sensor.ThermCoefA) || sensor.ThermCoefA == 0)
            {
              MessageBox.Show(string.Format("Illegal Thermistor Coefficient A {0}!", sensorLabel), caption);
              return false;
            }
            if (double.IsNaN(sensor.ThermCoefB) || sensor.ThermCoefB == 0)
            {
              MessageBox.Show(string.Format("Illegal Thermistor Coefficient B {0}!", sensorLabel), caption);
              return false;
            }
            if (double.IsNaN(sensor.ThermCoefC) || sensor.ThermCoefC == 0)
            {
              MessageBox.Show(string.Format("Illegal Thermistor Coefficient C {0}!", sensorLabel), caption);
              return false;
            }
          }
        }

        // Duplicate names: each pass removes the first name and looks for it among the rest, with
        // s as its one-based position. E.g. names "A", "B", "A" stop on the first pass with
        // "Sensor 1". The comparison is case-sensitive.
        int s = 1;
        while (names.Count > 1)
        {
          sensorLabel = string.Format("Sensor {0}", s);
          var c = names[0];
          names.RemoveAt(0);
          if (names.Contains(c))
          {
            MessageBox.Show(string.Format("{0} has the same name as another sensor!",sensorLabel), caption);
            return false;
          }
          s++;
        }
      }

      // Writing starts only after every check passes; isNew is true for the first AddSensor call
      // only.
      bool isNew = true;
      SensorConfig config = null;
      // Wait cursor during the writes; it is restored below and again when the dialog is
      // activated.
      Cursor.Current = Cursors.WaitCursor;
      for (int i = 0; i < _sensors.Count; i++)
      {
        config = _sensors[i];
        // The creation date is read before the add call and re-applied afterwards when non-empty;
        // it must not be null.
        string creationDate = config.DateCreated;
        if (_parentDataLogger != null)
        {
          // Logger sensors go through AddSensor, edited string sensors replace the entry at their
          // SensorIndex, and new string sensors are added.
          _parentDataLogger.AddSensor(config, isNew);
        }
        else if (_editing)
        {
          _parentString.SensorList[config.SensorIndex] = config;
        }
        else
        {
          _parentString.AddSensor(config);
        }

        isNew = false;
        if (creationDate.Length > 0)
        {
          config.UpdateCreationDate(creationDate);
        }

        config.save();
      }
      Cursor.Current = Cursors.Default;
      return true;
    }

    private TabPage UpdateAndRemovePage()
    {
      // Commits the pane's input to the current sensor and detaches the pane and its handlers from
      // the tab at _currentSensorIndex; callers must run this before changing the index or
      // building the next pane.
      _sensorPane.UpdateSettings();
      TabPage tp = tabControl1.TabPages[_currentSensorIndex];
      tp.Controls.Remove(_sensorPane);
      _sensorPane.GotFocusEvent -= new FocusChangedEvent(_sensorPane_GotFocusEvent);
      _sensorPane.LostFocusEvent -= new FocusChangedEvent(_sensorPane_LostFocusEvent);
      _sensorPane.PreviousButtonClick -= new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
      _sensorPane.NextButtonClick -= new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
      return tp;
    }

    private void Keyboard_EnabledChanged(object sender, EventArgs e)
    {
      // _paneShift is -1 when no shift is applied. When the keyboard shows, the pane is shifted by
      // the stored amount, or by one computed from the focused control; when it hides, the shift
      // is undone and cleared.
      if (Keyboard.Enabled)
      {
        if (_paneShift > -1)
        {
          _sensorPane.ShiftPane(_paneShift);
        }
        else
        {

          Control controlWithFocus = _sensorPane.ControlWithFocus();

          if (controlWithFocus != null)
          {
            CalculatePaneShift(controlWithFocus, _sensorPane);
            if (_paneShift > -1)
            {
              _sensorPane.ShiftPane(_paneShift);
            }
          }
        }
      }
      else if (_paneShift > -1)
      {
        _sensorPane.ShiftPane(-_paneShift);
        _paneShift = -1;
      }
    }

    private void SensorPropertiesDialog_Activated(object sender, EventArgs e)
    {
      // Clears the wait cursor left by SaveSensor.
      Cursor.Current = Cursors.Default;
    }

    private void SensorPropertiesDialog_Closing(object sender, CancelEventArgs e)
    {
      // Detaches every handler attached in InitControls and MakeNewSensorPane, then disposes the
      // live pane.
      _sensorPane.GotFocusEvent -= new FocusChangedEvent(_sensorPane_GotFocusEvent);
      _sensorPane.LostFocusEvent -= new FocusChangedEvent(_sensorPane_LostFocusEvent);
      _sensorPane.PreviousButtonClick -= new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
      _sensorPane.NextButtonClick -= new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
      Keyboard.EnabledChanged -= new EventHandler(Keyboard_EnabledChanged);
      KeyPress -= new KeyPressEventHandler(SensorPropertiesDialog_KeyPress);

      menuCancel.Click -= new EventHandler(menuCancel_Click);
      menuSaveSettings.Click -= new EventHandler(menuSave_Click);

      _sensorPane.Dispose();
    }

    private void SensorPropertiesDialog_KeyPress(object sender, 
      KeyPressEventArgs e)
    {
      // '>' and '<' step the wizard like the Next and Previous buttons.
      if (e.KeyChar == '>')
      {
        DisplayNextPane();
      }
      else if (e.KeyChar == '<')
      {
        DisplayPreviousPane();
      }
    }

    private void _sensorPane_GotFocusEvent(object sender, EventArgs e)
    {
      // The shift is worked out for the control that took focus before the keyboard is shown, so
      // Keyboard_EnabledChanged can use it.
      CalculatePaneShift((Control)sender, _sensorPane);
      Keyboard.Enabled = true;
    }

    private void _sensorPane_LostFocusEvent(object sender, EventArgs e)
    {
      Keyboard.Enabled = false;
    }

    private void _sensorPane_NextButtonClick(object sender, EventArgs e)
    {
      DisplayNextPane();
    }

    private void _sensorPane_PreviousButtonClick(object sender, EventArgs e)
    {
      DisplayPreviousPane();
    }

    private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
    {
      // A pending unit change is applied to all sensors before leaving the temperature pane, as
      // the new tab's pane starts from the stored values.
      if (_sensorPane.GetType() == typeof(TemperatureCorrectionPane))
      {
        //Check units settings if changed convert back to F or C
        if (_isCelsius != ((TemperatureCorrectionPane)_sensorPane).IsCelsius)
        {
          ConvertTemperatureUnits(!((TemperatureCorrectionPane)_sensorPane).IsCelsius);
        }
      }

      // Detaches from the old tab, since _currentSensorIndex still refers to it at this point.
      TabPage tp = UpdateAndRemovePage();
      tp.Visible = false;

      _currentSensorIndex = tabControl1.SelectedIndex;
      tp = tabControl1.TabPages[_currentSensorIndex];
      
      // The same step type is rebuilt for the newly selected sensor, so the wizard stays on the
      // same step across tabs.
      MakeNewSensorPane(_sensorPane.GetType(), tp);
      
      tp.Visible = true;
    }

    private void menuSave_Click(object sender, EventArgs e)
    {
      // Closes only when validation passes; otherwise the message has been shown and the dialog
      // stays open.
      if (SaveSensor())
      {
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    private void menuCancel_Click(object sender, EventArgs e)
    {
      // Cancel drops the working copies without writing them to the parent.
      DialogResult = DialogResult.Cancel;
      Close();
    }

    protected override void Dispose(bool disposing)
    {
      if( disposing && components != null)    
        components.Dispose();

      base.Dispose( disposing );
    }

    /// <summary>
    /// Sets the fixed client size and DPI scaling; InitControls sizes tabControl1 to this client
    /// height.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();

      //
      // SensorPropertiesDialog
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(240, 294);
      this.ControlBox = false;
      this.MinimizeBox = false;
      this.Name = "SensorPropertiesDialog";
      this.ResumeLayout(false);
    }
  }
}
