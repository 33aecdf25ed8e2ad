/*
 * Shows one workspace as a tree: a workspace root, its projects below it and each project's data
 * loggers below those, sorted by creation date. A selection runs through AfterSelect into
 * SetExplorerVars, which records the selected workspace, project or logger and sensor, turns
 * context-menu items on or off and updates the main form's live-readings state. Any structural
 * change (add, delete, re-sort, workspace switch) rebuilds the whole tree through RestoreTree and
 * then selects and repaints the node matching the remembered config. The _noReselect flag keeps
 * selection events raised during a rebuild or repaint from running the selection logic again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using JallaNix.ImporterExporter;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Manager;
using BelveLio.Dialogs;
using BelveLio.Resources;
using BelveLio.Settings.Project;
using BelveLio.Settings.Sensor;
using JallaNix.Workspace.Models;

namespace GK_405.View
{
    /// <summary>  
    /// File Browser user control  
    /// </summary>  

    public class ProjectExplorer : TreeView
    {
        /// <summary>
        /// Index of the single root node in Nodes. Its value also matches the closed-workspace
        /// image, which is the first image added in InitializeTreeView.
        /// </summary>
        const int WORKSPACE = 0;

        #region member vars

        private IContainer components;
        /// <summary>
        /// While true, projectExplorer_AfterSelect returns at once, so setting SelectedNode from
        /// code does not re-run SetExplorerVars.
        /// </summary>
        private bool _noReselect;
        private bool _hiRes;
        /// <summary>
        /// Passed to CreationDateCompare when projects and loggers are sorted; the constructor and
        /// the two sort menu handlers set it.
        /// </summary>
        private int _sortOrder = 1;		// 1 = newest first; -1 = oldest first

        /// <summary>
        /// Holds "Workspace", "Project" or "Sensor" once something is selected; FindNodeToSelect
        /// uses it to find the node again after a rebuild, and the delete prompt shows it.
        /// </summary>
        private string _currentlyDisplaying = "";

        /// <summary>
        /// The node whose config is current. It can still point at a node of the previous tree
        /// while RestoreTree runs, until FindNodeToSelect replaces it.
        /// </summary>
        private TreeNode _currentNodeSelection;
        /// <summary>
        /// The last node painted with highlight colours by PaintSelectedNode; the next accepted
        /// selection sets its colours back to normal.
        /// </summary>
        private TreeNode _nodeToDeselect;

        private WorkspaceConfig _currentWorkspaceConfig;
        private ProjectConfig _currentProjectConfig;
        private DataLoggerConfig _currentLoggerConfig;
        private SensorConfig _currentGageConfig;

        private ImageList _myImageList;

        /// <summary>
        /// Context-menu items kept as fields so SetExplorerVars and SetSensorVars can turn them on
        /// or off to suit the selected node type.
        /// </summary>
        readonly MenuItem _mnuSwWrkspc = new MenuItem();
        readonly MenuItem _mnuAddProj = new MenuItem();
        readonly MenuItem _mnuAddGage = new MenuItem();
        readonly MenuItem _mnuDeleteElement = new MenuItem();
        readonly MenuItem _mnuEditSets = new MenuItem();
        readonly MenuItem _mnuSortElements = new MenuItem();

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // treeView1 
            // 
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "treeView1";
            this.Size = new System.Drawing.Size(240, 241);
            this.TabIndex = 0;
            // 
            // ProjectExplorer 
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Name = "ProjectExplorer";
            this.ResumeLayout(false);
        }

        #endregion

        #region constructors
        /// <summary>
        /// The workspace config and the hi-res flag must both be stored before InitializeTreeView,
        /// because DrawTree reads both.
        /// </summary>
        public ProjectExplorer(WorkspaceConfig wrkSpcConfig, bool isHiRes)
        {
            InitializeComponent();

            _currentWorkspaceConfig = wrkSpcConfig;

            Location = new Point(0, 0);
            Name = "treeView1";

            // Any stored value other than "Newest first" gives oldest first (-1); if nothing is
            // stored, the default "Newest first" gives 1.
            var sortOrder = WorkspaceManager.getInstance().Preferences
                    .GetPreference("exportPath", "Newest first");
            _sortOrder = sortOrder == "Newest first" ? 1 : -1;

            _hiRes = isHiRes;

            InitializeTreeView();
        }

        #endregion

        #region properties
        public string CurrentlyDisplaying
        {
            get { return _currentlyDisplaying; }
        }

        public TreeNode CurrentNodeSelection
        {
            get { return _currentNodeSelection; }
        }

        public DataLoggerConfig CurrentLoggerConfig
        {
            get { return _currentLoggerConfig; }
            
            set { _currentLoggerConfig = value; }
        }

        public SensorConfig CurrentGageConfig
        {
            get { return _currentGageConfig; }
            
            set { _currentGageConfig = value; }
        }

        public ProjectConfig CurrentProjectConfig
        {
            get { return _currentProjectConfig; }
            
            set { _currentProjectConfig = value; }
        }

        public BaseConfigObject CurrentSelection
        {
            // Casts the selected node's tag; throws NullReferenceException if nothing has been
            // selected yet.
            get { return (BaseConfigObject)_currentNodeSelection.Tag; }
        }

        public WorkspaceConfig CurrentWorkspaceConfig
        {
            get { return _currentWorkspaceConfig; }
            
            set { _currentWorkspaceConfig = value; }
        }

        public bool IsSensorSelected
        {
            get
            {
                // True when the selected node holds a data logger, which is the node type that
                // stands for a sensor in this tree.
                return ((BaseConfigObject)_currentNodeSelection.Tag).ConfigType == ConfigurationType.DATA_LOGGER;
            }
        }

        public bool IsProjectSelected
        {
            get
            {
                return ((BaseConfigObject)_currentNodeSelection.Tag).ConfigType == ConfigurationType.PROJECT;
            }
        }

        #endregion

        /// <summary>
        /// Asks the user to confirm, then moves the element's folder into a "temp$$$$" folder under
        /// the shared workspaces folder instead of erasing it. Returns "Yes" or "No" from the
        /// dialog result, or "" when a workspace was chosen.
        /// </summary>
        private string DeleteConfigElement()
        {
            TreeNode parent = _currentNodeSelection.Parent;
            string name = ((BaseConfigObject)_currentNodeSelection.Tag).Name;
            BaseConfigObject config = (BaseConfigObject)_currentNodeSelection.Tag;
            // MessageBoxDefaultButton.Button2 makes No the default answer.
            DialogResult resYesNo = MessageBox.Show("Are your sure that you want to delete " + _currentlyDisplaying + " element: " + name + "?",
                                                    "Delete Element", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                    MessageBoxDefaultButton.Button2);

            switch (resYesNo)
            {
                case DialogResult.Yes:
                    Cursor.Current = Cursors.WaitCursor;

                    var deletedPath = config.FullPath;

                    var targetDir = Program.SharedWorkspacesFolder + "temp$$$$\\";
                    if (!Directory.Exists(targetDir))
                        Directory.CreateDirectory(targetDir);

                    // A workspace needs a second confirmation. On OK it is unregistered, its
                    // folder is moved to temp$$$$\<name>, replacing any earlier copy there, and
                    // the user must pick another workspace. Either way the method ends here.
                    if (config.GetType() == typeof(WorkspaceConfig))
                    {
                        var rslt = MessageBox.Show("Removal of this workspace will terminate this session and require selection of another workspace. The current workspace may be restored at a later time.\n\nOK to continue?", "Delete Workspace?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (rslt == DialogResult.OK)
                        {
                            Program.Instance.WorkspaceMgr.RemoveWorkspace((WorkspaceConfig)config);
                            targetDir += name;
                            if (Directory.Exists(targetDir))
                            {
                                Directory.Delete(targetDir, true);
                            }

                            // Directory.Move fails if the target exists, which is why any earlier
                            // copy is deleted first.
                            Directory.Move(deletedPath, targetDir);

                            Cursor.Current = Cursors.Default;
                            SwitchWorkspace();
                        }

                        Cursor.Current = Cursors.Default;
                        return "";
                    }

                    // The parent config removes the child. The tree is then rebuilt with the
                    // parent's config as the selection to restore. The parent TreeNode was
                    // captured before the rebuild, so its Tag is still readable afterwards.
                    if (((BaseConfigObject)parent.Tag).delete(config))
                    {
                        var workspace = Program.Instance.WorkspaceMgr.CurrentWorkspace;

                        RestoreTree(workspace, (BaseConfigObject)parent.Tag);

                        if (parent.Tag == null)
                            targetDir += name + "\\";
                        else if (parent.Tag.GetType() == typeof(ProjectConfig))
                        {
                            // The backup folder name joins the ancestor names with "!", for
                            // example workspace "W", project "P" and logger "L" give
                            // temp$$$$\W!P!L\. For a deleted logger, selection moves to the
                            // project and live readings stop.
                            targetDir += ((WorkspaceConfig)parent.Parent.Tag).Name + "!" +
                                         ((ProjectConfig)parent.Tag).Name + "!" + name + "\\";
                            _currentNodeSelection = parent;
                            _currentNodeSelection.Tag = parent.Tag;
                            Program.MainForm.CurrentGage = null;
                            Program.MainForm.LiveReadingsEnable = false;
                        }
                        else if (parent.Tag.GetType() == typeof(WorkspaceConfig))
                            targetDir += ((WorkspaceConfig)parent.Tag).Name + "!" + name + "\\";
                        else
                            targetDir += name + "\\";

                        if (Directory.Exists(targetDir))
                        {
                            Directory.Delete(targetDir, true);
                        }

                        Directory.Move(deletedPath, targetDir);
                    }
                    break;
                case DialogResult.No:
                    break;
            }

            Cursor.Current = Cursors.Default;

            return resYesNo.ToString();
        }

        /// <summary>
        /// Has to run before DrawTree, which always writes to Nodes[0] and would otherwise add a
        /// second root after the old one.
        /// </summary>
        private void DeleteTree()
        {
            if (Nodes != null && Nodes.Count > WORKSPACE)
            {
                Nodes.Clear();
            }
        }

        /// <summary>
        /// Builds the nodes in the same order as the sorted lists, so the counters iCnt and iCnt1
        /// are the indexes of the nodes just added. Image indexes: 0 closed workspace, 1 open
        /// workspace, 2 project, 3 logger.
        /// </summary>
        private void DrawTree(WorkspaceConfig parent)
        {
            int iCnt = 0, iCnt1;

            _currentWorkspaceConfig = parent;

            BeginUpdate();

            ImageList = _myImageList;

            if (_hiRes)
            {
                ImageList.ImageSize = new Size(32, 32);
            }

            Nodes.Add("Workspace: " + parent.Name);

            Nodes[WORKSPACE].ImageIndex = WORKSPACE;
            Nodes[WORKSPACE].Tag = parent;

            List<BaseConfigObject> prjLst = parent.getProjects().Cast<BaseConfigObject>().ToList();
            // CreationDateCompare gets _sortOrder, 1 for newest first or -1 for oldest first.
            prjLst.Sort(new CreationDateCompare(_sortOrder));

            foreach (ProjectConfig x in prjLst)
            {
                Nodes[WORKSPACE].Nodes.Add("Project: " + x.Name);

                Nodes[WORKSPACE].Nodes[iCnt].ImageIndex = 2;	// PROJECT
                Nodes[WORKSPACE].Nodes[iCnt].SelectedImageIndex = 2;
                Nodes[WORKSPACE].Nodes[iCnt].Tag = x;

                var dlList = x.getDataLoggers().Cast<BaseConfigObject>().ToList();
                // If the comparer throws while loggers are sorted, the error is ignored and the
                // loggers are listed in whatever order the list then holds.
                try
                {
                    dlList.Sort(new CreationDateCompare(_sortOrder));
                }
                catch (InvalidOperationException)
                {
                }
                catch (FormatException)
                {
                }

                iCnt1 = 0;

                foreach (DataLoggerConfig y in dlList)
                {
                    Nodes[WORKSPACE].Nodes[iCnt].Nodes.Add($"Sensor: {y.Name}");
					
                    Nodes[WORKSPACE].Nodes[iCnt].Nodes[iCnt1].ImageIndex = 3;	    // LOGGER
                    Nodes[WORKSPACE].Nodes[iCnt].Nodes[iCnt1].SelectedImageIndex = 3;

                    Nodes[WORKSPACE].Nodes[iCnt].Nodes[iCnt1].Tag = y;

                    iCnt1++;
                }

                iCnt++;
            }

            // Expand raises AfterExpand, which switches the root icon to the open workspace.
            Nodes[WORKSPACE].Expand();
            iCnt = 0;
            // Restores each project's expanded state from IsExpanded, which the expand and
            // collapse handlers keep up to date.
            foreach (ProjectConfig prj in prjLst)
            {
                if (prj.IsExpanded)
                {
                    Nodes[WORKSPACE].Nodes[iCnt].Expand();
                }

                iCnt++;
            }

            // With no projects the root is collapsed, which shows the closed icon; otherwise it
            // also shows the open icon while selected.
            if (iCnt == 0)
            {
                Nodes[WORKSPACE].Collapse();
            }
            else
            {
                Nodes[WORKSPACE].SelectedImageIndex = 1;
            }

            EndUpdate();
        }

        /// <summary>
        /// The image order has to match the indexes DrawTree uses. The tree is drawn before the
        /// event handlers are attached, so the first draw raises no expand events.
        /// </summary>
        private void InitializeTreeView()
        {
            _myImageList = new ImageList();

            _myImageList.Images.Add(MyResources.GetImage("IMG_WRKSPC_CLOSED"));
            _myImageList.Images.Add(MyResources.GetImage("IMG_WRKSPC_OPEN"));
            _myImageList.Images.Add(MyResources.GetImage("IMG_PROJECT"));
            _myImageList.Images.Add(MyResources.GetImage("IMG_GAGE"));

            DrawTree(_currentWorkspaceConfig);

            Visible = true;

            AfterSelect += projectExplorer_AfterSelect;
            AfterExpand += projectExplorer_AfterExpand;
            AfterCollapse += projectExplorer_AfterCollapse;

            ContextMenu contextMenu = new ContextMenu();

            _mnuSwWrkspc.Text = "Switch Workspace";
            _mnuSwWrkspc.Click += switchWorkspaceMenu_Click;
            contextMenu.MenuItems.Add(_mnuSwWrkspc);

            _mnuAddProj.Text = "Add Project";
            _mnuAddProj.Click += addProjectMenu_Click;
            contextMenu.MenuItems.Add(_mnuAddProj);

            _mnuAddGage.Text = "Add Sensor";
            _mnuAddGage.Click += addGageMenu_Click;
            contextMenu.MenuItems.Add(_mnuAddGage);

            MenuItem separator = new MenuItem { Text = "-" };
            contextMenu.MenuItems.Add(separator);

            _mnuDeleteElement.Text = "Delete Element";
            _mnuDeleteElement.Click += deleteElement_Click;
            contextMenu.MenuItems.Add(_mnuDeleteElement);

            separator = new MenuItem { Text = "-" };
            contextMenu.MenuItems.Add(separator);

            _mnuEditSets.Text = "Edit Settings";
            _mnuEditSets.Click += editSettingsMenu_Click;
            contextMenu.MenuItems.Add(_mnuEditSets);
			
            // "Sort Elements" has two child items. Each handler unchecks both items, checks the
            // one clicked and redraws.
            _mnuSortElements.Text = "Sort Elements";
			
            MenuItem item = new MenuItem { Text = "Newest first" };
            _mnuSortElements.MenuItems.Add(item);
            item.Click += SortNewestFirst_Click;

            item = new MenuItem { Text = "Oldest first" };
            _mnuSortElements.MenuItems.Add(item);
            item.Click += SortOldestFirst_Click;

            contextMenu.MenuItems.Add(_mnuSortElements);

            // At this point item is the "Oldest first" entry. Index 0 is "Newest first".
            if (_sortOrder < 0)
            {
                item.Checked = true;
            }
            else
            {
                ((MenuItem)_mnuSortElements.MenuItems[0]).Checked = true;
            }

            ContextMenu = contextMenu;
        }

        /// <summary>
        /// Setting SelectedNode raises AfterSelect, so callers that must not re-run selection logic
        /// set _noReselect first. Any exception while painting is ignored.
        /// </summary>
        private void PaintSelectedNode()
        {
            if (_currentNodeSelection != null)
            {
                try
                {
                    SelectedNode = _currentNodeSelection;
                    SelectedNode.ForeColor = SystemColors.HighlightText;
                    SelectedNode.BackColor = SystemColors.Highlight;
                    // Mono draws those colours only while the tree has the focus.
                    Focus();

                    // Remembered so that the next accepted selection can undo these colours.
                    _nodeToDeselect = SelectedNode;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A logger node's parent is always a project node in DrawTree, which is why the parent's
        /// tag can be cast to ProjectConfig.
        /// </summary>
        private void SetSensorVars(SensorConfig config)
        {
            _currentlyDisplaying = "Sensor";
            _currentGageConfig = config;
            _currentProjectConfig = (ProjectConfig)_currentNodeSelection.Parent.Tag;

            _mnuAddProj.Enabled = false;
            _mnuAddGage.Enabled = false;
            _mnuDeleteElement.Enabled = true;
            _mnuSortElements.Enabled = false;

            Program.MainForm.CurrentGage = _currentGageConfig;
            // Live readings stay on only while a sensor config is present.
            Program.MainForm.LiveReadingsEnable = (null != _currentGageConfig);
        }

        /// <summary>
        /// Finds the node in the freshly drawn tree that matches the remembered config and paints
        /// it as selected. An unknown value returns without painting.
        /// </summary>
        public void FindNodeToSelect(string displaying)
        {
            switch (displaying)
            {
                case "Project":
                    foreach (TreeNode projectNode in Nodes[WORKSPACE].Nodes)
                    {
                        // Compared by reference. If no project node matches, the previous
                        // _currentNodeSelection is left unchanged.
                        if ((ProjectConfig)projectNode.Tag == _currentProjectConfig)
                        {
                            _currentNodeSelection = projectNode;
                            break;
                        }
                    }
                    break;
                case "Sensor":
                    // Cleared first so the outer loop can tell whether the inner loop found a
                    // match; if none is found, nothing is painted.
                    _currentNodeSelection = null;
                    foreach (TreeNode projectNode in Nodes[WORKSPACE].Nodes)
                    {
                        foreach (TreeNode loggerNode in projectNode.Nodes)
                        {
                            // By id: the selection holds the sensor's logger as reloaded from
                            // disk, the redrawn node the project's own copy.
                            if (((DataLoggerConfig)loggerNode.Tag).Id == _currentLoggerConfig.Id)
                            {
                                _currentNodeSelection = loggerNode;
                                break;
                            }
                        }

                        // The inner break only leaves the logger loop, so the project loop needs
                        // its own exit.
                        if (_currentNodeSelection != null)
                            break;
                    }
                    break;
                case "Workspace":
                    _currentNodeSelection = Nodes[WORKSPACE];
                    break;
                default:
                    return;
            }

            PaintSelectedNode();
        }

        /// <summary>
        /// Clears and redraws the tree, sets the explorer state from configObject and re-selects
        /// its node. _noReselect keeps the selections made on the way from re-entering
        /// projectExplorer_AfterSelect.
        /// </summary>
        public void RestoreTree(WorkspaceConfig parentWrkspc, BaseConfigObject configObject)
        {
            _noReselect = true;

            DeleteTree();
            DrawTree(parentWrkspc);

            SetExplorerVars(configObject);
            FindNodeToSelect(_currentlyDisplaying);

            _noReselect = false;
        }

        /// <summary>
        /// Returns false for a null config, or for a logger whose config cannot be reloaded or has
        /// no sensor named like the logger. AfterSelect then restores the previous selection.
        /// Workspace and project selections always return true.
        /// </summary>
        public bool SetExplorerVars(BaseConfigObject bco)
        {
            if (bco == null)
                return false;

            switch (bco.ConfigType)
            {
                case ConfigurationType.WORKSPACE:
                    _currentlyDisplaying = "Workspace";
                    _currentWorkspaceConfig = (WorkspaceConfig)bco;
                    _currentProjectConfig = null;
                    Program.MainForm.LiveReadingsEnable = false;
                    _mnuAddProj.Enabled = true;
                    _mnuAddGage.Enabled = false;
                    _mnuSortElements.Enabled = true;

                    break;
                case ConfigurationType.PROJECT:
                    _currentlyDisplaying = "Project";
                    _currentProjectConfig = (ProjectConfig)bco;
                    Program.MainForm.LiveReadingsEnable = false;
                    _mnuAddGage.Enabled = true;
                    _mnuAddProj.Enabled = false;
                    _mnuSortElements.Enabled = true;
                    break;
                case ConfigurationType.DATA_LOGGER:
                    // The logger is reloaded from its folder on every selection and stored as the
                    // current node's tag, so _currentNodeSelection must already point at the node
                    // for bco.
                    DataLoggerConfig loggerCfg =
                        DataLoggerConfig.createFromConfiguration(bco.FullPath);
                    _currentNodeSelection.Tag = loggerCfg;

                    if (loggerCfg == null)
                        return false;

                    bool result = false;

                    //	Go through sensor list; find matching gage
                    foreach (SensorConfig sensorCfg in loggerCfg.SensorList)
                    {
                        // The sensor is found by name. addGageMenu_Click names a new logger after
                        // the last sensor in its list, so that sensor is the one that matches.
                        if (result = (loggerCfg.Name == sensorCfg.Name))
                        {
                            _currentLoggerConfig = loggerCfg;
                            SetSensorVars(sensorCfg);
                            break;
                        }
                    }

                    return result;
            }

            return true;
        }

        /// <summary>
        /// If the dialog is not closed with OK, the tree is left as it is. Otherwise the tree is
        /// rebuilt from the workspace manager's current workspace, with that workspace itself
        /// selected.
        /// </summary>
        public void SwitchWorkspace()
        {
            WorkspaceSelectionDialog wrkDlg =
                        new WorkspaceSelectionDialog("SELSAVIO-405", false);
            DialogResult dlgRslt = wrkDlg.ShowDialog();

            if (dlgRslt != DialogResult.OK)
                return;

            //	New workspace has been selected; restore tree
            WorkspaceConfig currentWrkspc =
                        Program.Instance.WorkspaceMgr.CurrentWorkspace;
            RestoreTree(currentWrkspc, currentWrkspc);

            Visible = true;
        }

        #region event handlers
        /// <summary>
        /// Only reachable with a project selected, since SetExplorerVars enables "Add Sensor" only
        /// for projects. The new logger's folder is the project's FullPath followed by the new id
        /// and a backslash.
        /// </summary>
        private void addGageMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            TreeNode projectNode = _currentNodeSelection;

            // The new logger is added to the project before the dialog, so the dialog sees it in
            // place; Cancel undoes this by removing it and cleaning its folder.
            string id = DataLoggerConfig.generateNewId();
            string path = string.Format("{0}{1}\\", ((ProjectConfig)projectNode.Tag).FullPath, id);

            DataLoggerConfig dlConfig =
                new DataLoggerConfig(id, path, DateTime.Now)
                {
                    Model = DataLoggerModel.DataLoggerModels.GK405
                };

            ((ProjectConfig)projectNode.Tag).addDataLogger(dlConfig);

            SensorPropertiesDialog gageDlg = new SensorPropertiesDialog(projectNode, dlConfig);
            DialogResult result = gageDlg.ShowDialog();

            if (result == DialogResult.Cancel)
            {
                string oldPath = dlConfig.FullPath;
                ((ProjectConfig)projectNode.Tag).delete(dlConfig);

                RestoreTree(_currentWorkspaceConfig, (ProjectConfig)projectNode.Tag);
                // The logger's folder path is read before it is removed from the project, then
                // passed to ImportExport.CleanUp.
                ImportExport.CleanUp(oldPath);
            }
            else
            {
                // New loggers start with no interval length, single-interval mode, no data file
                // name and periodic file mode.
                dlConfig.IntervalLength = 0;
                dlConfig.IsSingleIntervalEnabled = true;

                /** make sure that no default filename is assigned for a new logger */
                dlConfig.DataFileName = "";
                dlConfig.DataFileModeType = DataFileMode.Type.Periodic;

                List<SensorConfig> gageLst = dlConfig.SensorList;

                if (gageLst != null && gageLst.Count > 0)
                {
                    // Name and description are taken from the last sensor in the list, which
                    // SetExplorerVars later relies on to match the logger to its sensor.
                    dlConfig.Name = gageLst[gageLst.Count - 1].Name;
                    dlConfig.Description = gageLst[gageLst.Count - 1].Id;
                }

                // The logger is saved before the project, then the tree is redrawn with the
                // project still selected.
                dlConfig.save();
                ((ProjectConfig)projectNode.Tag).save();

                RestoreTree(_currentWorkspaceConfig, (ProjectConfig)projectNode.Tag);
            }

            Visible = true;
        }

        /// <summary>
        /// Only reachable with the workspace selected ("Add Project" is enabled only there), so the
        /// parent node's tag is a WorkspaceConfig.
        /// </summary>
        private void addProjectMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            TreeNode parentNode = _currentNodeSelection;

            ProjectPropertiesDialog projectDlg =
                new ProjectPropertiesDialog(parentNode);
            DialogResult result = projectDlg.ShowDialog();

            if (result == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                TreeNode projectNode = new TreeNode(projectDlg.Project.Name) { Tag = projectDlg.Project };

                parentNode.Nodes.Add(projectNode);
                // RestoreTree clears and redraws every node, so the tree shown afterwards comes
                // from the workspace config with the new project selected.
                Program.MainForm.ProjectExplorer.RestoreTree((WorkspaceConfig)parentNode.Tag, projectDlg.Project);

                Cursor.Current = Cursors.Default;
            }

            projectDlg.Dispose();

            Program.MainForm.Visible = true;
        }

        private void deleteElement_Click(object sender, EventArgs e)
        {
            DeleteConfigElement();
        }

        private void editSettingsMenu_Click(object sender, EventArgs e)
        {
            Program.MainForm.EditExplorerElement();
        }

        /// <summary>
        /// Clears a project's IsExpanded flag so DrawTree leaves it collapsed on the next rebuild;
        /// a collapsed workspace gets the closed icon.
        /// </summary>
        private void projectExplorer_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.PROJECT)
            {
                ((ProjectConfig)e.Node.Tag).IsExpanded = false;
            }
            else if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.WORKSPACE)
            {
                e.Node.ImageIndex = 0;
                e.Node.SelectedImageIndex = 0;
            }
        }

        /// <summary>
        /// Sets a project's IsExpanded flag so DrawTree expands it again on the next rebuild; an
        /// expanded workspace gets the open icon.
        /// </summary>
        private void projectExplorer_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.PROJECT)
            {
                ((ProjectConfig)e.Node.Tag).IsExpanded = true;
            }
            else if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.WORKSPACE)
            {
                e.Node.ImageIndex = 1;
                e.Node.SelectedImageIndex = 1;
            }
        }

        /// <summary>
        /// Accepts the new node only if SetExplorerVars succeeds. Otherwise the previous node is
        /// selected again under _noReselect, so repainting it does not raise this handler again.
        /// </summary>
        private void projectExplorer_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (_noReselect)
                return;

            TreeNode saveNode = _currentNodeSelection;
            _currentNodeSelection = e.Node;

            if (SetExplorerVars((BaseConfigObject)e.Node.Tag))
            {
                if (_nodeToDeselect != null)
                {
                    // Undoes the highlight PaintSelectedNode set, using dark blue text on the
                    // window colour.
                    _nodeToDeselect.ForeColor = Color.DarkBlue;
                    _nodeToDeselect.BackColor = SystemColors.Window;

                    _nodeToDeselect = null;
                }
            }
            else
            {
                _currentNodeSelection = saveNode;
                _noReselect = true;
                PaintSelectedNode();
                _noReselect = false;
            }
        }

        private void SortNewestFirst_Click(object sender, EventArgs e)
        {
            foreach (MenuItem item in _mnuSortElements.MenuItems)
            {
                item.Checked = false;
            }

            ((MenuItem)sender).Checked = true;

            // The order is stored in the preferences so the constructor reads it back next time.
            // The tree is then rebuilt with the current selection kept.
            WorkspaceManager.getInstance().Preferences.SetPreference("exportPath", "Newest first");
            _sortOrder = 1;

            RestoreTree(_currentWorkspaceConfig, (BaseConfigObject)_currentNodeSelection.Tag);
        }

        private void SortOldestFirst_Click(object sender, EventArgs e)
        {
            foreach (MenuItem item in _mnuSortElements.MenuItems)
            {
                item.Checked = false;
            }

            ((MenuItem)sender).Checked = true;

            // Same steps as SortNewestFirst_Click with -1 and "Oldest first"; it needs a current
            // selection, because its tag is passed to RestoreTree.
            WorkspaceManager.getInstance().Preferences.SetPreference("exportPath", "Oldest first");
            _sortOrder = -1;

            RestoreTree(_currentWorkspaceConfig, (BaseConfigObject)_currentNodeSelection.Tag);
        }

        /// <summary>
        /// Same as choosing a workspace from the dialog in SwitchWorkspace; cancelling leaves the
        /// tree unchanged.
        /// </summary>
        private void switchWorkspaceMenu_Click(object sender, EventArgs e)
        {
            SwitchWorkspace();
        }
        #endregion
    }
}
