using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelveLio.Connections;
using BelveLio.Dialogs;
using BelveLio.Serial;
using BelveLio.utils;
using BelveLio.Settings.Project;
using BelveLio.Settings.Sensor;
using BelveLio.Settings.Workspace;
using GK_405.Model;
using JallaNix.Workspace.AppPrefs;
using JallaNix.Workspace.Configuration;

namespace GK_405.View
{
    /// <summary>
    /// The main window: the project tree of the current workspace, with the commands for the
    /// selected element.
    /// </summary>
    public class MainForm1 : DialogBase
    {
        /// <summary>
        /// The main window replaces the splash: set before the base constructor runs, so the
        /// splash's thread has ended before this window measures or draws anything.
        /// </summary>
        private readonly bool _splashEnded = EndSplash();
        private ProjectExplorer _projectExplorer;
        private SensorConfig _currentGage;
        private bool _liveReadingsEnable;

        private MenuItem menuLiveReadings = new MenuItem();
        private MenuItem menuMain = new MenuItem();
        private MenuItem menuEdit = new MenuItem();
        private MenuItem menuDataFiles = new MenuItem();
        private MenuItem menuViewData = new MenuItem();
        private MenuItem menuExportData = new MenuItem();
        private MenuItem menuExportFormatted = new MenuItem();
        private MenuItem menuDeleteData = new MenuItem();
        private MenuItem menuExit = new MenuItem();

        public MainForm1()
        {
            Text = Program.Instance.AppName;
            ClientSize = new System.Drawing.Size(240, 268);

            _projectExplorer = new ProjectExplorer(Program.Instance.WorkspaceMgr.CurrentWorkspace, _hiRes);
            _projectExplorer.Dock = DockStyle.Fill;
            Controls.Add(_projectExplorer);

            menuLiveReadings.Text = "Readings";
            menuLiveReadings.Click += menuLiveReadings_Click;
            mainMenu1.MenuItems.Add(menuLiveReadings);
            menuMain.Text = "Menu";
            menuEdit.Text = "Edit Settings";
            menuEdit.Click += delegate { EditExplorerElement(); };
            menuExit.Text = "Exit";
            menuExit.Click += delegate { Close(); };
            menuDataFiles.Text = "Data Files";
            menuDataFiles.Enabled = false;
            menuViewData.Text = "View";
            menuViewData.Click += menuViewData_Click;
            menuExportData.Text = "Export";
            menuExportData.Click += delegate { ExportDataFiles(false); };
            menuExportFormatted.Text = "Export Formatted";
            menuExportFormatted.Click += delegate { ExportDataFiles(true); };
            menuDeleteData.Text = "Delete";
            menuDeleteData.Click += menuDeleteData_Click;
            menuDataFiles.MenuItems.Add(menuViewData);
            menuDataFiles.MenuItems.Add(menuExportData);
            menuDataFiles.MenuItems.Add(menuExportFormatted);
            menuDataFiles.MenuItems.Add(menuDeleteData);
            menuMain.MenuItems.Add(menuDataFiles);
            menuMain.MenuItems.Add(menuEdit);
            menuMain.MenuItems.Add(new MenuItem("-"));
            menuMain.MenuItems.Add(menuExit);
            mainMenu1.MenuItems.Add(menuMain);

            // However the window closes, the workspace and the preferences are saved.
            Closed += delegate { Program.Instance.ExitApplication(); };
        }

        private static bool EndSplash()
        {
            Splash.MainWindowUp();
            Program.Instance.SplashThread.Join();
            return true;
        }

        public ProjectExplorer ProjectExplorer
        {
            get { return _projectExplorer; }
        }

        /// <summary>
        /// The sensor selected in the tree, or null.
        /// </summary>
        public SensorConfig CurrentGage
        {
            set { _currentGage = value; }
        }

        /// <summary>
        /// Set while a sensor is selected, so its readings and data files can be reached.
        /// </summary>
        public bool LiveReadingsEnable
        {
            set
            {
                _liveReadingsEnable = value;
                menuDataFiles.Enabled = value;
            }
        }

        /// <summary>
        /// Opens the settings dialog of the selected workspace, project or sensor, and redraws the
        /// tree when they are saved.
        /// </summary>
        public void EditExplorerElement()
        {
            BaseConfigObject selected = _projectExplorer.CurrentSelection;
            TreeNode node = _projectExplorer.CurrentNodeSelection;
            Form dlg;
            switch (selected.ConfigType)
            {
                case ConfigurationType.WORKSPACE:
                    dlg = new WorkspacePropertiesDialog((WorkspaceConfig)selected, node);
                    break;
                case ConfigurationType.PROJECT:
                    dlg = new ProjectPropertiesDialog((ProjectConfig)selected, node);
                    break;
                default:
                    dlg = new SensorPropertiesDialog(node.Parent, (DataLoggerConfig)selected, 0);
                    break;
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                DataLoggerConfig logger = selected as DataLoggerConfig;
                // As when it was added, the sensor's node is named after its sensor.
                if (logger != null && logger.SensorList.Count > 0)
                {
                    logger.Name = logger.SensorList[logger.SensorList.Count - 1].Name;
                    // The tree is drawn from the project's own loggers, not the one reloaded here.
                    ((ProjectConfig)node.Parent.Tag).getDataLoggers().First(l => l.Id == logger.Id).Name = logger.Name;
                    logger.save();
                    ((ProjectConfig)node.Parent.Tag).save();
                }
                _projectExplorer.RestoreTree(Program.Instance.WorkspaceMgr.CurrentWorkspace, selected);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Connects to the remote module, offering another port while that fails, and shows the
        /// live readings of the selected sensor, or the raw readings when none is selected. The
        /// screen's Abort closes the program.
        /// </summary>
        private void menuLiveReadings_Click(object sender, EventArgs e)
        {
            Preferences prefs = Program.Instance.WorkspaceMgr.Preferences;
            SerialPortConnection connection = new SerialPortConnection(prefs.LastComPort, 9600);
            while (!Open(connection))
            {
                ReConnectDialog reconnect = new ReConnectDialog(prefs.LastComPort);
                DialogResult retry = reconnect.ShowDialog();
                // The list names the ports as Windows CE does, "COM5:".
                string port = reconnect.ComPort.TrimEnd(':');
                reconnect.Dispose();
                if (retry != DialogResult.Yes)
                {
                    return;
                }
                prefs.LastComPort = port;
                connection = new SerialPortConnection(port, 9600);
            }

            LiveReadingsBase screen;
            if (_liveReadingsEnable && _currentGage != null)
            {
                screen = new LiveSensorReadings(new Sensor(_projectExplorer.CurrentLoggerConfig, _currentGage), connection, "");
            }
            else
            {
                screen = new LiveRawReadings(connection, "");
            }
            DialogResult result = screen.ShowDialog();
            screen.Dispose();
            connection.Close();
            if (result == DialogResult.Abort)
            {
                Close();
            }
        }

        private static bool Open(SerialPortConnection connection)
        {
            try
            {
                return connection.Open();
            }
            catch (ConnectionException ex)
            {
                Program.Log.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The selected sensor with its data files that hold data, newest first; none when it has no
        /// data folder.
        /// </summary>
        private string[] DataFiles(out Sensor sensor)
        {
            sensor = new Sensor(_projectExplorer.CurrentLoggerConfig, _currentGage);
            string[] files = Directory.Exists(sensor.DataPath) ? Directory.GetFiles(sensor.DataPath).Where(f => new FileInfo(f).Length > 0).ToArray() : new string[0];
            if (files.Length == 0)
            {
                MessageBox.Show("Sensor " + sensor.Name + " has no data files.", "Data Files");
            }
            return files.OrderByDescending(f => File.GetLastWriteTime(f)).ToArray();
        }

        /// <summary>
        /// Shows the sensor's newest data file, under the header its readings are saved with.
        /// </summary>
        private void menuViewData_Click(object sender, EventArgs e)
        {
            Sensor sensor;
            string[] files = DataFiles(out sensor);
            if (files.Length == 0)
            {
                return;
            }
            string header = "", unused = "";
            sensor.CreateHeader(ref header, ref unused, false);
            // The header takes ';' where the culture writes decimal commas; the file keeps ','.
            string[] columns = header.Split(',', ';');
            DataViewer viewer = new DataViewer(files[0], sensor.Name, columns, columns.Select(c => 45).ToArray());
            viewer.ShowDialog();
            viewer.Dispose();
        }

        /// <summary>
        /// Exports chosen data files of the sensor, as they are or in the extended format its
        /// metadata describes.
        /// </summary>
        private void ExportDataFiles(bool formatted)
        {
            Sensor sensor;
            string[] files = DataFiles(out sensor);
            if (files.Length == 0)
            {
                return;
            }
            DataExportDialog export = formatted
                ? new DataExportDialog(files, sensor.Name, true, sensor.CreateMetaData())
                : new DataExportDialog(files, sensor.Name, true);
            export.ShowDialog();
            export.Dispose();
        }

        private void menuDeleteData_Click(object sender, EventArgs e)
        {
            Sensor sensor;
            string[] files = DataFiles(out sensor);
            if (files.Length == 0)
            {
                return;
            }
            DeleteDataFilesDlg delete = new DeleteDataFilesDlg(files, sensor.Name);
            delete.ShowDialog();
            delete.Dispose();
        }
    }
}
