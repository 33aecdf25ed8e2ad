using System.Globalization;
using JallaNix.Workspace.AppPrefs;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.XMLConfiguration;
using NLog;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace JallaNix.Workspace.Manager
{ 	
	public class WorkspaceManager
	{
        /// <summary>
        /// Caltetix Specific logging config.
        /// </summary>
        static NLog.Logger Log = NLog.LogManager.GetLogger("*");

        private WorkspaceConfig _currentWorkspace;
		private ProbeLibConfig _currentProbeLib;
	    private static string CFG_CONV = "conversions";
        private static string CFG_PROBES = "probeLibraries";
	    private static string CFG_CONV_MEASUREMENT_TYPE = "type";
        private static string CFG_CONV_FROM_UNIT = "from";
        private static string CFG_CONV_TO_UNIT = "to";
        private static string CFG_CONV_FACTOR = "factor";
		private Dictionary<string, string> _workspaces = new Dictionary<string, string>();
        private List<UnitConversion> _conversions = new List<UnitConversion>();
        private List<ProbeLibConfig> _probeLibs = new List<ProbeLibConfig>();
        private Xmlconfig _configuration;
        private Xmlconfig _converts;
		private Preferences _preferences;
        
        private static WorkspaceManager _instance = null;

        /// <summary>
        /// Creates an empty manager.
        /// </summary>
        public WorkspaceManager()
        {
        }
	    
        /// <summary>
        /// Creates a new manager if one is non already in existence.
        /// </summary>
        /// <returns>WorkspaceManager instance</returns>
        public static WorkspaceManager getInstance()		
		{
		    // The lazy instance is created through the empty constructor, so it has no
		    // configuration and only empty collections. The check is not synchronised across
		    // threads.
		    if (_instance == null)
		    {
                _instance = new WorkspaceManager(); 
		    }

		    return _instance;
		}

		/// <summary>
		/// Initialized the singleton, if it does not already exist.
		/// </summary>
		/// <param name="logViewConfigFile"></param>
		/// <returns></returns>
		public static WorkspaceManager initializeConfiguration(string logViewConfigFile) {
			Xmlconfig logViewConfig = ConfigUtils.getConfiguration(".", logViewConfigFile);

			// On failure the previous instance stays in place, and null is returned.
			if (logViewConfig == null) { 
				Log.Log(NLog.LogLevel.Error, "Workspace load failure due to invalid project configuration. ");
				return null;
			}

			_instance = new WorkspaceManager(logViewConfig);
			return _instance;
		}

        /// <summary>
        /// Initializes the singleton with the same logic as above but will also 
        /// initialize unit conversions if a file is given.
        /// </summary>
        /// <param name="configFile"></param>
        /// <param name="conversionsFile"></param>
        /// <returns>WorkspaceManager instance</returns>
	    public static WorkspaceManager initializeConfiguration(string configFile, string conversionsFile)
	    {
            // First parse the directory path out of the configuration file (note that a trailing slash is not expected).
            int slash = configFile.LastIndexOfAny(new char[] { '\\', '/' });
            // The part up to and including the last separator is kept as the directory. With no
            // separator, LastIndexOfAny gives -1, so the directory becomes empty and the whole string
            // is the file name.
            string directoryPath = configFile.Substring(0, slash + 1);

            Xmlconfig configuration = null;
            Xmlconfig conversions = null;

            // parse the file name out of the configuration file variable
            configFile = configFile.Substring(slash + 1);
            if (File.Exists(directoryPath + configFile))
            {   // if the config file path/name passed in does exist
                configuration = ConfigUtils.getConfiguration(directoryPath, configFile);
            }
            else
            {   // if the config file path/name passed in does not exist...create a new one
                configuration = ConfigUtils.createNewConfiguration(directoryPath, configFile, "configuration");
            }

            slash = conversionsFile.LastIndexOfAny(new char[] { '\\', '/' });
            directoryPath = conversionsFile.Substring(0, slash + 1);
            conversionsFile = conversionsFile.Substring(slash + 1);
            // A missing conversions file is not created. The conversions stay null and the manager
            // starts with no unit conversions.
            if (File.Exists(directoryPath + conversionsFile))
            {   // if the conversions file path/name passed in does exist
                conversions = ConfigUtils.getConfiguration(directoryPath, conversionsFile); ;
            }

            if (configuration == null)
            {
                Log.Error("Workspace load failure due to invalid project configuration. ");
                return null;
            }

            _instance = new WorkspaceManager(configuration, conversions);
	        return _instance;
	    }
        /// <summary>
        /// This method loads the preferences from the specified config file for Gage Tender (the Logview configuration app).
        /// </summary>
        /// <param name="configPath"></param>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public static Preferences GetPreferences(string configPath, string configFile)
        {
            if (File.Exists(configPath + configFile))
            {
                return new Preferences(ConfigUtils.getConfiguration(configPath, configFile));
            }
            return null;
        }
		
        /// <summary>
        /// Create a new configuration based on a WorkspaceManagers path.
        /// </summary>
        /// <param name="configFile"></param>
        /// <returns>The WorkspaceManager</returns>
	    public static WorkspaceManager createNewConfiguration(string configFile)
	    {
            // First parse the directory path out of the configuration file (note that a trailing slash is not expected).
            int slash = configFile.LastIndexOfAny(new char[] { '\\', '/' });
            string directoryPath = configFile.Substring(0, slash + 1);

            // parse the file name out of the configuration file variable
            configFile = configFile.Substring(slash + 1);
	        Xmlconfig configuration = ConfigUtils.createNewConfiguration(directoryPath, configFile, "configuration");

            // If the constructor throws, the error is logged and the previous instance is returned
            // unchanged, which may be null.
            try {
                _instance = new WorkspaceManager(configuration); }
            catch (Exception e)
            {
                Log.Error("Error creating new workspace configuration: " + e.Message);
            }
            return _instance;
	    }

        /// <summary>
        /// Create a new configuration based on a WorkspaceManagers path.
        /// </summary>
        /// <param name="configFile"></param>
        /// <param name="conversionsFile"></param>
        /// <returns></returns>
        public static WorkspaceManager createNewConfiguration(string configFile, string conversionsFile) {
            // The directory path is taken from the configuration file's path.
            string directoryPath = configFile.Substring(0, configFile.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
          
            // parse the file name out of the configuration file variable
            configFile = configFile.Substring(configFile.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            Xmlconfig configuration = ConfigUtils.createNewConfiguration(directoryPath, configFile, "configuration");

            // parse the file name out of the converstion file path
            conversionsFile = conversionsFile.Substring(conversionsFile.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            // Unlike the two-argument initializeConfiguration, this reads the conversions file
            // without first checking that it exists.
            Xmlconfig conversions = ConfigUtils.getConfiguration(directoryPath, conversionsFile);

            try
            {
                _instance = new WorkspaceManager(configuration, conversions);
            }
            catch (Exception e)
            {
                Log.Error("Error creating new workspace configuration: " + e.Message);
            }
            return _instance;
        }

		/// <summary>
		/// Gets the active workspace.
		/// </summary>
		public WorkspaceConfig CurrentWorkspace
		{
			get { return _currentWorkspace; }

			set
			{
				// Registers an unknown workspace by name. A known name keeps its old path even if
				// value.FullPath differs.
				if (!_workspaces.ContainsKey(value.Name)) _workspaces.Add(value.Name, value.FullPath);

				// The old workspace is saved as not current before the new one is saved as
				// current, so both files agree on which is active. A failed save is logged and
				// does not stop the switch.
				if (_currentWorkspace != null)
				{
					_currentWorkspace.IsCurrent = false;
					try { _currentWorkspace.save(); }
					catch (CaltetixConfigurationException e) { Log.Error("ERROR saving workspace configuration: " + value.Name + " " + e.Message); }
				}

				_currentWorkspace = value;
				_currentWorkspace.IsCurrent = true;
				try { _currentWorkspace.save(); }
				catch (CaltetixConfigurationException e) { Log.Error("ERROR saving workspace configuration: " + value.Name + " " + e.Message); }
			}
		}

        /// <summary>
        /// Gets the active probe library.
        /// </summary>
        public ProbeLibConfig CurrentProbLib
        {
            get { return _currentProbeLib; }

            set
            {
                // List.Contains uses the type's equality, which for a class without an override is
                // reference equality, so an equal but separate instance would be added again.
                if (!_probeLibs.Contains(value)) _probeLibs.Add(value);

                if (_currentProbeLib != null)
                {
                    _currentProbeLib.IsCurrent = false;
                    try { _currentProbeLib.save(); }
                    catch (CaltetixConfigurationException e) { Log.Error("ERROR saving probe library configuration: " + value.Name + " " + e.Message); }
                }

                _currentProbeLib = value;
                _currentProbeLib.IsCurrent = true;
                try { _currentProbeLib.save(); }
                catch (CaltetixConfigurationException e) { Log.Error("ERROR saving probe library configuration: " + value.Name + " " + e.Message); }
            }
        }

        /// <summary>
        /// Gets the names of all active configured workspaces.
        /// </summary>
		public string[] WorkspaceNames
		{
			// Returns null rather than an empty array when no workspace is known, so callers must
			// check for null.
			get { return _workspaces.Count == 0 ? null : _workspaces.Keys.ToArray(); }
		}

        /// <summary>
        /// Gets the possible conversion units.
        /// </summary>
        public List<UnitConversion> Conversions
        {
            get { return _conversions; }
        }

        /// <summary>
        /// Gets the probe library configurations.
        /// </summary>
        public List<ProbeLibConfig> ProbeLibrarys
        {
            get { return _probeLibs;}
        }

		/// <summary>
		/// Gets the instance of the WorkspaceManager, if one has already been created.
		/// </summary>
		/// <returns></returns>
		public static WorkspaceManager Instance
		{
            get { return _instance; }
		}
		
		public Preferences Preferences
		{
			get { return _preferences; }
		}


        /// <summary>
        /// Gets the active projects from the WorkspaceConfig.
        /// </summary>
        public ProjectConfig[] CurrentProjects
        {
            // Throws NullReferenceException when no workspace is current.
            get { return _currentWorkspace.getProjects(); }
        }
		
        /// <summary>
        /// Gets the current workspace path of a configured workspace.
        /// </summary>
        /// <param name="workspaceName">The name of the workspace you want the path for</param>
        /// <returns>The path of the workspace, if configured.</returns>
		public string GetWorkspacePath(string workspaceName)
		{
			// An unknown name yields an empty string rather than null or an exception;
			// RemoveWorkspace relies on this.
			try { return _workspaces[workspaceName]; }
			catch (KeyNotFoundException) { return ""; }
		}
		
        /// <summary>
        /// Saves the configurations of the currently opened workspaces.
        /// </summary>
		public void SaveConfigurations()
		{
		    // The whole workspace list is rebuilt from _workspaces. Each "##" path appears to
		    // create a new child, and Commit runs once per entry. With no entries nothing is
		    // committed here, which is why CommitConfigs commits separately.
		    ConfigSetting workspaces = _configuration.Settings["workspaces"];
		    workspaces.RemoveChildren();

			foreach (KeyValuePair<string, string> pair in _workspaces)
			{
                ConfigSetting workspace = _configuration.Settings["workspaces/workspace##"];
                workspace["name"].Value = pair.Key;
                workspace["fullPath"].Value = pair.Value;

                try
                {
                    _configuration.Commit();       
                }
                catch (Exception e) { Log.Error("ERROR saving new workspace in LogView configuration: ", e); }
			}
		}
		
        /// <summary>
        /// Saves the currently active configuration
        /// </summary>
		public void SavePreferences()
		{
		    // Writes into the same configuration object used for workspace and library lists.
		    _preferences.Save(_configuration);
		}
		
        /// <summary>
        /// Sets a known workspace as the currently active one.
        /// </summary>
        /// <param name="name">the name of the project workspace, NOT the config name</param>
		public void SetCurrentWorkspace(string name)
		{
            WorkspaceConfig oldWorkspace = null;
			bool newWorkspaceisSet = false;

            Log.Debug("Attempting to set " + name + " as current workspace");

            foreach (KeyValuePair<string, string> pair in _workspaces)
			{
                Log.Debug("Name = " + name + ", workspaceConfig.Name = " + pair.Key);
                // Only a name already in _workspaces can be selected. A failed load also removes
                // that name, so a second call with it does nothing.
                if (pair.Key == name)
				{
                    oldWorkspace = _currentWorkspace;
					newWorkspaceisSet = LoadWorkspace(name, pair.Value);

					break;
				}   
		    }

			if (newWorkspaceisSet)
			{
				// The new workspace is saved first. If that save throws, the old one keeps its
				// current flag on disk.
				_currentWorkspace.IsCurrent = true;
				try
				{
					_currentWorkspace.save();
					// The workspace that was current already is not marked otherwise.
					if (oldWorkspace != null && oldWorkspace.FullPath != _currentWorkspace.FullPath)
					{
						oldWorkspace.IsCurrent = false;
						oldWorkspace.save();
					}
				}
				catch (CaltetixConfigurationException e) { Log.Error("ERROR saving workspace configuration: " + name + " " + e.Message); }
			}

            
        }

		/// <summary>
		/// Adds a new workspace to the collection of avaliable workspaces.
		/// Adding a new workspace makese the path avaliable to this instance of the application.
		/// </summary>
		/// <param name="workspace">the new workspace to add to list</param>
		public void AddWorkspace(WorkspaceConfig workspace)
		{
			// Dictionary.Add throws ArgumentException on a duplicate name, before anything is
			// written to the configuration.
			_workspaces.Add(workspace.Name, workspace.FullPath);
			// A workspace flagged current replaces the current one directly, without clearing or
			// saving the previous one's flag.
			if (workspace.IsCurrent) { _currentWorkspace = workspace; }
            ConfigSetting workspaces = _configuration.Settings["workspaces/workspace##"];
            workspaces["name"].Value = workspace.Name;
            workspaces["fullPath"].Value = workspace.FullPath;

            try
            {
                _configuration.Commit();
            }
            catch(Exception e) { Log.Error("ERROR saving new workspace in LogView configuration: ", e); }
		}

        public void RemoveWorkspace(WorkspaceConfig workspace)
        {
            if (workspace.IsCurrent)
            {
                _currentWorkspace = null;
            }

            _workspaces.Remove(workspace.Name);
            CommitConfigs();
        }

        public void RemoveWorkspace(string workspaceName)
        {
            string workspacePath = GetWorkspacePath(workspaceName);
            if (workspacePath == "")
            {
                return;
            }
           

            // Decides from the file on disk, not by comparing with _currentWorkspace, whether the
            // current reference must be cleared.
            if (WorkspaceConfig.IsCurrentWorkspace(workspacePath))
            {
                _currentWorkspace = null;
            }

            _workspaces.Remove(workspaceName);
            CommitConfigs();
        }

        public void AddProbeLib(ProbeLibConfig probeLib)
        {
            // The library is added to the list before the setter runs, so the setter's Contains
            // check does not add it a second time.
            _probeLibs.Add(probeLib);

            if (probeLib.IsCurrent)
            {
                CurrentProbLib = probeLib;
            }

            ConfigSetting probeLibraries = _configuration.Settings["probeLibraries/probeLibrary##"];
            probeLibraries["name"].Value = probeLib.Name;
            probeLibraries["fullPath"].Value = probeLib.FullPath;

            try
            {
                _configuration.Commit();
            }
            catch (Exception e)
            {
                Log.Error("ERROR saving new probe library in LogView configuration: ", e);
            }
        }

        public void RemoveProbeLibrary(ProbeLibConfig probeLib)
        {
            if (probeLib.IsCurrent)
            {
                _currentProbeLib = null;
            }
            ProbeLibrarys.Remove(probeLib);

            // The probe library list is rewritten from memory with a commit per entry. The extra
            // commit for an empty list makes the removal of the last library persist.
            _configuration.Settings["probeLibraries"].RemoveChildren();
            foreach (ProbeLibConfig lib in ProbeLibrarys)
            {
                ConfigSetting config = _configuration.Settings["probeLibraries/probeLibrary##"];
                config["name"].Value = lib.Name;
                config["fullPath"].Value = lib.FullPath;
                try
                {
                    _configuration.Commit();
                }
                catch (Exception e)
                {
                    Log.Error("ERROR saving new probe library in GK-604 configuration: ", e);
                }
            }
            if (ProbeLibrarys.Count == 0)
            {
                try
                {
                    _configuration.Commit();
                }
                catch (Exception e)
                {
                    Log.Error("ERROR saving new probe library in GK-604 configuration: ", e);
                }
            }
        }
        /// <summary>
        /// Gets a known workspace as configured in the configuration file.
        /// </summary>
        /// <param name="workspaceName">the name of the project, NOT the workspace config name.</param>
        /// <returns>an instance of the workspace config, or null if one does not exist</returns>
        public WorkspaceConfig getWorkspace(string workspaceName)
        {
            string workspacePath = GetWorkspacePath(workspaceName);
            return WorkspaceConfig.createFromConfiguration(workspacePath);
        }

        /// <summary>
        /// Gets a known probe library config as configured in the configuration file
        /// </summary>
        /// <param name="probeLibName">the string probe library configuration name</param>
        /// <returns>an instance of the probe library config, or null if one does not exist</returns>
        public ProbeLibConfig GetProbeLibrary(string probeLibName)
        {
            foreach (ProbeLibConfig probeLib in _probeLibs)
            {
                if (probeLib.Name == probeLibName)
                {
                    return probeLib;
                }
            }
            return null;
        }

        /// <summary>
		/// Sets a new project to the current open project workspace.
		/// </summary>
		/// <param name="project">the new project to set in the workspace</param>
		public void addProject(ProjectConfig project)
		{
			_currentWorkspace.addProject(project);
		}

        /// <summary>
        /// Constructor for WorkspaceManager.
        /// </summary>
        /// <param name="logViewConfiguration"></param>
		private WorkspaceManager(Xmlconfig logViewConfiguration)
		{
			string tmp_path = "";
			string tmp_name = "";
            _configuration = logViewConfiguration;

		    // Every entry is read; the first valid current one becomes the current workspace.
		    List<ConfigSetting> workspaceConfigurations = logViewConfiguration.Settings["workspaces"].GetNamedChildren("workspace");

            // This section will load all the workspace paths configured, and will only load the one's
            // that actually exist on the user's hard drive.
            foreach (ConfigSetting config in workspaceConfigurations)
            {
                // get the required name and full path from each configuration and hold it for future loading
                try
                {
                    tmp_name = ConfigUtils.GetConfigString(config, "name");
                    tmp_path = ConfigUtils.GetConfigString(config, "fullPath");
                }
                catch (ApplicationException e)
                {
                    // Rethrowing keeps only the message, so the original stack trace is lost and
                    // one unreadable entry aborts construction of the whole manager.
                    throw new ApplicationException(e.Message);
                }

                // Stored paths are normalised to end in a backslash so later string concatenation
                // with file names inside the directory works; an empty path becomes a lone
                // backslash.
                tmp_path = tmp_path.EndsWith(@"\") ? tmp_path : tmp_path + @"\";

                // Entries whose directory is missing are dropped silently and are not written back
                // until the next save rewrites the list.
                if (Directory.Exists(tmp_path))
                {
                    _workspaces.Add(tmp_name, tmp_path); 

                    // if the configuration (or pointer to a config) is still active
                    if (WorkspaceConfig.IsCurrentWorkspace(tmp_path))
                    {
                        // create the config and load it if a configuration exists
                        WorkspaceConfig workspace = WorkspaceConfig.createFromConfiguration(tmp_path);

                        if (workspace != null)
                        {
                            // ensure that the loaded workspace contains content that validates as if it is actually been configured.
                            if ((tmp_name == workspace.Name) && (workspace.Name != "") && (workspace.Id != ""))
                            {
                                if (_currentWorkspace == null)
                                {
                                    _currentWorkspace = workspace;
                                }
                            }
                            else
                            {
                                const string ERROR = "Workspace problem, Config name: {0}, Workspace name: {1}, ID: {2}";
                                Log.Debug(string.Format(ERROR, tmp_name, workspace.Name, workspace.Id));
                                _workspaces.Remove(tmp_name);
                            }
                        }
                        else
                        {
                            Log.Debug("Workspace " + tmp_name + " IS null!");
                            _workspaces.Remove(tmp_name);
                        }
                    }
                }
            }

            // if no active workspace was loaded, check if there is one configured, and set this one as the active one if so.
			if (_currentWorkspace == null && _workspaces.Count >= 1)
			{
                LoadWorkspace(_workspaces.Keys.ToArray()[0], _workspaces.Values.ToArray()[0]);
			}

	        LoadProbeConfigs(logViewConfiguration);

            // Preferences are read from the same configuration object, so SavePreferences writes
            // into the manager file.
            _preferences = new Preferences(logViewConfiguration);
		}

        private WorkspaceManager(Xmlconfig logViewConfig, Xmlconfig logViewConvert)
        {
            // The first valid current workspace is kept, and every existing workspace directory
            // stays in _workspaces.
            string tmp_path = "";
            string tmp_name = "";
            _configuration = logViewConfig;
            _converts = logViewConvert;
            _currentWorkspace = null;

            IList<ConfigSetting> workspaceConfigurations = _configuration.Settings["workspaces"].GetNamedChildren("workspace");

            // This section will load all the workspace paths configured, and will only load the one's
            // that actually exist on the user's hard drive.
			foreach (ConfigSetting config in workspaceConfigurations)
			{
                // get the required name and full path from each configuration and hold it for future loading
                tmp_name = ConfigUtils.GetConfigString(config, "name");
                tmp_path = ConfigUtils.GetConfigString(config, "fullPath");

                tmp_path = tmp_path.EndsWith(@"\") ? tmp_path : tmp_path + @"\";

                if (Directory.Exists(tmp_path))
                {
                    _workspaces.Add(tmp_name, tmp_path);

                    // if the configuration (or pointer to a config) is still active
                    if (WorkspaceConfig.IsCurrentWorkspace(tmp_path))
                    {
                        // create the config and load it if a configuration exists
                        WorkspaceConfig workspace = WorkspaceConfig.createFromConfiguration(tmp_path);

                        if (workspace != null)
                        {
                            // ensure that the loaded workspace contains content that validates as if it is actually been configured.
                            if ((tmp_name == workspace.Name) && (workspace.Name != "") && (workspace.Id != ""))
                            {
                                if (_currentWorkspace == null)
                                {
                                    _currentWorkspace = workspace;
                                }
                            }
                            else
                            {
                                const string ERROR = "Workspace problem, Config name: {0}, Workspace name: {1}, ID: {2}";
                                Log.Debug(string.Format(ERROR, tmp_name, workspace.Name, workspace.Id));
                                _workspaces.Remove(tmp_name);
                            }
                        }
                        else
                        {
                            Log.Debug("Workspace " + tmp_name + " IS null!");
                            _workspaces.Remove(tmp_name);
                        }
                    }
                }
            }

            // if no active workspace was loaded, check if there is one configured, and set this one as the active one if so.
            if (_currentWorkspace == null && _workspaces.Count >= 1)
            {
                LoadWorkspace(_workspaces.Keys.ToArray()[0], _workspaces.Values.ToArray()[0]);
            }

		    _preferences = new Preferences(_configuration);
            // Conversions load before probe libraries here; a null conversions file simply leaves
            // the list empty.
            LoadUnitConversions(_converts);
            LoadProbeConfigs(_configuration);
        }

        private void LoadUnitConversions(Xmlconfig unitConversionConfiguration)
        {
            _conversions.Clear();
            if (unitConversionConfiguration == null) {
                return; }

            // Each entry needs type, from, to and factor; any ArgumentException skips that entry
            // only. The factor is parsed with en-US rules, so "0.3048" reads as 0.3048 regardless
            // of the machine's locale.
            IList<ConfigSetting> conversionsConfigurations = unitConversionConfiguration.Settings[CFG_CONV].GetNamedChildren("conversion");

            foreach (ConfigSetting config in conversionsConfigurations)
            {
                double factor = 0.0;

                MeasurementType measurement;
                UnitType.UnitTypes fromType; 
                UnitType.UnitTypes toType; 

                try
                {
                    measurement = (MeasurementType)Enum.Parse(typeof(MeasurementType), ConfigUtils.GetConfigString(config, CFG_CONV_MEASUREMENT_TYPE), true);
                    fromType = UnitType.GetEnum(ConfigUtils.GetConfigString(config, CFG_CONV_FROM_UNIT));
                    toType = UnitType.GetEnum(ConfigUtils.GetConfigString(config, CFG_CONV_TO_UNIT));
                    // A factor that is not a number throws FormatException, which is not an
                    // ArgumentException and so is not caught here.
                    factor = Convert.ToDouble(ConfigUtils.GetConfigString(config, CFG_CONV_FACTOR), new CultureInfo("en-US"));
                }
                catch(ArgumentException)
                {
                    continue;
                }

                UnitConversion conversion = new UnitConversion(measurement, fromType, toType, factor);
                _conversions.Add(conversion);
            }
        }

        private void LoadProbeConfigs(Xmlconfig configuration)
        {
            string tmp_path = "";
            _probeLibs.Clear();

            if (configuration == null) {
                return; 
            }

            // The name is read only to make a missing name raise; its value is not used, because
            // the library's own name comes from its configuration.
            IList<ConfigSetting> probeLibConfigurations = configuration.Settings[CFG_PROBES].GetNamedChildren("probeLibrary");
            foreach (ConfigSetting config in probeLibConfigurations)
            {
                try
                {
                    ConfigUtils.GetConfigString(config, "name");
                    tmp_path = ConfigUtils.GetConfigString(config, "fullPath");
                }
                catch (ApplicationException e)
                {
                    throw new ApplicationException(e.Message);
                }

                tmp_path = tmp_path.EndsWith(@"\") ? tmp_path : tmp_path + @"\";

                ProbeLibConfig probeLib = ProbeLibConfig.createFromConfiguration(tmp_path);
                if (probeLib != null)
                {
                    _probeLibs.Add(probeLib);
                    // The first library flagged current becomes current without being re-saved. If
                    // only one library is configured it is made current through the setter, which
                    // marks and saves it. Any other library is only flagged not current in memory.
                    if (_currentProbeLib == null && probeLib.IsCurrent)
                    {
                        _currentProbeLib = probeLib;
                    }
                    else if (probeLibConfigurations.Count == 1)
                    {
                        CurrentProbLib = probeLib;
                    }
                    else
                    {
                        probeLib.IsCurrent = false;
                    }
                }
            }
        }

        private void CommitConfigs()
        {
            SaveConfigurations();
            // SaveConfigurations commits only while entries remain, so an empty list needs this
            // commit to write the cleared section.
            if (_workspaces.Count == 0)
            {
                try
                {
                    _configuration.Commit();
                }
                catch (Exception e)
                {
                    Log.Error("ERROR saving new workspace in LogView configuration: ", e);
                }
            }
        }

        /// <summary>
        /// Loads a known workspace config.
        /// </summary>
        /// <param name="name">the project workspace name</param>
        /// <param name="fullPath">the full path of the directory that contains the configuration</param>
        /// <returns>true if set, false otherwise.</returns>
        private bool LoadWorkspace(string name, string fullPath)
        {
            bool workspaceLoaded = false;

            WorkspaceConfig workspace = WorkspaceConfig.createFromConfiguration(fullPath);

            if (workspace != null)
            {
                // Same validation as the constructors: a name mismatch or an empty name or Id
                // drops the entry and leaves the current workspace unchanged.
                if ((name == workspace.Name) && (workspace.Name != "") && (workspace.Id != ""))
                {
                    _currentWorkspace = workspace;
                    workspaceLoaded = true;
     
                }
                else
                {
                    const string ERROR = "Workspace problem, Config name: {0}, Workspace name: {1}, ID: {2}";
                    Log.Debug(string.Format(ERROR, name, workspace.Name, workspace.Id));
                    _workspaces.Remove(name);
                }
            }
            else
            {
                Log.Debug("Could not load workspace: " + name);
                _workspaces.Remove(name);
            }

            return workspaceLoaded;
        }
	}
}
