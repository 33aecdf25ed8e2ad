/*
 * Loads, edits and saves one addressable string: its name, description, creation date, ordinal
 * position, data file name and mode, a list of thermistor numbers and the sensors attached to it.
 * The private constructor fills everything from an Xmlconfig. That includes loading each sensor
 * from its own folder under FullPath and cutting the sensor list to CHANNEL_COUNT. SetProperties
 * writes the scalar values back. save() rebuilds the "sensors" entries in list order and saves
 * each sensor. The Xmlconfig held in _addrStringConfiguration is shared by every write path, so a
 * string made with the public constructor needs saveAsNewConfiguration before AddSensor, save or
 * delete can work.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NLog;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Conversions;

namespace JallaNix.Workspace.Configuration
{
    public class AddressableStringConfig : ProjectChildConfig
    {
        /// <summary>
        /// Upper limit on sensors per string, applied when loading and reported by MaxChannelCount.
        /// </summary>
        private const int CHANNEL_COUNT = 256;
        private const String CFG_DATA_FILE_MODE = "dataFileMode";
        private const String CFG_DATA_FILE_NAME = "dataFileName";
        private const String CFG_THERM_STRING = "thermString";

        // FIELDS
        private DataFileMode.Type _dataFileMode;
        /// <summary>
        /// Stays null until a non-empty thermString setting is parsed or AddThermistor is called,
        /// so readers of ThermList must handle null.
        /// </summary>
        private List<UInt16> _thermList = null;
        private List<SensorConfig> _sensorList = new List<SensorConfig>();
        private string _dataFileName;
        /// <summary>
        /// Set by the loading constructor or by saveAsNewConfiguration; null for a string built
        /// with the public constructor until then.
        /// </summary>
        private Xmlconfig _addrStringConfiguration = null;

        /// <summary>
        /// Constructor used to create a new unnamed string
        /// </summary>
        /// <param name="id"></param>
        public AddressableStringConfig(String id)
            : base(id, ConfigurationType.ADDR_STRING)
        { }

        /// <summary>
        /// loads string from configuration
        /// </summary>
        /// <param name="addrStringConfiguration"></param>
        private AddressableStringConfig(Xmlconfig addrStringConfiguration)
            : this(addrStringConfiguration.Settings[CFG_ID].Value)
        {
            _addrStringConfiguration = addrStringConfiguration;

            // FullPath must be set before the sensor loop, because each sensor folder is found as
            // FullPath followed by the sensor id.
            FullPath = addrStringConfiguration.GetPath();

            Name = addrStringConfiguration.Settings[CFG_NAME].Value;
            Description = addrStringConfiguration.Settings[CFG_DESCRIPTION].Value;
            DateCreated = addrStringConfiguration.Settings[CFG_CREATION_DATE].Value;
            OrdinalPosition = addrStringConfiguration.Settings[CFG_ORDINAL_POSITION].ValueToInt(0);

            // Load all the sensors
            List<ConfigSetting> childList = addrStringConfiguration.Settings[CFG_SENSOR].GetNamedChildren("sensor");
            // A sensor whose folder yields no configuration comes back null and is dropped, so the
            // list holds only sensors that loaded.
            foreach (ConfigSetting child in childList)
            {
                String sensorId = ConfigUtils.GetConfigString(child, "id");
                SensorConfig sensor = SensorConfig.createFromConfiguration(FullPath + sensorId);
                if (sensor != null)
                    _sensorList.Add(sensor);
            }

            // ParseThermList runs only after the sensors are loaded.
            ParseThermList(addrStringConfiguration.Settings[CFG_THERM_STRING].Value);

            _dataFileName = addrStringConfiguration.Settings[CFG_DATA_FILE_NAME].Value;

            // Enum.Parse throws on a missing (null) or unknown value, and the catch turns either
            // case into APPEND.
            try
            {
                String dataFileModeStr = addrStringConfiguration.Settings[CFG_DATA_FILE_MODE].Value;
                // The third argument makes the match case-insensitive, so "append" and "APPEND"
                // both parse.
                _dataFileMode = (DataFileMode.Type)Enum.
                    Parse(typeof(DataFileMode.Type), dataFileModeStr, true);
            }
            catch (Exception) {// set default file mode
                _dataFileMode = DataFileMode.Type.APPEND; }

            // truncate sensors if over limit
            // Keeps the first CHANNEL_COUNT sensors in file order, e.g. 300 loaded sensors are cut
            // to 256.
            if (_sensorList.Count > CHANNEL_COUNT)
                _sensorList.RemoveRange(CHANNEL_COUNT, _sensorList.Count - CHANNEL_COUNT);
        }

        /// <summary>
        /// Fills _thermList from a comma-separated setting, dropping entries that are not valid
        /// UInt16 values. For example "12,x,40,70000" gives [12, 40], because "x" fails to parse
        /// and 70000 overflows UInt16. UInt16.Parse accepts spaces around a number, so "12, 40"
        /// also gives [12, 40].
        /// </summary>
        private void ParseThermList(String therms)
        {
            // An empty or missing setting leaves _thermList as it was, null on a fresh load.
            if (String.IsNullOrEmpty(therms))
                return;
            // check for commas formatting and split on comma delimiter
            string[] thermArray = therms.Split(',');
            // Sanity check
            if (thermArray == null || thermArray.Length == 0)
                return;

            // Transform the array into a list and convert all thermistors to uint
            _thermList = new List<UInt16>();
            foreach (String s in thermArray)
            {
                try
                {
                    _thermList.Add(UInt16.Parse(s));
                }
                catch (Exception)
                {
                    // Skip over the channel if conversion failed
                }
            }
        }

        /// <summary>
        /// Write a string configuration
        /// </summary>
        /// <param name="addrStringConfiguration"></param>
        private void SetProperties(Xmlconfig addrStringConfiguration)
        {
            // Any exception is logged and the settings after the failing line are not written.
            try
            {
                addrStringConfiguration.Settings[CFG_ID].Value = Id;
                addrStringConfiguration.Settings[CFG_NAME].Value = Name;
                addrStringConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
                addrStringConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;
                // Manage list of thermistors
                if (_thermList != null && _thermList.Count > 0)
                {
                    // Each number is written with a comma in front and the first character is then
                    // cut off. For example [3, 7] builds ",3,7" and stores "3,7".
                    StringBuilder sbFields = new StringBuilder();
                    // Write comma delimited list
                    foreach (ushort us in _thermList)
                    {   // Concatenate comma separated string
                        sbFields.Append(',').Append(us);
                    }
                    // Set list to cfgFile
                    addrStringConfiguration.Settings[CFG_THERM_STRING].Value = sbFields.ToString().Substring(1);
                }
                // The enum name is written so the loading constructor can parse it back.
                addrStringConfiguration.Settings[CFG_DATA_FILE_MODE].Value = _dataFileMode.ToString();
                addrStringConfiguration.Settings[CFG_DATA_FILE_NAME].Value = _dataFileName;
                addrStringConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue = OrdinalPosition;
            }
            catch (Exception e) { Log.Error("Error saving string properties: ", e); }
        }

        /// <summary>
        /// Appends a "data" folder and a separator to FullPath. A FullPath of "C:\proj\str1\" gives
        /// "C:\proj\str1\data\".
        /// </summary>
        public string DataPath
        {
            get
            {
                return this.FullPath + "data" + System.IO.Path.DirectorySeparatorChar;
            }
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

        public int MaxChannelCount
        {
            get { return CHANNEL_COUNT; }
        }

        /// <summary>
        /// The setter replaces the whole list, and the next save() writes the replacement's ids.
        /// </summary>
        public List<SensorConfig> SensorList
        {
            get { return _sensorList; }
            set { _sensorList = value; }
        }

        public List<UInt16> ThermList
        {
            get { return _thermList; }
        }

        /// <summary>
        /// Save sensor to cfgFile and add it to sensor list
        /// </summary>
        /// <param name="sensor"></param>
        /// <param name="resetList"></param>
        public void AddSensor(SensorConfig sensor, bool resetList)
        {   // clear the sensor list
            // Clears both the in-memory list and the saved "sensors" entries. This requires
            // _addrStringConfiguration to exist.
            if (resetList)
            {
                _sensorList.Clear();
                // clear the configuration sensors
                _addrStringConfiguration.Settings["sensors"].RemoveChildren();
            }

            // The new sensor is then saved and listed, so with resetList true it becomes the only
            // sensor.
            AddSensor(sensor);
        }

        /// <summary>
        /// Saves the sensor into its own folder, FullPath plus its id, adds it to the list and
        /// appends its id to the string's configuration. An empty or null id throws before anything
        /// is written.
        /// </summary>
        public void AddSensor(SensorConfig sensor)
        {
            if (sensor.Id == null || sensor.Id.Length == 0)
                throw new Exception("Invalid sensor ID: " + sensor.Id);

            // save the sensor: configuration to folder identified by sensor ID
            sensor.saveAsNewConfiguration(this.FullPath + sensor.Id);

            // The sensor stays in the list even if the Commit below fails; that failure is only
            // logged.
            _sensorList.Add(sensor);

            // update the configuration file for this addr string
            ConfigSetting sensorChild = _addrStringConfiguration.Settings["sensors/sensor##"];
            // Genereate a new sensor entry - generates a new config setting under sensors
            sensorChild["id"].Value = sensor.Id;

            // update the string configuration with a new sensor
            try
            {
                _addrStringConfiguration.Commit();
            }
            catch (Exception ex)
            {
                Log.Error("ERROR saving new Probe in Datalogger configuration: ", ex);
            }
        }

        /// <summary>
        /// Only adds to the in-memory list. Nothing reaches the configuration file until save() is
        /// called.
        /// </summary>
        public void AddSensor(String id, SensorConfig sensor)
        {
            _sensorList.Add(sensor);
        }

        /// <summary>
        /// Creates the list on first use. With resetList true it clears the list first, so the list
        /// becomes just [sensor]. The change is written only by the next save or
        /// saveAsNewConfiguration.
        /// </summary>
        public void AddThermistor(UInt16 sensor, bool resetList)
        {   // clear the thermistor list
            if (_thermList == null)
                _thermList = new System.Collections.Generic.List<UInt16>();

            if (resetList)
                _thermList.Clear();
            _thermList.Add(sensor);
        }

        /// <summary>
        /// Copies only the description, creation date and data file mode. The copy has no name,
        /// sensors, thermistors, data file name or Xmlconfig, so it must go through
        /// saveAsNewConfiguration before AddSensor or save.
        /// </summary>
        public AddressableStringConfig Copy(String newId)
        {
            AddressableStringConfig newString = new AddressableStringConfig(newId);
            newString.Description = Description;
            newString.DateCreated = DateCreated;
            newString._dataFileMode = _dataFileMode;
            return newString;
        }

        /// <summary>
        /// Static method reads an addressable string configuration and
        /// returns a string config object.
        /// </summary>
        /// <param name="ipiStringConfigFile"></param>
        /// <returns></returns>
        public static AddressableStringConfig createFromConfiguration(String ipiStringConfigFile)
        {
            // Returns null when no configuration file is found, or when the loaded id is empty.
            AddressableStringConfig ipiString = null;
            Xmlconfig ipiStringXmlConfig = ConfigUtils.getConfiguration(ipiStringConfigFile, ADDR_STRING_CONFIG_FILE);
            if (ipiStringXmlConfig != null)
            {
                ipiString = new AddressableStringConfig(ipiStringXmlConfig);
                if (ipiString.Id == "")
                    return null;
            }
            return ipiString;
        }

        /// <summary>
        /// Deletes the given sensor from the string.
        /// </summary>
        /// <param name="childObject"></param>
        /// 
        public override bool delete(BaseConfigObject childObject)
        {
            // Only a SensorConfig is accepted.
            if (childObject is SensorConfig)
            {
                // The sensor is removed from the list and the string is saved, so its id
                // disappears from the "sensors" entries.
                SensorConfig sensorConfig = (SensorConfig)childObject;

                try
                {   // Update the list and 
                    _sensorList.Remove(sensorConfig);
                    // save() throws CaltetixConfigurationException when the string has no
                    // configuration. That case returns false, but the sensor has already been
                    // removed from the list.
                    save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Log.Error("Sensor delete failed: " + e.Message);
                    return false;
                }
            }
            else
            {
                Log.Error("Sensor delete did not take place: wrong object type: " + childObject.GetType().Name);
                return false;
            }
            return true;
        }

        public static string generateNewId()
        {
            // The id is "ADDR" plus month, day, hour, minute and second, with no year, so it
            // changes only once per second.
            return "ADDR" + DateTime.Now.ToString("MMddHHmmss");
        }

        public override String GetLabel()
        {
            return "STR: " + Name;
        }

        public SensorConfig GetSensorByName(String name)
        {   // validate id 
            // A null or empty name returns null, and otherwise the first sensor with that exact
            // name is returned.
            if (name == null || name == "") return null;

            foreach (SensorConfig sensor in _sensorList)
                if (sensor.Name == name)
                    return sensor;
            return null;
        }

        public SensorConfig GetSensorById(String id)
        {   // validate id 
            // A null or empty id returns null, and otherwise the first sensor with that exact id
            // is returned.
            if (id == null || id == "") return null;

            foreach (SensorConfig sensor in _sensorList)
                if (sensor.Id == id)
                    return sensor;
            return null;
        }

        /// <summary>
        /// Save string to cfgFile
        /// </summary>
        public override void save()
        {
            if (_addrStringConfiguration == null)
                throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this String.");

            // Clean runs before the properties are written back.
            _addrStringConfiguration.Clean();
            SetProperties(_addrStringConfiguration);

            // Sensor entries are rebuilt from _sensorList in list order. A null entry in the list
            // is skipped.
            _addrStringConfiguration.Settings["sensors"].RemoveChildren();
            foreach (SensorConfig sensor in _sensorList)
            {
                if (sensor != null)
                {
                    // Create a new node
                    ConfigSetting newChild = _addrStringConfiguration.Settings["sensors/sensor##"];
                    newChild["id"].Value = sensor.Id;
                    try
                    {
                        _addrStringConfiguration.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ERROR saving new child in String configuration: ", ex);
                        // When Commit fails, that sensor's own save() is skipped and the loop
                        // moves to the next sensor.
                        continue;
                    }
                    sensor.save();
                }
            }
            try
            {
                // The file is written to the same path and name it was loaded from or created
                // with.
                _addrStringConfiguration.Save(_addrStringConfiguration.GetPath() + _addrStringConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                Log.Error("Error saving existing IpiString configuration: " + e);
            }
        }

        public void saveAsNewConfiguration(String ipiStringConfigPath)
        {
            // Either creates a new file under ipiStringConfigPath or empties the "configuration"
            // section of the existing one. Sensor entries are not written here.
            if (_addrStringConfiguration == null)
                _addrStringConfiguration = ConfigUtils.createNewConfiguration(ipiStringConfigPath, ADDR_STRING_CONFIG_FILE, "configuration");
            else
                _addrStringConfiguration.Settings["configuration"].RemoveChildren();

            // The creation date is stamped with the current time every time this runs, so it
            // reflects the last "save as new".
            DateCreated = getCurrentDate();
            SetProperties(_addrStringConfiguration);

            // FullPath follows the configuration's folder, so later AddSensor calls place sensor
            // folders under it.
            FullPath = _addrStringConfiguration.GetPath();

            try
            {
                _addrStringConfiguration.Save(_addrStringConfiguration.GetPath() + _addrStringConfiguration.GetFile());
            }
            catch (Exception e) { Log.Error("Error saving new IpiString configuration: " + e); }

        }

        /// <summary>
        /// Returns the id, not the name; GetLabel gives the displayed form.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }
    }
}
