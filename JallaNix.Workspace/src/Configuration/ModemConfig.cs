/*
 * Holds one modem's settings and its list of addressable strings, and moves them between memory
 * and an XML configuration file. Loading goes through createFromConfiguration, which reads the
 * file and passes it to the private constructor; that constructor fills the fields and loads each
 * listed string from its own file under the modem's path. The Xmlconfig kept in
 * _modemConfiguration is shared by every write: save, delete and the AddString overloads that
 * write to it need it to exist, so an instance built from an id must call saveAsNewConfiguration
 * before those. Strings are stored as separate files, and only their ids are recorded in the modem
 * file.
 */
using System;
using System.Collections.Generic;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Configuration;

namespace JallaNix.Workspace.Configuration
{
	public class ModemConfig : ProjectChildConfig
	{
		private static string MODEM_CONFIG_FILE = ".modem";
		/// <summary>
		/// Setting whose ipiString children each carry the id of one string file.
		/// </summary>
		private static string CFG_STRINGS = "ipiStrings";
		private static string CFG_COM_PORT = "comPort";
		private static string CFG_MODEM_SERIAL_NUMBER = "modemSerialNumber";
	
		private string _model = "8020-70";
		private string _modemSerialNumber;
		/// <summary>
		/// -1 on an instance built from an id; loading replaces it with the stored port.
		/// </summary>
		private int _comPort = -1;
		private Xmlconfig _modemConfiguration;
		private List<AddressableStringConfig> _stringList = new List<AddressableStringConfig>();

		public ModemConfig(string id) : base(id, ConfigurationType.MODEM)
		{
			
		}

		/// <summary>
		/// The chained constructor reads the id first, so the base is built with it before the
		/// remaining settings are copied in.
		/// </summary>
		private ModemConfig(Xmlconfig modemConfiguration) : this(modemConfiguration.Settings[CFG_ID].Value)
		{
			_modemConfiguration = modemConfiguration;
			FullPath = modemConfiguration.GetPath();
			Name = modemConfiguration.Settings[CFG_NAME].Value;
			Description = modemConfiguration.Settings[CFG_DESCRIPTION].Value;
			_model = modemConfiguration.Settings[CFG_MODEL].Value;
			DateCreated = modemConfiguration.Settings[CFG_CREATION_DATE].Value;
			_comPort = modemConfiguration.Settings[CFG_COM_PORT].ValueToInt(9600);
			OrdinalPosition = modemConfiguration.Settings[CFG_ORDINAL_POSITION].ValueToInt(0);
	
			List<JallaNix.XMLConfiguration.ConfigSetting> children = modemConfiguration.Settings[CFG_STRINGS].GetNamedChildren("ipiString");
			foreach (JallaNix.XMLConfiguration.ConfigSetting child in children)
			{
				string stringId = ConfigUtils.GetConfigString(child,"id");
				
				//load up each of them
				string stringPath = FullPath + stringId;
				// Each string loads from FullPath followed directly by its id; strings that fail
				// to load come back null and are skipped, so the list can be shorter than the
				// stored entries.
				AddressableStringConfig ipiString = AddressableStringConfig.createFromConfiguration(stringPath);
				if (ipiString != null)
				{
					_stringList.Add(ipiString);
				}
			}
			// no more than MaxStringCount strings
			if (_stringList.Count > MaxStringCount)
			{
				// Keeps the first six strings in file order and drops the rest.
				_stringList.RemoveRange(MaxStringCount,_stringList.Count - MaxStringCount);
			}
		}

	
		/// <summary>
		/// Writes the in-memory fields into the given configuration without saving it; any
		/// exception is logged, so settings after the failing one are left unwritten.
		/// </summary>
		private void SetProperties(JallaNix.XMLConfiguration.Xmlconfig modemConfiguration)
		{		
			try
			{
				modemConfiguration.Settings[CFG_ID].Value = Id;
				modemConfiguration.Settings[CFG_NAME].Value = Name;
				modemConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
				modemConfiguration.Settings[CFG_MODEL].Value = _model;
				modemConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;
				modemConfiguration.Settings[CFG_COM_PORT].IntValue = _comPort;
				modemConfiguration.Settings[CFG_MODEM_SERIAL_NUMBER].Value = _modemSerialNumber;
			}
			catch(Exception ex)
			{
				Log.Error("Error saving logger properties: ", ex);
			}
		}

		public int ComPort
		{
			set { _comPort = value; }
			get { return _comPort; }
		}

		/// <summary>
		/// Cap applied when loading; with eight stored entries, only six are kept.
		/// </summary>
		public static int MaxStringCount
		{
			get { return 6; }
		}

		public string Model
		{
			set { _model = value; }
			get { return _model; }
		}

		public string ModemSerialNumber
		{
			get { return _modemSerialNumber;}
		}

		public List<AddressableStringConfig> StringList
		{
			set { _stringList = value; }
			get { return _stringList;}
		}

		/// <summary>
		/// With resetList true, both the in-memory list and the ipiStrings entries are emptied
		/// first, so the new string becomes the only one; this needs _modemConfiguration to be set.
		/// </summary>
		public void AddString(AddressableStringConfig ipiString, bool resetList)
		{
			if(resetList)
			{
				_stringList.Clear();
				_modemConfiguration.Settings["ipiStrings"].RemoveChildren();
			}
			AddString(ipiString);
		}

		public void AddString(AddressableStringConfig ipiString)
		{
			// Rejects a null or empty id before anything is written, since the id names both the
			// string's file and its holder entry.
			if (ipiString.Id == null  ||  ipiString.Id.Length == 0) {
				throw new System.Exception("Invalid string ID: " + ipiString.Id);
			}
			//save new logger here - no longer create a string subfolder
			ipiString.saveAsNewConfiguration(FullPath + ipiString.Id);
			_stringList.Add(ipiString);

			//save holder XML for settings
			ConfigSetting newStringSetting = _modemConfiguration.Settings["ipiStrings/ipiString##"];
			// Records the id in a new ipiString entry; a failed Commit is only logged, leaving the
			// string file and the list entry in place.
			newStringSetting["id"].Value = ipiString.Id;
			try
			{
				_modemConfiguration.Commit();
			}
			catch (Exception ex) {
				Log.Error("ERROR saving new String in Modem configuration: ", ex);
			}
		}

		public void AddString(string id, AddressableStringConfig ipiString)
		{
			_stringList.Add(ipiString);
		}

		/// <summary>
		/// The copy gets no Name, strings or backing configuration, so save throws on it until
		/// saveAsNewConfiguration has run.
		/// </summary>
		public ModemConfig Copy(string newId)
		{
			ModemConfig newModemConfig = new ModemConfig(newId);
			newModemConfig._model = _model;
			newModemConfig.Description = Description;
			newModemConfig.DateCreated = DateCreated;
			newModemConfig._comPort = _comPort;
			newModemConfig._modemSerialNumber = _modemSerialNumber;
			return newModemConfig;
		}

		/// <summary>
		/// Returns null when no configuration is found or when the stored model is an empty string.
		/// </summary>
		public static ModemConfig createFromConfiguration(string modemConfigFile)
		{
			ModemConfig modemConfig = null;
			Xmlconfig modemConfigObj = ConfigUtils.getConfiguration(modemConfigFile, MODEM_CONFIG_FILE);
            if (modemConfigObj != null)
            {
			    modemConfig = new ModemConfig(modemConfigObj);
			    if ( modemConfig.Model == "")
			    {
				    return null;
			    }
            }
			return modemConfig;
		}

		public override bool delete(BaseConfigObject childObject)
		{
			// Removes the string from the list and rewrites the modem file; a
			// CaltetixConfigurationException from save, including the one for a missing
			// configuration, is turned into false.
			if (childObject.GetType().IsAssignableFrom(typeof(AddressableStringConfig)))
			{
				try {
					AddressableStringConfig ipiString = (AddressableStringConfig) childObject;
					_stringList.Remove(ipiString);
					save();
				}
				catch (CaltetixConfigurationException ex) {
					Log.Error("String delete failed: " + ex.Message);
					return false;
				}
			}
			else {
				Log.Error("String delete failed: wrong object type: " + childObject.GetType().Name);
				return false;
			}
			return true;
		}

		public static string generateNewId()
		{
			// Ten digits of month, day, hour, minute and second follow the prefix, so two ids made
			// within the same second are equal.
			return "MD" + System.DateTime.Now.ToString("MMddHHmmss");
		}

		public override string GetLabel()
		{
			return _model + ": " + Name;
		}

		public AddressableStringConfig GetIpiString(int sensorIndex)
		{
			// An index equal to or past Count gives null; with three strings, index 3 returns
			// null.
			if(_stringList.Count > sensorIndex)
			{
				return _stringList[sensorIndex];
			}
			return null;
		}

		public override void save()
		{
			if (_modemConfiguration == null)
			{
				throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this Modem.");
			}
			_modemConfiguration.Clean();
			SetProperties(_modemConfiguration);

			//strings are treated like files, not nodes
			_modemConfiguration.Settings["ipiStrings"].RemoveChildren();
			// The ipiStrings entries are rebuilt from the list on each save, so the file's ids
			// follow _stringList order; null entries are skipped.
			foreach(AddressableStringConfig ipiString in _stringList)
			{
				if (ipiString != null)
				{
					ConfigSetting newStringSetting = _modemConfiguration.Settings["ipiStrings/ipiString##"];
					newStringSetting["id"].Value = ipiString.Id;
					try
					{
						// Each entry is committed before its string file is saved; if the commit
						// fails, that string's own save is skipped.
						_modemConfiguration.Commit();
					}
					catch (Exception ex)
					{
						Log.Error("ERROR saving new child in modem configuration: ", ex);
						continue;
					}
					ipiString.save();
				}
			}
			try
			{
				// Only CaltetixConfigurationException is caught here; other failures reach the
				// caller.
				_modemConfiguration.Save(_modemConfiguration.GetPath() + _modemConfiguration.GetFile());
			}catch(CaltetixConfigurationException ex)
			{
				Log.Error("Error saving existing Modem configuration: " + ex);
			}
		}
	
		public void saveAsNewConfiguration(string modemConfigPath)
		{
			if (_modemConfiguration == null)
			{
				// A modem without a backing configuration gets a new file at the given path; an
				// existing one has its configuration children cleared and rewritten.
				_modemConfiguration = ConfigUtils.createNewConfiguration(modemConfigPath, MODEM_CONFIG_FILE, "configuration");
			}
			else
			{
				_modemConfiguration.Settings["configuration"].RemoveChildren();
			}
			// The creation date is reset to now even when an existing configuration is rewritten.
			DateCreated = getCurrentDate();
			SetProperties(_modemConfiguration);
			// FullPath follows the configuration's location, so strings added later are stored
			// under it.
			FullPath = _modemConfiguration.GetPath();
			try
			{
			_modemConfiguration.Save(_modemConfiguration.GetPath() + _modemConfiguration.GetFile());
			}catch(Exception ex)
			{
				Log.Error("Error saving new Modem configuration: " + ex);
			}
		}

		public override string ToString()
		{
			return Id;
		}
	}
}
