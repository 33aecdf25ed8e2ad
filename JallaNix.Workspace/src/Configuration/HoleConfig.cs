/*
 * Loads, edits and writes one hole's settings: probe id, input and output units, initial depth,
 * increment, top elevation, azimuth angle and an auto-increment suffix, alongside the id, name,
 * description, date and ordinal kept by the base class. createFromConfiguration reads a hole file
 * into the private constructor, which keeps the settings object for later writes. save rewrites
 * that same object and needs it to be present, while saveAsNewConfiguration creates one when it is
 * missing or kept in another folder. Both write paths clear the configuration node and refill it
 * through setProperties, so every stored field must be listed there to survive a save.
 */
namespace JallaNix.Workspace.Configuration
{
  using System;

  using JallaNix.Workspace.Conversions;
  using JallaNix.XMLConfiguration;

  public class HoleConfig : ProjectChildConfig
  {
    /// <summary>
    /// These are the setting keys read by the loading constructor and written back by
    /// setProperties; a key changed here no longer matches files already written with the old one.
    /// </summary>
    private static string CFG_PROBE = "probe";
    private static string CFG_INPUT_UNITS = "inputUnits";
    private static string CFG_OUTPUT_UNITS = "outputUnits";
    private static string CFG_INITIAL_DEPTH = "initialDepth";
    private static string CFG_INCREMENT = "increment";
    private static string CFG_AUTO_INC_SFX = "autoIncSuffix";
    private static string CFG_TOP_ELEVATION = "topElevation";
    private static string CFG_AZIMUTH_ANGLE = "azimuthAngle";

    private double _initialDepth;

    private double _topElevation;
    private double _azimuthAngle;
    private int _autoIncSfx;

    /// <summary>
    /// The backing settings object is null for a hole built through the public constructor, until
    /// saveAsNewConfiguration runs or a same-id Clone shares one.
    /// </summary>
    private Xmlconfig _holeConfig;

    /// <summary>
    /// A new hole starts in feet with an increment of 2.0, while the loading constructor passes 1
    /// to ValueToDouble for the increment.
    /// </summary>
    private UnitType.UnitTypes _inputUnits = UnitType.UnitTypes.FEET;
    private UnitType.UnitTypes _outputUnits = UnitType.UnitTypes.FEET;

    private string _probeId = "";
    private double _increment = 2.0;

    public HoleConfig(string id) : base(id, ConfigurationType.HOLE)
    {
    }

    /// <summary>
    /// Chains to the public constructor with the id read from the file, then copies every stored
    /// field; an empty units value becomes FEET rather than going through UnitType.GetEnum.
    /// </summary>
    private HoleConfig(Xmlconfig holeConfig) : this(holeConfig.Settings[CFG_ID].Value)
    {
      this._holeConfig = holeConfig;

      setFullPath(holeConfig);

      Name = holeConfig.Settings[CFG_NAME].Value;

      Description = holeConfig.Settings[CFG_DESCRIPTION].Value;
      DateCreated = holeConfig.Settings[CFG_CREATION_DATE].Value;
      OrdinalPosition = holeConfig.Settings[CFG_ORDINAL_POSITION].ValueToInt(0);

      string tempValue = "";

      // The probe is kept as the ID attribute of the probe setting, not as its value.
      _probeId = holeConfig.Settings[CFG_PROBE].GetAttributeValue("ID");

      tempValue = holeConfig.Settings[CFG_INPUT_UNITS].Value;

      _inputUnits = (tempValue == "") ? UnitType.UnitTypes.FEET : UnitType.GetEnum(tempValue);

      tempValue = holeConfig.Settings[CFG_OUTPUT_UNITS].Value;

      _outputUnits = (tempValue == "") ? UnitType.UnitTypes.FEET : UnitType.GetEnum(tempValue);

      _initialDepth = holeConfig.Settings[CFG_INITIAL_DEPTH].ValueToDouble(0);

      _increment = holeConfig.Settings[CFG_INCREMENT].ValueToDouble(1);

      _topElevation = holeConfig.Settings[CFG_TOP_ELEVATION].ValueToDouble(0);

      _azimuthAngle = holeConfig.Settings[CFG_AZIMUTH_ANGLE].ValueToDouble(0);

      _autoIncSfx = holeConfig.Settings[CFG_AUTO_INC_SFX].ValueToInt(0);
    }

    public int AutoIncSfx
    {
      get
      {
        return this._autoIncSfx;
      }
      set
      {
        this._autoIncSfx = value;
      }
    }

    public double AzimuthAngle
    {
      get
      {
        return this._azimuthAngle;
      }
      set
      {
        this._azimuthAngle = value;
      }
    }

    public double Increment
    {
      get
      {
        return this._increment;
      }
      set
      {
        this._increment = value;
      }
    }

    public double InitialDepth
    {
      get
      {
        return this._initialDepth;
      }
      set
      {
        this._initialDepth = value;
      }
    }

    public UnitType.UnitTypes InputUnits
    {
      get
      {
        return this._inputUnits;
      }
      set
      {
        this._inputUnits = value;
      }
    }

    public UnitType.UnitTypes OutputUnits
    {
      get
      {
        return this._outputUnits;
      }
      set
      {
        this._outputUnits = value;
      }
    }

    public string ProbeID
    {
      get
      {
        return this._probeId;
      }
      set
      {
        this._probeId = value;
      }
    }

    public double TopElevation
    {
      get
      {
        return this._topElevation;
      }
      set
      {
        this._topElevation = value;
      }
    }

    /// <summary>
    /// Returns null, after a debug-level log entry, when ConfigUtils cannot supply a configuration
    /// for the given folder, so callers must check the result.
    /// </summary>
    public static HoleConfig createFromConfiguration(string holeConfigFile)
    {
      HoleConfig holeConfig = null;

      Xmlconfig holeConfiguration =
          ConfigUtils.getConfiguration(holeConfigFile, BaseConfigObject.HOLE_CONFIG_FILE);

      if (holeConfiguration == null)
      {
        Log.Debug("ERROR Sensor load failure due to invalid sensor configuration. ");
        return null;
      }

      holeConfig = new HoleConfig(holeConfiguration);

      return holeConfig;
    }

    public override bool delete(BaseConfigObject childObject)
    {
      // nothing to delete

      return true;
    }

    public override string GetLabel()
    {
      return "HL: " + Name;
    }

    /// <summary>
    /// Works only on a hole that already has a settings object; otherwise it logs and returns
    /// without writing. Write errors are logged rather than thrown.
    /// </summary>
    public override void save()
    {
      if (this._holeConfig == null)
      {
        Log.Error("Invalid save operation.  Configuration does not exist for this sensor.");
        return;
      }

      // Existing children are dropped before setProperties rewrites each key, so anything
      // setProperties does not write is lost from the file.
      this._holeConfig.Settings["configuration"].RemoveChildren();

      setProperties(this._holeConfig);

      try
      {
        this._holeConfig.Save(this._holeConfig.GetPath() + this._holeConfig.GetFile());
      }
      catch (Exception e)
      {
        Log.Error("ERROR saving existing sensor configuration: " + e);
      }
    }

    /// <summary>
    /// Sets the creation date to now and FullPath to the folder actually written. Paths are
    /// compared with trailing slashes and backslashes trimmed, so a\b\ and a\b count as the same
    /// folder and the current file is rewritten in place.
    /// </summary>
    public void saveAsNewConfiguration(string holeConfigPath)
    {
      // A hole loaded from another folder gets a file of its own in the given one.
      if (this._holeConfig == null || this._holeConfig.GetPath().TrimEnd('\\', '/') != holeConfigPath.TrimEnd('\\', '/'))
      {
        this._holeConfig =
          ConfigUtils.createNewConfiguration(holeConfigPath, BaseConfigObject.HOLE_CONFIG_FILE, "configuration");
      }
      else
      {
        this._holeConfig.Settings["configuration"].RemoveChildren();
      }

      DateCreated = getCurrentDate();

      setProperties(this._holeConfig);

      FullPath = this._holeConfig.GetPath();

      try
      {
        this._holeConfig.Save(this._holeConfig.GetPath() + this._holeConfig.GetFile());
      }
      catch (Exception e)
      {
        Log.Error("ERROR saving new sensor configuration: " + e);
      }
    }

    /// <summary>
    /// Copies the values under a new id; a copy under the same id shares the settings object, so
    /// saving either writes the same file, and one under another id is saved as new. The ordinal is
    /// not copied.
    /// </summary>
    public HoleConfig Clone(string newId)
    {
      HoleConfig config = new HoleConfig(newId);

      if (newId == this.Id)
      {
        config._holeConfig = this._holeConfig;
      }

      config.Name = this.Name;
      config.Description = this.Description;
      config.DateCreated = this.DateCreated;

      config._probeId = this._probeId;
      config._inputUnits = this._inputUnits;
      config._outputUnits = this._outputUnits;
      config._increment = this._increment;
      config._initialDepth = this._initialDepth;
      config._topElevation = this._topElevation;
      config._azimuthAngle = this._azimuthAngle;
      config._autoIncSfx = this._autoIncSfx;

      return config;
    }

    /// <summary>
    /// Builds HL plus month, day, hour, minute and second, twelve characters in all; with no year
    /// and nothing below a second, two holes made in the same second, or at the same clock reading
    /// in another year, get the same id.
    /// </summary>
    public static string generateNewId()
    {
      string id = "HL";

      // Caltetix db equivalent to the fmt_date("mmddhhmmss")
      id += DateTime.Now.ToString("MMddHHmmss");

      return id;
    }

    public void setOrdinalPosition(int position)
    {
    }

    public void UpdateCreationDate(string nuDate)
    {
      DateCreated = nuDate;
    }

    private void setFullPath(Xmlconfig holeConfiguration)
    {
      FullPath = holeConfiguration.GetPath();
    }

    /// <summary>
    /// Writes every persisted field, the base-class ordinal included; units are stored as the
    /// UnitType._units entry indexed by the enum's integer value.
    /// </summary>
    private void setProperties
       (Xmlconfig holeConfig)
    {
      holeConfig.Settings[CFG_ID].Value = Id;
      holeConfig.Settings[CFG_NAME].Value = Name;
      holeConfig.Settings[CFG_DESCRIPTION].Value = Description;
      holeConfig.Settings[CFG_CREATION_DATE].Value = DateCreated;
      holeConfig.Settings[CFG_PROBE].SetAttributeValue("ID", this._probeId);

      holeConfig.Settings[CFG_ORDINAL_POSITION].IntValue = this.OrdinalPosition;

      holeConfig.Settings[CFG_INPUT_UNITS].Value = UnitType._units[(int)this._inputUnits];
      holeConfig.Settings[CFG_OUTPUT_UNITS].Value = UnitType._units[(int)this._outputUnits];

      holeConfig.Settings[CFG_INCREMENT].DoubleValue = this._increment;

      holeConfig.Settings[CFG_INITIAL_DEPTH].DoubleValue = this._initialDepth;
      holeConfig.Settings[CFG_AUTO_INC_SFX].IntValue = this._autoIncSfx;

      holeConfig.Settings[CFG_TOP_ELEVATION].DoubleValue = this._topElevation;
      holeConfig.Settings[CFG_AZIMUTH_ANGLE].DoubleValue = this._azimuthAngle;
    }
  }
}
