using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelveLio.Dialogs;
using BelveLio.Settings.Project;
using BelveLio.Settings.Sensor;
using BelveLio.Settings.Workspace;
using GK_405;
using GK_405.View;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs of the program's project tree, each through Program.Main on a workspace of its own.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// An app-data folder holding workspace "Site" with project "Dam" and its sensor "VW1".
        /// </summary>
        public static string NewAppData()
        {
            string dir = WorkspaceTests.NewFolder();
            ProjectConfig project;
            DataLoggerConfig logger;
            WorkspaceTests.NewWorkspace(dir, out project, out logger);
            return dir;
        }

        /// <summary>
        /// Starts the program on the app-data folder and runs act on its main window, which act
        /// leaves open or closes.
        /// </summary>
        public static void RunProgram(string appData, Action<MainForm1> act)
        {
            // As started by the README, with LANG=en_US.UTF-8.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            typeof(Program).GetField("_commonAppDataFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, appData);
            Ui.When<MainForm1>(f =>
            {
                Assert.False(Program.Instance.SplashThread.IsAlive);
                act(f);
                if (!f.IsDisposed) f.Close();
            });
            typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            Ui.Check();
        }

        /// <summary>
        /// Types the key on the dialog, as '>' and '<' step through a settings dialog's panes.
        /// </summary>
        public static void Press(Form dialog, char key)
        {
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { new KeyPressEventArgs(key) });
        }

        public static TreeNode Node(ProjectExplorer tree, string text)
        {
            return All(tree.Nodes).First(n => n.Text == text);
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (TreeNode c in All(n.Nodes)) yield return c;
            }
        }

        /// <summary>
        /// Selects the node as a tap does, then clicks the tree menu's item. New ids are taken
        /// from the clock to the second, so it first waits for the next second.
        /// </summary>
        public static void TreeMenu(ProjectExplorer tree, string node, string item)
        {
            System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond);
            tree.SelectedNode = Node(tree, node);
            MenuItem menu = tree.ContextMenu.MenuItems.Cast<MenuItem>().SelectMany(m => new[] { m }.Concat(m.MenuItems.Cast<MenuItem>())).First(m => m.Text == item);
            menu.PerformClick();
        }

        /// <summary>
        /// The first start asks for a name again when Select is pressed on an empty one, then
        /// makes the named workspace in the folder given.
        /// </summary>
        [Fact]
        public void FirstStartAsksForANameThenMakesTheWorkspace()
        {
            string appData = WorkspaceTests.NewFolder();
            Ui.When<WorkspaceSelectionDialog>(d =>
            {
                Ui.Menu(d, "Select");
                Assert.Equal("...Workspace Name", Ui.Field<Label>(d, "title").Text);
                TextBox field = Ui.Field<TextBox>(d, "idField");
                field.Text = "Site";
                Ui.Menu(d, "Select");
                field.Text = appData + "Workspaces/Site";
                Ui.Menu(d, "Select");
            });
            RunProgram(appData, f => Assert.NotNull(Node(f.ProjectExplorer, "Workspace: Site")));
        }

        /// <summary>
        /// A new name typed where the switch step shows its name field makes a workspace that is
        /// still the current one at the next start.
        /// </summary>
        [Fact]
        public void SwitchToATypedNewNameKeepsTheNewWorkspaceCurrent()
        {
            string appData = NewAppData();
            RunProgram(appData, f =>
            {
                Ui.When<WorkspaceSelectionDialog>(d =>
                {
                    TextBox field = Ui.Field<TextBox>(d, "idField");
                    d.GetChildAtPoint(field.Location + new System.Drawing.Size(5, 5)).Text = "Quarry";
                    Ui.Menu(d, "Select");
                    field.Text = appData + "Workspaces/Quarry";
                    Ui.Menu(d, "Select");
                });
                TreeMenu(f.ProjectExplorer, "Workspace: Site", "Switch Workspace");
                Assert.NotNull(Node(f.ProjectExplorer, "Workspace: Quarry"));
            });
            Assert.Equal("Quarry", WorkspaceManager.initializeConfiguration(appData + "Config.xml", appData + "Conversions.xml").CurrentWorkspace.Name);
        }

        [Fact]
        public void AddProjectAddsItToTreeAndDisk()
        {
            string appData = NewAppData();
            RunProgram(appData, f =>
            {
                Ui.When<ProjectPropertiesDialog>(d =>
                {
                    // A name the workspace has is not added, and the dialog stays for another.
                    Ui.Field<TextBox>(d, "_nameField").Text = "Dam";
                    Ui.Menu(d, "Save Settings");
                    Assert.True(d.Visible);
                    Ui.Field<TextBox>(d, "_nameField").Text = "Spillway";
                    Ui.Menu(d, "Save Settings");
                });
                TreeMenu(f.ProjectExplorer, "Workspace: Site", "Add Project");
                Assert.NotNull(Node(f.ProjectExplorer, "Project: Spillway"));
            });
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(appData + "Config.xml", appData + "Conversions.xml");
            Assert.Contains("Spillway", mgr.CurrentProjects.Select(p => p.Name));
        }

        [Fact]
        public void AddSensorKeepsItAndCancelLeavesNothing()
        {
            string appData = NewAppData();
            RunProgram(appData, f =>
            {
                Ui.When<SensorPropertiesDialog>(d =>
                {
                    // '<' on the first pane and '>' on the last keep their pane; a pasted '/' is
                    // taken out of the name.
                    Press(d, '<');
                    Ui.Find<TextBox>(d, t => t.Text == "Channel1").Text = "V/W2";
                    Press(d, '>');
                    Ui.Find<ComboBox>(d, c => c.Items.Contains("G(R0 - R1)")).Text = "G(R0 - R1)";
                    Press(d, '>');
                    Press(d, '>');
                    // An initial temperature left blank stays unset.
                    Ui.Field<TextBox>(Ui.Find<TemperatureCorrectionPane>(d, p => true), "_initialTemp").Text = "";
                    Press(d, '>');
                    Ui.Menu(d, "Save Settings");
                });
                TreeMenu(f.ProjectExplorer, "Project: Dam", "Add Sensor");
                Assert.NotNull(Node(f.ProjectExplorer, "Sensor: VW2"));

                Ui.When<SensorPropertiesDialog>(d => Ui.Menu(d, "Cancel"));
                TreeMenu(f.ProjectExplorer, "Project: Dam", "Add Sensor");
            });
            ProjectConfig project = WorkspaceManager.initializeConfiguration(appData + "Config.xml", appData + "Conversions.xml").CurrentProjects.Single();
            Assert.Equal(new[] { "VW1", "VW2" }, project.getDataLoggers().Select(l => l.Name).OrderBy(n => n));
            DataLoggerConfig added = DataLoggerConfig.createFromConfiguration(project.getDataLoggers().First(l => l.Name == "VW2").FullPath);
            Assert.Equal(JallaNix.Workspace.Models.OutputCalculation.Type.R0_MINUS_R1, added.SensorList.Single().OutputCalcType);
            Assert.True(double.IsNaN(added.SensorList.Single().InitialTemp));
            Assert.Equal(2, Directory.GetDirectories(project.FullPath).Length);
        }
    
        [Fact]
        public void DeleteMovesSensorAndProjectAside()
        {
            string appData = NewAppData();
            RunProgram(appData, f =>
            {
                Ui.Answer("Yes");
                TreeMenu(f.ProjectExplorer, "Sensor: VW1", "Delete Element");
                Assert.Empty(Node(f.ProjectExplorer, "Project: Dam").Nodes);
                Ui.Answer("Yes");
                TreeMenu(f.ProjectExplorer, "Project: Dam", "Delete Element");
                Assert.Empty(Node(f.ProjectExplorer, "Workspace: Site").Nodes);
            });
            string aside = appData + "Workspaces/temp$$$$/";
            Assert.True(File.Exists(aside + "Site!Dam!VW1/.logger"));
            Assert.True(File.Exists(aside + "Site!Dam/.proj"));
            Assert.Empty(WorkspaceManager.initializeConfiguration(appData + "Config.xml", appData + "Conversions.xml").CurrentProjects);
        }

        [Fact]
        public void SortOldestFirstReordersTheTreeAndQuitKeepsIt()
        {
            string appData = NewAppData();
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(appData + "Config.xml", appData + "Conversions.xml");
            ProjectConfig older = new ProjectConfig("proj_old") { Name = "Older" };
            mgr.addProject(older);
            JallaNix.XMLConfiguration.Xmlconfig file = ConfigUtils.getConfiguration(older.FullPath, ".proj");
            file.Settings["dateCreated"].Value = "01/02/2020 03:04:05";
            file.Commit();
            RunProgram(appData, f =>
            {
                TreeNode ws = Node(f.ProjectExplorer, "Workspace: Site");
                Assert.Equal("Project: Dam", ws.Nodes[0].Text);
                TreeMenu(f.ProjectExplorer, "Workspace: Site", "Oldest first");
                ws = Node(f.ProjectExplorer, "Workspace: Site");
                Assert.Equal("Project: Older", ws.Nodes[0].Text);
                Node(f.ProjectExplorer, "Project: Dam").Expand();
            });
            mgr = WorkspaceManager.initializeConfiguration(appData + "Config.xml", appData + "Conversions.xml");
            Assert.Equal("Oldest first", mgr.Preferences.GetPreference("exportPath", ""));
            Assert.True(mgr.CurrentProjects.Single(p => p.Name == "Dam").IsExpanded);
        }

        /// <summary>
        /// Selects the node, renames it in its settings dialog through Edit Settings, and finds it
        /// selected under its new name.
        /// </summary>
        private static void Edit<T>(MainForm1 f, string node, Action<T> rename, string renamed) where T : Form
        {
            f.ProjectExplorer.SelectedNode = Node(f.ProjectExplorer, node);
            Ui.When<T>(d =>
            {
                rename(d);
                Ui.Menu(d, "Save Settings");
            });
            Ui.Menu(f, "Edit Settings");
            Assert.Equal(renamed, f.ProjectExplorer.CurrentNodeSelection.Text);
        }

        /// <summary>
        /// Each renamed element shows in the tree at once, still selected; a renamed workspace is
        /// still the one loaded at the next start.
        /// </summary>
        [Fact]
        public void EditRenamesProjectWorkspaceAndSensorInTreeAndFile()
        {
            string appData = NewAppData();
            RunProgram(appData, f =>
            {
                Edit<ProjectPropertiesDialog>(f, "Project: Dam", d => Ui.Field<TextBox>(d, "_nameField").Text = "Dam East", "Project: Dam East");
                Edit<WorkspacePropertiesDialog>(f, "Workspace: Site", d => Ui.Field<TextBox>(d, "_nameField").Text = "Site North", "Workspace: Site North");
                Edit<SensorPropertiesDialog>(f, "Sensor: VW1", d => Ui.Find<TextBox>(d, t => t.Text == "VW1").Text = "VW1b", "Sensor: VW1b");
            });
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(appData + "Config.xml", appData + "Conversions.xml");
            Assert.Equal("Site North", mgr.CurrentWorkspace.Name);
            Assert.Equal("Dam East", mgr.CurrentProjects.Single().Name);
        }

        [Fact]
        public void SelectingASensorEnablesLiveReadingsAndSurvivesARedraw()
        {
            RunProgram(NewAppData(), f =>
            {
                ProjectExplorer tree = f.ProjectExplorer;
                tree.SelectedNode = Node(tree, "Sensor: VW1");
                Assert.Equal("VW1", Ui.Field<SensorConfig>(f, "_currentGage").Name);
                Assert.True(Ui.Field<bool>(f, "_liveReadingsEnable"));
                Assert.True(tree.IsSensorSelected);

                tree.RestoreTree(tree.CurrentWorkspaceConfig, tree.CurrentSelection);
                Assert.Equal("Sensor: VW1", tree.CurrentNodeSelection.Text);
            });
        }
    }
}
