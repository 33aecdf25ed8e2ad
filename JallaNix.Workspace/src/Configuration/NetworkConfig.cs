/*
 * Holds one network group, which is stored as a ".net" file in its own directory and lists the ids
 * of its data loggers. createFromConfiguration loads the file through the private constructor.
 * Each logger is then loaded from the subdirectory given by FullPath plus its id. Loggers are kept
 * both in a dictionary by id, used for lookups and duplicate checks, and in an ordered list, used
 * for display and saving, so adds and removes must update both. save rewrites the properties and
 * the logger ids in list order and renumbers the ordinals. saveAsNewConfiguration creates the file
 * for a group that has none.
 */
using System;
using System.Collections.Generic;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Models;
using JallaNix;
using NLog;
using System.IO;

namespace JallaNix.Workspace.Configuration
{
    public class NetworkConfig : ProjectChildConfig
    {
        /// <summary>
        /// The file name is joined to the group's directory by ConfigUtils.getConfiguration.
        /// </summary>
        private static string NETWORK_CONFIG_FILE = ".net";

        private int ordinalPosition;
        private String description;
        private String dateCreated;

        private Xmlconfig networkConfiguration;

        /// <summary>
        /// The dictionary is keyed by logger id and must hold the same loggers as _orderedList. The
        /// 30 is only an initial capacity.
        /// </summary>
        private Dictionary<String, DataLoggerConfig> _loggerList = new Dictionary<string, DataLoggerConfig>();
        private List<DataLoggerConfig> _orderedList = new List<DataLoggerConfig>(30);

        public NetworkConfig(String id) : base(id, ConfigurationType.NETWORK) { }

        /// <summary>
        /// The id is read first so the base constructor can receive it before the other properties
        /// are loaded.
        /// </summary>
        private NetworkConfig(Xmlconfig networkConfiguration)
            : this(networkConfiguration.Settings[CFG_ID].Value)
        {
            this.networkConfiguration = networkConfiguration;
            // FullPath must be set before the loop, because each logger's directory is built from
            // it.
            setFullPath(networkConfiguration);

            this.Name = networkConfiguration.Settings[BaseConfigObject.CFG_NAME].Value;
            this.description = networkConfiguration.Settings[BaseConfigObject.CFG_DESCRIPTION].Value;
            this.dateCreated = networkConfiguration.Settings[BaseConfigObject.CFG_CREATION_DATE].Value;
            this.ordinalPosition = networkConfiguration.Settings[BaseConfigObject.CFG_ORDINAL_POSITION].IntValue;

            IList<ConfigSetting> children = networkConfiguration.Settings["dataLoggers"].GetNamedChildren("dataLogger");

            foreach( ConfigSetting dataLoggerChild in children ) {
                IList<ConfigSetting> idConfig = dataLoggerChild.GetNamedChildren("id");
                if (idConfig.Count > 1)
                {
                    throw new System.ApplicationException("Project configuration error: cannot have more than one id field per datalogger");
                }
                // A dataLogger entry with no id child fails here at idConfig[0].
                String id = idConfig[0].Value;
                String loggerPath = this.FullPath + id;
                // The logger directory is FullPath with the id appended directly.
                DataLoggerConfig loggerConfig = DataLoggerConfig.createFromConfiguration(loggerPath);

                // Loggers that fail to load come back as null and are skipped without a log entry.
                if (loggerConfig != null)
                {
                    // A duplicate logger id makes Dictionary.Add throw ArgumentException, which
                    // aborts loading the whole group.
                    _loggerList.Add(loggerConfig.Id, loggerConfig);

                    try
                    {
                        _orderedList.Add(loggerConfig);
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        Log.Error("Error initializing project: " + this.Name + " - invalid logger ordinal position." + e.Message);
                        _orderedList.Add(loggerConfig);
                    }
                }
            }
            // The list is put in the order defined by DataLoggerConfig's own comparison.
            _orderedList.Sort();
        }

        /// <summary>
        /// The argument is a directory, and the result is null when its ".net" file cannot be
        /// loaded.
        /// </summary>
        public static NetworkConfig createFromConfiguration(string networkConfigFile)
        {
            NetworkConfig networkConfig = null;

            Xmlconfig gconfig = ConfigUtils.getConfiguration(networkConfigFile, NETWORK_CONFIG_FILE);
            if (gconfig != null)
            {
                networkConfig = new NetworkConfig(gconfig);
            }
            return networkConfig;
        }

        public void setName(String name)
        {
            this.Name = name;
        }

        public static String generateNewId()
        {
            // The id is "NET" followed by the time as yyyyMMdd_HHmmss, so two calls within the
            // same second return the same id.
            return "NET" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }

        public override String GetLabel()
        {
            return "NET: " + this.Name;
        }

        public String getDescription()
        {
            return this.description;
        }

        public void setDescription(String description)
        {
            this.description = description;
        }

        public override void save()
        {
            // Only an instance that was loaded or already passed through saveAsNewConfiguration
            // has a file to save to.
            if (this.networkConfiguration == null)
                throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this network group.");


            networkConfiguration.Clean();
            setProperties(networkConfiguration);

            // Logger entries are written anew in list order; on load they are read from
            // "dataLoggers".
            networkConfiguration.Settings["dataLoggers"].RemoveChildren();
            int position = 0;
            foreach (DataLoggerConfig logger in _orderedList)
            {
                // Ordinals are renumbered 0, 1, 2 and so on from list position, so the list order
                // is what persists. For example, a list [B, A] saves B as 0 and A as 1.
                logger.SetOrdinal(position++);
                networkConfiguration.Settings["dataLoggers/dataLogger##"]["id"].Value = logger.Id;
            }

            try
            {
                // Write failures are logged and not thrown, so the caller cannot tell that the
                // save failed.
                networkConfiguration.Save(this.networkConfiguration.GetPath() + this.networkConfiguration.GetFile());
            }
            catch (Exception e)
            {
                Log.Error("Error saving existing network group configuration: " + e.Message);
            }
        }

        /// <summary>
        /// Creates the network file if none exists, otherwise clears it.
        /// </summary>
        public void saveAsNewConfiguration(string networkConfigPath)
        {
            if (networkConfiguration == null)
            {
                this.networkConfiguration = ConfigUtils.createNewConfiguration(networkConfigPath, NETWORK_CONFIG_FILE, "configuration");
            }
            else
            {
                networkConfiguration.Settings["configuration"].RemoveChildren();
            }

            // The creation date is replaced. Logger ids are not written here, because only save
            // writes the dataLoggers list.
            dateCreated = getCurrentDate();
            setProperties(networkConfiguration);
            setFullPath(networkConfiguration);

            try
            {
                networkConfiguration.Save(this.networkConfiguration.GetPath() + this.networkConfiguration.GetFile());
            }
            catch (System.Xml.XmlException e)
            {
                // Only XmlException is caught here, and any other exception from the save reaches
                // the caller.
                Log.Debug("Error saving new network configuration: " + e.Message);
            }
        }

        /// <summary>
        /// A failure on any property is logged at debug level, and the properties after it are left
        /// unset, without stopping the caller.
        /// </summary>
        private void setProperties(Xmlconfig networkConfiguration)
        {
            try
            {
                networkConfiguration.Settings[CFG_ID].Value = this._id;
                networkConfiguration.Settings[CFG_NAME].Value = this.Name;
                networkConfiguration.Settings[CFG_DESCRIPTION].Value = this.description;
                networkConfiguration.Settings[CFG_CREATION_DATE].Value = this.dateCreated;
                networkConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue = ordinalPosition;
            }
            catch (Exception e)
            {
                Log.Debug("Error saving network properties: " + e);
            }
        }

        /*
         * Sets this instances full path based on the last received configuration
         */
        private void setFullPath(Xmlconfig networkConfiguration)
        {
            FullPath = networkConfiguration.GetPath();
        }

        /// <summary>
        /// Only the description and creation date are copied. The copy has no name, ordinal,
        /// loggers or file until it is set up and saved as new.
        /// </summary>
        public NetworkConfig copy(String newId)
        {
            NetworkConfig newNetwork = new NetworkConfig(newId);
            newNetwork.description = this.description;
            newNetwork.dateCreated = this.dateCreated;
            return newNetwork;
        }

        public String getPath()
        {
            return this.FullPath;
        }

        public String getDataPath()
        {
            // Appends "data" and the platform separator to FullPath.
            return FullPath + "data" + Path.DirectorySeparatorChar;
        }

        public int getOrdinalPosition()
        {
            return this.ordinalPosition;
        }

        public void setOrdinalPosition(int ordinalPosition)
        {
            this.ordinalPosition = ordinalPosition;
        }

        /// <summary>
        /// The live list is returned, so a caller that changes it alters the save order without
        /// updating the id dictionary.
        /// </summary>
        public List<DataLoggerConfig> getDataLoggers()
        {
            return this._orderedList;
        }

        /// <summary>
        /// No validation and no file creation happen here, and a duplicate id makes Dictionary.Add
        /// throw.
        /// </summary>
        protected void addDataLogger(String id, DataLoggerConfig dataLogger)
        {
            _loggerList.Add(id, dataLogger);
            _orderedList.Add(dataLogger);
        }

        public void addDataLogger(DataLoggerConfig dataLogger)
        {
            if (dataLogger.Id == null || dataLogger.Id.Length == 0)
            {
                throw new CaltetixConfigurationException("Invalid Datalogger ID: " + dataLogger.Id);
            }

            if (_loggerList.ContainsKey(dataLogger.Id))
            {
                throw new CaltetixConfigurationException("DataLogger with ID: " + dataLogger.Id + " already exists");
            }

            // The logger's files are created before it is added to either collection. If that call
            // throws, the group is left unchanged.
            dataLogger.saveAsNewConfiguration(FullPath + dataLogger.Id);
            _loggerList.Add(dataLogger.Id, dataLogger);
            _orderedList.Add(dataLogger);
        }

        /// <summary>
        /// Lowers the ordinal by one and puts the logger one place up in the list, which save
        /// numbers the loggers by.
        /// </summary>
        public void moveDataLoggerUp(DataLoggerConfig loggerConfig)
        {
            if (loggerConfig.OrdinalPosition > 0)
            {
                int index = _orderedList.IndexOf(loggerConfig);
                _orderedList.Remove(loggerConfig);
                int newOrdinal = loggerConfig.OrdinalPosition - 1;
                loggerConfig.SetOrdinal(newOrdinal);
                // Example: list [A, B, C] and moving C (ordinal 2, index 2). C is removed to leave
                // [A, B], gets ordinal 1, and is inserted at 1, giving [A, C, B]. B keeps ordinal
                // 1 until save renumbers.
                _orderedList.Insert(Math.Max(index - 1, 0), loggerConfig);
            }
        }

        /// <summary>
        /// Raises the ordinal by one with no upper bound, and puts the logger one place down in
        /// the list, or last when it already was.
        /// </summary>
        public void moveDataLoggerDown(DataLoggerConfig loggerConfig)
        {
            if (loggerConfig.OrdinalPosition >= 0)
            {
                try
                {
                    int index = _orderedList.IndexOf(loggerConfig);
                    _orderedList.Remove(loggerConfig);
                    int newOrdinal = loggerConfig.OrdinalPosition + 1;
                    loggerConfig.SetOrdinal(newOrdinal);
                    // Example: moving A in [A, B, C] removes it, leaving [B, C], and inserts it at
                    // 1, giving [B, A, C]. Moving C inserts at Min(3, 2) = 2, which puts it back
                    // last.
                    _orderedList.Insert(Math.Min(index + 1, _orderedList.Count), loggerConfig);
                }
                catch (IndexOutOfRangeException)
                {
                    _orderedList.Add(loggerConfig);
                }
            }
        }

        /// <summary>
        /// The logger is removed from both collections and this group's file is rewritten. The
        /// method returns true even when the save failed or the object was of the wrong type.
        /// Exceptions other than CaltetixConfigurationException reach the caller.
        /// </summary>
        public override Boolean delete(BaseConfigObject childObject)
        {
            ConfigurationType type = childObject.ConfigType;
            if (type == ConfigurationType.DATA_LOGGER)
            {
                try
                {
                    var logger = (DataLoggerConfig)childObject;
                    _loggerList.Remove(logger.Id);
                    _orderedList.Remove(logger);

                    this.save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Log.Error("Project delete failed: " + e.Message);
                }
            }
            else
            {
                Log.Error("Node delete failed: wrong object type: " + childObject.GetType().Name);
            }
            return true;
        }

        /// <summary>
        /// The lookup uses the dictionary's default string comparison, so ids are matched
        /// case-sensitively, and null means not found.
        /// </summary>
        public DataLoggerConfig findDataLogger(String loggerID)
        {
            if (_loggerList.ContainsKey(loggerID))
            {
                return _loggerList[loggerID];
            }
            return null;
        }
    }
}
