/*
 * Holds the settings of a two-channel probe and moves them between three forms: an XML
 * configuration file, a text response from the probe, and command strings sent back out. Channel A
 * sits at array index 0 and channel B at index 1. Loading runs through createFromConfiguration,
 * the private constructor, InitProbeParams and GetSingleProbeParams, while a probe response runs
 * through CreateFromProbeParameters and GetProbeInformation. Both save and saveAsNewConfiguration
 * clear the stored configuration node and refill it with SetProperties, so only the fields written
 * there persist. save needs a bound configuration object, which comes from loading, a same-id
 * Clone or an earlier saveAsNewConfiguration.
 */
using System;
using System.Globalization;
using JallaNix.Workspace.Models;
using JallaNix.XMLConfiguration;

namespace JallaNix.Workspace.Configuration
{
    public class ProbeConfig : BaseConfigObject
    {
        /// <summary>
        /// Setting keys in the XML configuration. SetProperties writes each value under these
        /// names, and InitProbeParams and GetSingleProbeParams read them back by the same names, so
        /// renaming one leaves values already saved unread.
        /// </summary>
        private static string CFG_LAST_EDIT_DATE = "lastEdited";
        private static string CFG_MODEL_NUM = "modelNum";
        private static string CFG_SERIAL_NUM = "serialNum";
        private static string CFG_ZERO_READING_A = "zeroReadA";
        private static string CFG_ZERO_READING_B = "zeroReadB";
        private static string CFG_GAGE_FACTOR_A = "gageFactorA";
        private static string CFG_GAGE_FACTOR_B = "gageFactorB";
        private static string CFG_GAGE_OFFSET_A = "gageOffsetA";
        private static string CFG_GAGE_OFFSET_B = "gageOffsetB";
        private static string CFG_TYPE = "type";
        /// <summary>
        /// Indices of channels A and B into the per-channel arrays below, each of which has
        /// CHANNELS entries.
        /// </summary>
        private static int GAGE_A= 0;
        private static int GAGE_B= 1;
        private static int CHANNELS = 2;
        /// <summary>
        /// Markers in the probe's parameter response. Each channel block starts at GT:, and
        /// GetProbeInformation expects ZR:, GF: and GO: to follow in that order.
        /// </summary>
        private static string GAGE_TYPE = "GT:";
        private static string ZERO_READ = "ZR:";
        private static string GAGE_FACTOR = "GF:";
        private static string GAGE_OFFSET = "GO:";

        private int _currentProbeIndex;
        private string _serNum;
        private string _modNum;
        private double _interval;
        private string _lastEdited = "";
        private ProbeType _type = ProbeType.INVALID;
        private Xmlconfig _probeConfig;
        bool[] _isPolynomial= new bool[CHANNELS];
        /// <summary>
        /// Gage type per channel as parsed from the response: the number before the channel letter
        /// times ten, plus one for a B channel, so 4A gives 40 and 4B gives 41.
        /// </summary>
        int[] _gageType= new int[CHANNELS];
        double[] _zeroReading= new double[CHANNELS];
        double[] _gageFactor= new double[CHANNELS];
        double[] _gageOffset= new double[CHANNELS];
        /// <summary>
        /// Fixed en-US culture for parsing and formatting numbers, so a dot is the decimal
        /// separator whatever the machine's culture; both the response parser and the command
        /// builder use it.
        /// </summary>
        CultureInfo _englishCulture= new CultureInfo("en-US");



        public ProbeConfig(string id) : base(id, ConfigurationType.PROBE) { }

        /// <summary>
        /// The id comes from the file's id setting and goes to the public constructor first; the
        /// file object is then kept so that InitProbeParams can read the remaining settings from
        /// it.
        /// </summary>
        private ProbeConfig(Xmlconfig probeConfig) : this(probeConfig.Settings[CFG_ID].Value)
        {
            _probeConfig = probeConfig;

            SetFullPath(probeConfig);
            InitProbeParams();
        }

        public int CurrentProbeIndex
        {
            get { return _currentProbeIndex; }
            set { _currentProbeIndex = value; }
        }
        public string GageCommandA
        {
            // Built fresh from the current channel values on each read, so changes made through
            // the setters show up in the next command.
            get { return GenerateGageCommands(true); }
        }
        public string GageCommandB
        {
            get { return GenerateGageCommands(false); }
        }
        public double GageFactorA
        {
            get { return _gageFactor[GAGE_A]; }
            set { _gageFactor[GAGE_A] = value; }
        }
        public double GageFactorB
        {
            get { return _gageFactor[GAGE_B]; }
            set { _gageFactor[GAGE_B] = value; }
        }
        public double GageOffsetA
        {
            get { return _gageOffset[GAGE_A]; }
            set { _gageOffset[GAGE_A] = value; }
        }
        public double GageOffsetB
        {
            get { return _gageOffset[GAGE_B]; }
            set { _gageOffset[GAGE_B] = value; }
        }
        public double Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }
        public bool IsSpiral
        {
            get { return Type == ProbeType.COMPASS; }
        }
        public bool IsTiltmeter
        {
            get { return Type == ProbeType.TILT_PLATE || Type == ProbeType.DIG_TILTMTR; }
        }
        public string LastEdited
        {
            get { return _lastEdited; }
            set { _lastEdited = value; }
        }
        public string ModelNum
        {
            get { return _modNum; }
            set { _modNum = value; }
        }
        public string SerialNumber
        {
            get { return _serNum; }
            set { _serNum = value; }
        }
        public ProbeType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public double ZeroReadingA
        {
            get { return _zeroReading[GAGE_A]; }
            set { _zeroReading[GAGE_A] = value; }
        }
        public double ZeroReadingB
        {
            get { return _zeroReading[GAGE_B]; }
            set { _zeroReading[GAGE_B] = value; }
        }
        
        /// <summary>
        /// Logs and returns null when ConfigUtils yields no configuration; otherwise the result is
        /// bound to the loaded file, so save writes back to it.
        /// </summary>
        public static ProbeConfig createFromConfiguration(string probeConfigFile)
        {
            ProbeConfig probeConfig = null;

            Xmlconfig config = ConfigUtils.getConfiguration(probeConfigFile, PROBE_CONFIG_FILE);
            if (config == null)
            {
                Log.Debug("ERROR: load failure due to invalid probe configuration.");
                return null;
            }
            probeConfig = new ProbeConfig(config);

            return probeConfig;
        }

        /// <summary>
        /// This copies every stored field under a new id. A copy under the same id points to the
        /// same configuration file object as this one; one under another id is saved as new.
        /// </summary>
        public ProbeConfig Clone(string newId)
        {
            // A different id leaves _probeConfig null, so save only logs an error until
            // saveAsNewConfiguration creates a file. Only the members assigned below are copied;
            // CurrentProbeIndex and the parsed gage types keep their defaults.
            ProbeConfig nuProbe = new ProbeConfig(newId);
            if (newId == Id)
            {
                nuProbe._probeConfig = _probeConfig;
            }
            nuProbe.Name = Name;
            nuProbe.Description = Description;
            nuProbe.DateCreated = DateCreated;
            nuProbe._lastEdited = _lastEdited;
            nuProbe._type = _type;

            nuProbe.InitProbeVars(1);
            nuProbe._modNum = _modNum;
            nuProbe._serNum = _serNum;

            nuProbe._interval = _interval;

            nuProbe.ZeroReadingA = ZeroReadingA;
            nuProbe.ZeroReadingB = ZeroReadingB;
            nuProbe.GageFactorA = GageFactorA;
            nuProbe.GageFactorB = GageFactorB;
            nuProbe.GageOffsetA = GageOffsetA;
            nuProbe.GageOffsetB = GageOffsetB;

            return nuProbe;
        }
        /// <summary>
        /// Creates a new ProbeConfig from the probe parameter response.
        /// </summary>
        public static ProbeConfig CreateFromProbeParameters(string gageParams, string serialNum, string modelNum)
        {
            // The result has no configuration file bound, so it must be stored with
            // saveAsNewConfiguration rather than save.
            ProbeConfig nuProbe = new ProbeConfig(GenerateNewId());
            nuProbe.SerialNumber = serialNum;
            nuProbe.ModelNum = modelNum;

            // Parsing runs before the type is set, so a malformed response throws here and no
            // object is returned.
            nuProbe.GetProbeInformation(gageParams);
            nuProbe.DateCreated = nuProbe.getCurrentDate();

            // The model number decides the type: one containing 6100D- is DIGITAL, one containing
            // 6101D is DIG_TILTMTR, and any other is INVALID.
            if (modelNum.Contains("6100D-"))
                nuProbe.Type = ProbeType.DIGITAL;
            else if (modelNum.Contains("6101D"))
                nuProbe.Type = ProbeType.DIG_TILTMTR;
            else
                nuProbe.Type = ProbeType.INVALID;

            return nuProbe;
        }
        public override bool delete(BaseConfigObject childObject)
        {
            return true;
        }
        public static string GenerateNewId()
        {
            // Ten digits of month, day, hour, minute and second with no year, so two ids made in
            // the same second are equal.
            return "PRB" + DateTime.Now.ToString("MMddHHmmss");
        }
        public override string GetLabel()
        {
            return "PRB: " + Name;
        }
        public void InitializeProbe()
        {
            InitProbeVars(1);
        }
        public override void save()
        {
            if (_probeConfig == null)
            {
                Log.Error("Invalid save operation.  Configuration does not exist for this probe.");
                return;
            }

            // Existing children are removed first so that SetProperties rebuilds the node from the
            // current values only.
            _probeConfig.Settings["configuration"].RemoveChildren();
            SetProperties(_probeConfig);

            // this should save
            try
            {
                // Failures are logged and not rethrown, so a caller cannot tell from this method
                // whether the write succeeded.
                _probeConfig.Save(_probeConfig.GetPath() + _probeConfig.GetFile());
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving existing probe configuration: " + e);
            }
        }
        public void saveAsNewConfiguration(string probeConfigPath)
        {
            // Create a new configuration if the probe config does not exist
            if (_probeConfig == null)
            {
                // With no bound file, a new one is created under the given path and kept, so later
                // calls to save write to it.
                _probeConfig = ConfigUtils.createNewConfiguration(probeConfigPath, PROBE_CONFIG_FILE, "configuration");
            }
            else
            {
                _probeConfig.Settings["configuration"].RemoveChildren();
            }

            // The creation date is reset to now on every call, even when an existing file is being
            // rewritten.
            DateCreated = getCurrentDate();
            SetProperties(_probeConfig);
            FullPath = _probeConfig.GetPath();

            try
            {
                _probeConfig.Save(_probeConfig.GetPath() + _probeConfig.GetFile());
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new probe configuration: " + e);
            }
        }
        public void SetOrdinal(int position)
        {
            OrdinalPosition = position;
        }
        public void UpdateCreationDate(string nuDate)
        {
            DateCreated = nuDate;
        }
        /// <summary>
        /// Creates a response that can be sent to the mini-gateway.
        /// </summary>
        /// <param name="isChanA">true -> first channel (A), otherwise the second channel is used.</param>
        /// <returns>String used to update the probe parameters</returns>
        private string GenerateGageCommands(bool isChanA)
        {
            // Output is G70, the channel letter, /L/, then zero reading, gage factor and offset.
            // With 0.0### each value has one to four decimals: zero 1.5, factor 0.25 and offset -3
            // on channel A give G70A/L/1.5/0.25/-3.0, and 0.123456 becomes 0.1235.
            int chan = isChanA ? GAGE_A : GAGE_B;
            string cmd = "G70{0}/L/{1}/{2}/{3}";
            return string.Format(cmd
                                 , isChanA ? "A" : "B"
                                 , _zeroReading[chan].ToString("0.0###", _englishCulture)
                                 , _gageFactor[chan].ToString("0.0###", _englishCulture)
                                 , _gageOffset[chan].ToString("0.0###", _englishCulture)
                );
        }
        /// <summary>
        /// Extracts information from probe parameter data. This data is in the format found in the probe
        /// response during configuration extraction.
        /// </summary>
        /// <param name="gageParams">A series of parameters denoting information about the probe itself.</param>
        private void GetProbeInformation(string gageParams)
        {
            int start = 0, stop = 0;
            int chanAStartIndex = 0, chanBStartIndex = 0;
            int sensorNumber = 0;
            String temp = "";

            // The last GT: marks where the second channel's block begins; everything before it is
            // taken as the first block.
            int lastChannelBegin = gageParams.LastIndexOf(GAGE_TYPE);
            if (lastChannelBegin < 35) // Length of gage response with one channel - perfect sensor
                throw new CaltetixConfigurationException("Problem with probe parameters: " + gageParams);

            string[] channels = new string[CHANNELS];
            channels[0] = gageParams.Substring(0, lastChannelBegin).Trim();
            channels[1] = gageParams.Substring(lastChannelBegin).Trim();

            for (int currChan = 0; currChan < channels.Length; currChan++)
            {
                // Each block must carry its own GT: marker, so a response with only one marker
                // past the length check fails here on the first block.
                if (!channels[currChan].Contains(GAGE_TYPE))
                    throw new CaltetixConfigurationException("Problem with probe parameter GT: " + channels[currChan]);

                // start points just past GT:, at the gage type text such as 4A.
                start = channels[currChan].IndexOf(GAGE_TYPE) + GAGE_TYPE.Length;
                if (channels[currChan].Contains(ZERO_READ))
                {
                    stop = channels[currChan].IndexOf(ZERO_READ);
                           
                    temp = channels[currChan].Substring(start, stop - 1).Trim();
                    // The letter after the number says which channel the block describes. A is
                    // checked first; when neither letter appears, the gage type is left unset and
                    // the values go to whatever slot sensorNumber already holds.
                    chanAStartIndex = temp.IndexOf('A');
                    chanBStartIndex = temp.IndexOf('B');

                    if (chanAStartIndex >= 0)
                    {
                        // An A channel goes into slot A, also after a first block that was B.
                        sensorNumber = GAGE_A;
                        _gageType[sensorNumber] = int.Parse(temp.Substring(0, chanAStartIndex)) * 10;
                    }
                    else if (chanBStartIndex >= 0)
                    {
                        // A leading B block moves sensorNumber from 0 to 1 so that its values land
                        // in slot B.
                        if (sensorNumber == 0)
                            sensorNumber++; // Only vibrating wire uses this
                        _gageType[sensorNumber] = int.Parse(temp.Substring(0, chanBStartIndex)) * 10 + 1;
                    }
                    
                    // The fields after the type are cut out between consecutive markers, so ZR:,
                    // GF: and GO: must appear in that order. If GF: or GO: is missing or out of
                    // order, the length becomes negative and Substring throws. For a block ending
                    // ZR:1.5 GF:0.25 GO:-3, the trimmed pieces parse to 1.5, 0.25 and -3.
                    start = stop + ZERO_READ.Length;
                    stop  = channels[currChan].IndexOf(GAGE_FACTOR);
                    _zeroReading[sensorNumber] = double.Parse(channels[currChan].Substring(start, stop-start).Trim(), _englishCulture);
                    
                    start = stop + GAGE_FACTOR.Length;
                    stop = channels[currChan].IndexOf(GAGE_OFFSET);
                    _gageFactor[sensorNumber] = double.Parse(channels[currChan].Substring(start, stop-start).Trim(), _englishCulture);
                    
                    start = stop + GAGE_OFFSET.Length;
                    // The offset runs to the end of the block, so nothing but whitespace may
                    // follow it or double.Parse fails.
                    _gageOffset[sensorNumber] = double.Parse(channels[currChan].Substring(start).Trim(), _englishCulture);
                }
                else
                {
                    throw new CaltetixConfigurationException("Problem with probe parameter: " + channels[currChan]);
                }
                // Advances to the next slot for the following block, so an A block followed by a
                // block with no letter fills slot B.
                sensorNumber++;
            }
        }
        private void GetSingleProbeParams()
        {
            // Reads all six channel values plus model and serial numbers. The factors pass 1 as
            // the ValueToDouble argument and the other values pass 0, in the same way that
            // InitProbeParams passes INVALID to ValueToInt.
            ZeroReadingA = _probeConfig.Settings[CFG_ZERO_READING_A].ValueToDouble(0);
            GageFactorA  = _probeConfig.Settings[CFG_GAGE_FACTOR_A].ValueToDouble(1);
            GageOffsetA  = _probeConfig.Settings[CFG_GAGE_OFFSET_A].ValueToDouble(0);
            ZeroReadingB = _probeConfig.Settings[CFG_ZERO_READING_B].ValueToDouble(0);
            GageFactorB  = _probeConfig.Settings[CFG_GAGE_FACTOR_B].ValueToDouble(1);
            GageOffsetB  = _probeConfig.Settings[CFG_GAGE_OFFSET_B].ValueToDouble(0);
            _modNum      = _probeConfig.Settings[CFG_MODEL_NUM].Value;
            _serNum      = _probeConfig.Settings[CFG_SERIAL_NUM].Value;
        }
        private void InitProbeParams()
        {
            _isPolynomial[GAGE_A] = false;
            _isPolynomial[GAGE_B] = false;

            // Name, description and dates are read for every type. Channel values, model and
            // serial are read only for the types listed in the switch, so an INVALID probe keeps
            // zero channel values and a null model and serial.
            Name = _probeConfig.Settings[CFG_NAME].Value;
            Description = _probeConfig.Settings[CFG_DESCRIPTION].Value;
            DateCreated = _probeConfig.Settings[CFG_CREATION_DATE].Value;
            _lastEdited = _probeConfig.Settings[CFG_LAST_EDIT_DATE].Value;

            // A missing or non-numeric stored type is read as INVALID, and so is a number not
            // defined in ProbeType.
            int type = _probeConfig.Settings[CFG_TYPE].ValueToInt((int)ProbeType.INVALID);
            _type = Enum.IsDefined(typeof(ProbeType), type)
                              ? (ProbeType) type
                              : ProbeType.INVALID;
            switch (_type)
            {
                case ProbeType.ANALOG:
                case ProbeType.DIGITAL:
                case ProbeType.COMPASS:
                case ProbeType.TILT_PLATE:
                case ProbeType.DIG_TILTMTR:
                    GetSingleProbeParams();
                    break;
                case ProbeType.INVALID:
                    break;
            }
        }
        private void InitProbeVars(int count)
        {
        }
        private void SetFullPath(Xmlconfig probeConfiguration)
        {
            FullPath = probeConfiguration.GetPath(); // Set the full path of the file.
        }
        private void SetProperties(Xmlconfig probeConfig)
        {
            // The id is written too, and the private constructor reads it back as the object's id
            // when the file is loaded.
            probeConfig.Settings[CFG_ID].Value = Id;

            // The type is stored as its integer value, which InitProbeParams reads back and checks
            // with Enum.IsDefined.
            probeConfig.Settings[CFG_TYPE].IntValue = (int)_type;
            probeConfig.Settings[CFG_NAME].Value = Name;
            probeConfig.Settings[CFG_DESCRIPTION].Value = Description;
            probeConfig.Settings[CFG_CREATION_DATE].Value = DateCreated;
            probeConfig.Settings[CFG_LAST_EDIT_DATE].Value = _lastEdited;
            probeConfig.Settings[CFG_MODEL_NUM].Value = ModelNum;
            probeConfig.Settings[CFG_SERIAL_NUM].Value = SerialNumber;

            probeConfig.Settings[CFG_ZERO_READING_A].DoubleValue = ZeroReadingA;
            probeConfig.Settings[CFG_ZERO_READING_B].DoubleValue = ZeroReadingB;
            probeConfig.Settings[CFG_GAGE_FACTOR_A].DoubleValue = GageFactorA;
            probeConfig.Settings[CFG_GAGE_FACTOR_B].DoubleValue = GageFactorB;
            probeConfig.Settings[CFG_GAGE_OFFSET_A].DoubleValue = GageOffsetA;
            probeConfig.Settings[CFG_GAGE_OFFSET_B].DoubleValue = GageOffsetB;
        }
    }
}
