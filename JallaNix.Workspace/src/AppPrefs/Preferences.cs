/*
 * Loads named preference entries from the "preferences" section of an Xmlconfig and keeps them
 * until Save writes them back. Six names go into typed fields behind properties. Any other name
 * goes into a string dictionary, which GetPreference, GetIntPreference and the public
 * SetPreference read and change. Save clears the section and then writes one entry per value,
 * typed fields first, committing after each entry. ShowTemperatureGage is held only in memory and
 * is never loaded or saved.
 */
using System;
using System.Collections.Generic;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Models;
using NLog;

namespace JallaNix.Workspace.AppPrefs
{
    public class Preferences
    {
        private static NLog.Logger Log = LogManager.GetLogger("*");

        private static string CFG_PREFERENCES = "preferences";
        private static string CFG_PREF = "preference";
        private static string CFG_NAME = "name";
        private static string CFG_VALUE = "value";

        private bool _showTemperatureGage = false;
        private bool _autoIncEnabled = false;

        private String _lastComPort = "COM5";
        private String _lastHoleId = "";
        private String _lastProbeId = "";
        private String _lastProject = "";
        private String _lastSensorId = "";

        private Dictionary<String, String> _genericPrefs = new Dictionary<String, String>();
        private Xmlconfig _myXmlConfig;

        public Preferences(Xmlconfig configuration)
        {
            String name = "";
            _myXmlConfig = configuration;

            // Each child is expected to carry a name attribute and a value attribute, and the name
            // chooses where the value is stored.
            IList<ConfigSetting> children = configuration.Settings[CFG_PREFERENCES].GetNamedChildren(CFG_PREF);
            foreach (ConfigSetting setting in children)
            {
                try
                {
                    name = setting.GetAttributeValue(CFG_NAME);
                }
                catch (ApplicationException e)
                {
                    // A failed name lookup is rethrown as a new ApplicationException that carries
                    // only the original message.
                    throw new ApplicationException(e.Message);
                }

                // If a known name appears twice, the later entry overwrites the field.
                switch (name)
                {

                    case "lastComPort":
                        // The port is stored upper-cased, so "com3" becomes "COM3".
                        _lastComPort = setting.GetAttributeValue(CFG_VALUE).ToUpper();
                        break;
                    case "autoIncEnabled":
                        // The comparison ignores case, so "True" and "TRUE" give true, and any
                        // other text, such as "1" or "yes", gives false.
                        _autoIncEnabled = setting.GetAttributeValue(CFG_VALUE).ToLower() == Boolean.TrueString.ToLower();
                        break;
                    case "lastHoleId":
                        _lastHoleId = setting.GetAttributeValue(CFG_VALUE);
                        break;
                    case "lastProject":
                        _lastProject = setting.GetAttributeValue(CFG_VALUE);
                        break;
                    case "lastProbeId":
                        _lastProbeId = setting.GetAttributeValue(CFG_VALUE);
                        break;
                    case "lastSensorId":
                        _lastSensorId = setting.GetAttributeValue(CFG_VALUE);
                        break;
                    // Entries named "invalid" are dropped, so the next Save does not write them
                    // back.
                    case "invalid":
                        // Skip it, not valid
                        break;
                    default:
                        // Dictionary.Add throws ArgumentException when the same generic name
                        // appears twice, and that aborts the constructor.
                        _genericPrefs.Add(name, setting.GetAttributeValue(CFG_VALUE));
                        break;
                }
            }
        }

        public bool AutoIncEnabled
        {
            get { return _autoIncEnabled; }
            set { _autoIncEnabled = value; }
        }

        public string LastComPort
        {
            get { return _lastComPort; }
            set { _lastComPort = value; }
        }

        public string LastHoleId
        {
            get { return _lastHoleId; }
            set { _lastHoleId = value; }
        }

        public string LastProbeId
        {
            get { return _lastProbeId; }
            set { _lastProbeId = value; }
        }

        public string LastProject
        {
            get { return _lastProject; }
            set { _lastProject = value; }
        }

        public string LastSensorId
        {
            get { return _lastSensorId; }
            set { _lastSensorId = value; }
        }

        public bool ShowTemperatureGage
        {
            get { return _showTemperatureGage; }
            set { _showTemperatureGage = value; }
        }

        /// <summary>
        /// Surrounding spaces are trimmed before parsing. A missing or non-numeric value gives
        /// defaultValue, but a value too large for an int throws OverflowException.
        /// </summary>
        public int GetIntPreference(String name, int defaultValue)
        {
            if (_genericPrefs.ContainsKey(name))
            {
                String value = _genericPrefs[name].Trim();
                try
                {
                    int prefValue = Int32.Parse(value);
                    return prefValue;
                }
                catch (FormatException)
                {
                    // We're just going to be tolerant of this exception
                }
            }
            return defaultValue;
        }

        public String GetPreference(String name, String defaultValue)
        {
            if (_genericPrefs.ContainsKey(name))
            {
                // Only the returned copy is trimmed, and the stored value is left as it is. A
                // stored empty string comes back as "", not as the default.
                return _genericPrefs[name].Trim();
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes back to the configuration that was passed to the constructor.
        /// </summary>
        public void Save()
        {
            if (_myXmlConfig != null)
            {
                Save(_myXmlConfig);
            }
        }

        public void Save(Xmlconfig configuration)
        {

            // The section is emptied first so that the entries written below replace the old ones
            // rather than being added next to them.
            configuration.Settings[CFG_PREFERENCES].RemoveChildren();
            SetPreference(configuration, "lastComPort", _lastComPort);
            SetPreference(configuration, "autoIncEnabled", _autoIncEnabled.ToString());
            SetPreference(configuration, "lastHoleId", _lastHoleId);
            SetPreference(configuration, "lastProject", _lastProject);
            SetPreference(configuration, "lastProbeId", _lastProbeId);
            SetPreference(configuration, "lastSensorId", _lastSensorId);
            // Generic entries follow the six typed ones, in dictionary enumeration order.
            foreach (KeyValuePair<String, String> entry in _genericPrefs)
            {
                SetPreference(configuration, entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Only the in-memory dictionary changes here, so nothing is persisted until Save is
        /// called.
        /// </summary>
        public void SetPreference(String name, String value)
        {
            if (_genericPrefs.ContainsKey(name))
            {
                _genericPrefs[name] = value;
            }
            else
            {
                _genericPrefs.Add(name, value);
            }
        }

        private void SetPreference(Xmlconfig configuration, String name, String value)
        {
            // The path is built from the section and entry names plus a "##" suffix, and the name
            // and value attributes are set on the setting it returns.
            ConfigSetting groupSetting = configuration.Settings[CFG_PREFERENCES + "/" + CFG_PREF + "##"];

            groupSetting.SetAttributeValue(CFG_NAME, name);
            groupSetting.SetAttributeValue(CFG_VALUE, value);

            try
            {
                // Each entry is committed on its own. A failed commit is logged and the remaining
                // entries are still written.
                configuration.Commit();
            }
            catch (Exception ex)
            {
                Log.Error<Exception>("ERROR saving new child (" + name + ") in preference configuration: ", ex);
            }
        }
    }
}
