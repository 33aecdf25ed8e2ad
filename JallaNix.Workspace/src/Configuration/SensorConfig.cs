/*
 * Holds one sensor's calibration and conversion settings, such as units, gage factor, zero
 * reading, polynomial and thermistor coefficients and temperature correction, and maps each to a
 * named setting in an XML configuration file. createFromConfiguration reads the file and passes it
 * to the private constructor, which parses each value with a fallback and checks that enum numbers
 * are defined. setProperties writes the values back, and both save and saveAsNewConfiguration call
 * it before writing the file. The Xmlconfig in sensorConfig is the backing store: save needs it to
 * exist, and clone hands the same instance to the copy. Sensor indexes are zero-based internally
 * and shown one-based as channel numbers.
 */
using System;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Conversions;

namespace JallaNix.Workspace.Configuration
{
	public class SensorConfig : BaseConfigObject
	{
		/// <summary>
		/// Each name is both read in the constructor and written in setProperties, so the two must
		/// stay in step.
		/// </summary>
		private const string CFG_TYPE = "type";
		private const string CFG_MEASUREMENT = "measurementType";
		private const string CFG_CONVERSION_FACTOR = "conversionFactor";
		private const string CFG_INPUT_UNITS = "inputUnits";
		private const string CFG_OUTPUT_UNITS = "outputUnits";
		private const string CFG_OUTPUT_CALC_TYPE = "outputCalcType";

		private const string CFG_ZERO_READING = "zeroReading";
		private const string CFG_GAGE_FACTOR = "gageFactor";
		private const string CFG_OFFSET = "offset";
		private const string CFG_LINEAR = "isLinear";
		private const string CFG_POLYNOMIAL_COEFF_A = "polynomialCoefficientA";
		private const string CFG_POLYNOMIAL_COEFF_B = "polynomialCoefficientB";
		private const string CFG_POLYNOMIAL_COEFF_C = "polynomialCoefficientC";
	
		private const string CFG_APPLY_TEMP_CORRECTION = "applyTempCorrection";
		private const string CFG_INITIAL_TEMP = "initialTemp";
		private const string CFG_TEMP_FACTOR = "tempFactor";
		private const string CFG_CONVERT_TEMP_TO_FAHRENHEIT = "convertTempToFahrenheit";
	
		private const string CFG_THERMISTOR_TYPE = "thermistorType";
		private const string CFG_THERMISTOR_COEF_A = "thermCoefA";
		private const string CFG_THERMISTOR_COEF_B = "thermCoefB";
		private const string CFG_THERMISTOR_COEF_C = "thermCoefC";
		private const string CFG_THERMISTOR_COEF_D = "thermCoefD";
	
		private const string CFG_SENSOR_ENABLED = "sensorEnabled";
		private const string CFG_SENSOR_INDEX = "sensorIndex";
		private const string CFG_SENSORS_PER_GAGE = "sensorsPerGage";

		//GAGE FIELDS
		private bool isEnabled;
		/// <summary>
		/// Zero-based; ChannelNumber and GetLabel add one.
		/// </summary>
		private int sensorIndex;
		/// <summary>
		/// GAGE_INVALID until loaded or set; setProperties writes it by looking up its numeric
		/// value in SensorModel.Models.
		/// </summary>
		private Models.SensorModel.SensorModels model = Models.SensorModel.SensorModels.GAGE_INVALID;
	
		private Models.SensorType type = Models.SensorType.INVALID;
		private UnitType.UnitTypes inputUnits = UnitType.UnitTypes.KILOGRAMS;
		private UnitType.UnitTypes outputUnits = UnitType.UnitTypes.KILOGRAMS;
		private MeasurementType measurementType;
		private Models.OutputCalculation.Type _outCalcType;
		
		/// <summary>
		/// The conversion factor 1, gage factor -1, temperature factor 1 and one sensor per gage
		/// match the fallbacks the loading constructor passes for missing values.
		/// </summary>
		private double _conversionFactor = 1;
		private double zeroReading;
		private double gageFactor = -1;
		private double offset;
		private bool isLinear = true;
		private double polynomialCoefficientA;
		private double polynomialCoefficientB;
		private double polynomialCoefficientC;
	
		private bool _isApplyTempCorrection;
		private bool _isConversionToFahrenheitEnabled;
		private Models.SensorModel.ThermTypes _thermistorType;
		private double _initialTemp;
		/// <summary>
		/// The first ThermText entry, passed as the fallback when the stored thermistor type is
		/// read.
		/// </summary>
		private string _defThermType = Models.SensorModel.ThermText[0];
	
		private double _thermCoefA;
		private double _thermCoefB;
		private double _thermCoefC;
		private double _thermCoefD;
		private double _tempFactor = 1.0;
		private int _sensorsPerGage = 1;
	
		//Configuration Object
		private Xmlconfig sensorConfig = null;

		public SensorConfig(string id) : base(id, ConfigurationType.SENSOR)
		{
		}

		/// <summary>
		/// The id is read through the chained constructor; the remaining values are then read from
		/// the file, most of them with a fallback handed to ValueToInt, ValueToDouble or
		/// StringValue.
		/// </summary>
		private SensorConfig(Xmlconfig sensorConfig) : this(sensorConfig.Settings[CFG_ID].Value)
		{
			this.sensorConfig = sensorConfig;
			setFullPath(sensorConfig);
			Name = sensorConfig.Settings[CFG_NAME].Value;
			Description = sensorConfig.Settings[CFG_DESCRIPTION].Value;
			model = Models.SensorModel.GetEnum(sensorConfig.Settings[CFG_MODEL].Value);
			DateCreated = sensorConfig.Settings[CFG_CREATION_DATE].Value;
	
			string tmpString = "";
			// If the stored number is, say, 999 and no SensorType member has that value, the check
			// below turns it into INVALID rather than an undefined enum value.
			Int32 tmpInt = sensorConfig.Settings[CFG_TYPE].ValueToInt((int)Models.SensorType.INVALID);
			
			//This next one confirms the number supplied is actually a defined ENUM value. 
			type = (Models.SensorType) (Enum.IsDefined(typeof(Models.SensorType), tmpInt) ? tmpInt : (int)Models.SensorType.INVALID);
			
			// The measurement type falls back to RAW_DIGITS both when the value is missing and
			// when it is undefined.
			tmpInt = sensorConfig.Settings[CFG_MEASUREMENT].ValueToInt((int)MeasurementType.RAW_DIGITS);
			
			//This next one confirms the number supplied is actually a defined ENUM value. 
			measurementType = (MeasurementType) (Enum.IsDefined(typeof(MeasurementType), tmpInt) ? tmpInt : (int)MeasurementType.RAW_DIGITS);
	
			tmpString = sensorConfig.Settings[CFG_INPUT_UNITS].Value;
			// An empty units string means kilograms; any other text goes to UnitType.GetEnum.
			inputUnits = (tmpString == "") ? UnitType.UnitTypes.KILOGRAMS : UnitType.GetEnum(tmpString);
	
			tmpString = sensorConfig.Settings[CFG_OUTPUT_UNITS].Value;
			outputUnits = (tmpString == "") ? UnitType.UnitTypes.KILOGRAMS : UnitType.GetEnum(tmpString);
	
			tmpString = sensorConfig.Settings[CFG_OUTPUT_CALC_TYPE].Value;
			// Empty text maps to UNKNOWN; text with no match in FromString's loop also ends as
			// UNKNOWN.
			_outCalcType = (tmpString == "") ? Models.OutputCalculation.Type.UNKNOWN : Models.OutputCalculation.FromString(tmpString);
	
			_conversionFactor = sensorConfig.Settings[CFG_CONVERSION_FACTOR].ValueToDouble(1.0);
			zeroReading = sensorConfig.Settings[CFG_ZERO_READING].ValueToDouble(0.0);
			gageFactor = sensorConfig.Settings[CFG_GAGE_FACTOR].ValueToDouble(-1);
			offset = sensorConfig.Settings[CFG_OFFSET].ValueToDouble(0);
			// BoolValue takes no fallback, so the field default of true is always replaced by
			// whatever BoolValue returns.
			isLinear = sensorConfig.Settings[CFG_LINEAR].BoolValue;
			polynomialCoefficientA = sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_A].ValueToDouble(0);
			polynomialCoefficientB = sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_B].ValueToDouble(0);
			polynomialCoefficientC = sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_C].ValueToDouble(0);
	
			_isApplyTempCorrection = sensorConfig.Settings[CFG_APPLY_TEMP_CORRECTION].BoolValue;
			_initialTemp = sensorConfig.Settings[CFG_INITIAL_TEMP].ValueToDouble(0);
			_tempFactor = sensorConfig.Settings[CFG_TEMP_FACTOR].ValueToDouble(1);
			_isConversionToFahrenheitEnabled = sensorConfig.Settings[CFG_CONVERT_TEMP_TO_FAHRENHEIT].BoolValue;
	
			// The thermistor type is stored as text and mapped back with GetThermEnum.
			_thermistorType = Models.SensorModel.GetThermEnum(sensorConfig.Settings[CFG_THERMISTOR_TYPE].StringValue(_defThermType));
	
			_thermCoefA = sensorConfig.Settings[CFG_THERMISTOR_COEF_A].ValueToDouble(0);
			_thermCoefB = sensorConfig.Settings[CFG_THERMISTOR_COEF_B].ValueToDouble(0);
			_thermCoefC = sensorConfig.Settings[CFG_THERMISTOR_COEF_C].ValueToDouble(0);
			_thermCoefD = sensorConfig.Settings[CFG_THERMISTOR_COEF_D].ValueToDouble(0);
	
			isEnabled = sensorConfig.Settings[CFG_SENSOR_ENABLED].BoolValue;
			sensorIndex = sensorConfig.Settings[CFG_SENSOR_INDEX].ValueToInt(0);
			// Loaded for every model, though setProperties writes it only for GAGE_49XX.
			_sensorsPerGage = sensorConfig.Settings[CFG_SENSORS_PER_GAGE].ValueToInt(1);
		}

		/// <summary>
		/// One-based: sensorIndex 0 is channel 1.
		/// </summary>
		public int ChannelNumber
		{
			get { return sensorIndex + 1; }
		}

		public double ConversionFactor
		{
			get { return _conversionFactor; }
			set { _conversionFactor = value; }
		}

		public double GageFactor
		{
			get { return gageFactor; }
			set { gageFactor = value; }
		}

		public bool IsApplyTempCorrection
		{
			get { return _isApplyTempCorrection; }
			set { _isApplyTempCorrection = value; }
		}

		public bool IsConvertTempToF
		{
			get { return _isConversionToFahrenheitEnabled; }
			set { _isConversionToFahrenheitEnabled = value; }
		}

		public double InitialTemp
		{
			get { return _initialTemp; }
			set { _initialTemp = value; }
		}

		public UnitType.UnitTypes InputUnits
		{
			get { return inputUnits; }
			set { inputUnits = value; }
		}

		public bool IsLinear
		{
			get { return isLinear; }
			set { isLinear = value; }
		}

		public bool IsSensorEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public MeasurementType MeasureType
		{
			get { return measurementType; }
			set { measurementType = value; }
		}

		public Models.SensorModel.SensorModels Model
		{
			get { return model; }
			set { model = value; }
		}

		public double Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public Models.OutputCalculation.Type OutputCalcType
		{
			get { return _outCalcType; }
			set { _outCalcType = value; }
		}

		public UnitType.UnitTypes OutputUnits
		{
			get { return outputUnits; }
			set { outputUnits = value; }
		}

		public double PolynomialCoefficientA
		{
			get { return polynomialCoefficientA; }
			set { polynomialCoefficientA = value; }
		}

		public double PolynomialCoefficientB
		{
			get { return polynomialCoefficientB; }
			set { polynomialCoefficientB = value; }
		}

		public double PolynomialCoefficientC
		{
			get { return polynomialCoefficientC; }
			set { polynomialCoefficientC = value; }
		}

		public int SensorIndex
		{
			get { return sensorIndex; }
			set { sensorIndex = value; }
		}

		public int SensorsPerGage
		{
			get { return _sensorsPerGage; }
			set { _sensorsPerGage = value; }
		}

		public double TempFactor
		{
			get { return _tempFactor; }
			set { _tempFactor = value; }
		}

		public Models.SensorModel.ThermTypes ThermistorType
		{
			get { return _thermistorType; }
			set { _thermistorType = value; }
		}

		public double ThermCoefA
		{
			get { return _thermCoefA; }
			set { _thermCoefA = value; }
		}

		public double ThermCoefB
		{
			get { return _thermCoefB; }
			set { _thermCoefB = value; }
		}

		public double ThermCoefC
		{
			get { return _thermCoefC; }
			set { _thermCoefC = value; }
		}

		public double ThermCoefD
		{
			get { return _thermCoefD; }
			set { _thermCoefD = value; }
		}

		public Models.SensorType Type
		{
			get { return type; }
			set { type = value; }
		}

		public double ZeroReading
		{
			get { return zeroReading; }
			set { zeroReading = value; }
		}

		/// <summary>
		/// Logs and returns null when the file can't be loaded; otherwise the sensor is built from
		/// it.
		/// </summary>
		public static SensorConfig createFromConfiguration(string sensorConfigFile)
		{
			SensorConfig sensorConfig = null;
			Xmlconfig sConfig = ConfigUtils.getConfiguration(sensorConfigFile, SENSOR_CONFIG_FILE);
			if (sConfig == null)
			{
				Log.Debug("ERROR Sensor load failure due to invalid sensor configuration. ");
				return null;
			}
			sensorConfig = new SensorConfig(sConfig);
			return sensorConfig;
		}

		public override bool delete(BaseConfigObject childObject)
		{
			// Returns true without changing anything.
			return true;
		}

		public override string GetLabel()
		{
			// With sensorIndex 2 and the name Strain, the label is CH3: Strain.
			return "CH" + (sensorIndex + 1) + ": " + Name;
		}

		public override void save()
		{
			// A missing configuration is only logged here, not thrown.
			if (sensorConfig == null)
			{
				Log.Error("Invalid save operation.  Configuration does not exist for this sensor.");
				return;
			}
			// Children of the configuration node are cleared before rewriting, so settings that
			// setProperties skips, such as sensorsPerGage for a model other than GAGE_49XX, are
			// not carried over.
			sensorConfig.Settings["configuration"].RemoveChildren();
			setProperties(sensorConfig);
			try
			{
				sensorConfig.Save(sensorConfig.GetPath() + sensorConfig.GetFile());
			}
			catch (Exception ex)
			{
				// Any save failure is logged and not rethrown.
				Log.Error("ERROR saving existing sensor configuration: " + ex);
			}
		}

        public void saveAsNewConfiguration(string sensorConfigPath)
        {
            if (sensorConfig == null)
            {
                // Without a backing configuration a new file is created at the path; with one, its
                // configuration children are cleared and it is rewritten in place. In both cases
                // DateCreated is reset to now.
                sensorConfig = ConfigUtils.createNewConfiguration(sensorConfigPath, SENSOR_CONFIG_FILE, "configuration");
			}
			else {
				sensorConfig.Settings["configuration"].RemoveChildren();
			}
			DateCreated = getCurrentDate();
			setProperties(sensorConfig);
			FullPath = sensorConfig.GetPath();
			try
			{
				sensorConfig.Save(sensorConfig.GetPath() + sensorConfig.GetFile());
			}
			catch (Exception ex)
			{
				Log.Error("ERROR saving new sensor configuration: " + ex);
			}
		}

		public SensorConfig clone(string newId)
		{
			SensorConfig newSensorConfig = new SensorConfig(newId);
			// The copy receives the same Xmlconfig reference rather than its own, so saving the
			// copy rewrites the source's file with the copy's values, including its new id.
			newSensorConfig.sensorConfig = sensorConfig;
			newSensorConfig.model = model;
			newSensorConfig.Name = Name;
			newSensorConfig.Description = Description;
			newSensorConfig.DateCreated = DateCreated;
			newSensorConfig.type = type;
			newSensorConfig.measurementType = measurementType;
			newSensorConfig._outCalcType = _outCalcType;
			newSensorConfig._conversionFactor = _conversionFactor;
			newSensorConfig.inputUnits = inputUnits;
			newSensorConfig.outputUnits = outputUnits;
			newSensorConfig.zeroReading = zeroReading;
			newSensorConfig.gageFactor = gageFactor;
			newSensorConfig.offset = offset;
			newSensorConfig.isLinear = isLinear;
			newSensorConfig.polynomialCoefficientA = polynomialCoefficientA;
			newSensorConfig.polynomialCoefficientB = polynomialCoefficientB;
			newSensorConfig.polynomialCoefficientC = polynomialCoefficientC;
			newSensorConfig._isApplyTempCorrection = _isApplyTempCorrection;
			newSensorConfig._initialTemp = _initialTemp;
			newSensorConfig._tempFactor = _tempFactor;
			newSensorConfig._isConversionToFahrenheitEnabled = _isConversionToFahrenheitEnabled;
			newSensorConfig._thermistorType = _thermistorType;
			newSensorConfig._thermCoefA = _thermCoefA;
			newSensorConfig._thermCoefB = _thermCoefB;
			newSensorConfig._thermCoefC = _thermCoefC;
			newSensorConfig._thermCoefD = _thermCoefD;
			newSensorConfig.isEnabled = isEnabled;
			newSensorConfig.DateCreated = DateCreated;
			newSensorConfig.sensorIndex = sensorIndex;
			newSensorConfig._sensorsPerGage = _sensorsPerGage;
			return newSensorConfig;
		}

		public static string generateNewId()
		{
			// The G prefix is followed by month, day, hour, minute and second, so two ids made
			// within the same second are equal.
			return "G" + System.DateTime.Now.ToString("MMddHHmmss");
		}

		public void setOrdinalPosition(int position)
		{
			//NOP
		}

		public void UpdateCreationDate(string nuDate)
		{
			DateCreated = nuDate;
		}

		private void setFullPath(Xmlconfig sensorConfiguration)
		{
			FullPath = sensorConfiguration.GetPath();
		}

		/// <summary>
		/// Writes every field into the configuration without saving it. The model, units, output
		/// calculation and thermistor type are stored as lookup text, while the type and
		/// measurement are stored as numbers.
		/// </summary>
		private void setProperties(Xmlconfig sensorConfig)
		{
			sensorConfig.Settings[CFG_ID].Value = Id;
			sensorConfig.Settings[CFG_NAME].Value = Name;
			sensorConfig.Settings[CFG_DESCRIPTION].Value = Description;
			// Indexes the model name table by the enum's number, so the order of SensorModels must
			// match the order of SensorModel.Models.
			sensorConfig.Settings[CFG_MODEL].Value = Models.SensorModel.Models[(int)model];
			sensorConfig.Settings[CFG_CREATION_DATE].Value = DateCreated;
	
			sensorConfig.Settings[CFG_TYPE].IntValue = (int)type;
			sensorConfig.Settings[CFG_MEASUREMENT].IntValue = (int)measurementType;
			sensorConfig.Settings[CFG_CONVERSION_FACTOR].DoubleValue = _conversionFactor;
			// Units are written as UnitType._units text and read back through UnitType.GetEnum.
			sensorConfig.Settings[CFG_INPUT_UNITS].Value = UnitType._units[(int) inputUnits];
			sensorConfig.Settings[CFG_OUTPUT_UNITS].Value = UnitType._units[(int) outputUnits];
			sensorConfig.Settings[CFG_ZERO_READING].DoubleValue = zeroReading;
			sensorConfig.Settings[CFG_OUTPUT_CALC_TYPE].Value = Models.OutputCalculation.FromType(_outCalcType);
			sensorConfig.Settings[CFG_GAGE_FACTOR].DoubleValue = gageFactor;
			sensorConfig.Settings[CFG_OFFSET].DoubleValue = offset;
			sensorConfig.Settings[CFG_LINEAR].BoolValue = isLinear;
			sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_A].DoubleValue = polynomialCoefficientA;
			sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_B].DoubleValue = polynomialCoefficientB;
			sensorConfig.Settings[CFG_POLYNOMIAL_COEFF_C].DoubleValue = polynomialCoefficientC;

			sensorConfig.Settings[CFG_APPLY_TEMP_CORRECTION].BoolValue = _isApplyTempCorrection;
			sensorConfig.Settings[CFG_INITIAL_TEMP].DoubleValue =_initialTemp;
			sensorConfig.Settings[CFG_TEMP_FACTOR].DoubleValue = _tempFactor;
			sensorConfig.Settings[CFG_CONVERT_TEMP_TO_FAHRENHEIT].BoolValue = _isConversionToFahrenheitEnabled;
	
			sensorConfig.Settings[CFG_THERMISTOR_TYPE].Value = Models.SensorModel.ThermText[(int)_thermistorType];
			sensorConfig.Settings[CFG_THERMISTOR_COEF_A].DoubleValue = _thermCoefA;
			sensorConfig.Settings[CFG_THERMISTOR_COEF_B].DoubleValue = _thermCoefB;
			sensorConfig.Settings[CFG_THERMISTOR_COEF_C].DoubleValue = _thermCoefC;
			sensorConfig.Settings[CFG_THERMISTOR_COEF_D].DoubleValue = _thermCoefD;
	
			sensorConfig.Settings[CFG_SENSOR_ENABLED].BoolValue = isEnabled;
			sensorConfig.Settings[CFG_SENSOR_INDEX].IntValue = sensorIndex;
			// sensorsPerGage is written only for GAGE_49XX models.
			if(model == Models.SensorModel.SensorModels.GAGE_49XX)
			{
				sensorConfig.Settings[CFG_SENSORS_PER_GAGE].IntValue = _sensorsPerGage;
			}
		}
	}
}
