/*
 * Holds the settings of one data logger (model, timing, connection, date and time formats, export
 * options, schedule, logarithmic intervals and its sensors) and moves them to and from an XML
 * configuration through Xmlconfig.Settings, keyed by the CFG_ strings. createFromConfiguration
 * loads a file and hands it to the private constructor, which reads each key with a fallback and
 * then calls LoadSensors to build the sensor list and trim it to the model's channel count. save
 * clears the stored document, writes every property through setProperties, rebuilds the sensors
 * node from _sensorList, saves each sensor and writes the file. saveAsNewConfiguration creates or
 * resets the document for objects built in memory. save and AddSensor with a reset need
 * _dataLoggerConfiguration to be set, and addSensor(SensorConfig) dereferences it too.
 */
using System;
using System.IO;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using JallaNix.XMLConfiguration;
using System.Collections.Generic;
using NLog;
using System.Globalization;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Field values live in memory. They reach disk only through save or saveAsNewConfiguration,
    /// and sensor additions through addSensor.
    /// </summary>
    public class DataLoggerConfig : ProjectChildConfig
    {
        /// <summary>
        /// Export file format names. CSV is the fallback passed to StringValue when
        /// exportFileFormat is read back.
        /// </summary>
        public const string CFG_EXPORT_FILE_FORMAT_VDV = "VDV";
        public const string CFG_EXPORT_FILE_FORMAT_CSV = "CSV";
        public const string CFG_EXPORT_FILE_FORMAT_DAT = "DAT";
        public const string CFG_EXPORT_FILE_FORMAT_TXT = "TXT";

        /// <summary>
        /// XML setting keys. setProperties writes them and the private constructor reads them back,
        /// so a renamed key stops old files from loading that value.
        /// </summary>
        private static string CFG_SINGLE_INTERVAL = "singleInterval";
        private static string CFG_SINGLE_INTERVAL_ENABLED = "useSingleInterval";

        private static string CFG_DATA_FILE_MODE = "dataFileMode";
        private static string CFG_DATA_FILE_NAME = "dataFileName";

        private static string CFG_START_TIME = "startTime";
        private static string CFG_START_TIME_ENABLED = "useStartTime";

        private static string CFG_STOP_TIME = "stopTime";
        private static string CFG_STOP_TIME_ENABLED = "useStopTime";

        private static string CFG_LOG_INTERVAL_LENGTH = "logIntervalLength";
        /// <summary>
        /// Used as prefixes. The index is appended, so the keys run from logIntervalLength1 and
        /// logIntervalIteration1 up to the sixth pair.
        /// </summary>
        private static string CFG_LOG_INTERVAL_ITERATIONS = "logIntervalIteration";

        private static string CFG_CONN_TYPE = "connType";
        private static string CFG_CONN_DIRECT_PORT = "connDirectPort";
        private static string CFG_CONN_DIRECT_BAUDRATE = "connDirectBaudRate";
        private static string CFG_CONN_MODEM_PORT = "connModemPort";
        private static string CFG_CONN_MODEM_BAUDRATE = "connModemBaudRate";
        private static string CFG_CONN_MODEM_NUMBER = "connModemNumber";
        private static string CFG_CONN_NETWORK_IP = "connNetworkIp";
        private static string CFG_CONN_NETWORK_PORT = "connNetworkPort";
        private static string CFG_CONN_NETWORK_GROUP_ID = "connNetworkGroupId";
        private static string CFG_CONN_NETWORK_ADDRESS = "connNetworkAddress";
        private static string CFG_CONN_NETWORK_USE_ADDRESS = "connNetworkUseAddress";
        private static string CFG_CONN_NETWORK_USE_ADDRESS_SET = "connNetworkUseAddressSet";

        private static string CFG_DATE_FORMAT = "dateFormat";
        private static string CFG_TIME_FORMAT = "timeFormat";

        private static string CFG_USER_POSITION = "userPosition";
        private static string CFG_TOTAL_READINGS = "totalReadings";
        private static string CFG_MEMORY_WRAPPING = "useMemoryWrapping";
        private static string CFG_FILE_HEADERS = "useFileHeaders";

        private static string CFG_EXPORT_SEPARATOR_CHAR = "exportSeparatorCharacter";
        private static string CFG_EXPORT_META_DATA = "exportMetaData";
        private static string CFG_EXPORT_LOCATION = "exportLocation";
        private static string CFG_EXPORT_ORDINAL_DATE = "exportOrdinalDate";

        private static string CFG_DATA_COLLECTION_TYPE = "dataCollectionType";

        private static string CFG_LAST_DATE_COLLECTED = "lastCollectedDate";

        private static string CFG_OUTPUT_DATE_FORMAT = "outputDateFormat";
        private static string CFG_OUTPUT_DATE_SEPARATOR = "outputDateSeparator";
        private static string CFG_OUTPUT_TIME_FORMAT = "outputTimeFormat";

        /// <summary>
        /// Unlike the other keys, these are capitalised. Reads and writes both use these same
        /// constants.
        /// </summary>
        private const string CFG_SCHEDULE_HOURS = "ScheduleHours";
        private const string CFG_SCHEDULE_MINUTES = "ScheduleMinutes";
        private const string CFG_SCHEDULE_REPEAT = "ScheduleRepeat";
        private const string CFG_SCHEDULE_REPEAT_INTERVAL = "SchedRepeatInterval";
        private const string CFG_SCHEDULE_ADDED = "ScheduleAdded";
        private const string CFG_SCHEDULE_EXPORT = "ScheduledExport";

        private const string CFG_PORT_TIMER_ENABLED = "portTimerEnabled";
        private const string CFG_PORT_ON_STATE_TIME =   "portOnStateTime";
        private const string CFG_PORT_OFF_STATE_TIME =  "portOffStateTime";

        private const string CFG_SETTINGS_NEED_UPLOADING = "settingsNeedUploading";
        private static string CFG_EXPORT_FILE_FORMAT = "exportFileFormat";
        private static string CFG_LAST_DATA_EXPORT_DATE = "lastDataExportDate";

        /// <summary>
        /// Separator names, not the characters themselves. "Comma" is the load fallback for the
        /// separator, while a config that is never loaded keeps the field's initial "," instead.
        /// </summary>
        public const string COMMA = "Comma";
        public const string SEMI_COLON = "Semicolon";
        public const string TAB = "Tab";

        /// <summary>
        /// Stays INVALID until it is loaded or set. createFromConfiguration returns null when the
        /// loaded model is still INVALID, and GetMaxChannelCount gives 0 for it.
        /// </summary>
        private DataLoggerModel.DataLoggerModels _model = DataLoggerModel.DataLoggerModels.INVALID;

        private bool isSingleIntervalEnabled;
        /// <summary>
        /// -1 until loaded or set. The load reads it with IntValue, which has no fallback.
        /// </summary>
        private int _intervalLength = -1;

        private bool isStartTimeEnabled;
        private string _startTime = "";

        private bool isStopTimeEnabled;
        private string _stopTime = "";

        private ConnectionType _connType = ConnectionType.INVALID;
        private string _connDirectPort;
        private string _connModemPort;
        private int _connDirectBaudRate;
        private int _connModemBaudRate;
        private string _connModemNumber;

        private string _connNetworkIp;
        private int _connNetworkPort;
        private string _connNetworkGroupId;
        private int _connNetworkAddress;

        private string _exportFileFormat = "";
        private string _exportSeparatorChar = ",";
        private bool isExportDateOrdinal;
        private bool _exportMetaData;

        private bool isNetworkAddressEnabled;
        private bool isNetworkAddressEnabledSet;

        private DateFormat.Type _dateFormat = DateFormat.Type.INVALID;
        private TimeFormat.Type _timeFormat = TimeFormat.Type.INVALID;

        private DataFileMode.Type _dataFileMode;
        private string _dataFileName;
        private bool isMemoryWrappingEnabled;

        private bool isWriteFileHeadersEnabled;
        /// <summary>
        /// Starts at 1, and the load also falls back to 1 when the key has no usable value.
        /// </summary>
        private int _userPosition = 1;

        private TotalReadings.Type _totalReadings = TotalReadings.Type.RT_8000;

        private string _exportLocation;
        private DataCollection.Type _dataCollectionType;

        private DateFormat.Type _outputDateFormat = DateFormat.Type.INVALID;
        private DateSeparator.Type _outputDateSeparator = DateSeparator.Type.INVALID;
        private TimeFormat.Type _outputTimeFormat = TimeFormat.Type.INVALID;

        /// <summary>
        /// The backing XML document. It is set only by the loading constructor or by
        /// saveAsNewConfiguration, and it is null for objects made by the public constructors or by
        /// copy until saveAsNewConfiguration runs.
        /// </summary>
        private XMLConfiguration.Xmlconfig _dataLoggerConfiguration;

        /// <summary>
        /// After a load it holds exactly six entries, one per numbered key pair. Missing pairs
        /// become (0, 0).
        /// </summary>
        private List<LogarithmicInterval> _logarithmicIntervals = new List<LogarithmicInterval>();

        private List<SensorConfig> _sensorList = new List<SensorConfig>();

        private string _lastCollectedDate = "";
        /// <summary>
        /// With minutes at 0, a config that is never loaded or set keeps a 12:00 schedule time.
        /// </summary>
        private int _scheduleHours = 12;
        private int _scheduleMinutes;
        private bool _scheduleRepeat;
        private Double _scheduledRepeatInterval;
        private bool _scheduleAdded;
        private bool _scheduledExport;

        /// <summary>
        /// Only persisted and restored here. Callers set or read it through no member of this
        /// class.
        /// </summary>
        private bool _areSettingsNeedingUploading;

        private string _lastDataExportDate = "";

        /// <summary>
        /// Sets only the id and type. FullPath and the XML document stay unset, and copy starts
        /// from this constructor.
        /// </summary>
        public DataLoggerConfig(string id)
            : base(id, ConfigurationType.DATA_LOGGER) // Sets the object ID
        {
        }

        public DataLoggerConfig(string id, string fullPath) : this(id)
        {
            // Appends a backslash when the path doesn't already end with one. For example,
            // "C:\loggers\LC1" becomes "C:\loggers\LC1\", so FullPath + id and FullPath + "data"
            // form child paths. An empty path is left as is, because LastIndexOf returns -1, which
            // equals Length - 1. A null path throws.
            if (fullPath.LastIndexOf("\\") != (fullPath.Length - 1))
            {
                fullPath = fullPath + "\\";
            }
            this.FullPath = fullPath;
        }

        /// <summary>
        /// The id and path come from the chained constructors before this body runs, so the
        /// document's path also gets the trailing backslash. After that, every setting is read in
        /// turn.
        /// </summary>
        private DataLoggerConfig(XMLConfiguration.Xmlconfig dataLoggerConfiguration)
            : this(dataLoggerConfiguration.Settings[CFG_ID].Value, GetFullPath(dataLoggerConfiguration))
        {
            _dataLoggerConfiguration = dataLoggerConfiguration;

            Name = dataLoggerConfiguration.Settings[CFG_NAME].Value;
            Description = dataLoggerConfiguration.Settings[CFG_DESCRIPTION].Value;

            String settingValue = dataLoggerConfiguration.Settings[CFG_MODEL].Value;
            _model = DataLoggerModel.fromString(settingValue);


            // BoolValue and IntValue reads here have no fallback argument. What they return for a
            // missing key is up to the Xmlconfig library.
            this.isSingleIntervalEnabled = dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL_ENABLED].BoolValue;
            this._intervalLength = dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL].IntValue;
            DateCreated = dataLoggerConfiguration.Settings[CFG_CREATION_DATE].Value;
            this.isStartTimeEnabled = dataLoggerConfiguration.Settings[CFG_START_TIME_ENABLED].BoolValue;
            this.isStopTimeEnabled = dataLoggerConfiguration.Settings[CFG_STOP_TIME_ENABLED].BoolValue;
            this._stopTime = dataLoggerConfiguration.Settings[CFG_STOP_TIME].Value;
            this._startTime = dataLoggerConfiguration.Settings[CFG_START_TIME].Value;


            // Enum.Parse ignores case here. It throws on a null, empty or unknown name, and any of
            // those falls back to APPEND.
            try
            {
                settingValue = dataLoggerConfiguration.Settings[CFG_DATA_FILE_MODE].Value;
                this._dataFileMode = (DataFileMode.Type) Enum.Parse(typeof(DataFileMode.Type), settingValue, true);
            }
            catch (Exception e)
            {
                this._dataFileMode = DataFileMode.Type.APPEND;
            }

            this._dataFileName = dataLoggerConfiguration.Settings[CFG_DATA_FILE_NAME].Value;

            try
            {
                settingValue = dataLoggerConfiguration.Settings[CFG_TIME_FORMAT].Value;
                // An empty value would also make Enum.Parse throw. The explicit check gives the
                // same TF0_HHMM default without going through the exception.
                if (settingValue == "")
                {
                    this.TimeFormatType = TimeFormat.Type.TF0_HHMM;
                }
                else
                {
                    this.TimeFormatType = (TimeFormat.Type) Enum.Parse(typeof(TimeFormat.Type), settingValue, true);
                }
            }
            catch (Exception ex)
            {
                this.TimeFormatType = TimeFormat.Type.TF0_HHMM;
            }

            try
            {
                // Same pattern as the time format: an empty or unparseable value gives F0.
                settingValue = dataLoggerConfiguration.Settings[CFG_DATE_FORMAT].Value;
                if (settingValue == "")
                {
                    this.DateFormatType = DateFormat.Type.F0;
                }
                else
                {
                    this.DateFormatType = (DateFormat.Type) Enum.Parse(typeof(DateFormat.Type), settingValue, true);
                }
            }
            catch (Exception ex)
            {
                this.DateFormatType = DateFormat.Type.F0;
            }

            //load the output stuff
            try
            {
                settingValue = dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_FORMAT].Value;
                if (settingValue == "")
                {
                    this.OutputDateFormat = DateFormat.Type.F0;
                }
                else
                {
                    this.OutputDateFormat = (DateFormat.Type) Enum.Parse(typeof(DateFormat.Type), settingValue, true);
                }
            }
            catch (Exception ex)
            {
                this.OutputDateFormat = DateFormat.Type.F0;
            }

            try
            {
                // SLASH is the default separator when the value is empty or isn't a
                // DateSeparator.Type name.
                settingValue = dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_SEPARATOR].Value;
                if (settingValue == "")
                {
                    this.OutputDateSeparator = DateSeparator.Type.SLASH;
                }
                else
                {
                    this.OutputDateSeparator = (DateSeparator.Type) Enum.Parse(typeof(DateSeparator.Type), settingValue, true);
                }
            }
            catch (Exception ex)
            {
                this.OutputDateSeparator = DateSeparator.Type.SLASH;
            }
            
            try
            {
                settingValue = dataLoggerConfiguration.Settings[CFG_OUTPUT_TIME_FORMAT].Value;
                if (settingValue == "")
                {
                    this.OutputTimeFormat = TimeFormat.Type.TF0_HHMM;
                }
                else
                {
                    this.OutputTimeFormat = (TimeFormat.Type) Enum.Parse(typeof(TimeFormat.Type), settingValue, true);
                }
            }
            catch (Exception ex)
            {
                this.OutputTimeFormat = TimeFormat.Type.TF0_HHMM;
            }

            // Unlike the format keys, this read is not wrapped in a try. An empty or unknown
            // connType value throws out of this constructor, and so out of
            // createFromConfiguration.
            this.setConnType(dataLoggerConfiguration.Settings[CFG_CONN_TYPE].Value);
            this._connDirectPort = dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_PORT].Value;
            // Baud rates fall back to 9600 through ValueToInt when the value can't be read as a
            // number.
            this._connDirectBaudRate = dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_BAUDRATE].ValueToInt(9600);
            this._connModemPort = dataLoggerConfiguration.Settings[CFG_CONN_MODEM_PORT].Value;
            this._connModemBaudRate = dataLoggerConfiguration.Settings[CFG_CONN_MODEM_BAUDRATE].ValueToInt(9600);
            this._connModemNumber = dataLoggerConfiguration.Settings[CFG_CONN_MODEM_NUMBER].Value;

            // The network settings fall back to the loopback address, port 0, an empty group id
            // and address 0.
            this._connNetworkIp = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_IP].StringValue("127.0.0.1");
            this._connNetworkPort = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_PORT].ValueToInt(0);
            this._connNetworkGroupId = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_GROUP_ID].StringValue("");
            this._connNetworkAddress = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_ADDRESS].ValueToInt(0);

            this.isNetworkAddressEnabled = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS].BoolValue;
            this.isNetworkAddressEnabledSet = dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS_SET].BoolValue;

            this._userPosition = dataLoggerConfiguration.Settings[CFG_USER_POSITION].ValueToInt(1);

            this._exportLocation = dataLoggerConfiguration.Settings[CFG_EXPORT_LOCATION].Value;
            this.isExportDateOrdinal = dataLoggerConfiguration.Settings[CFG_EXPORT_ORDINAL_DATE].BoolValue;

            // The format falls back to "CSV" and the separator to the name "Comma", not to a
            // character.
            this._exportFileFormat = dataLoggerConfiguration.Settings[CFG_EXPORT_FILE_FORMAT].StringValue(CFG_EXPORT_FILE_FORMAT_CSV);
            this._exportSeparatorChar = dataLoggerConfiguration.Settings[CFG_EXPORT_SEPARATOR_CHAR].StringValue(COMMA);
            this._exportMetaData = dataLoggerConfiguration.Settings[CFG_EXPORT_META_DATA].BoolValue;

            // TotalReadings.fromString must accept what getLoggerSetting writes in setProperties.
            // Any exception falls back to RT_8000.
            try
            {
                settingValue = dataLoggerConfiguration.Settings[CFG_TOTAL_READINGS].Value;
                this._totalReadings = TotalReadings.fromString(settingValue);
            }
            catch (Exception ex)
            {
                this._totalReadings = TotalReadings.Type.RT_8000;
            }

            // Any failure to map the stored name falls back to ALL_DATA.
            try
            {
                settingValue = dataLoggerConfiguration.Settings[CFG_DATA_COLLECTION_TYPE].Value;
                this._dataCollectionType = DataCollection.fromString(settingValue);
            }
            catch (Exception ex)
            {
                this._dataCollectionType = DataCollection.Type.ALL_DATA;
            }

            this.isMemoryWrappingEnabled = dataLoggerConfiguration.Settings[CFG_MEMORY_WRAPPING].BoolValue;

            this.isWriteFileHeadersEnabled = dataLoggerConfiguration.Settings[CFG_FILE_HEADERS].BoolValue;

            // OrdinalPosition defaults to 0 when the key is missing or not numeric.
            this.OrdinalPosition = dataLoggerConfiguration.Settings[CFG_ORDINAL_POSITION].ValueToInt(0);

            _lastCollectedDate = dataLoggerConfiguration.Settings[CFG_LAST_DATE_COLLECTED].Value;
            _lastDataExportDate = dataLoggerConfiguration.Settings[CFG_LAST_DATA_EXPORT_DATE].Value;

            //schedule
            _scheduleHours = dataLoggerConfiguration.Settings[CFG_SCHEDULE_HOURS].ValueToInt(12);
            // The defaults are 12:00 with a 24.0 repeat interval, matching the field initialiser
            // for the hours.
            _scheduleMinutes = dataLoggerConfiguration.Settings[CFG_SCHEDULE_MINUTES].ValueToInt(0);
            _scheduleRepeat = dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT].BoolValue;
            _scheduledRepeatInterval = dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT_INTERVAL].ValueToDouble(24.0);
            _scheduleAdded = dataLoggerConfiguration.Settings[CFG_SCHEDULE_ADDED].BoolValue;
            _scheduledExport = dataLoggerConfiguration.Settings[CFG_SCHEDULE_EXPORT].BoolValue;

            //Logarithmic Intervals
            int length = 0;
            int iterations = 0;
            // i runs from 1 to 6, so six intervals are always added. For example, a file holding
            // only logIntervalLength1 = 10 gives (10, 0) followed by five (0, 0) entries.
            for (int i = 1; i < 7; i++)
            {
                length = dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_LENGTH + i.ToString()].ValueToInt(0);
                iterations = dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_ITERATIONS + i.ToString()].ValueToInt(0);
                _logarithmicIntervals.Add(new LogarithmicInterval(length, iterations));
            }

            // Must come after the chained constructor has set FullPath, because each sensor's path
            // is FullPath + id. It also needs _model, which is already loaded, for the channel
            // limit.
            LoadSensors(dataLoggerConfiguration);

            _areSettingsNeedingUploading = dataLoggerConfiguration.Settings[CFG_SETTINGS_NEED_UPLOADING].BoolValue;

        }

        /// <summary>
        /// Stores DateCreated as month/day/year with 24-hour time. The en-US culture keeps the '/'
        /// and ':' separators regardless of the machine's culture.
        /// </summary>
        public DataLoggerConfig(string id, string fullPath, DateTime dateTime) : this(id, fullPath)
        {
            this.DateCreated = dateTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-US"));
        }

        /**
         * Save all the common properties to the given configuration.
         */

        private void setProperties(Xmlconfig dataLoggerConfiguration)
        {
            // One try covers every write. An exception stops the remaining keys from being
            // written, is only logged, and the caller carries on as if the write had succeeded.
            try
            {
                dataLoggerConfiguration.Settings[CFG_ID].Value = Id;
                dataLoggerConfiguration.Settings[CFG_NAME].Value = Name;
                dataLoggerConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
                dataLoggerConfiguration.Settings[CFG_MODEL].Value = _model.ToString();

                dataLoggerConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;


                dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL_ENABLED].BoolValue = this.isSingleIntervalEnabled;
                dataLoggerConfiguration.Settings[CFG_SINGLE_INTERVAL].IntValue = this._intervalLength;

                dataLoggerConfiguration.Settings[CFG_START_TIME_ENABLED].BoolValue = this.isStartTimeEnabled;
                dataLoggerConfiguration.Settings[CFG_START_TIME].Value = this._startTime;

                dataLoggerConfiguration.Settings[CFG_STOP_TIME_ENABLED].BoolValue = this.isStopTimeEnabled;
                dataLoggerConfiguration.Settings[CFG_STOP_TIME].Value = this._stopTime;
                // Enum names are written with ToString. The load parses them back ignoring case,
                // so an unset format is stored as its INVALID name.
                dataLoggerConfiguration.Settings[CFG_TIME_FORMAT].Value = this._timeFormat.ToString();
                dataLoggerConfiguration.Settings[CFG_DATE_FORMAT].Value = this._dateFormat.ToString();
                dataLoggerConfiguration.Settings[CFG_DATA_FILE_MODE].Value = this._dataFileMode.ToString();
                dataLoggerConfiguration.Settings[CFG_DATA_FILE_NAME].Value = this._dataFileName;

                dataLoggerConfiguration.Settings[CFG_CONN_TYPE].Value = this._connType.ToString();
                dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_PORT].Value = this._connDirectPort;
                dataLoggerConfiguration.Settings[CFG_CONN_DIRECT_BAUDRATE].IntValue = this._connDirectBaudRate;
                dataLoggerConfiguration.Settings[CFG_CONN_MODEM_PORT].Value = this._connModemPort;
                dataLoggerConfiguration.Settings[CFG_CONN_MODEM_BAUDRATE].IntValue = this._connModemBaudRate;
                dataLoggerConfiguration.Settings[CFG_CONN_MODEM_NUMBER].Value = this._connModemNumber;

                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_IP].Value = this._connNetworkIp;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_PORT].IntValue = this._connNetworkPort;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_GROUP_ID].Value = this._connNetworkGroupId;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_ADDRESS].IntValue = this._connNetworkAddress;

                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS].BoolValue = this.isNetworkAddressEnabled;
                dataLoggerConfiguration.Settings[CFG_CONN_NETWORK_USE_ADDRESS_SET].BoolValue =
                    this.isNetworkAddressEnabledSet;

                dataLoggerConfiguration.Settings[CFG_USER_POSITION].IntValue = this._userPosition;
                // Written through getLoggerSetting and read through TotalReadings.fromString, so
                // the two have to stay inverse to each other.
                dataLoggerConfiguration.Settings[CFG_TOTAL_READINGS].Value = TotalReadings.getLoggerSetting(this._totalReadings);
                dataLoggerConfiguration.Settings[CFG_MEMORY_WRAPPING].BoolValue = this.isMemoryWrappingEnabled;

                dataLoggerConfiguration.Settings[CFG_FILE_HEADERS].BoolValue = this.isWriteFileHeadersEnabled;

                dataLoggerConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue = this.OrdinalPosition;

                dataLoggerConfiguration.Settings[CFG_EXPORT_LOCATION].Value = this._exportLocation;
                dataLoggerConfiguration.Settings[CFG_EXPORT_ORDINAL_DATE].BoolValue = this.isExportDateOrdinal;

                dataLoggerConfiguration.Settings[CFG_EXPORT_FILE_FORMAT].Value = this._exportFileFormat;
                dataLoggerConfiguration.Settings[CFG_EXPORT_SEPARATOR_CHAR].Value = this._exportSeparatorChar;
                dataLoggerConfiguration.Settings[CFG_EXPORT_META_DATA].BoolValue = this._exportMetaData;

                // Indexes DataCollection.Names by the enum's integer value, so the order of Names
                // must match the enum's numbering. The stored name is read back through
                // DataCollection.fromString.
                dataLoggerConfiguration.Settings[CFG_DATA_COLLECTION_TYPE].Value =
                    DataCollection.Names[(int) this._dataCollectionType];

                dataLoggerConfiguration.Settings[CFG_LAST_DATE_COLLECTED].Value = _lastCollectedDate;
                dataLoggerConfiguration.Settings[CFG_LAST_DATA_EXPORT_DATE].Value = this._lastDataExportDate;

                dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_FORMAT].Value = this._outputDateFormat.ToString();
                dataLoggerConfiguration.Settings[CFG_OUTPUT_DATE_SEPARATOR].Value = this._outputDateSeparator.ToString();
                dataLoggerConfiguration.Settings[CFG_OUTPUT_TIME_FORMAT].Value = this._outputTimeFormat.ToString();

                //schedule
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_HOURS].IntValue = _scheduleHours;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_MINUTES].IntValue = _scheduleMinutes;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT].BoolValue = _scheduleRepeat;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_REPEAT_INTERVAL].DoubleValue = _scheduledRepeatInterval;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_ADDED].BoolValue = _scheduleAdded;
                dataLoggerConfiguration.Settings[CFG_SCHEDULE_EXPORT].BoolValue = _scheduledExport;

                //Logarithmic Intervals
                int index = 1;
                // Numbering starts at 1 to match the load loop. Entries beyond the sixth are
                // written, but the constructor reads back only keys 1 to 6.
                foreach (LogarithmicInterval interval in _logarithmicIntervals)
                {
                    dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_LENGTH + index.ToString()].IntValue =
                        interval.Length;
                    dataLoggerConfiguration.Settings[CFG_LOG_INTERVAL_ITERATIONS + index.ToString()].IntValue =
                        interval.Iterations;
                    index++;
                }

                dataLoggerConfiguration.Settings[CFG_SETTINGS_NEED_UPLOADING].BoolValue =
                    this._areSettingsNeedingUploading;
            }
            catch (Exception ex)
            {
                Log.Error("Error saving logger properties: ", ex);
            }
        }

        /// <summary>
        /// Only the document's directory path; the file name comes from GetFile where a full file
        /// path is needed.
        /// </summary>
        private static string GetFullPath(Xmlconfig dataLoggerConfiguration)
        {
            return dataLoggerConfiguration.GetPath();
        }

        private void LoadSensors(Xmlconfig loggerConfiguration)
        {
            // Each child named "sensor" holds an "id". The sensor's own configuration is loaded
            // from FullPath + id, and a null result from createFromConfiguration is skipped.
            List<ConfigSetting> sensorNodes = loggerConfiguration.Settings[CFG_SENSOR].GetNamedChildren("sensor");
            foreach (ConfigSetting sensorNode in sensorNodes)
            {
                String id = ConfigUtils.GetConfigString(sensorNode, "id");
                String fullpath = this.FullPath + id;
                SensorConfig newSensor = SensorConfig.createFromConfiguration(fullpath);
                if (newSensor != null)
                {
                    _sensorList.Add(newSensor);
                }
            }
            //remove sensors beyond the allowable for this model
            int maxChannels = GetMaxChannelCount(this.Model);
            if (_sensorList.Count > maxChannels)
            {
                _sensorList.RemoveRange(maxChannels, _sensorList.Count - maxChannels);
            }
        }

        public int ConnDirectBaudRate
        {
            get { return _connDirectBaudRate; }
            set { _connDirectBaudRate = value; }
        }

        public string ConnDirectPort
        {
            get { return _connDirectPort; }
            set { _connDirectPort = value; }
        }

        public int ConnModemBaudRate
        {
            get { return _connModemBaudRate; }
            set { _connModemBaudRate = value; }
        }

        public string ConnModemNumber
        {
            get { return _connModemNumber; }
            set { _connModemNumber = value; }
        }

        public string ConnModemPort
        {
            get { return _connModemPort; }
            set { _connModemPort = value; }
        }

        public int ConnNetworkAddress
        {
            get { return _connNetworkAddress; }
            set { _connNetworkAddress = value; }
        }

        public string ConnNetworkGroupId
        {
            get { return _connNetworkGroupId; }
            set { _connNetworkGroupId = value; }
        }

        public string ConnNetworkIp
        {
            get { return _connNetworkIp; }
            set { _connNetworkIp = value; }
        }

        public int ConnNetworkPort
        {
            get { return _connNetworkPort; }
            set { _connNetworkPort = value; }
        }

        public ConnectionType ConnType
        {
            get { return _connType; }
            set { _connType = value; }
        }

        public string DataPath
        {
            // For a FullPath of "C:\loggers\LC1\" this gives "C:\loggers\LC1\data\" on Windows.
            // getDataPath returns the same value.
            get { return FullPath + "data" + Path.DirectorySeparatorChar; }
        }

        public string ExportFileFormat
        {
            get { return _exportFileFormat; }
            set { _exportFileFormat = value; }
        }
        

        public string ExportSeparatorChar
        {
            get { return _exportSeparatorChar; }
            set { _exportSeparatorChar = value; }
        }

        public bool ExportMetaData
        {
            get { return _exportMetaData; }
            set { _exportMetaData = value; }
        }

        public int IntervalLength
        {
            get { return _intervalLength; }
            set { _intervalLength = value; }
        }

        public bool IsExportDateOrdinal
        {
            get { return isExportDateOrdinal; }
            set { isExportDateOrdinal = value; }
        }

        public bool IsNetworkAddressEnabled
        {
            get { return isNetworkAddressEnabled; }
            set { isNetworkAddressEnabled = value; }
        }

        public bool IsNetworkAddressEnabledSet
        {
            get { return isNetworkAddressEnabledSet; }
            set { isNetworkAddressEnabledSet = value; }
        }

        public bool IsStartTimeEnabled
        {
            get { return isStartTimeEnabled; }
            set { isStartTimeEnabled = value; }
        }

        public bool IsStopTimeEnabled
        {
            get { return isStopTimeEnabled; }
            set { isStopTimeEnabled = value; }
        }

        public bool IsSingleIntervalEnabled
        {
            get { return isSingleIntervalEnabled; }
            set { isSingleIntervalEnabled = value; }
        }

        public bool IsWriteFileHeadersEnabled
        {
            get { return isWriteFileHeadersEnabled; }
            set { isWriteFileHeadersEnabled = value; }
        }

        public bool IsMemoryWrappingEnabled
        {
            get { return isMemoryWrappingEnabled; }
            set { isMemoryWrappingEnabled = value; }
        }

        public string LastDataExportDate
        {
            get { return _lastDataExportDate; }
            set { _lastDataExportDate = value; }
        }

        /// <summary>
        /// The getter returns the live list, so callers can edit it in place. The setter copies the
        /// given list, so later changes to the caller's list don't reach this object, and a null
        /// value makes the List constructor throw.
        /// </summary>
        public List<LogarithmicInterval> LogarithmicIntervals
        {
            get { return _logarithmicIntervals; }
            set { _logarithmicIntervals = new List<LogarithmicInterval>(value); }
        }


        public DataLoggerModel.DataLoggerModels Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public string StopTime
        {
            get { return _stopTime; }
            set { _stopTime = value; }
        }

        public DateFormat.Type DateFormatType
        {
            get { return _dateFormat; }
            set { _dateFormat = value; }
        }

        public TimeFormat.Type TimeFormatType
        {
            get { return _timeFormat; }
            set { _timeFormat = value; }
        }

        public DateFormat.Type OutputDateFormat
        {
            get { return _outputDateFormat; }
            set { _outputDateFormat = value; }
        }

        public DateSeparator.Type OutputDateSeparator
        {
            get { return _outputDateSeparator; }
            set { _outputDateSeparator = value; }
        }

        public TimeFormat.Type OutputTimeFormat
        {
            get { return _outputTimeFormat; }
            set { _outputTimeFormat = value; }
        }

        public DataFileMode.Type DataFileModeType
        {
            get { return _dataFileMode; }
            set { _dataFileMode = value; }
        }

        public string DataFileName
        {
            get { return _dataFileName; }
            set { _dataFileName = value; }
        }

        public int UserPosition
        {
            get { return _userPosition; }
            set { _userPosition = value; }
        }

        public TotalReadings.Type TotalReadingsType
        {
            get { return _totalReadings; }
            set { _totalReadings = value; }
        }

        public string ExportLocation
        {
            get { return _exportLocation; }
            set { _exportLocation = value; }
        }

        public DataCollection.Type DataCollectionType
        {
            get { return _dataCollectionType; }
            set { _dataCollectionType = value; }
        }

        /// <summary>
        /// Unlike LogarithmicIntervals, the setter keeps the caller's list reference as is. save
        /// writes whatever that list holds.
        /// </summary>
        public List<SensorConfig> SensorList
        {
            get { return _sensorList; }
            set { _sensorList = value; }
        }

        public string LastCollectedDate
        {
            get { return _lastCollectedDate; }
            set { _lastCollectedDate = value; }
        }

        /// <summary>
        /// Hours, minutes, repeat interval, repeat and added are read-only here and change only
        /// through SetSchedule or a load.
        /// </summary>
        public int ScheduleHours
        {
            get { return _scheduleHours; }
        }

        public int ScheduleMinutes
        {
            get { return _scheduleMinutes; }
        }

        public double ScheduleRepeatInterval
        {
            get { return _scheduledRepeatInterval; }
        }

        public bool ScheduleRepeat
        {
            get { return _scheduleRepeat; }
        }

        public bool ScheduleAdded
        {
            get { return _scheduleAdded; }
        }

        public bool ScheduledExport
        {
            get { return _scheduledExport; }
            set { _scheduledExport = value; }
        }

        /// <summary>
        /// With resetList, clears both the in-memory list and the sensors node of the loaded
        /// document before adding. That needs _dataLoggerConfiguration to be set. Without reset,
        /// this behaves as addSensor.
        /// </summary>
        public void AddSensor(SensorConfig sensor, bool resetList)
        {
            /**
             *  Add given sensor to the list, if its id has changed then we need to create a new configuration file
             *  and directory with that id.
             * If reset is specified, remove all sensors from the old config and start anew.
             */
            if (resetList)
            {
                _sensorList.Clear();
                // Remove the sensors that are already configured in the logger configuration

                _dataLoggerConfiguration.Settings["sensors"].RemoveChildren();
            }

            addSensor(sensor);
        }

        /// <summary>
        /// Runs in this order: writes the sensor's own configuration at FullPath + Id, adds it to
        /// the list, records its id under the sensors node, then commits. A failed commit is only
        /// logged, and the sensor file and list entry stay. No channel limit is checked here.
        /// </summary>
        public void addSensor(SensorConfig sensor)
        {
            // Rejects null or empty ids before anything is written. A null sensor throws when Id
            // is read.
            if (sensor.Id == null || sensor.Id.Length == 0)
            {
                throw new Exception("Invalid sensor ID: " + sensor.Id);
            }

            sensor.saveAsNewConfiguration(FullPath + sensor.Id);

            _sensorList.Add(sensor);

            //add to the configuration file
            XMLConfiguration.ConfigSetting configSetting = _dataLoggerConfiguration.Settings["sensors/sensor##"];
            configSetting["id"].Value = sensor.Id;

            try
            {
                _dataLoggerConfiguration.Commit();
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving new Sensor in Datalogger configuration: ", ex);
            }
        }

        /// <summary>
        /// The id argument is not used. This only appends to the in-memory list, with no file write
        /// and no channel limit check.
        /// </summary>
        public void addSensor(String id, SensorConfig sensor)
        {
            _sensorList.Add(sensor);
        }

        /// <summary>
        /// Returns a new object with newId and copies most settings field by field. Name, FullPath,
        /// _dataFileName, OrdinalPosition, the settings-need-uploading flag, the logarithmic
        /// intervals, the sensors and the XML document are not copied and keep the constructor
        /// defaults. The clone therefore needs saveAsNewConfiguration before save will work.
        /// </summary>
        public DataLoggerConfig copy(String newId)
        {
            DataLoggerConfig clone = new DataLoggerConfig(newId);

            clone._model = this._model;
            clone.Description = this.Description;
            clone.DateCreated = this.DateCreated;

            clone.isSingleIntervalEnabled = this.isSingleIntervalEnabled;
            clone._intervalLength = this._intervalLength;

            clone.isStartTimeEnabled = this.isStartTimeEnabled;
            clone._startTime = this._startTime;

            clone.isStopTimeEnabled = this.isStopTimeEnabled;
            clone._stopTime = this._stopTime;

            clone._connType = this._connType;

            clone._connDirectPort = this._connDirectPort;
            clone._connDirectBaudRate = this._connDirectBaudRate;

            clone._connModemPort = this._connModemPort;
            clone._connModemBaudRate = this._connModemBaudRate;
            clone._connModemNumber = this._connModemNumber;

            clone._connNetworkIp = this._connNetworkIp;
            clone._connNetworkPort = this._connNetworkPort;
            clone._connNetworkGroupId = this._connNetworkGroupId;
            clone._connNetworkAddress = this._connNetworkAddress;

            clone.isNetworkAddressEnabled = this.isNetworkAddressEnabled;
            clone.isNetworkAddressEnabledSet = this.isNetworkAddressEnabledSet;

            clone._timeFormat = this._timeFormat;
            clone._dateFormat = this._dateFormat;

            clone._dataFileMode = this._dataFileMode;
            clone._userPosition = this._userPosition;

            clone._totalReadings = this._totalReadings;
            clone.isMemoryWrappingEnabled = this.isMemoryWrappingEnabled;

            clone.isWriteFileHeadersEnabled = this.isWriteFileHeadersEnabled;

            clone._exportLocation = this._exportLocation;
            clone.isExportDateOrdinal = this.isExportDateOrdinal;

            clone._exportFileFormat = this._exportFileFormat;
            clone._exportSeparatorChar = this._exportSeparatorChar;
            clone._exportMetaData = this._exportMetaData;

            clone._dataCollectionType = this._dataCollectionType;

            clone._lastCollectedDate = this._lastCollectedDate;
            clone._lastDataExportDate = this._lastDataExportDate;

            clone._outputDateFormat = this._outputDateFormat;
            clone._outputDateSeparator = this._outputDateSeparator;
            clone._outputTimeFormat = this._outputTimeFormat;

            clone._scheduleHours = this._scheduleHours;
            clone._scheduleMinutes = this._scheduleMinutes;
            clone._scheduleRepeat = this._scheduleRepeat;
            clone._scheduledRepeatInterval = this._scheduledRepeatInterval;
            clone._scheduleAdded = this._scheduleAdded;
            clone._scheduledExport = this._scheduledExport;

            return clone;
        }

        /// <summary>
        /// Returns null when ConfigUtils yields no document or the loaded model is INVALID.
        /// Exceptions from the constructor, such as an unparseable connType, propagate to the
        /// caller.
        /// </summary>
        public static DataLoggerConfig createFromConfiguration(string dataLoggerConfigFile)
        {
            DataLoggerConfig dlc = null;
            XMLConfiguration.Xmlconfig dataLoggerConfiguration = ConfigUtils.getConfiguration(dataLoggerConfigFile, DATA_LOGGER_CONFIG_FILE);
            if (dataLoggerConfiguration != null)
            {
                dlc = new DataLoggerConfig(dataLoggerConfiguration);
                if (dlc.Model.Equals(DataLoggerModel.DataLoggerModels.INVALID))
                {
                    return null;
                }
            }
            return dlc;
        }

        /// <summary>
        /// Re-reads the document from FullPath and runs LoadSensors on it. Sensors already in the
        /// list stay, and the new ones are appended before the channel trim.
        /// </summary>
        public void FillSensorList()
        {
            Xmlconfig loggerConfiguration = ConfigUtils.getConfiguration(this.FullPath, DATA_LOGGER_CONFIG_FILE);
            LoadSensors(loggerConfiguration);
        }

        /// <summary>
        /// Only CaltetixConfigurationException from save() turns into false. A sensor that is not
        /// in the list still leads to a save and a true result.
        /// </summary>
        public override bool delete(BaseConfigObject childObject)
        {
            // True when the object's runtime type is SensorConfig or one of its base types. An
            // instance of a subclass of SensorConfig takes the else branch.
            if (childObject.GetType().IsAssignableFrom(typeof (SensorConfig)))
            {
                try
                {
                    SensorConfig sensorConfig = (SensorConfig) childObject;
                    _sensorList.Remove(sensorConfig);
                    // save rebuilds the sensors node from _sensorList, so the removal reaches the
                    // file. Only CaltetixConfigurationException is caught around it.
                    save();
                }
                catch (CaltetixConfigurationException ex)
                {
                    Log.Error("Sensor delete failed: " + ex.Message);
                    return false;
                }
            }
            else
            {
                Log.Error("Sensor delete failed: wrong object type: " + childObject.GetType().Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// "LC" followed by ten digits for month, day, hour, minute and second. Two calls in the
        /// same second give the same id, and the year is not part of it.
        /// </summary>
        public static String generateNewId()
        {
            String id = "LC" + DateTime.Now.ToString("MMddHHmmss");

            return id;
        }

        public override string GetLabel()
        {
            // Indexes DataLoggerModel.types by the model's integer value, so that array's order
            // must follow the enum. The result is the type text, ": ", then Name.
            return DataLoggerModel.types[(int) this._model] + ": " + Name;
        }

        /// <summary>
        /// Channel limit per model. Models not listed here, INVALID included, get 0, and
        /// LoadSensors then drops every sensor.
        /// </summary>
        public static int GetMaxChannelCount(DataLoggerModel.DataLoggerModels dlm)
        {
            switch (dlm)
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                case DataLoggerModel.DataLoggerModels.LC2:
                case DataLoggerModel.DataLoggerModels.GK405:
                    {
                        return 1;
                    }
                case DataLoggerModel.DataLoggerModels.LC3:
                    {
                        return 2;
                    }
                case DataLoggerModel.DataLoggerModels.LC2x4:
                    {
                        return 4;
                    }
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    {
                        return 16;
                    }
            }
            return 0;
        }

        /// <summary>
        /// Largest reading total per model. Any other model falls back to RT_8000.
        /// </summary>
        public static TotalReadings.Type getMaxMemoryTotal(DataLoggerModel.DataLoggerModels dlm)
        {
            switch (dlm)
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                    {
                        return TotalReadings.Type.RT_8000;
                    }
                case DataLoggerModel.DataLoggerModels.LC2:
                    {
                        return TotalReadings.Type.RT_16000;
                    }
                case DataLoggerModel.DataLoggerModels.LC3:
                    {
                        return TotalReadings.Type.RT_21000;
                    }
                case DataLoggerModel.DataLoggerModels.LC2x4:
                    {
                        return TotalReadings.Type.RT_10666;
                    }
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    {
                        return TotalReadings.Type.RT_3555;
                    }
            }
            return TotalReadings.Type.RT_8000;
        }

        /// <summary>
        /// Models not listed here get 10.
        /// </summary>
        public static int getMinimumScanInterval(DataLoggerModel.DataLoggerModels dlm)
        {
            switch (dlm)
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                    {
                        return 3;
                    }
                case DataLoggerModel.DataLoggerModels.LC2:
                    {
                        return 3;
                    }
                case DataLoggerModel.DataLoggerModels.LC3:
                    {
                        return 5;
                    }
                case DataLoggerModel.DataLoggerModels.LC2x4:
                    {
                        return 10;
                    }
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    {
                        return 30;
                    }
            }
            return 10;
        }

        public String getDataPath()
        {
            return FullPath + "data" + Path.DirectorySeparatorChar;
        }

        public String getPath()
        {
            return FullPath;
        }

        /// <summary>
        /// Checks only the upper bound. An index at or past the end returns null, and a negative
        /// index passes the check and makes the list indexer throw.
        /// </summary>
        public SensorConfig getSensor(int sensorIndex)
        {
            if (_sensorList.Count > sensorIndex)
            {
                return _sensorList[sensorIndex];
            }
            return null;
        }

        /// <summary>
        /// Returns the same live list as SensorList, not a copy.
        /// </summary>
        public List<SensorConfig> getSensorList()
        {
            return _sensorList;
        }

        /// <summary>
        /// Needs a loaded or newly created document, or throws CaltetixConfigurationException. Runs
        /// in this order: Clean, write the properties, rebuild the sensors node from _sensorList,
        /// save each sensor, then write the file at GetPath() + GetFile().
        /// </summary>
        public override void save()
        {
            if (_dataLoggerConfiguration == null)
            {
                throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this Datalogger.");
            }

            _dataLoggerConfiguration.Clean();

            setProperties(_dataLoggerConfiguration);

            // Clears the stored sensor entries so the node always mirrors _sensorList. Sensors
            // removed from the list drop out of the file here.
            _dataLoggerConfiguration.Settings["sensors"].RemoveChildren();

            foreach (SensorConfig sensor in _sensorList)
            {
                // Null entries in the list are skipped and get no entry in the file.
                if (sensor == null)
                {
                    continue;
                }

                XMLConfiguration.ConfigSetting configSetting = _dataLoggerConfiguration.Settings["sensors/sensor##"];
                configSetting["id"].Value = sensor.Id;
                try
                {
                    // Commits after each sensor entry. When a commit fails the error is logged,
                    // and that sensor's own save is skipped while the loop goes on.
                    _dataLoggerConfiguration.Commit();
                }
                catch (Exception x)
                {
                    Log.Error("ERROR saving new child in datalogger configuration: ", x);
                    continue;
                }
                sensor.save();
            }

            try
            {
                // Only CaltetixConfigurationException is caught here. Any other exception from
                // Save reaches the caller.
                _dataLoggerConfiguration.Save(_dataLoggerConfiguration.GetPath() +
                                              _dataLoggerConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException ex)
            {
                Log.Error("Error saving existing Datalogger configuration: " + ex);
            }
        }

        /// <summary>
        /// When no document exists, creates one at the given path with a "configuration" root.
        /// Otherwise it clears that root's children. Then it stamps DateCreated with the current
        /// date, writes the properties and saves. Sensors are not written here; save and addSensor
        /// handle them.
        /// </summary>
        public void saveAsNewConfiguration(String dataLoggerConfigPath)
        {
            if (_dataLoggerConfiguration == null)
            {
                _dataLoggerConfiguration = ConfigUtils.createNewConfiguration(dataLoggerConfigPath,
                                                                              DATA_LOGGER_CONFIG_FILE, "configuration");
            }
            else
            {
                _dataLoggerConfiguration.Settings["configuration"].RemoveChildren();
            }

            DateCreated = getCurrentDate();
            setProperties(_dataLoggerConfiguration);

            // FullPath now comes from the document's own path, without the trailing-backslash step
            // that the constructors apply. Later sensor and data paths are built from it.
            FullPath = GetFullPath(_dataLoggerConfiguration);
            try
            {
                _dataLoggerConfiguration.Save(_dataLoggerConfiguration.GetPath() +
                                              _dataLoggerConfiguration.GetFile());
            }
            catch (Exception ex)
            {
                Log.Error("Error saving new Datalogger configuration: " + ex);
            }
        }

        /// <summary>
        /// Unlike the other enum reads, this parse is case-sensitive. It throws on an empty or
        /// unknown name, and on null.
        /// </summary>
        public void setConnType(String connType)
        {
            this._connType = (ConnectionType) Enum.Parse(typeof (ConnectionType), connType, false);
        }

        /// <summary>
        /// The only way to change these schedule fields besides a load. The values are stored
        /// without range checks and reach the file on the next save.
        /// </summary>
        public void SetSchedule(int hours, int minutes, Double repeatInterval, bool repeat, bool added)
        {
            _scheduleHours = hours;
            _scheduleMinutes = minutes;
            _scheduledRepeatInterval = repeatInterval;
            this._scheduleRepeat = repeat;
            this._scheduleAdded = added;
        }

        /// <summary>
        /// Both ToString and toString return just the Id.
        /// </summary>
        public override String ToString()
        {
            return Id;
        }

        public String toString()
        {
            return Id;
        }
    }
}
