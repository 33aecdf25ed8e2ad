/*
 * Edits a sensor's unit conversion: the user picks a measurement type, then input units, then
 * output units, and the pane shows the matching conversion factor. At setup, the workspace's
 * conversions are sorted into one list per measurement type. That bucketing must come first,
 * because each later step filters those lists. The input choice narrows the output list, and the
 * factor is looked up from the chosen pair of names. A shared _changing flag stops a combo's
 * change handler from repopulating while a populate method is still setting combo text.
 * UpdateSettings writes the four chosen values back to the sensor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Configuration;
using static JallaNix.Workspace.Models.DataLoggerModel;
using JallaNix.Workspace.Manager;
using BelveLio.Settings;
using BelveLio.utils;
using NLog;

namespace BelveLio.Settings.Sensor
{
	/// <summary>
	/// Summary description for UnitsConversionPane.
	/// </summary>
	public class UnitsConversionPane : DialogPane
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
		#endregion

		/// <summary>
		/// This is the re-entrancy guard: it is true while PopulateInputCombos or
		/// PopulateOutputCombos is rewriting combo items and text.
		/// </summary>
		private bool _changing = false;
        private bool _conversionDisabled = false;
		private SensorConfig _sensor;

		private ComboBox _measurementTypeCB = new ComboBox();
        private ComboBox _inputUnitsCB = new ComboBox();
        private ComboBox _outputUnitsCB = new ComboBox();
        private TextBox _conversionFactor = new TextBox();

		/// <summary>
		/// There is one bucket per MeasurementType value. A type's integer value, its position in
		/// the measurement combo and its index here are treated as the same number throughout the
		/// pane.
		/// </summary>
		List<UnitConversion>[] _conversionsLists = new List<UnitConversion>[Utils.getEnumValues<MeasurementType>().Count];
		GroupingPanel _conversionPane;

        #region Constructor
        /// <summary>
        /// The designer constructors build no controls and leave _sensor null, so InitControls and
        /// UpdateSettings can't be used through them.
        /// </summary>
        public UnitsConversionPane()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public UnitsConversionPane( System.ComponentModel.IContainer container )
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add( this );
			InitializeComponent();
		}

		public UnitsConversionPane( Control myParent, DataLoggerConfig logger, SensorConfig mySensor ) : base( myParent, logger )
		{
			// _sensor must be set before InitControls, which reads its measure type, units and
			// factor.
			_sensor = mySensor;
			InitControls();
		}
		#endregion //Constructor

		#region Properties
        public bool ConversionDisabled
        {
            get { return _conversionDisabled; }
            set 
            { 
                _conversionDisabled = value;
                _measurementTypeCB.Enabled = !_conversionDisabled;
                _inputUnitsCB.Enabled = !_conversionDisabled;
                _outputUnitsCB.Enabled = !_conversionDisabled;
            }
        }
		#endregion //Properties

		#region InitControls
		private void InitControls()
		{
			Cursor.Current = Cursors.WaitCursor;

			MeasurementType sensorMeasurementType = _sensor.MeasureType;

			PopulateMeasurementCombo();
			// The initial index is set before the handler is attached, so setup doesn't fire a
			// repopulation. The input and output handlers are likewise attached only after their
			// combos are filled.
			_measurementTypeCB.SelectedIndex = (int)sensorMeasurementType;
			_measurementTypeCB.SelectedIndexChanged += new EventHandler(_measurementTypeCB_SelectedIndexChanged);
			// The order matters: output units are filtered by the input text, and the factor needs
			// both.
			PopulateInputCombos(sensorMeasurementType);
			PopulateOutputCombos(sensorMeasurementType);
			PopulateConversionFactor(sensorMeasurementType);
            _inputUnitsCB.SelectedIndexChanged += new EventHandler(_inputUnitsCB_SelectedIndexChanged);
			_outputUnitsCB.SelectedIndexChanged += new EventHandler(_outputUnitsCB_SelectedIndexChanged);
			
			// The channel suffix is added only when this isn't an IsGK405 logger and a config
			// exists. For channel 3 the title becomes "Units Conversion (Sensor 3)".
			string title = string.Format("Units Conversion{0}", (IsGK405 || null == _dataLoggerCfg ? "" : string.Format(" (Sensor {0})", _sensor.ChannelNumber)));

			_conversionPane = new GroupingPanel(title, true);
			_conversionPane.Location = new Point(0, 0);
			_conversionPane.Margin = new int[4] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };
			_conversionPane.Xpad = ScaleX(_conversionPane.Xpad);
			_conversionPane.Ypad = ScaleY(_conversionPane.Ypad);
			_conversionPane.InterPad = ScaleY(5);
			_conversionPane.CtrlHite = ScaleY(14);
			_conversionPane.InitialPad = ScaleY(25);
			_conversionPane.ValueWidth = ScaleX(105);
            _conversionPane.CtrlFont = new Font("Tahoma", 8.5F, FontStyle.Regular);
			_conversionPane.Width = this.Width;

            _conversionPane.AddPropertyDisplayRow("Measurement:", _measurementTypeCB);
            _conversionPane.AddPropertyDisplayRow("Input Units:", _inputUnitsCB);
            _conversionPane.AddPropertyDisplayRow("Output Units:", _outputUnitsCB);
            _conversionPane.AddPropertyDisplayRow("Conversion Factor:", _conversionFactor);
            // The factor is display-only; it changes only through the combo handlers.
            _conversionFactor.ReadOnly = true;

			errorMessageLabel.Visible = false;
			// The pane's height ends one pad below the last row added.
			_conversionPane.Height = _conversionPane.PrevCtrl.Bottom + _conversionPane.Ypad;
			_conversionPane.Visible = true;

			this.Controls.Add(_conversionPane);

			// The navigation buttons sit in the bottom corners, and _hiRes selects the larger icon
			// set.
			_nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
			_nextBtn.Location = new Point(this.Right - ScaleX(29), this.Bottom - ScaleY(47));
			_prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
			_prevBtn.Location = new Point(ScaleX(5), this.Bottom - ScaleY(47));

			_nextBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
			_prevBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48" : "IMG_Prev_24x24");

			_prevBtn.Visible = true;
			_prevBtn.Enabled = true;
			_nextBtn.Visible = true;
			_nextBtn.Enabled = true;

			this.Controls.Add(errorMessageLabel);
			// The error label spans the gap between the two buttons: the pane width minus both
			// button widths and their scaled margins.
			errorMessageLabel.Size = new Size(_conversionPane.Width - 2 * (_prevBtn.Width + ScaleX(3)), _prevBtn.Height * 2);
			errorMessageLabel.Location = new Point(_prevBtn.Right + _xPad, _prevBtn.Top);
			errorMessageLabel.Visible = false;

			this.Visible = true;
			Cursor.Current = Cursors.Default;
		}
		#endregion //InitControls

        #region Combo Popluaters
        private void PopulateMeasurementCombo()
		{
			_measurementTypeCB.Items.Clear();

			int index = 0;
			foreach (MeasurementType mt in Utils.getEnumValues<MeasurementType>())
			{
				index = _measurementTypeCB.Items.Add(mt.ToString());
				// Each bucket is replaced with a new list, so calling this again doesn't add
				// duplicate conversions.
				_conversionsLists[index] = new List<UnitConversion>();
			}

			foreach (UnitConversion uc in WorkspaceManager.getInstance().Conversions)
			{
				// A conversion lands in the bucket whose index equals the integer value of its
				// Type.
				_conversionsLists[(int)uc.Type].Add(uc);
			}
		}

        private void PopulateInputCombos(MeasurementType mt)
        {
            if (_changing)
            {
                return;
            }

            _changing = true;

            bool alreadyHaveIt = false;
            int mtIndex = (int)mt;
            string name = "";

            // The output list is cleared here too, since its items depend on the input units.
            // PopulateOutputCombos refills it.
            _inputUnitsCB.Items.Clear();
            _outputUnitsCB.Items.Clear();

            foreach (UnitConversion uc in _conversionsLists[mtIndex])
            {
                name = uc.FromUnitName;
                // Several conversions share a from-unit, so each name is added only once.
                if (!_inputUnitsCB.Items.Contains(name))
                {
                    _inputUnitsCB.Items.Add(name);
                }
            }

            name = _inputUnitsCB.Text;

            // The current text is kept if it is one of the new items. When the text is empty, the
            // sensor's stored input units are tried instead. If neither matches, the first item is
            // used, or empty text when the list has no items.
            if (name == "")
            {
                name = UnitType.GetName(_sensor.InputUnits);
            }

            foreach (object o in _inputUnitsCB.Items)
            {
                if (name == (string)o)
                {
                    alreadyHaveIt = true;
                }
            }

            if (alreadyHaveIt)
            {
                _inputUnitsCB.Text = name;
            }
            else
            {
                _inputUnitsCB.Text = (null == _inputUnitsCB.Items || _inputUnitsCB.Items.Count == 0 ? "" : (string)_inputUnitsCB.Items[0]);
            }

            _changing = false;
        }

        private void PopulateOutputCombos(MeasurementType mt)
        {
            if (_changing)
            {
                return;
            }

            _changing = true;

            bool alreadyHaveIt = false;
            int mtIndex = (int)mt;
            string name = "";

            // Only conversions whose FromUnit equals the unit parsed from the input combo's text
            // supply output names.
            UnitType.UnitTypes fromUnits = UnitType.GetEnum(_inputUnitsCB.Text);

            _outputUnitsCB.Items.Clear();

			foreach (UnitConversion uc in _conversionsLists[mtIndex])
			{
                if (fromUnits.Equals(uc.FromUnit))
                {
                    name = uc.ToUnitName;
                    if (!_outputUnitsCB.Items.Contains(name))
                    {
                        _outputUnitsCB.Items.Add(name);
                    }
                }
			}

            name = _outputUnitsCB.Text;

            // This uses the same fallback as the input combo, but with the sensor's stored output
            // units.
            if (name == "")
            {
                name = UnitType.GetName(_sensor.OutputUnits);
            }

            foreach (object o in _outputUnitsCB.Items)
            {
                if (name == (string)o)
                {
                    alreadyHaveIt = true;
                }
            }

            if (alreadyHaveIt)
            {
                _outputUnitsCB.Text = name;
            }
            else
            {
                _outputUnitsCB.Text = (null == _outputUnitsCB.Items || _outputUnitsCB.Items.Count == 0 ? "" : (string)_outputUnitsCB.Items[0]);
            }

            _changing = false;
        }

		private void PopulateConversionFactor(MeasurementType mt)
		{
            bool converted = false;

			// The first conversion whose from-name and to-name both match the combos supplies the
			// factor. If none matches, the sensor's existing factor is shown.
			foreach (UnitConversion uc in _conversionsLists[(int)mt])
			{
                if (uc.FromUnitName == _inputUnitsCB.Text && uc.ToUnitName == _outputUnitsCB.Text)
                {
                    converted = true;
                    _conversionFactor.Text = uc.Factor.ToString();
                    break;
                }
			}

            if (!converted)
            {
                _conversionFactor.Text = _sensor.ConversionFactor.ToString();
            }
		}
		#endregion //Combo Populators

		#region Event Handlers
		private void _measurementTypeCB_SelectedIndexChanged(object sender, EventArgs e)
		{
            // The combo text is the enum's ToString name, so a case-insensitive parse returns the
            // same value.
            MeasurementType mType = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);
            PopulateInputCombos(mType);
            PopulateOutputCombos(mType);
            PopulateConversionFactor(mType);
		}

        private void _inputUnitsCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            MeasurementType mType = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);

            // When a populate method sets this combo's text, _changing is true and the handler
            // does nothing. The caller then refreshes the output list and factor itself.
            if (!_changing)
            {
                PopulateOutputCombos(mType);
                PopulateConversionFactor(mType);
            }
        }

		private void _outputUnitsCB_SelectedIndexChanged(object sender, EventArgs e)
		{
			MeasurementType mType = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);
			if (!_changing)
			{
				PopulateConversionFactor(mType);
			}
		}
		#endregion //Event Handlers

		#region DialogPane Functions
		override public void setErrorMessage(string blah)
		{
			// The label starts hidden, so it is made visible before the message is shown.
			errorMessageLabel.Visible = true;
			errorMessageLabel.Text = blah;
		}

		public override void NextButtonClickAction()
		{
		}

		public override void PreviousButtonClickAction()
		{
		}

		public override void setLoggerModel(DataLoggerModels model)
		{
		}

		public override void UpdateSettings()
		{
			// All four values are copied from the controls into the sensor config.
			_sensor.MeasureType = (MeasurementType)Enum.Parse(typeof(MeasurementType), _measurementTypeCB.Text, true);
			_sensor.InputUnits = UnitType.GetEnum(_inputUnitsCB.Text);
			_sensor.OutputUnits = UnitType.GetEnum(_outputUnitsCB.Text);
			// If the factor text can't be converted, for example when it is empty, the exception
			// is caught and the sensor keeps its previous factor.
			try
			{
				_sensor.ConversionFactor = Convert.ToDouble(_conversionFactor.Text.Trim());
			}
			catch (ParseException e) { string message = e.Message; }
			catch (Exception e) { string message = e.Message; }
		}
		#endregion //DialogPane Functions
	}
}
