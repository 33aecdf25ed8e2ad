/*
 * Keeps a probe library's settings and its probes in memory and writes them back to its XML
 * configuration file. Probes are held twice: in a Hashtable keyed by probe id for lookup, and in
 * an array whose index is each probe's ordinal position, which gives their order. Loading from an
 * Xmlconfig first reads the header settings. It then loads each listed probe from a folder under
 * the library path and slots it by ordinal. AddProbe and delete change both collections and write
 * the file, while the move methods only reorder in memory until save runs; save and AddProbe need
 * a backing configuration, which comes from loading or from saveAsNewConfiguration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JallaNix.XMLConfiguration;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Object to contain the probe library configuration.  Probes are configured within the
    /// probe configurations.
    /// </summary>
        
    public class ProbeLibConfig : BaseConfigObject, IEquatable<ProbeLibConfig>
    {    
        /// <summary>
        /// Setting key for the current-library flag, read by the loading constructor and written by
        /// setProperties.
        /// </summary>
        private static string CFG_CURRENT = "isCurrent";

        /// <summary>
        /// Backing XML configuration; null until the library is loaded from a file or
        /// saveAsNewConfiguration runs, and save and AddProbe throw while it is null.
        /// </summary>
        private Xmlconfig _prbLibConfiguration;
        private bool _isCurrent;
        /// <summary>
        /// Can hold a probe that has no slot in the ordered array, when its stored ordinal could
        /// not be placed during loading.
        /// </summary>
        private Hashtable _probes = new Hashtable();  // indexed by probe id
        /// <summary>
        /// Probes in ordinal order, where each index should equal that probe's OrdinalPosition;
        /// after loading it can contain null slots for probe files that did not load, which save
        /// and delete compact away.
        /// </summary>
        private ProbeConfig[] _orderedList;
        #region Properties

        public bool IsCurrent
        {
            get { return _isCurrent; }
            set { _isCurrent = value; }
        }

        public ProbeConfig[] Probes { 
            
            get { 
                // A null array is replaced by an empty one, so callers and AddProbe's length check
                // never see null; the array returned is the field itself.
                if (_orderedList == null) _orderedList = new ProbeConfig[0];
                return _orderedList; 
            } 
        }  

        #endregion

        #region Constructors

        public ProbeLibConfig(String id) : base (id, ConfigurationType.PROB_LIB)
        {
            // An empty id is replaced by a generated "prblib_" id with a yyyyMMdd_HHmmss
            // timestamp; a null id is not equal to "" and stays as passed.
            if ("".Equals(id))
            {
                // Id must not be null - it is not explicity set in the UI because it is readonly (ToString in this case)
                Id = "prblib_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            }
        }

        public ProbeLibConfig(String id, String name, String description, String fullPath, 
            bool isCurrent)
            : this(id)
        {
            this.Name = name;
            this.Description = description;
            
            // Paths keep a trailing backslash so probe folders can be appended directly, e.g.
            // "libs\a" becomes "libs\a\"; fullPath must not be null because EndsWith is called on
            // it.
            this.FullPath = fullPath.EndsWith("\\") ? fullPath :  fullPath + "\\";
            this._isCurrent = isCurrent;
        }

        /// <summary>
        /// Create Probe Library configuration object from existing configuration file
        /// </summary>
        /// <param name="prblibConfiguration"></param>
        public ProbeLibConfig(Xmlconfig prblibConfiguration) : this(prblibConfiguration.Settings[CFG_ID].Value)
        {
            String path = "";
            
            this._prbLibConfiguration = prblibConfiguration;

            // The folder holding the configuration file becomes the library path, and each probe's
            // stored relative path is appended to it below.
            path = prblibConfiguration.GetPath();
            this.FullPath =  path.EndsWith("\\") ? path :  path + "\\";

            this.Name = prblibConfiguration.Settings[CFG_NAME].Value;
            this.Description = prblibConfiguration.Settings[CFG_DESCRIPTION].Value;
            this.DateCreated = prblibConfiguration.Settings[CFG_CREATION_DATE].Value;
            this._isCurrent = prblibConfiguration.Settings[CFG_CURRENT].BoolValue;

            List<ConfigSetting> probeList;

            probeList = prblibConfiguration.Settings["probes"].GetNamedChildren("probe");
            // Sized to the number of listed entries; an entry whose probe file fails to load
            // leaves its slot null.
            _orderedList = new ProbeConfig[probeList.Count];
            foreach (ConfigSetting probe_cfg in probeList)
            {
                String prbPath;

                prbPath = ConfigUtils.GetConfigString(probe_cfg, "path");
                if (this.FullPath != null)
                {
                    prbPath = this.FullPath + prbPath;
                }

                ProbeConfig probe;
                probe = ProbeConfig.createFromConfiguration(prbPath);
                if (probe != null)
                {
                    // Hashtable.Add throws ArgumentException if two entries load probes with the
                    // same id.
                    _probes.Add(probe.Id, probe);
                    try
                    {
                        // An ordinal at or past the array end, or a negative one, throws here; the
                        // probe stays in _probes but gets no slot in the ordered array.
                        FillProbeList(probe);
                    }
                    catch (IndexOutOfRangeException indexOutOfRange)
                    {
                        // When this is thrown,  the probe ordinality does not work
                        // The probe library has errors and the user will need to reconfigure it
                        Log.Error("Error initializing Probe Library: " + Name + " - invalid probe ordinal position." + indexOutOfRange.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Places the probe in the first empty slot at or after its stored ordinal and renumbers it
        /// to that slot, so duplicate ordinals are pushed forward. For example, three probes stored
        /// with ordinals 0, 0, 1 end in slots 0, 1, 2. If no empty slot exists before the end, the
        /// IndexOutOfRangeException reaches the constructor's handler.
        /// </summary>
        private void FillProbeList(ProbeConfig probe)
        {
            int newIndex = probe.OrdinalPosition;

            while (_orderedList[newIndex++] != null);
            // The loop's post-increment stops one past the empty slot, so the index is stepped
            // back before storing.
            _orderedList[--newIndex] = probe;
            probe.SetOrdinal(newIndex);
        }
        #endregion

        /// <summary>
        /// Libraries are equal when name and id match and their ordered arrays have the same
        /// length; the probes themselves are not compared, and null slots count toward the length.
        /// </summary>
        public bool Equals(ProbeLibConfig other)
        {
            if (Name == other.Name && Id == other.Id)
            {
                if (this.Probes.Length.Equals(other.Probes.Length))
                {
                    return true;
                }
            }
            return false;
        }

        #region Config Mgmt

        public bool ContainsProbe(String id)
        {
            if (_probes.ContainsKey(id))
            {
                return true;
            }
            else 
            {
                return false;
            }
        }

        public ProbeConfig GetProbe(String id)
        {
            // Null and empty ids return null before the Hashtable lookup, which rejects null keys.
            if (id == null || "".Equals(id))
                return null; 
            
            if (!_probes.ContainsKey(id)) return null;
            return (ProbeConfig)_probes[id];
        }

        public String GetProbeId(String name)
        {
            // Linear scan in ordinal order; the first probe with the matching name wins, null
            // slots are passed over, and "" means no match.
            foreach (ProbeConfig probe in Probes)
            {
                if (probe != null && probe.Name == name) return probe.Id;
            }
            return "";
        }

        public ProbeConfig GetProbeWithSerialNum(String serNum)
        {
            // A probe whose file failed to load leaves an empty slot, which is passed over.
            foreach (ProbeConfig probe in Probes)
            {
                if (probe != null && probe.SerialNumber == serNum) return probe;
            }
            return null;
        }

        public String GetProbeName(String id)
        {
            // Unlike GetProbe, a null id goes straight to the Hashtable, which throws
            // ArgumentNullException for a null key.
            if (!_probes.ContainsKey(id))
                return "";

            return ((ProbeConfig)_probes[id]).Name;
        }

        public void UpdateParams(String name, String description)
        {
            this.Name = name;
            this.Description = description;
        }

        public override String GetLabel()
        {
            // Falls back to Description when no name is set.
            if (Name == null)
                return this.Description;
            return this.Name;
        }

        /// <summary>
        ///  The inherited delete method enforces the deletion protocol.
        ///  Do it.
        /// </summary>
        /// <param name="childObject"></param>
        /// <returns></returns>
        public override bool delete(BaseConfigObject childObject)
        {
            // Asks whether a ProbeConfig is assignable to the child's runtime type, which holds
            // for a ProbeConfig instance; other types are logged and rejected.
            if (childObject.GetType().IsAssignableFrom(typeof(ProbeConfig)))
            {
                try
                {
                    ProbeConfig probe;
                    probe = (ProbeConfig)childObject;
                    this._probes.Remove(probe.Id);
                    // The slot is cleared, then the remaining probes are copied forward into a new
                    // array sized to the hashtable count, renumbering ordinals from zero. For
                    // example, deleting B from A, B, C leaves A at 0 and C at 1.
                    this._orderedList[probe.OrdinalPosition] = null;

                    ProbeConfig[] newOrderedList = new ProbeConfig[this._probes.Count];
                    int oldIdx;
                    int newIdx;
                    for (oldIdx = 0, newIdx = 0; oldIdx < this._orderedList.Length; oldIdx++)
                    {
                        if (this._orderedList[oldIdx] != null)
                        {
                            newOrderedList[newIdx] = this._orderedList[oldIdx];
                            newOrderedList[newIdx].SetOrdinal(newIdx++);
                        }
                    }
                    this._orderedList = newOrderedList;
                    // If save throws because no backing configuration exists, false is returned,
                    // but the probe is already gone from both collections in memory.
                    save();    // save the probe lib node to complete the delete operation
                }
                catch (CaltetixConfigurationException ex)
                {
                    Log.Error("Probe Library delete failed: " + ex.Message);
                    return false;
                }
            }
            else 
            {
                Log.Error("Probe Library delete failed: wrong object type: " + childObject.GetType().Name);
                return false;
            }
            return true;
        }

        #endregion

        #region Configuration Management

        /// <summary>
        /// Static factory method for configurations
        /// 
        /// An alternative would be to implement a static "load" instance
        /// method instead and thereby take advantage of the constructor
        /// chaining.
        /// </summary>
        /// <param name="probeLibConfigPath"></param>
        /// <returns></returns>
        public static ProbeLibConfig createFromConfiguration(String probeLibConfigPath)
        {
            ProbeLibConfig prbLibConfig = null;
            // Returns null when no configuration is read from the folder; otherwise the Xmlconfig
            // constructor builds the library and loads its probes.
            Xmlconfig config = ConfigUtils.getConfiguration(probeLibConfigPath, PROBE_LIB_CONFIG_FILE);
            if (config != null)
            {
                prbLibConfig = new ProbeLibConfig(config);
            }
            return prbLibConfig;
        }

        public override void save()
        {
            if (this._prbLibConfiguration == null)
                throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this probe library.");

            // Header settings are rewritten and the probe entries cleared, then one entry per
            // non-null probe is written in ordinal order.
            _prbLibConfiguration.Clean();
            setProperties(_prbLibConfiguration);

            int i = 0; // ordinal position
            _prbLibConfiguration.Settings["probes"].RemoveChildren();
            if (this._orderedList != null)
            {
                foreach (ProbeConfig probe in this._orderedList)
                {
                    if (probe != null)
                    {                    
                        ConfigSetting probeCfg = _prbLibConfiguration.Settings["probes/probe##"];
                        probeCfg["id"].Value = probe.Id;
                        // Both id and path hold the probe id, because each probe lives in a folder
                        // named by its id under the library path, as AddProbe creates it and the
                        // loading constructor reads it.
                        probeCfg["path"].Value = probe.Id;
                        try
                        {
                            _prbLibConfiguration.Commit();
                            
                        }
                        catch (Exception error)
                        {
                            Log.Error("ERROR saving new child in probe library configuration: ", error);
                            // A probe whose entry fails to commit keeps its old ordinal and is not
                            // saved, and the counter is not advanced, so committed probes still
                            // get consecutive ordinals.
                            continue;
                        }
                        // Ordinals come from the counter, so gaps close: A, null, C becomes A at 0
                        // and C at 1.
                        probe.SetOrdinal(i++);
                        probe.save();
                    }
                }
                // Empty slots are dropped, so each ordinal is again the probe's index.
                this._orderedList = Array.FindAll(this._orderedList, probe => probe != null);
            }            
            try
            {
                // Writes the file to its own folder and name; a CaltetixConfigurationException
                // from the write is swallowed, so save gives no sign of it.
                _prbLibConfiguration.Save(_prbLibConfiguration.GetPath() + _prbLibConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException) 
            {
                // nothing to do;
            }
        }

        public void AddProbe(ProbeConfig probe) 
        {
            // A library not yet saved has no file to list the probe in.
            if (this._prbLibConfiguration == null)
                throw new CaltetixConfigurationException("Invalid add operation.  Configuration does not exist for this probe library.");

            // Besides the configuration check, the id must be set and unused, and the name must be
            // set and not used by any probe in _probes, compared case-sensitively.
            if (probe.Id == null || probe.Id.Length==0)
                throw new CaltetixConfigurationException("Invalid Probe ID!");

            if (this._probes.ContainsKey(probe.Id)) {
                throw new CaltetixConfigurationException("Probe with this ID already exists");
            }
            if (String.IsNullOrEmpty(probe.Name))
            {
                throw new CaltetixConfigurationException("Probe must have a name");
            }

            foreach (ProbeConfig prb in this._probes.Values)
            {
                if (prb.Name.Equals(probe.Name))
                {
                    throw new CaltetixConfigurationException("Probe with Name: " + probe.Name + " already exists");
                }
            }

            // The probe's own configuration goes in a folder named by its id under the library
            // path, matching the relative path stored in the entry below.
            probe.saveAsNewConfiguration(this.FullPath + probe.Id);
            _probes.Add(probe.Id, probe);

            // Reading Probes first replaces a null array with an empty one, so the copy loop can
            // use _orderedList.Length. With three slots the new array has four and the probe gets
            // ordinal 3; existing null slots are copied as they are.
            ProbeConfig[] newList = new ProbeConfig[this.Probes.Length + 1];
            int idx;
            for (idx = 0; idx < this._orderedList.Length; idx++)
            {
                newList[idx] = this._orderedList[idx];
            }
            newList[idx] = probe;
            this._orderedList = newList;
            probe.SetOrdinal(idx);
            

            ConfigSetting probeListEntry = _prbLibConfiguration.Settings["probes/probe##"];
            probeListEntry["id"].Value = probe.Id;
            probeListEntry["path"].Value = probe.Id;
            // New entries start with isOpen set to false.
            probeListEntry["isOpen"].BoolValue = false;
            try
            {
                _prbLibConfiguration.Commit();
                
            }
            catch (Exception err)
            {
                // A failed commit is only logged; the probe stays added in memory and its entry is
                // written again by the next save.
                Log.Error("ERROR saving new Probe in Probe Library configuration: ", err);
                // nothing to do.
            }
        }

        /// <summary>
        /// Creates and saves a new configuration for the Probe Library
        /// </summary>
        /// <param name="prbLibConfigPath">Folder in which the probe library file should be placed</param>
        public void saveAsNewConfiguration(String prbLibConfigPath)
        {                       
            // On first use the configuration file is created in the given folder with
            // "configuration" as its root; on later calls the children of the "configuration"
            // setting are cleared instead.
            if (this._prbLibConfiguration == null)
            {
                this._prbLibConfiguration = ConfigUtils.createNewConfiguration(prbLibConfigPath, PROBE_LIB_CONFIG_FILE, "configuration");
            }
            else 
            {
                _prbLibConfiguration.Settings["configuration"].RemoveChildren();
            }
            
            // DateCreated is reset to the current date on every call, and only header settings are
            // written here; probe entries come from AddProbe or save.
            this.DateCreated = getCurrentDate();
            setProperties(_prbLibConfiguration);

            try
            {                
                _prbLibConfiguration.Save(_prbLibConfiguration.GetPath() + _prbLibConfiguration.GetFile());
            }
            catch (CaltetixConfigurationException e)
            {
                Log.Error("Error saving new probe configuration: " + e.Message);
            }
        }

        /// <summary>
        /// Writes the five header settings under the same keys the loading constructor reads, so
        /// saving and reloading restores id, name, description, current flag and creation date.
        /// </summary>
        private void setProperties(Xmlconfig probeLibConfiguration)
        {
            probeLibConfiguration.Settings[CFG_ID].Value = this.Id;
            probeLibConfiguration.Settings[CFG_NAME].Value = this.Name;
            probeLibConfiguration.Settings[CFG_DESCRIPTION].Value = this.Description;
            probeLibConfiguration.Settings[CFG_CURRENT].BoolValue = this._isCurrent;
            probeLibConfiguration.Settings[CFG_CREATION_DATE].Value = this.DateCreated;
        }

        #endregion

        #region order managment

        public void moveProbeUp(ProbeConfig probeConfig)
        {
            // Swaps the probe with its predecessor and updates both ordinals; the neighbour is
            // moved into the probe's slot before the probe takes the earlier one. For example, a
            // probe at 2 moves to 1 and the probe at 1 moves to 2.
            if (probeConfig.OrdinalPosition > 0)
            {
                int priorPosition = probeConfig.OrdinalPosition - 1;
                this._orderedList[probeConfig.OrdinalPosition] = this._orderedList[priorPosition];
                this._orderedList[probeConfig.OrdinalPosition].SetOrdinal(probeConfig.OrdinalPosition);

                this._orderedList[priorPosition] = probeConfig;
                probeConfig.SetOrdinal( priorPosition);
            }
        }
        public void moveProbeDown(ProbeConfig probeConfig)
        {
            // At the last slot, reading the next index throws before anything is written, so the
            // caught exception leaves the order unchanged; like moveProbeUp, nothing is persisted
            // until save.
            if (probeConfig.OrdinalPosition >= 0)
            {
                try
                {
                    int nextPosition = probeConfig.OrdinalPosition + 1;
                    this._orderedList[probeConfig.OrdinalPosition] = this._orderedList[nextPosition];
                    this._orderedList[probeConfig.OrdinalPosition].SetOrdinal(probeConfig.OrdinalPosition);

                    this._orderedList[nextPosition] = probeConfig;
                    probeConfig.SetOrdinal(nextPosition);
                }
                catch (IndexOutOfRangeException) { } // ignore this exception
            }
        }

        #endregion
    }
}
