/*
 * Holds one project's settings and its ordered children (data loggers, holes, addressable strings
 * and modems), and keeps the project file's child lists in step with them. createFromConfiguration
 * reads the project file, and the private constructor loads each child from a folder named by its
 * id under the project folder, then sorts them. Each child kind has an id-keyed table for
 * duplicate checks, plus a shared ordered list that drives lookups, the typed child lists and the
 * ordinals written by save. Add methods write the child's own file before registering it and
 * committing the project file; delete and save rebuild the project's child entries from the
 * ordered list.
 */
namespace JallaNix.Workspace.Configuration
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  using JallaNix.Workspace.Models;
  using JallaNix.XMLConfiguration;

  public class ProjectConfig : BaseConfigObject
  {
    /// <summary>
    /// These id-keyed tables are used for duplicate checks and removal; the logger table holds
    /// names for loaded loggers but the logger objects for added ones.
    /// </summary>
    private Hashtable _loggerList = new Hashtable();
    private Hashtable _holeList = new Hashtable();
    private Hashtable _modemList = new Hashtable();
    private Hashtable _stringList = new Hashtable();

    /// <summary>
    /// Every child of every kind in display order; save numbers ordinals from this order, so it
    /// decides each child's position.
    /// </summary>
    private List<ProjectChildConfig> _orderedList = new List<ProjectChildConfig>(30);

    protected bool _isExpanded = false;
    protected Xmlconfig _projectConfiguration = null;

    /// <summary>
    /// A null id gets a generated, time-based one.
    /// </summary>
    public ProjectConfig(string id) : base(id, ConfigurationType.PROJECT)
    {
      if (id == null)
      {
        Id = generateNewId();
      }
    }

    private ProjectConfig(Xmlconfig projectConfiguration) : this(projectConfiguration.Settings[CFG_ID].Value)
    {
      this._projectConfiguration = projectConfiguration;

      this.FullPath = projectConfiguration.GetPath();
      // A trailing backslash is ensured so that FullPath + id below forms the child's folder path.
      this.FullPath = (FullPath.EndsWith("\\")) ? FullPath : FullPath + "\\";

      this.Name = projectConfiguration.Settings[CFG_NAME].Value;
      this.Description = projectConfiguration.Settings[CFG_DESCRIPTION].Value;
      this.DateCreated = projectConfiguration.Settings[CFG_CREATION_DATE].Value;
      this.OrdinalPosition = projectConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue;

      // get the data loggers
      //

      IList<ConfigSetting> loggers = projectConfiguration.Settings["dataLoggers"].GetNamedChildren("dataLogger");

      // Duplicate logger ids are skipped, so only the first entry per id is loaded.
      foreach (ConfigSetting loggerSetting in loggers)
      {
        IList<ConfigSetting> settingsList = loggerSetting.GetNamedChildren("id");
        // An entry with more than one id child aborts the whole load with ApplicationException.
        if (settingsList.Count > 1)
        {
          throw new ApplicationException("Project configuration error: cannot have more than one id field per datalogger");
        }

        string id = settingsList[0].Value;

        if (!(_loggerList.ContainsKey(id)))
        {
          string path = FullPath + id;

          Xmlconfig loggerConfig = ConfigUtils.getConfiguration(path, BaseConfigObject.DATA_LOGGER_CONFIG_FILE);
          // A logger whose file cannot be read is left out, as a hole or string is.
          if (loggerConfig == null)
          {
            continue;
          }

          string loggerName = loggerConfig.Settings[CFG_NAME].Value;
          string loggerDescription = loggerConfig.Settings[CFG_DESCRIPTION].Value;
          string loggerModel = loggerConfig.Settings[CFG_MODEL].Value;

          _loggerList.Add(id, loggerName);

          // Only name, model and description are read here; the logger object keeps its folder
          // path for anything else.
          DataLoggerConfig logger = new DataLoggerConfig(id, path);
          logger.Name = loggerName;
          logger.Model = DataLoggerModel.fromString(loggerModel);
          logger.Description = loggerDescription;

          _orderedList.Add(logger);
        }
      }

      // get the holes
      //

      IList<ConfigSetting> holes = projectConfiguration.Settings["Holes"].GetNamedChildren("hole");

      // Holes are not checked for repeated ids here; a second one makes Hashtable.Add throw
      // ArgumentException, which ends the load.
      foreach (ConfigSetting holeSetting in holes)
      {

        IList<ConfigSetting> settingsList = holeSetting.GetNamedChildren("id");
        if (settingsList.Count > 1)
        {
          throw new ApplicationException("Project configuration error: cannot have more than one id field per hole");
        }

        string id = settingsList[0].Value;

        string path = FullPath + id;

        // get the sensor/probe configuration for the hole
        HoleConfig hole = HoleConfig.createFromConfiguration(path);
        // A hole whose file cannot be read comes back null and is left out.
        if (hole != null)
        {
          _holeList.Add(hole.Id, hole);

          try
          {
            _orderedList.Add(hole);
          }
          catch (IndexOutOfRangeException e)
          {
            Log.Error("Error initializing project: " + this.Name + " - invalid hole ordinal position." + e.Message);
            _orderedList.Add(hole);
          }
        }
      }

      // get the addressable strings
      //

      IList<ConfigSetting> addressableStrings = projectConfiguration.Settings["Strings"].GetNamedChildren("String");

      foreach (ConfigSetting addrSetting in addressableStrings)
      {

        IList<ConfigSetting> settingsList = addrSetting.GetNamedChildren("id");
        if (settingsList.Count > 1)
        {
          throw new ApplicationException("String configuration error: cannot have more than one id field per hole");
        }

        string id = settingsList[0].Value;

        string path = FullPath + id;

        // get the configuration for the string
        AddressableStringConfig addr = AddressableStringConfig.createFromConfiguration(path);
        if (addr != null)
        {
          _stringList.Add(addr.Id, addr);

          try
          {
            _orderedList.Add(addr);
          }
          catch (IndexOutOfRangeException e)
          {
            Log.Error("Error initializing project: " + this.Name + " - invalid string ordinal position." + e.Message);
            _orderedList.Add(addr);
          }
        }
      }

      // get the modems
      //

      foreach (ConfigSetting modemSetting in projectConfiguration.Settings["modems"].GetNamedChildren("modem"))
      {
        // Modems take their id through ConfigUtils.GetConfigString instead of the id-count check
        // used for the other kinds.
        ModemConfig modem = ModemConfig.createFromConfiguration(FullPath + ConfigUtils.GetConfigString(modemSetting, "id"));
        if (modem != null)
        {
          _modemList.Add(modem.Id, modem);
          _orderedList.Add(modem);
        }
      }

      // List.Sort uses the children's default comparison, so the final order is whatever
      // ProjectChildConfig defines rather than file order.
      _orderedList.Sort();
    }

    /// <summary>
    /// Rejects an empty or repeated id, writes the logger's own file under FullPath + id, then
    /// appends it last with an ordinal equal to the previous child count, so with three children it
    /// gets 3, and adds its id to the project file. A failed commit is only logged, so the logger
    /// stays in memory and its own file stays written even when the project file was not updated.
    /// </summary>
    public void addDataLogger(DataLoggerConfig dataLogger)
    {
      //check that the datalogger ID is set
      if (dataLogger.Id == null || dataLogger.Id.Length == 0)
      {
        throw new CaltetixConfigurationException("Invalid Datalogger ID: " + dataLogger.Id);
      }

      // check that the datalogger ID is unique

      if (_loggerList.ContainsKey(dataLogger.Id))
      {
        throw new CaltetixConfigurationException("DataLogger with ID: " + dataLogger.Id + " already exists");
      }

      // save the new datalogger configuration
      //

      dataLogger.saveAsNewConfiguration(this.FullPath + dataLogger.Id);

      _loggerList.Add(dataLogger.Id, dataLogger);

      int position = _orderedList.Count;
      _orderedList.Add(dataLogger);

      dataLogger.SetOrdinal(position);

      // save the project Configuration with the new datalogger entry
      //

      ConfigSetting loggerSetting = _projectConfiguration.Settings["dataLoggers/dataLogger##"];
      loggerSetting["id"].Value = dataLogger.Id;

      try
      {
        _projectConfiguration.Commit();
      }
      catch (Exception ex)
      {
        Log.Error<Exception>("ERROR saving new Datalogger in Project configuration: ", ex);
      }
    }
	
    /// <summary>
    /// Same steps as addDataLogger, with one more rule: no two holes may share a name, checked
    /// against existing holes only, not against other child kinds.
    /// </summary>
    public void AddHole(HoleConfig hole)
    {
      //check that the hole ID is set
      if (hole.Id == null || hole.Id.Length == 0)
      {
        throw new CaltetixConfigurationException("Invalid Hole ID!");
      }

      // check that the hole ID is unique

      if (_holeList.ContainsKey(hole.Id))
      {
        throw new CaltetixConfigurationException("Hole with ID: " + hole.Id + " already exists");
      }

      foreach (HoleConfig existing in _holeList.Values)
      {
        if (existing.Name.Equals(hole.Name))
        {
          throw new CaltetixConfigurationException("Hole with name: " + hole.Name + " already exists");
        }
      }

      // save the new hole configuration
      //

      hole.saveAsNewConfiguration(this.FullPath + hole.Id);

      _holeList.Add(hole.Id, hole);

      int position = _orderedList.Count;
      _orderedList.Add(hole);

      hole.SetOrdinal(position);

      // The id is written through the same ## path that save uses to add one entry per child.
      ConfigSetting holeSetting = _projectConfiguration.Settings["Holes/hole##"];
      holeSetting["id"].Value = hole.Id;

      try
      {
        _projectConfiguration.Commit();
      }
      catch (Exception ex)
      {
        Log.Error<Exception>("ERROR saving new hole in Project configuration: ", ex);
      }
    }
	
    /// <summary>
    /// Follows the AddHole steps for modems, including the unique-name check among modems.
    /// </summary>
    public void AddModem(ModemConfig modem)
    {
      //check that the modem ID is set
      if (modem.Id == null || modem.Id.Length == 0)
      {
        throw new CaltetixConfigurationException("Invalid Modem ID!");
      }

      // check that the modem ID is unique

      if (_modemList.ContainsKey(modem.Id))
      {
        throw new CaltetixConfigurationException("Modem with ID: " + modem.Id + " already exists");
      }

      foreach (ModemConfig existing in _modemList.Values)
      {
        if (existing.Name.Equals(modem.Name))
        {
          throw new CaltetixConfigurationException("Modem with name: " + modem.Name + " already exists");
        }
      }

      // save the new modem configuration
      //

      modem.saveAsNewConfiguration(this.FullPath + modem.Id);

      _modemList.Add(modem.Id, modem);

      int position = _orderedList.Count;
      _orderedList.Add(modem);

      modem.SetOrdinal(position);

      ConfigSetting modemSetting = _projectConfiguration.Settings["modems/modem##"];
      modemSetting["id"].Value = modem.Id;

      try
      {
        _projectConfiguration.Commit();
      }
      catch (Exception ex)
      {
        Log.Error<Exception>("ERROR saving new modem in Project configuration: ", ex);
      }
    }
	
    /// <summary>
    /// Follows the AddHole steps for addressable strings, including the unique-name check among
    /// strings.
    /// </summary>
    public void AddString(AddressableStringConfig addr)
    {
      //check that the string ID is set
      if (addr.Id == null || addr.Id.Length == 0)
      {
        throw new CaltetixConfigurationException("Invalid String ID!");
      }

      // check that the string ID is unique

      if (_stringList.ContainsKey(addr.Id))
      {
        throw new CaltetixConfigurationException("String with ID: " + addr.Id + " already exists");
      }

      foreach (AddressableStringConfig existing in _stringList.Values)
      {
        if (existing.Name.Equals(addr.Name))
        {
          throw new CaltetixConfigurationException("String with name: " + addr.Name + " already exists");
        }
      }

      // save the new string configuration
      //

      addr.saveAsNewConfiguration(this.FullPath + addr.Id);

      _stringList.Add(addr.Id, addr);

      int position = _orderedList.Count;
      _orderedList.Add(addr);

      addr.SetOrdinal(position);

      ConfigSetting stringSetting = _projectConfiguration.Settings["Strings/String##"];
      stringSetting["id"].Value = addr.Id;

      try
      {
        _projectConfiguration.Commit();
      }
      catch (Exception ex)
      {
        Log.Error<Exception>("ERROR saving new String in Project configuration: ", ex);
      }
    }
	
    /// <summary>
    /// Returns null, logging an error, when no project configuration can be read from the folder.
    /// </summary>
    public static ProjectConfig createFromConfiguration(string projectConfigFile)
    {
      ProjectConfig projectConfig = null;

      Xmlconfig projectConfiguration =
          ConfigUtils.getConfiguration(projectConfigFile, BaseConfigObject.PROJ_CONFIG_FILE);

      if (projectConfiguration == null)
      {
        Log.Error("Error Project load failure due to invalid project configuration. ");
        return null;
      }

      projectConfig = new ProjectConfig(projectConfiguration);

      return projectConfig;
    }

    /// <summary>
    /// Drops the child from its table and from the ordered list, then rewrites the project file
    /// through save; a CaltetixConfigurationException from save is logged and the method still
    /// returns true. Loggers are matched by id and only the first match is removed, while other
    /// kinds go through List.Remove, which matches by the object's Equals. A network child changes
    /// nothing, and any other type is only logged.
    /// </summary>
    public override bool delete(BaseConfigObject childObject)
    {
      switch (childObject.ConfigType)
      {
        case ConfigurationType.DATA_LOGGER:
          try
          {
            DataLoggerConfig config = (DataLoggerConfig)childObject;

            _loggerList.Remove(config.Id);

            for (int i = 0; i < _orderedList.Count; i++)
            {
              if (_orderedList[i].Id == config.Id)
              {
                _orderedList.RemoveAt(i);
                break;
              }
            }

            this.save();

          }
          catch (CaltetixConfigurationException ex)
          {
            Log.Error("Logger delete failed: " + ex.Message);
          }
          
          break;

        case ConfigurationType.HOLE:
          try
          {
            HoleConfig hole = (HoleConfig)childObject;

            _holeList.Remove(hole.Id);

            _orderedList.Remove(hole);

            this.save();
          }
          catch (CaltetixConfigurationException ex)
          {
            Log.Error("Hole delete failed: " + ex.Message);
          }
          break;

        case ConfigurationType.MODEM:
          try
          {
            ModemConfig modem = (ModemConfig)childObject;

            _modemList.Remove(modem.Id);

            _orderedList.Remove(modem);

            this.save();
          }
          catch (CaltetixConfigurationException ex)
          {
            Log.Error("Modem delete failed: " + ex.Message);
          }
          break;

        case ConfigurationType.ADDR_STRING:
          try
          {
            AddressableStringConfig addr = (AddressableStringConfig)childObject;

            _stringList.Remove(addr.Id);

            _orderedList.Remove(addr);

            this.save();
          }
          catch (CaltetixConfigurationException ex)
          {
            Log.Error("String delete failed: " + ex.Message);
          }
          break;

        case ConfigurationType.NETWORK:
          break;

        default:
          Log.Error("Node delete failed: wrong object type: " + childObject.GetType().Name);
          break;
      }
      return true;
    }

    /// <summary>
    /// Ids have one-second resolution, so two projects created within the same second get the same
    /// id.
    /// </summary>
    public static string generateNewId()
	{
      string id = "proj_";

      // Caltetix db equivalent to the fmt_date("yymmdd_hhmmss")
      id += DateTime.Now.ToString("yyyyMMdd_HHmmss");

      return id;
	}

    /// <summary>
    /// Returns only loggers that sit directly in the project, in list order; loggers inside a
    /// network are reached through findDataLogger instead.
    /// </summary>
    public List<DataLoggerConfig> getDataLoggers()
    {
      List<DataLoggerConfig> dataLoggerList = new List<DataLoggerConfig>(this._orderedList.Count);

      foreach (ProjectChildConfig child in this._orderedList)
      {
        if (child.ConfigType == ConfigurationType.DATA_LOGGER)
        {
          dataLoggerList.Add((DataLoggerConfig)child);
        }
      }

      return dataLoggerList;
    }

    /// <summary>
    /// Matches the name against every child kind, not only holes, returns the first match's id, and
    /// returns an empty string when nothing matches.
    /// </summary>
    public string GetHoleId(string holeName)
    {
      foreach (ProjectChildConfig config in this._orderedList)
      {
        if (config.Name == holeName)
        {
          return config.Id;
        }
      }

      return "";
    }

    public override string GetLabel()
    {
      return this.Name;
    }

    /// <summary>
    /// Returns the live list, so a caller that adds, removes or reorders entries changes what save
    /// writes.
    /// </summary>
    public List<ProjectChildConfig> getOrderedChildList()
    {
      return _orderedList;
    }

    /// <summary>
    /// Searches in list order, descending into each network through its own findDataLogger, and
    /// returns the first logger whose id matches, or null.
    /// </summary>
    public DataLoggerConfig findDataLogger(string loggerID)
    {
      DataLoggerConfig retLogger = null;

      bool found = false;

      foreach (ProjectChildConfig child in this._orderedList)
      {
        switch (child.ConfigType)
        {
          case ConfigurationType.DATA_LOGGER:
            {
              if (child.Id.Equals(loggerID))
              {
                retLogger = (DataLoggerConfig)child;
                found = true;
              }
            }
            break;

          case ConfigurationType.NETWORK:
            {
              NetworkConfig network = (NetworkConfig)child;
              DataLoggerConfig childLogger = network.findDataLogger(loggerID);
              if (childLogger != null)
              {
                retLogger = childLogger;
                found = true;
              }
            }
            break;
        }

        if (found)
        {
          break;
        }
      }

      return retLogger;
    }

    /// <summary>
    /// Returns null when no hole has the id.
    /// </summary>
    public HoleConfig FindHole(string holeID)
    {
      HoleConfig config = null;

      foreach (ProjectChildConfig child in this._orderedList)
      {
        if (child.ConfigType == ConfigurationType.HOLE && child.Id == holeID)
        {
          config = (HoleConfig)child;
          break;
        }
      }

      return config;
    }
	
    /// <summary>
    /// Returns null when no addressable string has the id.
    /// </summary>
    public AddressableStringConfig FindString(string stringID)
    {
      AddressableStringConfig config = null;

      foreach (ProjectChildConfig child in this._orderedList)
      {
        if (child.ConfigType == ConfigurationType.ADDR_STRING && child.Id == stringID)
        {
          config = (AddressableStringConfig)child;
          break;
        }
      }

      return config;
    }

    /// <summary>
    /// Lowers the ordinal by one and puts the child one place up in the list, which save numbers
    /// the children by.
    /// </summary>
    public void moveChildNodeUp(ProjectChildConfig childConfig)
    {
      // A child already at ordinal 0 is left where it is. For example, a child at index 3 with
      // ordinal 3 is removed, gets ordinal 2 and is reinserted at index 2; Math.Max keeps the
      // insert index from going below 0.
      if (childConfig.OrdinalPosition > 0)
      {
        int index = _orderedList.IndexOf(childConfig);

        _orderedList.Remove(childConfig);

        int newPosition = childConfig.OrdinalPosition - 1;

        childConfig.SetOrdinal(newPosition);

        _orderedList.Insert(Math.Max(index - 1, 0), childConfig);
      }
    }

    /// <summary>
    /// Moves the child one place down and sets its ordinal to its new index. With four children,
    /// index 1 becomes 2, and after removal the three-item list takes it back at 2; a last child at
    /// index 3 gets ordinal 4 but is reinserted at 3, and the next save renumbers it.
    /// </summary>
    public void moveChildNodeDown(ProjectChildConfig childConfig)
    {

      if (childConfig.OrdinalPosition >= 0)
      {
        try
        {
          int index = _orderedList.IndexOf(childConfig);

          if (index < _orderedList.Count)
          {
            index += 1;
          }

          _orderedList.Remove(childConfig);

          childConfig.SetOrdinal(index);

          // One place down in the list, or last when it already was.
          _orderedList.Insert(Math.Min(index, _orderedList.Count), childConfig);
        }
        catch (IndexOutOfRangeException)
        {
          _orderedList.Add(childConfig);
        }
      }
    }

    /// <summary>
    /// Each of these typed properties builds a new list on every read, in ordered-list order, so
    /// changes to the returned list do not reach the project.
    /// </summary>
    public List<HoleConfig> Holes
    {
      get
      {
        List<HoleConfig> holeList = new List<HoleConfig>(this._orderedList.Count);

        foreach (ProjectChildConfig child in this._orderedList)
        {
          if (child.ConfigType == ConfigurationType.HOLE)
          {
            holeList.Add((HoleConfig)child);
          }
        }

        return holeList;
      }
    }
	
    public List<ModemConfig> Modems
    {
      get
      {
        List<ModemConfig> modemList = new List<ModemConfig>(this._orderedList.Count);

        foreach (ProjectChildConfig child in this._orderedList)
        {
          if (child.ConfigType == ConfigurationType.MODEM)
          {
            modemList.Add((ModemConfig)child);
          }
        }

        return modemList;
      }
    }
	
    public List<AddressableStringConfig> AddrStrings
    {
      get
      {
        List<AddressableStringConfig> stringList = new List<AddressableStringConfig>(this._orderedList.Count);

        foreach (ProjectChildConfig child in this._orderedList)
        {
          if (child.ConfigType == ConfigurationType.ADDR_STRING)
          {
            stringList.Add((AddressableStringConfig)child);
          }
        }

        return stringList;
      }
    }
	
    public bool IsExpanded
    {
      get
      {
        return this._isExpanded;
      }
      set
      {
        this._isExpanded = value;
      }
    }

    /// <summary>
    /// Throws when the project has no settings object, whereas the child save methods only log.
    /// Clean, SetProperties and emptying all five child sections come first so the loop can append
    /// one entry per child; each child gets its list index as its ordinal, and only holes and
    /// networks also save their own files. Each AddNewChild commits on its own, and a failure there
    /// is logged but does not stop the loop.
    /// </summary>
    public override void save()
    {
      if (_projectConfiguration == null)
      {
        throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this project.");
      }

      // clean or remove Configuration object
      ///////////////////////////////////////////////////////////
      _projectConfiguration.Clean();

      // set all standard project properties
      ///////////////////////////////////////
      SetProperties(_projectConfiguration);

      // remove all child nodes
      //////////////////////////
      _projectConfiguration.Settings["dataLoggers"].RemoveChildren();
      _projectConfiguration.Settings["networks"].RemoveChildren();
      _projectConfiguration.Settings["Holes"].RemoveChildren();
      _projectConfiguration.Settings["modems"].RemoveChildren();
      _projectConfiguration.Settings["Strings"].RemoveChildren();

      int orderPosition = 0;

      foreach (ProjectChildConfig child in this._orderedList)
      {
        // Renumbering here makes the ordinals 0, 1, 2 and so on in list order, closing any gaps
        // left by moves or deletes.
        child.SetOrdinal(orderPosition++);

        switch (child.ConfigType)
        {
          case ConfigurationType.DATA_LOGGER:
            AddNewChild("dataLoggers/dataLogger##", "id", child.Id);
            break;
          case ConfigurationType.NETWORK:
            AddNewChild("networks/network##", "id", child.Id);

            child.save();

            break;
          case ConfigurationType.HOLE:
            AddNewChild("Holes/hole##", "id", child.Id);

            child.save();

            break;
          case ConfigurationType.MODEM:
            AddNewChild("modems/modem##", "id", child.Id);
            break;
          case ConfigurationType.ADDR_STRING:
            AddNewChild("Strings/String##", "id", child.Id);
            break;
        }

      }

      // Only CaltetixConfigurationException is caught here; any other write error reaches the
      // caller.
      try
      {
        this._projectConfiguration.Save(this._projectConfiguration.GetPath() + this._projectConfiguration.GetFile());
      }
      catch (CaltetixConfigurationException e)
      {
        Log.Error("Error saving existing project configuration: " + e.Message);
      }
    }

    /// <summary>
    /// When a settings object already exists, the given path is not used: its configuration node is
    /// cleared and the file is rewritten where it already is. Only project properties are written,
    /// no child entries, and the creation date becomes the current time.
    /// </summary>
    public void saveAsNewConfiguration(string projectConfigPath)
    {

      if (this._projectConfiguration == null)
      {
        this._projectConfiguration =
          ConfigUtils.createNewConfiguration(projectConfigPath, BaseConfigObject.PROJ_CONFIG_FILE, "configuration");
      }
      else
      {
        this._projectConfiguration.Settings["configuration"].RemoveChildren();
      }

      DateCreated = getCurrentDate();

      SetProperties(this._projectConfiguration);

      FullPath = this._projectConfiguration.GetPath();

      FullPath = (FullPath.EndsWith("\\")) ? FullPath : FullPath + "\\";

      try
      {
        this._projectConfiguration.Save(this.FullPath + this._projectConfiguration.GetFile());
      }
      catch (CaltetixConfigurationException e)
      {
        Log.Log(NLog.LogLevel.Error, "Error saving new project configuration: " + e.Message);
      }
    }

    public void SetOrdinal(int ord)
    {
      OrdinalPosition = ord;
    }

    public string toString()
    {
      return this.Name;
    }

    /// <summary>
    /// Writes val under property of the named child setting and commits; returns false only when
    /// the commit throws, after logging it.
    /// </summary>
    private bool AddNewChild(string child, string property, string val)
    {
      ConfigSetting configSetting = this._projectConfiguration.Settings[child];

      configSetting[property].Value = val;

      try
      {
        _projectConfiguration.Commit();
      }
      catch (Exception ex)
      {
        Log.Error<Exception>("ERROR saving new child in project configuration: ", ex);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes the project's own fields; child entries are written separately by save.
    /// </summary>
    private void SetProperties(Xmlconfig projectConfiguration)
    {
      projectConfiguration.Settings[CFG_ID].Value = this.Id;
      projectConfiguration.Settings[CFG_NAME].Value = this.Name;
      projectConfiguration.Settings[CFG_DESCRIPTION].Value = this.Description;
      projectConfiguration.Settings[CFG_CREATION_DATE].Value = this.DateCreated;
      projectConfiguration.Settings[CFG_ORDINAL_POSITION].IntValue = this.OrdinalPosition;
    }
  }
}
