/*
 * Builds a settings pane that shows and edits a sensor's temperature correction (on or off,
 * initial temperature, thermal factor) and its display unit, and writes the edited values back to
 * the SensorConfig in UpdateSettings. Only the constructor that takes a parent, a logger and a
 * sensor builds the controls, through InitControls; the other two constructors leave the pane
 * empty and _sensor null. When IsGK405 is true, a second grouping panel holds the unit selector
 * and a thermistor type selector, with four coefficient boxes shown only for the custom type. Two
 * handlers keep the view consistent during editing: changing the unit converts the typed initial
 * temperature and relabels it, and changing the thermistor type shows or hides the coefficient
 * rows and resizes the panel. Dispose removes the focus and text-change subscriptions that
 * InitControls made.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using System.ComponentModel;

namespace BelveLio.Settings.Sensor
{
    public class TemperatureCorrectionPane : DialogPane
    {
        private IContainer components = null;
        /// <summary>
        /// Created, filled and subscribed only in the IsGK405 branch of InitControls, and null
        /// otherwise, as are the four coefficient boxes.
        /// </summary>
        private ComboBox _thermistorCB;
        private ComboBox _tempCorrectCB = new ComboBox();
        private TextBox _initialTemp = new TextBox();
        private TextBox _thermalFactor = new TextBox();
        /// <summary>
        /// One unit selector serves both layouts: it is a row of the correction panel normally, or
        /// the Display Units row of the second panel when IsGK405 is true.
        /// </summary>
        private ComboBox _tempConvertCB = new ComboBox();
        private TextBox _thermCoefA, _thermCoefB, _thermCoefC, _thermCoefD;
        /// <summary>
        /// The label of the Initial Temp row, kept so the unit-change handler can rewrite its °F/°C
        /// suffix.
        /// </summary>
        private Label _tempLabel;
        private SensorConfig _sensor;
        private GroupingPanel _tempCorrectPane;
        /// <summary>
        /// Checks IsGK405 the same way InitControls does, because the thermistor selector and
        /// coefficient boxes exist only in that layout and are null otherwise. An
        /// ObjectDisposedException raised during this teardown is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            try
            {
                _initialTemp.GotFocus -= new EventHandler(ControlGotFocus);
                _initialTemp.LostFocus -= new EventHandler(ControlLostFocus);
                _thermalFactor.GotFocus -= new EventHandler(ControlGotFocus);
                _thermalFactor.LostFocus -= new EventHandler(ControlLostFocus);
                if (IsGK405)
                {
                    _thermCoefA.GotFocus -= new EventHandler(ControlGotFocus);
                    _thermCoefA.LostFocus -= new EventHandler(ControlLostFocus);
                    _thermCoefB.GotFocus -= new EventHandler(ControlGotFocus);
                    _thermCoefB.LostFocus -= new EventHandler(ControlLostFocus);
                    _thermCoefC.GotFocus -= new EventHandler(ControlGotFocus);
                    _thermCoefC.LostFocus -= new EventHandler(ControlLostFocus);
                    _thermCoefD.GotFocus -= new EventHandler(ControlGotFocus);
                    _thermCoefD.LostFocus -= new EventHandler(ControlLostFocus);
                    _thermistorCB.TextChanged -= new EventHandler(ThermistorCB_TextChanged);
                    _thermCoefA.Dispose();
                    _thermCoefB.Dispose();
                    _thermCoefC.Dispose();
                    _thermCoefD.Dispose();
                    _thermistorCB.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (System.ObjectDisposedException) { }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code

        /// <summary>
        /// Leaves the controls unbuilt and _sensor null; only the three-argument constructor calls
        /// InitControls.
        /// </summary>
        public TemperatureCorrectionPane()
        {
            InitializeComponent();
        }

        public TemperatureCorrectionPane(IContainer container)
        {
            //required for Windows.Forms Class Composition Designer support
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// The sensor must be stored before InitControls runs, since InitControls reads it
        /// throughout to fill the controls.
        /// </summary>
        public TemperatureCorrectionPane(Control myParent,
            DataLoggerConfig logger,
            SensorConfig mySensor)
            : base(myParent, logger)
        {
            _sensor = mySensor;
            InitControls();
        }

        #region Public Methods

        /// <summary>
        /// True only when the unit selector's text is exactly Celsius; any other text, including
        /// empty, reads as false.
        /// </summary>
        public bool IsCelsius
        {
            get
            {
                return _tempConvertCB.Text == "Celsius";
            }
        }

        private void InitControls()
        {
            // The IsGK405 layout uses a smaller font and wider value boxes: 8.5 pt and 100 px
            // before scaling, against 9 pt and 85 px.
            Single fnt = IsGK405 ? 8.5f : 9.0f;
            int txtBoxWidth = IsGK405 ? 100 : 85;
            string tempLabel = IsGK405 ? "Sensor Correction:" : string.Format("Sensor ({0}) Correction:", _sensor.ChannelNumber);
            // The label's unit follows the sensor's stored setting; later unit changes rewrite it
            // through _tempLabel.
            string initLabel = string.Format("Initial Temp ({0}):", _sensor.IsConvertTempToF ? "°F" : "°C");
            _tempCorrectCB.Items.Add("Enabled");
            _tempCorrectCB.Items.Add("Disabled");
            _tempCorrectCB.Text = _sensor.IsApplyTempCorrection ? "Enabled" : "Disabled";
            // Equals is used because NaN == NaN is false while NaN.Equals(NaN) is true. A NaN
            // initial temperature shows as a blank box, and other values round to two decimals,
            // e.g. 21.456 gives 21.46.
            _initialTemp.Text = _sensor.InitialTemp.Equals(Double.NaN) ? "" : _sensor.InitialTemp.ToString("0.#0");
            _thermalFactor.Text = _sensor.TempFactor.ToString();
            _tempConvertCB.Items.Add("Celsius");
            _tempConvertCB.Items.Add("Fahrenheit");
            _tempConvertCB.Text = _sensor.IsConvertTempToF ? "Fahrenheit" : "Celsius";

            _tempCorrectPane = new GroupingPanel("Temperature Correction", true);
            _tempCorrectPane.Location = new Point(0, 0);
            // The IsX8 margins differ from the others only in the last entry, 5 against 2 before
            // scaling.
            _tempCorrectPane.Margin = IsX8 ? new int[] { ScaleY(5), ScaleX(0), ScaleX(5), ScaleX(5) } : new int[] { ScaleY(5), ScaleX(0), ScaleX(5), ScaleX(2) };
            _tempCorrectPane.Xpad = ScaleX(_tempCorrectPane.Xpad);
            _tempCorrectPane.Ypad = ScaleY(IsX8 ? _tempCorrectPane.Ypad : ScaleY(3));
            _tempCorrectPane.InterPad = ScaleY(IsX8 ? 3 : 1);
            _tempCorrectPane.CtrlHite = ScaleY(IsX8 ? 14 : 12);
            _tempCorrectPane.InitialPad = ScaleY(IsX8 ? 25 : 20);
            _tempCorrectPane.ValueWidth = ScaleX(txtBoxWidth);
            _tempCorrectPane.CtrlFont = new Font("Tahoma", fnt, FontStyle.Regular);
            _tempCorrectPane.Width = Width;
            _tempCorrectPane.AddPropertyDisplayRow(tempLabel, _tempCorrectCB);
            _tempCorrectPane.AddPropertyDisplayRow(initLabel, _initialTemp);
            // PrevCtrl is the control just added, here _initialTemp, and its Tag holds that row's
            // label.
            _tempLabel = (Label)_tempCorrectPane.PrevCtrl.Tag;
            _tempCorrectPane.AddPropertyDisplayRow("Thermal Factor:", _thermalFactor);
            // In the IsGK405 layout the unit selector goes into the second panel instead.
            if (!IsGK405)
            {
                _tempCorrectPane.AddPropertyDisplayRow("Temperature Display:", _tempConvertCB);
            }
            _initialTemp.GotFocus += new EventHandler(ControlGotFocus);
            _initialTemp.LostFocus += new EventHandler(ControlLostFocus);
            _thermalFactor.GotFocus += new EventHandler(ControlGotFocus);
            _thermalFactor.LostFocus += new EventHandler(ControlLostFocus);
            // The panel's height ends one Ypad below the last row added.
            _tempCorrectPane.Height = _tempCorrectPane.PrevCtrl.Bottom + _tempCorrectPane.Ypad;
            _tempCorrectPane.Visible = true;
            Controls.Add(_tempCorrectPane);

            if (IsGK405)
            {
                // Coefficient rows are shown only for the CUSTOM thermistor type.
                bool isThermTypeVisible = _sensor.ThermistorType == SensorModel.ThermTypes.CUSTOM;
                _myPane = new GroupingPanel("Temperature Display", true);
                _myPane.Margin = _tempCorrectPane.Margin;
                _myPane.Xpad = _tempCorrectPane.Xpad;
                _myPane.Ypad = _tempCorrectPane.Ypad;
                _myPane.InterPad = _tempCorrectPane.InterPad;
                _myPane.CtrlHite = _tempCorrectPane.CtrlHite;
                _myPane.InitialPad = _tempCorrectPane.InitialPad;
                _myPane.ValueWidth = ScaleX(txtBoxWidth);
                _myPane.CtrlFont = new Font("Tahoma", fnt, FontStyle.Regular);
                _myPane.Width = Width;
                _thermistorCB = new ComboBox();
                // Item positions match ThermText indices, so UpdateSettings can cast the selected
                // index straight back to a ThermTypes value.
                for (int i = 0; i < 4; i++)
                    _thermistorCB.Items.Add(SensorModel.ThermText[i]);
                // Selects the item by its text, indexing ThermText with the sensor's stored type.
                _thermistorCB.Text = SensorModel.ThermText[(int)_sensor.ThermistorType];

                _myPane.AddPropertyDisplayRow("Display Units:", _tempConvertCB);
                _myPane.AddPropertyDisplayRow("Thermistor Type:", _thermistorCB);
                _thermCoefA = new TextBox();
                _thermCoefB = new TextBox();
                _thermCoefC = new TextBox();
                _thermCoefD = new TextBox();
                _myPane.ValueWidth = ScaleX(txtBoxWidth + 30);   // Need wider text boxes for these parameters
                _myPane.AddPropertyDisplayRow("Therm. CoefA:", _thermCoefA);
                _myPane.AddPropertyDisplayRow("Therm. CoefB:", _thermCoefB);
                _myPane.AddPropertyDisplayRow("Therm. CoefC:", _thermCoefC);
                _myPane.AddPropertyDisplayRow("Therm. CoefD:", _thermCoefD);
                _thermCoefA.Text = _sensor.ThermCoefA.ToString();
                _thermCoefB.Text = _sensor.ThermCoefB.ToString();
                _thermCoefC.Text = _sensor.ThermCoefC.ToString();
                _thermCoefD.Text = _sensor.ThermCoefD.ToString();
                _thermCoefA.GotFocus += new EventHandler(ControlGotFocus);
                _thermCoefA.LostFocus += new EventHandler(ControlLostFocus);
                _thermCoefB.GotFocus += new EventHandler(ControlGotFocus);
                _thermCoefB.LostFocus += new EventHandler(ControlLostFocus);
                _thermCoefC.GotFocus += new EventHandler(ControlGotFocus);
                _thermCoefC.LostFocus += new EventHandler(ControlLostFocus);
                _thermCoefD.GotFocus += new EventHandler(ControlGotFocus);
                _thermCoefD.LostFocus += new EventHandler(ControlLostFocus);
                _thermCoefA.Enabled = _thermCoefB.Enabled = _thermCoefC.Enabled = _thermCoefD.Enabled = true;
                _thermCoefA.Visible = _thermCoefB.Visible = _thermCoefC.Visible = _thermCoefD.Visible = isThermTypeVisible;
                ((Label)_thermCoefA.Tag).Visible =
                    ((Label)_thermCoefB.Tag).Visible =
                    ((Label)_thermCoefC.Tag).Visible =
                    ((Label)_thermCoefD.Tag).Visible = isThermTypeVisible;
                // With the coefficient rows hidden, PrevCtrl is moved back to the thermistor
                // selector, so the height set below ends at that row and not at the hidden CoefD
                // box.
                if (!isThermTypeVisible)
                {
                    _myPane.PrevCtrl = _thermistorCB;
                }
                _thermistorCB.TextChanged += new EventHandler(ThermistorCB_TextChanged);
                _myPane.Height = _myPane.PrevCtrl.Bottom + _myPane.Ypad;
                _myPane.Visible = true;
                Controls.Add(_myPane);
                // Stacks the second panel under the first, adding an extra Ypad gap only in the
                // IsX8 layout.
                _myPane.Top = _tempCorrectPane.Bottom + (IsX8 ? _myPane.Ypad : 0);
            }
            errorMessageLabel.Visible = false;

            _nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
            // Both buttons sit 47 scaled px above the pane's bottom: the next button 29 px in from
            // the right edge and the previous one 5 px from the left.
            _nextBtn.Location = new Point((Right - ScaleX(29)), Bottom - ScaleY(47));
            _prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
            _prevBtn.Location = new Point(ScaleX(5), (Bottom - ScaleY(47)));
            // Larger images are loaded when _hiRes is set; the next button gets its disabled image
            // to match Enabled = false below.
            if (_hiRes)
            {
                _nextBtn.Image = Resources.MyResources.GetImage("IMG_Next_48x48_Disab");
                _prevBtn.Image = Resources.MyResources.GetImage("IMG_Prev_48x48");
            }
            else
            {
                _nextBtn.Image = Resources.MyResources.GetImage("IMG_Next_24x24_Disab");
                _prevBtn.Image = Resources.MyResources.GetImage("IMG_Prev_24x24");
            }
            _prevBtn.Visible = true;
            _prevBtn.Enabled = true;
            _nextBtn.Visible = true;
            _nextBtn.Enabled = false;
            // Depending on the sensor type, we might not need to apply temp correction
            if (_sensor != null)
            {
                // For these models correction is forced off and its fields are locked, overriding
                // the stored setting shown earlier, so UpdateSettings then saves correction as
                // disabled.
                switch (_sensor.Model)
                {
                    case SensorModel.SensorModels.Vibrating_Wire_GP:
                    case SensorModel.SensorModels.Paired_Embedment:
                    case SensorModel.SensorModels.NP_Embedment:
                    case SensorModel.SensorModels.Tiltmeter:
                    case SensorModel.SensorModels.Crackmeter:
                    case SensorModel.SensorModels.VW_DC_Cell_Pressure:
                        _tempCorrectCB.Text = "Disabled";
                        _tempCorrectCB.Enabled = false;
                        _initialTemp.Enabled = false;
                        _thermalFactor.Enabled = false;
                        break;
                }
            }
            // Subscribed only after the initial unit text is set, so setting it above does not run
            // a conversion.
            _tempConvertCB.SelectedValueChanged += new EventHandler(_tempConvertCB_SelectedValueChanged);
            Controls.Add(errorMessageLabel);
            // The error label fills the gap between the two buttons and is two button heights
            // tall.
            errorMessageLabel.Size = new Size(_tempCorrectPane.Width - 2 * (_prevBtn.Width + ScaleX(3)), _prevBtn.Height * 2);
            errorMessageLabel.Location = new Point(_prevBtn.Right + _xPad, _prevBtn.Top);
            errorMessageLabel.Visible = false;
            Visible = true;
        }

        /// <summary>
        /// Returns NaN instead of throwing when the text is null or not a number.
        /// </summary>
        private double ParseThermCoef(string text)
        {
            double val;
            try
            {
                val = double.Parse(text);
            }
            catch (ArgumentNullException) { return double.NaN; }
            catch (FormatException) { return double.NaN; }
            return val;
        }

        #endregion Public Methods

        #region Event Handlers

        /// <summary>
        /// Converts the value in the Initial Temp box to the newly chosen unit, e.g. 20 becomes 20
        /// * 9 / 5 + 32 = 68 on switching to Fahrenheit, and 68 becomes (68 - 32) * 5 / 9 = 20 on
        /// switching back.
        /// </summary>
        private void _tempConvertCB_SelectedValueChanged(object sender, EventArgs e)
        {
            bool parseOK = true;
            Double initTemp = 0.0;
            try
            {
                // If the box is blank or non-numeric, the parse fails and the label is still
                // relabelled, but the text is left as it is, so a blank NaN value stays blank.
                initTemp = Double.Parse(_initialTemp.Text);
            }
            catch (ArgumentNullException) { parseOK = false; initTemp = 0.0; }
            catch (FormatException) { parseOK = false; initTemp = 0.0; }
            if (_tempConvertCB.Text == "Fahrenheit")
            {
                initTemp = initTemp * 9 / 5 + 32;
                _tempLabel.Text = "Initial Temp (°F):";
            }
            else
            {
                initTemp = (initTemp - 32) * 5 / 9;
                _tempLabel.Text = "Initial Temp (°C):";
            }
            if (parseOK)
            {
                _initialTemp.Text = initTemp.ToString("0.#0");
            }
        }

        private void ThermistorCB_TextChanged(object sender, EventArgs e)
        {
            // Matches on display text, so the coefficients appear only while the selector reads
            // the CUSTOM entry's ThermText.
            bool isThermTypeVisible = _thermistorCB.Text == SensorModel.ThermText[(int)SensorModel.ThermTypes.CUSTOM];
            _thermCoefA.Visible = _thermCoefB.Visible = _thermCoefC.Visible = _thermCoefD.Visible = isThermTypeVisible;
            ((Label)_thermCoefA.Tag).Visible =
                ((Label)_thermCoefB.Tag).Visible =
                ((Label)_thermCoefC.Tag).Visible =
                ((Label)_thermCoefD.Tag).Visible = isThermTypeVisible;
            // Resizes the panel to end below the last visible row, as InitControls does, and then
            // repaints it.
            int bottom = isThermTypeVisible ? _thermCoefD.Bottom : _thermistorCB.Bottom;
            _myPane.Height = bottom + _myPane.Ypad;
            _myPane.Invalidate();
        }

        /// <summary>
        /// Shows the message in the label placed between the navigation buttons.
        /// </summary>
        public override void setErrorMessage(String blah)
        {
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = blah;
        }

        public override void NextButtonClickAction()
        {
        }

        public override void PreviousButtonClickAction()
        {
        }

        public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
        {
        }

        /// <summary>
        /// An initial temperature left blank, as shown for NaN, stays NaN. Double.Parse throws on
        /// an empty or non-numeric thermal factor.
        /// </summary>
        public override void UpdateSettings()
        {
            // Correction is stored as enabled only when the selector reads exactly Enabled.
            _sensor.IsApplyTempCorrection = _tempCorrectCB.Text == "Enabled";
            _sensor.InitialTemp = ParseDouble(_initialTemp.Text);
            _sensor.TempFactor = Double.Parse(_thermalFactor.Text);
            _sensor.IsConvertTempToF = _tempConvertCB.Text == "Fahrenheit";
            if (IsGK405)
            {
                // The selected index is cast straight to ThermTypes, which relies on the items
                // having been added in ThermText order.
                _sensor.ThermistorType = (SensorModel.ThermTypes)_thermistorCB.SelectedIndex;
                // Coefficients are written back only for CUSTOM; for other types the stored
                // coefficients keep their earlier values.
                if (_sensor.ThermistorType == SensorModel.ThermTypes.CUSTOM)
                {
                    _sensor.ThermCoefA = ParseDouble(_thermCoefA.Text);
                    _sensor.ThermCoefB = ParseDouble(_thermCoefB.Text);
                    _sensor.ThermCoefC = ParseDouble(_thermCoefC.Text);
                    _sensor.ThermCoefD = ParseDouble(_thermCoefD.Text);
                }
            }
        }
        #endregion Event Handlers
    }
}
