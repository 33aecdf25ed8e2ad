using System;
using System.Windows.Forms;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Configuration;
using System.ComponentModel;
using System.Drawing;
using JallaNix.Workspace.Conversions;

namespace BelveLio.Settings.Sensor
{
public class SensorConversionPane : BelveLio.Settings.DialogPane
{
    #region Private Class Vars ...
    private System.ComponentModel.IContainer components;
    private bool _conversionDisabled;
    private JallaNix.Workspace.Configuration.SensorConfig _sensor;
    private BelveLio.GroupingPanel _conversionMethod;
    private BelveLio.GroupingPanel _linearCoefficients;
    private BelveLio.GroupingPanel _polynomialCoefficients;
    private RadioButton _linearRB = new RadioButton();
    private RadioButton _polynomialRB = new RadioButton();
    private ComboBox _outCalcSelect = new ComboBox();
    private TextBox _zeroReading = new TextBox();
    private TextBox _gageFactor = new TextBox();
    private TextBox _sensorOffset = new TextBox();
    private TextBox _polyCoef_A = new TextBox();
    private TextBox _polyCoef_B = new TextBox();
    private TextBox _polyCoef_C = new TextBox();
    private ImageButton _imageButton1;
    #endregion


    #region Object Lifetime Management Code ...
    protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
        //NOTE: This try block has to catch the object disposed exception for the case
        //  that the DisposeEvent indicated this.Dispose() is to be called more than
        //  once, this less then elegant solution doesn't seem to have a more effective
        //  solution
        try
        {
            _zeroReading.GotFocus -= this.ControlGotFocus;
            _zeroReading.LostFocus -= this.ControlLostFocus;
            _gageFactor.GotFocus -= this.ControlGotFocus;
            _gageFactor.LostFocus -= this.ControlLostFocus;
            _sensorOffset.GotFocus -= this.ControlGotFocus;
            _sensorOffset.LostFocus -= this.ControlLostFocus;
            _polyCoef_A.GotFocus -= this.ControlGotFocus;
            _polyCoef_A.LostFocus -= this.ControlLostFocus;
            _polyCoef_B.GotFocus -= this.ControlGotFocus;
            _polyCoef_B.LostFocus -= this.ControlLostFocus;
            _polyCoef_C.GotFocus -= this.ControlGotFocus;
            _polyCoef_C.LostFocus -= this.ControlLostFocus;

            base.Dispose(disposing);
        }
        catch (ObjectDisposedException)
        {
            //NOTE: No use going any farther; if we remove this catch we get
            //  a fault the second time the user accesses this page
        }
	}
    #endregion


    #region Windows Form Designer generated code
    /// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
	}
	#endregion

    public SensorConversionPane()
        : base()
	{
		//
		// Required for Windows Form Designer support
		//
        this.InitializeComponent();
	}

    public SensorConversionPane(System.ComponentModel.IContainer container)
	{
		///
		/// Required for Windows.Forms Class Composition Designer support
		///
		container.Add(this);

		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

    public SensorConversionPane(Control myParent, DataLoggerConfig logger, SensorConfig mySensor)
        : base(myParent,logger)
    {
        _sensor = mySensor;
#if WindowsCE
        // Sometimes our forms don't design right on multiple platforms, this seems to
        // fix it
        _xPad = ScaleX(_xPad);
        _yPad = ScaleY(_yPad);
#endif
        // THIS SHOULD BE THE ONLY CALL TO InitControls() THIS CLASS SHOULD MAKE
        this.InitControls();
    }


    #region Public members ...
    public bool ConversionDisabled
    {
        get { return _conversionDisabled; }
    }
    #endregion


    private void DisableUnitsConversion()
    {
        _sensor.MeasureType = MeasurementType.NONE;
        _sensor.InputUnits = UnitType.UnitTypes.NONE;
        _sensor.OutputUnits = UnitType.UnitTypes.NONE;
        _sensor.ConversionFactor = 1.0;
        _conversionDisabled = true;
    }

    private void InitControls()
	{
        _linearRB.Text = "Linear";
        _polynomialRB.Text = "Polynomial";

        _conversionMethod = new BelveLio.GroupingPanel("Conversion Method", true);
        _conversionMethod.Controls.Add(_linearRB);
        _conversionMethod.Location = new Point(0, 0);
        _conversionMethod.Margin = new int[4] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };
        int cw = (this.Width - 5 * _xPad) / 2;
        _linearRB.Size = new Size(cw, ScaleY(15));
        _polynomialRB.Size = new Size(cw, ScaleY(15));

        _linearRB.Location = new Point(ScaleX(15), ScaleY(25));
        _conversionMethod.Controls.Add(_polynomialRB);
        _polynomialRB.Location = new Point(_linearRB.Right + _xPad, ScaleY(25));

        String paneTitle = String.Format("Linear Coefficients {0}", 
            IsGK405 || _dataLoggerCfg == null ? "" : String.Format("(Sensor {0})", _sensor.ChannelNumber));
        _linearCoefficients = new BelveLio.GroupingPanel(paneTitle, true);

        if (false == IsGK405 && _dataLoggerCfg != null && _sensor.Type.ToString().Contains("MEMS"))
        {
             //This configuration has the MEMS sensors handing off their translated Ax, Ay, and Az
              // values to the logger, fixup the dialog fields slike so:
            _linearRB.Enabled = false;
            _polynomialRB.Enabled = false;
            _outCalcSelect.Items.Add(OutputCalculation.FromType(OutputCalculation.Type.DFT));
            _outCalcSelect.Enabled = false;
            this.DisableUnitsConversion();
        }
        else 
        {
		    _outCalcSelect.Items.Add(OutputCalculation.FromType(OutputCalculation.Type.R0_MINUS_R1));
		    _outCalcSelect.Items.Add(OutputCalculation.FromType(OutputCalculation.Type.R1_MINUS_R0));
		    _outCalcSelect.Items.Add(OutputCalculation.FromType(OutputCalculation.Type.DFT));
            _outCalcSelect.Items.Add(OutputCalculation.FromType(OutputCalculation.Type.DIGITS_ONLY));
        }

		_conversionMethod.Visible = true;
		_conversionMethod.Size = new Size(this.Width, _linearRB.Bottom + _yPad);
		this.Controls.Add(_conversionMethod);
        _outCalcSelect.Text = OutputCalculation.FromType(_sensor.OutputCalcType);
        _outCalcSelect.SelectedValueChanged += new EventHandler(_outCalcSelect_SelectedValueChanged);
        _zeroReading.Text = _sensor.ZeroReading.ToString();
        _gageFactor.Text = _sensor.GageFactor.ToString();
        _sensorOffset.Text = _sensor.Offset.ToString();

        _linearCoefficients.Width = this.Width;
        _linearCoefficients.Margin = new int[4] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };
        _linearCoefficients.Xpad = ScaleX(_linearCoefficients.Xpad);
        _linearCoefficients.Ypad = ScaleY(_linearCoefficients.Ypad);
        _linearCoefficients.InitialPad = _yPad * 5 / 2;
        _linearCoefficients.CtrlHite = ScaleY(14);
        _linearCoefficients.ValueWidth = ScaleX(100);
        _linearCoefficients.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);

        _linearCoefficients.AddPropertyDisplayRow("Output Calculation:", _outCalcSelect);
        _linearCoefficients.PrevCtrl.Width = ScaleX(77);
        _linearCoefficients.AddPropertyDisplayRow("Zero Reading:", _zeroReading);
        _linearCoefficients.AddPropertyDisplayRow("Gage Factor:", _gageFactor);
        _linearCoefficients.AddPropertyDisplayRow("Gage Offset:", _sensorOffset);

        _linearCoefficients.Location = new Point(0, _conversionMethod.Bottom + _yPad);
        _linearCoefficients.Height = _sensorOffset.Bottom + _yPad;
        this.Controls.Add(_linearCoefficients);

        _zeroReading.GotFocus += ControlGotFocus;
        _zeroReading.LostFocus += ControlLostFocus;
        _gageFactor.GotFocus += ControlGotFocus;
        _gageFactor.LostFocus += ControlLostFocus;
        _sensorOffset.GotFocus += ControlGotFocus;
        _sensorOffset.LostFocus += ControlLostFocus;

        if (_hiRes)
        {
            _imageButton1 = new ImageButton(true, BelveLio.Resources.MyResources.GetImage("IMG_Help_32x32"));
        }
        else
        {
            _imageButton1 = new ImageButton(true, BelveLio.Resources.MyResources.GetImage("IMG_Help_16x16"));
        }
        _linearCoefficients.Controls.Add(_imageButton1);
        _imageButton1.Location = new Point(_outCalcSelect.Right + _xPad / 2, _outCalcSelect.Top);
        _imageButton1.Click += new EventHandler(this._imageButton1_Click);


        //Initialize panels
        paneTitle = String.Format("Polynomial Coefficients {0}",
            IsGK405 || _dataLoggerCfg == null ? "" : String.Format("(Sensor {0})", _sensor.ChannelNumber));
        _polynomialCoefficients = new BelveLio.GroupingPanel(paneTitle, true);
        _polynomialCoefficients.Width = this.Width;
        _polynomialCoefficients.Xpad = ScaleX(_polynomialCoefficients.Xpad);
        _polynomialCoefficients.Ypad = ScaleY(_polynomialCoefficients.Ypad);
        _polynomialCoefficients.InitialPad = _yPad * 5 / 2;
        _polynomialCoefficients.Margin = new int[4] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };
        _polynomialCoefficients.ValueWidth = ScaleX(107);
        _polynomialCoefficients.CtrlHite = ScaleY(14);
        _polynomialCoefficients.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);

        _polyCoef_A.Text = _sensor.PolynomialCoefficientA.ToString();
        _polyCoef_B.Text = _sensor.PolynomialCoefficientB.ToString();
        _polyCoef_C.Text = _sensor.PolynomialCoefficientC.ToString();
        _polynomialCoefficients.AddPropertyDisplayRow("Coefficient A:", _polyCoef_A);
        _polynomialCoefficients.AddPropertyDisplayRow("Coefficient B:", _polyCoef_B);
        _polynomialCoefficients.AddPropertyDisplayRow("Coefficient C:", _polyCoef_C);
        _polynomialCoefficients.Location = new Point(0, _conversionMethod.Bottom + _yPad);
        _polynomialCoefficients.Height = _polyCoef_C.Bottom + _yPad;
        this.Controls.Add(_polynomialCoefficients);
        _polyCoef_A.GotFocus += ControlGotFocus;
        _polyCoef_A.LostFocus += ControlLostFocus;
        _polyCoef_B.GotFocus += ControlGotFocus;
        _polyCoef_B.LostFocus += ControlLostFocus;
        _polyCoef_C.GotFocus += ControlGotFocus;
        _polyCoef_C.LostFocus += ControlLostFocus;

        _linearRB.Checked = _sensor.IsLinear;
        _polynomialRB.Checked = !_sensor.IsLinear;
        _linearRB.CheckedChanged += new EventHandler(_linearRB_CheckedChanged);

        // Next and Previous Buttons
        _nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
        _nextBtn.Location = new Point(this.Right - ScaleX(29), this.Bottom - ScaleY(47));
        _prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
        _prevBtn.Location = new Point(ScaleX(5), this.Bottom - ScaleY(47));

        if (_hiRes)
        {
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Next_48x48");
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Prev_48x48");
        }
        else
        {
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Next_24x24");
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Prev_24x24");
        }

        _prevBtn.Visible = true;
        _prevBtn.Enabled = true;
        _nextBtn.Visible = true;
        _nextBtn.Enabled = true;
        // End next and previous buttons

        SetLinearPolyVisibility(_sensor.IsLinear);
        this.Controls.Add(errorMessageLabel);
        this.Visible = true;
        errorMessageLabel.Size = new Size(_linearCoefficients.Width - 2 * (_prevBtn.Width + ScaleX(3)), _prevBtn.Height * 2);
        errorMessageLabel.Location = new Point(_prevBtn.Right + _xPad, _prevBtn.Top);
        errorMessageLabel.Visible = false;
        this.Visible = true;
	}
    private void SetLinearPolyVisibility(bool linearChecked)
    {
	    if(linearChecked) 
        {
            if (_sensor.OutputCalcType== OutputCalculation.Type.DIGITS_ONLY)
            {
                SetR0_R1_Behaviour();
            }
            _myPane = _linearCoefficients;
		}
		else
		{
			_myPane = _polynomialCoefficients;
		}

        //NOTE: Maybe should do graceful disable/enable here instead of the magic remove/insert
        _linearCoefficients.Visible = linearChecked;
        _polynomialCoefficients.Visible = !linearChecked;
    }

    private void SetR0_R1_Behaviour()
    {
        if (OutputCalculation.Type.DIGITS_ONLY == OutputCalculation.FromString(_outCalcSelect.Text))
        {
            _zeroReading.Enabled = false;
            _gageFactor.Enabled = false;
            DisableUnitsConversion();
        }
        else
        {
            _zeroReading.Enabled = true;
            _gageFactor.Enabled = true;
            _conversionDisabled = false;
        }
    }

    private void _imageButton1_Click(object sender, EventArgs e)
    {
        String instrumentName = "The SELSAVIO-405";
        String titleToken = "SELSAVIO-405 Vibrating Wire Readout";
        String partOneFmt = "{0} needs to know this information to correctly convert the sensor output to engineering units.\n\n";
        String textFmt = "{0}Consult the calibration sheet to determine if the output, in engineering units, is calculated as G(R0 - R1) or G(R1 - R0).\n\n{1}";
        String partTwoFmt = "Refer to the {0} User's Manual for more information.";
        if (IsGK405 == false)
        {
            if (_dataLoggerCfg != null)
            {
                instrumentName = "LogView Mobile";
                titleToken = instrumentName;
            }
            else
            {
                instrumentName = "The VWRA";
                titleToken = "Addressable Vibrating Wire Sensor String";
            }
        }
        System.Windows.Forms.MessageBox.Show(
            String.Format(textFmt, 
            String.Format(partOneFmt, instrumentName),
            String.Format(partTwoFmt, titleToken)),
            "Output method calculation",
            MessageBoxButtons.OK,
            MessageBoxIcon.Asterisk,
            MessageBoxDefaultButton.Button1);
    }
    #region Selection changed Event handlers
    private void _linearRB_CheckedChanged(object sender, EventArgs e)
    {
        SetLinearPolyVisibility(_linearRB.Checked);
    }

    private void _outCalcSelect_SelectedValueChanged(object sender, EventArgs e)
    {
        SetR0_R1_Behaviour();
    }
    #endregion

    public override void setErrorMessage(string blah)
    {
        errorMessageLabel.Visible = true;
        errorMessageLabel.Text = blah;
    }
    public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
    {
    }

    #region Processing Event handlers
    public override void NextButtonClickAction()
    {
        Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
    }
    public override void PreviousButtonClickAction()
    {
    }
    public override void UpdateSettings()
    {
        _sensor.IsLinear = _linearRB.Checked;
        if (_sensor.IsLinear)
        {
            _sensor.OutputCalcType = OutputCalculation.FromString(_outCalcSelect.Text);
            _sensor.ZeroReading = ParseDouble(_zeroReading.Text);
            _sensor.GageFactor = ParseDouble(_gageFactor.Text);
            _sensor.Offset = ParseDouble(_sensorOffset.Text);
        }
        else
        {
            _sensor.PolynomialCoefficientA = ParseDouble(_polyCoef_A.Text);
            _sensor.PolynomialCoefficientB = ParseDouble(_polyCoef_B.Text);
            _sensor.PolynomialCoefficientC = ParseDouble(_polyCoef_C.Text);
        }
    }
    #endregion 
}

}
