/*
 * Holds one workspace's settings and its projects, loaded from an Xmlconfig and written back to
 * it. Projects are kept twice: a Hashtable keyed by id for lookup, and orderedList, an array
 * indexed by each project's ordinal position. Loading places each project in the array by its
 * saved ordinal through FillProjectList, and compacts the array when a listed project cannot be
 * loaded. addProject, delete, moveProjectUp and moveProjectDown keep the array and each project's
 * ordinal in step. save() writes the project entries in array order, renumbers the projects and
 * saves each one, and needs an Xmlconfig created by loading or by saveAsNewConfiguration.
 * CreationDateCompare orders config objects by their creation date string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NLog;
using JallaNix.XMLConfiguration;
using JallaNix.Workspace.Configuration;
using System.Linq;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Workspace configuration class.
    /// </summary>
    public class WorkspaceConfig : BaseConfigObject
    {
        /// <summary>
        /// Setting names read and written by the constructor and setProperties.
        /// </summary>
        private static String CFG_CURRENT = "isCurrent";
        private static String CFG_SHOW_TEMP_SENSOR = "showTempGage";

        private static String CFG_IS_OPEN = "isOpen";

        private Xmlconfig workspaceConfiguration = null;
        /// <summary>
        /// Keyed by project Id. It holds the same projects as orderedList, except for any project
        /// the loader could not place in the array.
        /// </summary>
        private Hashtable projects = new Hashtable();
        private bool isTempSensorShown = false;
        private bool isCurrent = false;
        /// <summary>
        /// Index equals each project's OrdinalPosition. While loading it can hold null slots, which
        /// are removed when a project is missing.
        /// </summary>
        private ProjectConfig[] orderedList = new ProjectConfig[0];

        /// <summary>
        /// Workspace object Constructor - create new workspace
        /// </summary>
        /// <param name="id"></param>
        public WorkspaceConfig(String id) :
            base(id, ConfigurationType.WORKSPACE)
        {
            // Only the empty string gets a generated id: "wkspc_" plus the creation time as
            // yyyyMMdd_HHmmss. A null id is kept as null.
            if ("" == id)
                Id = "wkspc_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }
        /// <summary>
        /// Workspace object Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        public WorkspaceConfig(String id, String name, String description, String fullPath, bool isCurrent) :
            this(id)
        {
            Name = name;
            Description = description;
            // A trailing backslash is added when missing, so "C:\ws" becomes "C:\ws\", and the
            // saved relative project paths can be appended directly.
            FullPath = fullPath.EndsWith("\\") ? fullPath : fullPath + "\\";
            this.isCurrent = isCurrent;
        }
                    
        /// <summary>
        /// Parses (XmlConfiguration)settings and set workspace object variables.
        /// </summary>
        /// <param name="workspaceConfiguration"></param>
        public WorkspaceConfig(Xmlconfig workspaceConfiguration) :
            this(workspaceConfiguration.Settings[CFG_ID].Value)
        {
            // The Xmlconfig is kept so that later save, addProject and delete calls write to the
            // same file.
            this.workspaceConfiguration = workspaceConfiguration;

            var workspacePath = workspaceConfiguration.GetPath();
            FullPath = workspacePath.EndsWith("\\") ? workspacePath : workspacePath + "\\";
            Name = workspaceConfiguration.Settings[CFG_NAME].Value;
            Description = workspaceConfiguration.Settings[CFG_DESCRIPTION].Value;
            DateCreated = workspaceConfiguration.Settings[CFG_CREATION_DATE].Value;
            isCurrent = workspaceConfiguration.Settings[CFG_CURRENT].BoolValue;

            Log.Debug("Workspace " + Name + " init using XMLConfiguration - " + (isCurrent ? "Current" : "Not Current"));

            isTempSensorShown = workspaceConfiguration.Settings[CFG_SHOW_TEMP_SENSOR].BoolValue;

            List<ConfigSetting> childList = workspaceConfiguration.Settings["projects"].GetNamedChildren("project");
            // The array is sized to the number of saved entries before any project loads, so each
            // one can be placed by ordinal.
            orderedList = new ProjectConfig[childList.Count];

            // Do sanity check to use available orders to add projects
            bool orderPositionsChanged = false;

            foreach (ConfigSetting child in childList)
            {
                String folderPath = ConfigUtils.GetConfigString(child, "path");
                // Saved paths are relative to the workspace folder; addProject stores the project
                // id as the path.
                if (FullPath != null) 
                    folderPath = FullPath + folderPath;
                ProjectConfig prj = ProjectConfig.createFromConfiguration(folderPath);
                // "isOpen" is compared case-insensitively with "true", so "True" and "TRUE" both
                // count as open.
                bool isOpen = ConfigUtils.GetConfigString(child, CFG_IS_OPEN).ToLower() == bool.TrueString.ToLower();
                if (prj != null)
                {
                    prj.IsExpanded = isOpen;
                    projects.Add(prj.Id, prj);

                    try { FillProjectList(prj); }
                    catch (IndexOutOfRangeException ex)
                    {
                        Log.Error("Error initializing workspace: " + Name + " - invalid project ordinal position." + ex.Message);
                    }
                }
                else
                {
                    Log.Debug("Project corresponding to path \"" + folderPath + "\" is missing!");
                    orderPositionsChanged = true;
                }
            }

            // When any entry failed to load, the remaining projects are packed to the front and
            // renumbered. For example, slots [A, null, C] become [A, C], and C's ordinal goes from
            // 2 to 1.
            if (orderPositionsChanged)
            {
                // Normalize the order positions
                int ordPos = 0;
                List<ProjectConfig> orderedList2 = new List<ProjectConfig>();
                foreach (ProjectConfig prj in orderedList)
                {
                    if (prj != null)
                    {
                        orderedList2.Add(prj);
                        prj.SetOrdinal(ordPos++);
                    }
                }
                orderedList = orderedList2.ToArray();
            }
        }

        /// <summary>
        /// Places a project in orderedList at its ordinal, or at the next free slot after it. With
        /// three slots and slot 1 taken, a project with ordinal 1 lands in slot 2. A project with
        /// ordinal 5 falls back to the scan for the first null from index 0. The project's ordinal
        /// is then set to the slot it actually got.
        /// </summary>
        private void FillProjectList(ProjectConfig project)
        {
            int index = project.OrdinalPosition;

            // Don't overwrite projects already added: the first free slot from the ordinal on.
            while (index < orderedList.Count() && orderedList[index] != null)
                index++;
            // An ordinal beyond the array, or with every slot from it on taken, falls back to the
            // first empty slot from the start.
            if (index >= orderedList.Count())
            {
                // lastIndx is incremented after each test, so it ends one past the empty slot;
                // hence the minus one below.
                int lastIndx = 0;
                while (orderedList[lastIndx++] != null)
                    ;
                index = lastIndx - 1;
            }

            orderedList[index] = project;
            project.SetOrdinal(index);
        }

        /// <summary>
        /// Set workspace configuration properties from variables.
        /// </summary>
        /// <param name="workspaceConfiguration"></param>
        private void setProperties(Xmlconfig workspaceConfiguration)
        {
            // Writes the workspace-level values only; project entries are written by save() and
            // addProject.
            workspaceConfiguration.Settings[CFG_ID].Value = Id;
            workspaceConfiguration.Settings[CFG_NAME].Value = Name;
            workspaceConfiguration.Settings[CFG_DESCRIPTION].Value = Description;
            workspaceConfiguration.Settings[CFG_CURRENT].BoolValue = isCurrent;
            workspaceConfiguration.Settings[CFG_CREATION_DATE].Value = DateCreated;
            workspaceConfiguration.Settings[CFG_SHOW_TEMP_SENSOR].BoolValue = isTempSensorShown;
        }

        /// <summary>
        /// Add project to the hashtable added and the workspace configuration file
        /// </summary>
        /// <param name="project"></param>
        public void addProject(ProjectConfig project)
        {
            // A workspace not yet saved has no file to list the project in.
            if (workspaceConfiguration == null)
                throw new CaltetixConfigurationException("Invalid add operation.  Configuration does not exist for this workspace.");

            // A null or empty id, or an id already present, is rejected before anything is
            // written.
            if (project.Id == null || project.Id.Length == 0 || projects.ContainsKey(project.Id))
                throw new CaltetixConfigurationException("Project with this ID already exists");

            // Names must also be unique across the workspace; the comparison is case-sensitive.
            foreach (ProjectConfig p in projects.Values)
            {
                if (p.Name.Equals(project.Name))
                    throw new CaltetixConfigurationException("Project with Name: " + project.Name + " already exists");
            }

            // The project is written into its own folder, FullPath plus its id, before it is
            // listed.
            project.saveAsNewConfiguration(FullPath + project.Id);
            projects.Add(project.Id, project);

            // The new project is appended at the end of the order, and its ordinal becomes the old
            // length. Adding to [A, B] gives [A, B, P], with P at ordinal 2.
            ProjectConfig[] orderedList2 = new ProjectConfig[orderedList.Length + 1];
            int ordPos;
            for (ordPos = 0; ordPos < orderedList.Length; ordPos++)
            {
                orderedList2[ordPos] = orderedList[ordPos];
            }
            orderedList2[ordPos] = project;
            orderedList = orderedList2;
            project.SetOrdinal(ordPos);

            {
                // The path is stored relative to the workspace, and the project starts collapsed.
                ConfigSetting newProject = workspaceConfiguration.Settings["projects/project##"];
                newProject["id"].Value = project.Id;
                newProject["path"].Value = project.Id;
                newProject["isOpen"].BoolValue = false;

                try
                {
                    // A failed Commit is only logged; the project stays in memory and on disk in
                    // its folder.
                    workspaceConfiguration.Commit();
                }
                catch (Exception ex)
                {
                    Log.Error("ERROR saving new Project in workspace configuration: ", ex);
                }
            }
        }

        public bool ContainsProject(String id)
        {
            if (projects.ContainsKey(id))
                return true;

            return false;
        }

        /// <summary>
        /// Create a workspace object from configuration.
        /// </summary>
        /// <param name="workspaceConfigPath"></param>
        /// <returns></returns>
        public static WorkspaceConfig createFromConfiguration(String workspaceConfigPath)
        {
            // Returns null when no workspace configuration file is found at the path.
            WorkspaceConfig workspaceConfig = null;
            Xmlconfig workspaceConfigXmlConfig = ConfigUtils.getConfiguration(workspaceConfigPath, WKSPC_CONFIG_FILE);

            if (workspaceConfigXmlConfig != null)
                workspaceConfig = new WorkspaceConfig(workspaceConfigXmlConfig);

            return workspaceConfig;
        }

        /// <summary>
        /// Deletes the given project from the workspace.
        /// </summary>
        /// <param name="childObject"></param>
        /// 
        public override bool delete(BaseConfigObject childObject)
        {
            // Objects whose runtime type fails this check against ProjectConfig are logged and
            // rejected with false.
            if (childObject.GetType().IsAssignableFrom(typeof(ProjectConfig)))
            {
                ProjectConfig projectConfig = (ProjectConfig)childObject;
                try
                {
                    projects.Remove(projectConfig.Id);
                    // The slot is cleared first and the array is then rebuilt to projects.Count
                    // entries in the old order, with each project renumbered. For example,
                    // deleting B from [A, B, C] gives [A, C], and C's ordinal becomes 1.
                    orderedList[projectConfig.OrdinalPosition] = null;

                    // Create a new one based off currently available projects
                    ProjectConfig[] orderedList2 = new ProjectConfig[projects.Count];
                    int i = 0, j = 0;
                    for (; i < orderedList.Length; i++)
                    {
                        if (orderedList[i] != null)
                        {
                            orderedList2[j] = orderedList[i];
                            orderedList2[j].SetOrdinal(j++);
                        }
                    }
                    orderedList = orderedList2;

                    // If save() throws because the workspace has no configuration, false is
                    // returned, but the project has already left both collections.
                    save();
                }
                catch (CaltetixConfigurationException e)
                {
                    Log.Error("Workspace delete failed: " + e.Message);
                    return false;
                }
            }
            else
            {
                Log.Error("Workspace delete failed: wrong object type: " + childObject.GetType().Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks each project in Hashtable order, which is not the display order, and returns the
        /// first logger found, or null.
        /// </summary>
        public DataLoggerConfig findDataLogger(String loggerID)
        {
            DataLoggerConfig logger = null;
            foreach (ProjectConfig prj in projects.Values)
            {
                logger = prj.findDataLogger(loggerID);
                if (logger != null)
                    break;
            }
            return logger;
        }

        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                isCurrent = value;
            }
        }

        public override String GetLabel()
        {
            // Falls back to the description when the name is null.
            if (Name == null)
                return Description;
            return Name;
        }

        public ProjectConfig GetProject(String id)
        {
            if (!projects.ContainsKey(id))
                return null;
            return (ProjectConfig)projects[id];
        }

        /// <summary>
        /// Searches in display order and returns the first id whose name matches exactly, or ""
        /// when none does.
        /// </summary>
        public string GetProjectId(String name)
        {
            foreach (ProjectConfig project in orderedList)
            {
                if (project != null)
                    if (project.Name == name)
                        return project.Id;
            }
            return "";
        }

        /// <summary>
        /// Returns "" for an unknown id.
        /// </summary>
        public String GetProjectName(String id)
        {
            if (!projects.ContainsKey(id))
                return "";
            return ((ProjectConfig)projects[id]).Name;
        }

        /// <summary>
        /// Returns the internal array itself, so callers see later reorders and can affect them.
        /// </summary>
        public ProjectConfig[] getProjects()
        {
            if (orderedList == null)
                orderedList = new ProjectConfig[0];
            return orderedList;
        }

        /// <summary>
        /// Static method opens a workspace configuration and determines if the current flag is true
        /// </summary>
        /// <param name="workspaceConfigPath"></param>
        /// <returns></returns>
        public static bool IsCurrentWorkspace(string workspaceConfigPath)
        {
            // Reads only the current flag without building a WorkspaceConfig or loading any
            // project; false when no file is found.
            Xmlconfig workspaceConfigXmlConfig = ConfigUtils.getConfiguration(workspaceConfigPath, WKSPC_CONFIG_FILE);

            if (workspaceConfigXmlConfig == null)
                return false;

            return workspaceConfigXmlConfig.Settings[CFG_CURRENT].BoolValue;
        }

        /// <summary>
        /// Swaps the project with the one before it and updates both ordinals. For example, a
        /// project at 2 moves to 1, and the former slot-1 project moves to 2. At ordinal 0 nothing
        /// happens.
        /// </summary>
        public void moveProjectUp(ProjectConfig projectConfig)
        {
            if (projectConfig.OrdinalPosition > 0)
            {
                int index = projectConfig.OrdinalPosition - 1;
                orderedList[projectConfig.OrdinalPosition] = orderedList[index];
                orderedList[projectConfig.OrdinalPosition].SetOrdinal(projectConfig.OrdinalPosition);
                orderedList[index] = projectConfig;
                projectConfig.SetOrdinal(index);
            }
        }

        /// <summary>
        /// Swaps the project with the one after it. For the last project, reading the next index
        /// throws before any write, and the catch leaves the order unchanged.
        /// </summary>
        public void moveProjectDown(ProjectConfig projectConfig)
        {
            if (projectConfig.OrdinalPosition >= 0)
            {
                try
                {
                    int index = projectConfig.OrdinalPosition + 1;
                    orderedList[projectConfig.OrdinalPosition] = orderedList[index];
                    orderedList[projectConfig.OrdinalPosition].SetOrdinal(projectConfig.OrdinalPosition);
                    orderedList[index] = projectConfig;
                    projectConfig.SetOrdinal(index);
                }
                catch (IndexOutOfRangeException) { }
            }
        }

        /// <summary>
        /// Creates the file, or empties its "configuration" section, and writes only the workspace
        /// values with a fresh creation date. Project entries are written later by addProject and
        /// save().
        /// </summary>
        public void saveAsNewConfiguration(String workspaceConfigPath)
        {
            if (workspaceConfiguration == null)
                workspaceConfiguration = ConfigUtils.createNewConfiguration(workspaceConfigPath, WKSPC_CONFIG_FILE, "configuration");
            else
                workspaceConfiguration.Settings["configuration"].RemoveChildren();

            DateCreated = getCurrentDate();
            setProperties(workspaceConfiguration);

            try
            {
                workspaceConfiguration.Save(workspaceConfiguration.GetPath() + workspaceConfiguration.GetFile());
            }
            catch(CaltetixConfigurationException e)
            {
                Log.Log( LogLevel.Error, "Error saving new project configuration: " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the "projects" entries from orderedList, skipping null slots, and then writes
        /// the file. An entry whose Commit fails keeps neither its ordinal update nor its project
        /// save, while the later projects still get consecutive ordinals.
        /// </summary>
        public override void save()
        {
            if (workspaceConfiguration == null)
                throw new CaltetixConfigurationException("Invalid save operation.  Configuration does not exist for this workspace.");

            workspaceConfiguration.Clean();
            setProperties(workspaceConfiguration);

            int count = 0;
            workspaceConfiguration.Settings["projects"].RemoveChildren();

            if (orderedList != null)
            {
                foreach (ProjectConfig project in orderedList)
                {
                    if (project != null)
                    {
                        ConfigSetting newChild = workspaceConfiguration.Settings["projects/project##"];
                        newChild["id"].Value = project.Id;
                        newChild["path"].Value = project.Id;
                        newChild["isOpen"].BoolValue = project.IsExpanded;
                        try
                        {
                            workspaceConfiguration.Commit();
                        }
                        catch (Exception ex)
                        {
                            Log.Error("ERROR saving new child in workspace configuration: ", ex);
                            continue;
                        }
                        project.SetOrdinal(count++);
                        project.save();
                    }
                }
            }
            try
            {
                // A failure to write the file is swallowed without logging.
                workspaceConfiguration.Save(workspaceConfiguration.GetPath() + workspaceConfiguration.GetFile());
            }
            catch(CaltetixConfigurationException)
            {}
        }

        /// <summary>
        /// Changes only the in-memory values; save() writes them.
        /// </summary>
        public void UpdateParams(String name, String description)
        {
            Name = name;
            Description = description;
        }
    }

    /// <summary>
    /// Comparator class for list sorting by creation date.
    /// </summary>
    public class CreationDateCompare : IComparer<BaseConfigObject>
    {
        private int sortOrder = 1;

        public CreationDateCompare(int order)
        {
            sortOrder = order;
        }

        public int Compare(BaseConfigObject x, BaseConfigObject y)
        {
            // Both dates must match "MM/dd/yyyy HH:mm:ss" exactly, or ParseExact throws
            // FormatException and the sort fails.
            return
                DateTime.ParseExact(y.DateCreated, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
                .CompareTo(DateTime.ParseExact(x.DateCreated, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))
                 * sortOrder;
        }
    }
}
