using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

using BelveLio.utils;
using BelveLio;

using JallaNix.Workspace;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;

namespace GK_405.Model {
    /// <summary>
    /// This is a vibrating wire sensor, an object of this class is instantiated
    /// for each vibrating wire sensor that exists in the Project Explorer list.
    /// This class contains all of the functionality to read a VW sensor's'
    /// reading and store it in the raw reads list.
    /// </summary>
    public class Sensor {
        /// <summary>
        /// List of raw reads that have been read from the VW sensor
        /// </summary>
        private List<StoredRead> _myValues;

        /// <summary>
        /// Reference to the configation of the sensor
        /// </summary>
        private SensorConfig _myConfig;

        /// <summary>
        /// Reference to the datalogger that owns the sensor.
        /// </summary>
        private DataLoggerConfig _myLoggerConfig;

        // These define the elements that correspond to the thermistor Steinhart-Harhart coefficents.
        // Even thought it's possible for a thermistor to have more than three coefficents, this class
        // was designed to contain a maximum of 4 (A,B,C and D) for the sake of simplicity.
        private const int A_COEF = 0;
        private const int B_COEF = 1;
        private const int C_COEF = 2;
        private const int D_COEF = 3;
        private const int NUMBER_OF_COEFS = 4;

        /// <summary>
        /// Factor used to convert Celsius degrees to Fahrenheit degrees
        /// </summary>
        private const double toFahrenheitConversionFactor = 1.8;

        /// <summary>
        /// Steinhart-Harhart coefficents - 
        /// Type 0 = Default        (Thermistor Internal)
        /// Type 1 = Standard       (44004)
        /// Type 2 = Standard Flat  (44004 - Flat)
        /// Type 3 = Alternate      (User configured)
        /// </summary>
        private double[][] _steinHartHartCoefs;

        /// <summary>
        /// String containing text to draw a separation line for the metadata section of the datafile
        /// </summary>
        private string _separatorLine = "----------------------------------------------------------------------------";

        /// <summary>
        /// Delimitor to use in the datafile - either a comma or a ';' depending on the computer's settings
        /// </summary>
        private string _delim =  "";

        /// <summary>
        /// Culture for English conventions
        /// </summary>
        private CultureInfo _englishCulture = new CultureInfo("en-US");

        /// <summary>
        /// Constructor for the sensor class - this instantiates a new VW sensor object and loads the object
        /// with the default values for ALL of the fields that a VW sensor object could contain for ALL
        /// of the model types that could be connected to a datalogger.
        /// </summary>
        /// <param name="parent">Reference to the datalogger config for thise sensor</param>
        /// <param name="configuration">Configuration of the VW sensor</param>
        public Sensor(DataLoggerConfig parent, SensorConfig configuration) {
            _myConfig       = configuration;
            _myValues       = new List<StoredRead>();
            _myLoggerConfig = parent;

            // find the deliminator, either a period or a comma
            NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;

            // Any decimal separator other than "." or "," leaves _delim empty.
            if (nfi.NumberDecimalSeparator == ".")
                _delim = ",";

            // A comma decimal separator would clash with comma fields, so ";" is used instead.
            if (nfi.NumberDecimalSeparator == ",")
                _delim = ";";

            // initialize the rest of the variables and instantiate the data containers
            _steinHartHartCoefs = new double[][] {
                                                     new double[] { 1.4051E-03, 2.369E-04,   1.019E-07, 0.0        }, // Default    (Thermistor Internal)
                                                     new double[] { 0.00102569,  0.0002478265, 1.2894980000000000e-07, 0.0000000000000000e+00 }, // Standard   (44004)
                                                     new double[] { 1.1276697930018700e-03, 2.3444418412821300e-04, 8.4769213059230800e-08, 1.1751219357961500e-11 }, // Standard   (44004 - Flat)
                                                     new double[] { _myConfig.ThermCoefA,   _myConfig.ThermCoefB,   _myConfig.ThermCoefC,   _myConfig.ThermCoefD   }  // Alternate  (User configured)
                                                 };
        }

        /// <summary>
        /// Returns the number of StoredRead objects currently in the sensor's raw reads collection
        /// </summary>
        public int Arrays {
            get {
                if (_myValues == null) return 0;
                return _myValues.Count;
            }
        }

        /// <summary>
        /// Returns true if the the parent datalogger is enabled to use 24-hour interval or auto store use
        /// </summary>
        public Boolean AutoStoreEnable {
            get { return (!_myLoggerConfig.IsSingleIntervalEnabled); }
            set { _myLoggerConfig.IsSingleIntervalEnabled = !value;}
        }

        /// <summary>
        /// Returns the number of seconds configured between reads if 24-hour interval or auto store use is enabled
        /// </summary>
        public int AutoStoreInterval {
            get { return _myLoggerConfig.IntervalLength; }
            set { _myLoggerConfig.IntervalLength = value; }
        }

        /// <summary>
        /// Returns the configuration object
        /// </summary>
        public SensorConfig Configuration {
            get { return _myConfig; }
        }

        /// <summary>
        /// Returns a reference to the the raw reads in a Binding Source object (for datagrids)
        /// </summary>
        public BindingSource DataBindingSource {
            get { BindingSource bSource = new BindingSource();
                bSource.DataSource = _myValues;
                return bSource; }
        }

        /// <summary>
        /// Returns the file save mode: Append or New (this is what you get when attempting to Save reads)
        /// If the mode chosen is append and the parent datalogger has a current data file,
        /// the data will be appended to that file in this sensor's data directory.
        /// Otherwise the data will be saved to a new file in the data directory for this object.
        /// </summary>
        public DataFileMode.Type FileSaveMode {
            get { return _myLoggerConfig.DataFileModeType; }
            set { _myLoggerConfig.DataFileModeType = value; }
        }

        /// <summary>
        /// Returns the directory of the folder where data for this sensor should be saved
        /// </summary>
        public string DataPath {
            get {
                string myPath = Configuration.FullPath;
                // This drops the last character of FullPath (assumed to be the trailing
                // separator), then replaces the final folder with "data\". For example, "C:\p\s1\"
                // gives "C:\p\data\".
                myPath = myPath.Substring(0, myPath.Length - 1);
                    return myPath.Substring(0, myPath.LastIndexOf('\\') + 1) + "data" + "\\";
            }
        }

        /// <summary>
        /// Returns the number of gages per cell (sensors per gage) of this sensor
        /// </summary>
        public int GagesPerCell {
            get { return _myConfig.SensorsPerGage; }
            set { _myConfig.SensorsPerGage = value; }
        }

        /// <summary>
        /// Returns the id for the VW sensor
        /// </summary>
        public string Id {
            get { return _myConfig.Id; }
        }

        /// <summary>
        /// Returns whether or not the temperature reading is to be converted to Fahrenheit
        /// </summary>
        public bool IsConversionToFahrenheitEnabled {
            get { return _myConfig.IsConvertTempToF;}
        }

        /// <summary>
        /// Returns which set of Steinhart Harhart coefficents will be used for the thermistor reading
        /// Type 0 = Default        (Thermistor Internal)
        /// Type 1 = Standard       (44004)
        /// Type 2 = Standard Flat  (44004 - Flat)
        /// Type 3 = Alternate      (User configured)
        /// </summary>
        public SensorModel.ThermTypes ThermType {
            get { return _myConfig.ThermistorType;}
        }

        /// <summary>
        /// Returns the name of the last known datafile that was created
        /// </summary>
        public string LastDataFile {
            get { return _myLoggerConfig.DataFileName; }
        }

       /// <summary>
       /// Returns the name for the VW sensor
       /// </summary>
        public string Name {
            get { return _myConfig.Name; }
        }

        /// <summary>
        /// Returns the full path to the project directory that contains this sensor
        /// </summary>
        public string ProjectPath {
            get { 
                string myPath = Configuration.FullPath;                
                // Two trailing components are cut off. For example, "C:\proj\grp\s1\" gives
                // "C:\proj".
                myPath = myPath.Substring(0, myPath.Length - 1);
                myPath = myPath.Substring(0, myPath.LastIndexOf('\\'));
                return myPath.Substring(0, myPath.LastIndexOf('\\')); }
        }

        /// <summary>
        /// Returns a reference to the last value stored in the raw datas collection if the collection
        /// isn't empty.
        /// </summary>
        public StoredRead ValueAtCurrentIdx {
            get { if (_myValues.Count == 0) return null;
                  return _myValues[_myValues.Count - 1]; }
        }

        /// <summary>
        /// This ParseDataRow method creates a StoredRead object from a read found in a datafile.
        /// </summary>
        /// <param name="array">Array containing one read of data.</param>
        private void ParseDataRow(string[] array) {
            if (array.Length < 6) return;

            // Column 5 holds the 1-based array number, and nulls pad the list up to that position
            // before the read is added, so the list index lines up with the array number only when
            // rows arrive in order with no duplicates.
            int idx = Convert.ToInt32(array[5]) - 1;
            string myReadTime = array[1];
            string myDate = array[2];

            // date and time
            string yr = "";
            string day = "";
            string hrs = "";
            string mins = "";
            string secs = "";

            // Column 1 is year followed by day of year, such as "2023045" for the 45th day. Column
            // 2 is "HH?mm?ss" with one-character separators at positions 2 and 5.
            yr = myReadTime.Substring(0, 4);            
            day = myReadTime.Substring(4);

            DateTime d = new DateTime(int.Parse(yr), 1, 1);
            d = d.AddDays(int.Parse(day) - 1);

            hrs = myDate.Substring(0, 2);
            mins = myDate.Substring(3, 2);
            secs = myDate.Substring(6);

            d = d.AddHours(double.Parse(hrs));
            d = d.AddMinutes(double.Parse(mins));
            d = d.AddSeconds(double.Parse(secs));

            StoredRead sr = new StoredRead(d.Ticks, array[3], array[4], array[0]);

            // now check to see if the list has an element. if not, fill it with nulls
            while (_myValues.Count < idx) {
                _myValues.Add(null);
            }

            _myValues.Add(sr);
        }

        /// <summary>
        /// Converts the sensor's reading with the configured linear or polynomial calculation and,
        /// if enabled, applies the temperature correction using the temperature reading.
        /// </summary>
        /// <param name="temperatureReading">Temperature sensor's reading</param>
        /// <param name="sensorReading">Sensor's most recent reading</param>
        /// <returns>A double value containing the converted sensor reading, or -999999 if there is none.</returns>
        public double AdjustSensorReading(String temperatureReading, double sensorReading) {
            // clear value to -999999 to signal auto no read mode
            double value = -999999; 
            double conversionFactor = _myConfig.ConversionFactor; 

            // Comparing with double.NaN always yields true, even for NaN; a NaN reading fails on
            // the > -999999 test instead, since every comparison with NaN is false.
            if (sensorReading != double.NaN && sensorReading > -999999) {
                value = sensorReading; 

                if (_myConfig.IsLinear) {
                    switch (_myConfig.OutputCalcType) {
                        case OutputCalculation.Type.R0_MINUS_R1:                        
                            // R0_MINUS_R1 subtracts the reading from the zero reading, and R1_MINUS_R0
                            // the other way round, so their signs are opposite. For example, zero
                            // 8000, reading 7900, gage factor 0.5 and conversion 1 give 50 and -50
                            // before the offset.
                            value = _myConfig.ZeroReading - value;                        
                            value *= (_myConfig.GageFactor * conversionFactor);                        
                            value += _myConfig.Offset;
                            break;
                        case OutputCalculation.Type.R1_MINUS_R0:
                            value = value - _myConfig.ZeroReading;                        
                            value *= (_myConfig.GageFactor * conversionFactor);                        
                            value += _myConfig.Offset;
                            break;
                        // DIGITS_ONLY returns the reading unchanged and also skips the temperature
                        // correction.
                        case OutputCalculation.Type.DIGITS_ONLY:
                            // raw
                            return value;
                        // UNKNOWN returns -999999 before the temperature step, so no correction is
                        // added.
                        case OutputCalculation.Type.UNKNOWN:
                            // none
                            return -999999; // this will kill temperature adjustments, since no final value is
                                            // expected by the user
                        default:
                            break;
                    }//end switch 
                } else {
                    // In polynomial mode the whole result is scaled by the conversion factor,
                    // including the C term.
                    value = (_myConfig.PolynomialCoefficientA * sensorReading * sensorReading +
                            _myConfig.PolynomialCoefficientB * sensorReading + _myConfig.PolynomialCoefficientC) * conversionFactor;
                } // end display section

                // now make the temperature adjustment
                // apply temperature correction factor only if the temperature text
                // is a valid number and the apply correction is checked
                if (!String.IsNullOrEmpty(temperatureReading)) {
                    if (Utils.IsFloat(temperatureReading)) {
                        if (_myConfig.IsApplyTempCorrection) {
                            double initialTemp = _myConfig.InitialTemp;      // starting temperature

                            // When Fahrenheit is on, the stored initial temperature is taken to be
                            // in Fahrenheit and changed to Celsius, for example 77 F gives 25 C,
                            // so the reading it is compared with must be in Celsius.
                            if (_myConfig.IsConvertTempToF) {
                                initialTemp = (initialTemp - 32) / toFahrenheitConversionFactor;
                            }

                            try {
                                // Parsing uses en-US, so the reading must have a period as its
                                // decimal separator regardless of the current culture.
                                double temperature = double.Parse(temperatureReading, _englishCulture);
                                // The correction is TempFactor times the change in temperature
                                // times the conversion factor. For example, factor 0.1, reading
                                // 30, initial 25 and conversion 2 add 1.0.
                                value += (_myConfig.TempFactor * (temperature - initialTemp) * conversionFactor);
                            } catch (Exception e) {
                                Program.Log.Error("Error computing temperature corrected sensor reading: \n" +
                                            "gage factor = " + _myConfig.GageFactor + "\nzero reading = " + _myConfig.ZeroReading +
                                            "\nsensor reading = " + sensorReading + "\ntermal factor = " + _myConfig.TempFactor +
                                            "\ntemp reading = " + temperatureReading + "\ninitial temp = " + _myConfig.InitialTemp + 
                                            "\nexception: " + e.ToString());
                            }
                        }
                    }
                }
            }
            return value;
        }
        
        /// <summary>
        /// This method computes the temperature in F
        /// t = (t * 1.8) + 32.0;
        /// </summary>
        /// <param name="temperatureReading">the temperature sensor's reading.</param>
        /// <returns>A string containing the temperature in Fahrenheit, or "invalid".</returns>
        public string ConvertToFahrenheit(String temperatureReading) {
            if (!String.IsNullOrEmpty(temperatureReading)) {
                if (Utils.IsFloat(temperatureReading)) {
                    double temp = double.Parse(temperatureReading, _englishCulture);
                    temp = (temp * toFahrenheitConversionFactor) + 32.0;
                    return temp.ToString("#0.0", _englishCulture);
                }
            }

            return "invalid";
        }

        /// <summary>
        /// Constructs the header line for the current sensor's stored values.
        /// </summary>
        /// <param name="hdrLine1">The string containing the first line</param>
        /// <param name="hdrLine2">The string containing the second line</param>
        /// <param name="verbose">Shows individual read data instead of an averaged version</param>
        public void CreateHeader(ref string hdrLine1, ref string hdrLine2, bool verbose) {
            int i = 0;
            int indexCounter = 6;

            // line1 for display
            hdrLine1 = String.Format("{0}{1}{2}{1}{3}{1}{4}{1}{5}{1}{6}{1}{7}{1}", "Year", _delim, "Day", "hours", "min", "sec", "VW Rdgs", "Temp Rdgs");

            // find which type of units to use
            string units  = String.Format("({0})", UnitType.Abbrev[(int)Configuration.OutputUnits]);
            
            // The GageFactor check repeats the same condition, so only a gage factor other than 1
            // switches the units label to "(eng)".
            if (_myConfig.OutputUnits == UnitType.UnitTypes.CUSTOM && _myConfig.OutputCalcType != OutputCalculation.Type.DIGITS_ONLY) {
                if (_myConfig.GageFactor != 1 && _myConfig.GageFactor != 1)
                    units = "(eng)";
            }

            string temperature = "(deg. C)";
            if (_myConfig.IsConvertTempToF) {
                temperature = "(deg. F)";
            }

            // use for raw counts per gage (rather than averaging)
            if (verbose) {
                // indexCounter is fixed at 6, so the verbose header always has seven "Raw Rdgs"
                // columns (six plus the average) whatever the gage count.
                for (i = 1; i <= indexCounter; i++) {
                    hdrLine1 = hdrLine1 + "Raw Rdgs" + _delim;
                }

                if (indexCounter > 1)
                    hdrLine1 = hdrLine1 + "Raw Rdgs" + _delim;
            } else {
                for (i = 1; i <= indexCounter; i++) {
                    hdrLine1 = String.Format("{0}{1}{2}{3}", hdrLine1, "Raw Rd", i, _delim);
                }

                if (indexCounter > 1)
                    hdrLine1 = hdrLine1 + "Raw Avg" + _delim;          
            }

            hdrLine1 = hdrLine1 + "Array" + "#";

            if (verbose) {
                // Five delimiters leave the Year, Day, hours, min and sec columns blank on the
                // second line.
                hdrLine2 = _delim + _delim + _delim + _delim + _delim;
                hdrLine2 = hdrLine2 + units + _delim + temperature + _delim;

                for (i = 1; i <= indexCounter; i++) {
                    hdrLine2 = hdrLine2 + i + " (dg)" + _delim;
                }

                if (indexCounter > 1)
                    hdrLine2 = hdrLine2 + "Avg" + " (dg)" + _delim;
            }
        }

        /// <summary>
        /// This method creates the metadata section for the
        /// sensor's datafile that the user can save.
        /// </summary>
        public MetaData CreateMetaData() {
            int modelIndex = (int)Configuration.Model;
            // Raw reads start at column 7, after the seven date, reading and temperature fields.
            int indexCounter = 7;
            string hdrLine1 = "";
            string hdrLine2 = "";

            string acronym   = "Sensor Data";
            string project   = this.ProjectPath.Substring(ProjectPath.LastIndexOf('\\') + 1);
            List<string> metadataInfo = new List<string>();
            string modelDescription = String.Format("{0} ({1})", SensorModel.Models[modelIndex], SensorModel.Descriptions[modelIndex]);

            project   = Program.Instance.WorkspaceMgr.CurrentWorkspace.GetProjectName(project);

            metadataInfo.Add(String.Format("{0}{1}", acronym, _delim));
            metadataInfo.Add(String.Format("{0}{1}", _separatorLine, _delim));
            metadataInfo.Add(String.Format(" Project Name: {0}{1}", project, _delim));
            metadataInfo.Add(String.Format("  Sensor Name: {0}{1}", Name, _delim));
            metadataInfo.Add(String.Format(" Sensor Model: {0}{1}", modelDescription, _delim));
            // The file name is left blank here, with only the delimiter written.
            metadataInfo.Add(String.Format("    File Name: {0}", _delim));
            metadataInfo.Add(String.Format("{0}{1}", _separatorLine, _delim));

            // get the header info for the metadata object
            CreateHeader(ref hdrLine1, ref hdrLine2, true);

            MetaData metaData        = new MetaData(metadataInfo.ToArray(), hdrLine1, hdrLine2, "yyyy,ddd", "HH,mm,ss");
            metaData.DataContainsName = false;
            metaData.ObjectType       = "Sensor";
            metaData.ObjectName       = Name;
            metaData.ObjectModel      = modelDescription;
            metaData.ProjectName      = project;
            metaData.RawReadStartCol  = indexCounter;
            metaData.Delimiter        = _delim;

            // The end column is 7 plus the gage count, less one when there is a single gage. For
            // example, four gages end at 11, and one gage ends at 7.
            indexCounter += GagesPerCell;

            // gages per cell always has a value, but one is the min 
            // so check for one and only increment index once for it
            if (GagesPerCell == 1)
                indexCounter--;

            metaData.RawReadEndColumn = indexCounter;

            return metaData;
        }

        /// <summary>
        /// Clears the VW Sensor's internal collection of StoredRead objects.
        /// </summary>
        public void DeleteData() {
            _myValues.Clear(); 
        }

        /// <summary>
        /// Peforms the necessary calculations for the thermistor using the Steinhart-Hart coefficients.
        /// </summary>
        /// <param name="temperature">The temperature that the Sensor is currently reporting.</param>
        /// <param name="thermType">The model type that indicates the thermistor's coefficients to be used in the calculation.</param>
        /// <returns>A string containing the new temperature reading in Celsius.</returns>
        public string RecalculateThermistorRead(String temperature, SensorModel.ThermTypes thermType) {
            // working in Celsius not Fahrenheit
            // T = Temp in Kelvins + 273.15
            double t      = double.Parse(temperature, _englishCulture) + 273.15;
            // Row index A_COEF (0) selects the Default set, and the column index selects the
            // coefficient, so both subscripts being A_COEF is intended.
            double aCoef  = _steinHartHartCoefs[A_COEF][A_COEF];
            double bCoef  = _steinHartHartCoefs[A_COEF][B_COEF];
            double cCoef  = _steinHartHartCoefs[A_COEF][C_COEF];
            // The cast relies on ThermTypes having the values 0 to 3 that match the row order of
            // _steinHartHartCoefs; any other value throws IndexOutOfRangeException.
            double aT1Coef = _steinHartHartCoefs[(int)thermType][A_COEF];
            double bT1Coef = _steinHartHartCoefs[(int)thermType][B_COEF];
            double cT1Coef = _steinHartHartCoefs[(int)thermType][C_COEF];
            double dT1Coef = _steinHartHartCoefs[(int)thermType][D_COEF]; 

            // This solves the cubic C*ln(R)^3 + B*ln(R) + A = 1/T for ln(R) by Cardano's formula;
            // a and b are the reduced-cubic terms, and the D term of the Default set is ignored
            // because it is zero.
            double a     = (bCoef / (3.0d * cCoef));
            double b     = (1.0d / cCoef) * ((aCoef - (1.0d / t)) / 2.0d);
            double x     = Math.Sqrt(Math.Pow(a, 3) + Math.Pow(b, 2));
            // Math.Pow returns NaN for a negative base with a fractional exponent, so if x - b or
            // x + b falls below zero the result string is "NaN".
            double exp   = (Math.Pow(x - b, 1.0d / 3.0d) - Math.Pow(x + b, 1.0d / 3.0d));
            // R is e raised to ln(R), and the next line takes the log again, so aN equals exp; R
            // itself is kept as the resistance.
            double R     =  Math.Pow(Math.E , exp);
            double aN    = Math.Log(R);

            // The forward form is 1/T = A + B*ln(R) + C*ln(R)^3 + D*ln(R)^5, and for the first two
            // sets D is zero.
            double ret   = aT1Coef + bT1Coef * aN + cT1Coef * Math.Pow(aN, 3) + dT1Coef * Math.Pow(aN, 5);

            t = 1.0 / ret;

            // return to celsius
            return (t-273.15).ToString("#0.0#", _englishCulture);
        }

        /// <summary>
        /// This method saves the data collected realtime from sensor reads.
        /// This method is accessed through the GUI.
        /// </summary>
        /// <returns>The number of reads written to the datafile</returns>
        public int SaveData() {
            // With nothing stored no file is written.
            if (_myValues.Count == 0) return 0;
            // finish the save operation
            int arrayCounter         = 0;
            int idx                  = 1;             //start at 1 for a new datafile
            int goodReads            = 0;
            double value             = 0;
            string path              = DataPath;
            string targetDataFile    = "";
            DateTime now             = DateTime.Now;

            FileStream fs          = null;
            FileMode fileMode      = FileMode.Create;

            if (Directory.Exists(path) == false)
                Directory.CreateDirectory(path);

            // create a new file for this sensor
            targetDataFile = path + Name + "_" + now.ToString("yyyyMMdd") + "_" + now.ToString("HHmmss") + ".dat";

            // this option appends the file to the logger datafile
            // find out if the file is not null before performed a
            // append operation
            if (_myLoggerConfig.DataFileModeType == DataFileMode.Type.APPEND && _myLoggerConfig.DataFileName != "") {
                // DataFileName holds only the file name, as stored at the end of this method, so
                // it is joined onto this sensor's data directory.
                targetDataFile   = path + _myLoggerConfig.DataFileName;
                fileMode         = FileMode.Append;

                // check the last line in the file to determine the
                // arrayCounter by reading the last line
                fs = new FileStream(targetDataFile, FileMode.Open);

                // set the file to the position of just a little after the last line
                long pos   = fs.Length;
                StreamReader strR = null;

                if (pos != 0) {
                    // Only the final 16 bytes are read, and the array number is taken as the last
                    // comma field of them, so a trailing terminator or a last line shorter than 16
                    // bytes still leaves the number as the last field after Trim. A file shorter
                    // than 16 bytes makes the Position setter throw.
                    fs.Position     = pos - 16; // 16 chars will get be going into the last line with a few more blanks for safety
                    strR            = new StreamReader(fs, Encoding.ASCII);
                    string lastLine = strR.ReadToEnd();

                    // take the last line and split it up on the comma and store the last element in the split - that will be the array number
                    string[] ln = lastLine.Split(new char[] { ',' });
                    // Counting goes on from the last array number written, so appended lines keep
                    // a running array index.
                    arrayCounter     = int.Parse(ln[ln.Length - 1].Trim());
                }

                idx = arrayCounter + 1; // bump up the index counter
                if (strR != null) strR.Close();

                // close datafile - it will open with a different mode
                fs.Close();
                fs = null;
            }
            

            // open a filestream with the given parameters
            fs = new FileStream(targetDataFile, fileMode);

            // loop through the collection and write each as its own comma delimited line
            string delimitor = ",";

            foreach (StoredRead sRead in _myValues) {
                StringBuilder line = new StringBuilder();

                DateTime d = sRead.DateAndTime;
                line.Append(d.Year.ToString()).Append(delimitor).Append(d.DayOfYear.ToString("000")).Append(delimitor);
                line.Append(d.ToString("HH")).Append(delimitor);
                line.Append(d.ToString("mm")).Append(delimitor);
                line.Append(d.ToString("ss")).Append(delimitor);
                line.Append(sRead.VibOut).Append(delimitor);
                line.Append(sRead.ThermOut).Append(delimitor);

                // average raw reads written out if they exist
                if (sRead.RawReads != null) {
                    foreach (double rawValue in sRead.RawReads) {
                        // Only positive raw reads count toward the average divisor, while every
                        // value, zero or negative included, is added to the sum. For example,
                        // reads 800, 0 and 820 give 1620/2 = 810.0.
                        if (rawValue > 0) goodReads++;
                        value += rawValue;
                        line.Append(rawValue.ToString("#0.0", _englishCulture)).Append(delimitor);
                    }

                    // With no positive reads the average is written as 0 instead of dividing by
                    // zero.
                    line.Append((goodReads == 0 ? 0 : (value / goodReads)).ToString("#0.0", _englishCulture)).Append(delimitor);
                    // The sum and count are reset here so that each line gets its own average.
                    goodReads = 0;
                    value = 0;
                }
                
                line.Append((idx++).ToString());
                // The terminator is written as LF then CR, in that order.
                WriteLine(line.ToString(), "\n\r", fs);
            }
            
            fs.Flush();
            fs.Close();

            // Only the file name is kept, so a later append is rebuilt against DataPath.
            _myLoggerConfig.DataFileName = targetDataFile.Substring(targetDataFile.LastIndexOf('\\') + 1);
            // The result is only the lines written by this call; in append mode the earlier count
            // is subtracted. For example, with a last array number of 10 and 3 reads, idx ends at
            // 14, giving 13 - 10 = 3.
            return (idx - 1) - arrayCounter;
        }

        /// <summary>
        /// This method stores the passed data element in memory as a StoredRead element.
        /// </summary>
        /// <param name="thisRead">The data element to be stored</param>
        public void StoreValue(StoredRead thisRead, Boolean autoInc) {
            _myValues.Add(thisRead);
        }

        /// <summary>
        /// This method writes a line followed by the given terminator characters
        /// to the specified output file.
        /// </summary>
        /// <param name="line">The line to write out</param>
        /// <param name="terminator">The terminating characters</param>
        /// <param name="fos">The file to which data should be written</param>
        public static void WriteLine(string line, string terminator, FileStream fos) {
            try {
                if (fos != null) {
                    line += terminator;
                    // The bytes are UTF-8, so non-ASCII text in a sensor name grows to several bytes.
                    System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
                    byte[] data = utf8.GetBytes(line); // returns a byte array

                    try {
                        if (fos.CanWrite) {
                            fos.Write(data, 0, data.Length);
                        } else {
                            fos.Write(data, 0, data.Length);
                        }
                    } catch (IOException e) {
                        Program.Log.Error("Error writing to file " + fos.Name + " - ", e);
                        // The save fails, so its caller neither reports nor clears the reads.
                        throw;
                    }
                }
            } catch (Exception ie) when (!(ie is IOException)) {
                Program.Log.Warn("writeLine interrupted while waiting to acquire read lock" + ie.Message);
            }
        }
    }
}
