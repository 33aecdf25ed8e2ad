/*
 * Starts the application: Main creates the single Program instance, runs a splash screen on its
 * own thread, then loads the workspace configuration. It opens the main form only when a workspace
 * is ready and no initialization error was recorded. Configuration files and shared workspaces sit
 * under one absolute folder, built once by the static constructor. LoadConfigurations tries the
 * saved configuration first. It then falls back to the first known workspace or to a workspace
 * selection dialog, and it stops the splash thread before any dialog appears. ExitApplication
 * saves the current workspace and the preferences through the same manager.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using NLog;

using BelveLio;
using BelveLio.Dialogs;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.AppPrefs;

using GK_405.View;

namespace GK_405
{
    public class Program
    {
        /// <summary>
        /// Shared logger exposed through Log; its setter replaces the logger for every later call,
        /// including the calls made inside this class.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("*");
        private static string _folderSeperator;
        private static string _commonAppDataFolder;

        // Singleton design here - only make one instance of Program
        public static Program Instance
        {
            // Null until Main assigns the instance, so any caller reached before that gets null.
            get { return _program; }
        }
        private static Program _program;

        public static Logger Log 
        { 
            get { return _logger; }
            set { _logger = value; }
        }

        /// <summary>
        /// Assigned only in Main, just before the message loop starts, so it stays null while the
        /// configuration loads.
        /// </summary>
        public static MainForm1 MainForm {get; private set;}
  
        public bool WorkspaceLoaded { get; private set; }
        /// <summary>
        /// Set when LoadConfigurations catches an exception; Main then skips opening the main form.
        /// </summary>
        public bool ProgramInitException { get; private set; }

        public WorkspaceManager WorkspaceMgr { get; set; }

        public Thread SplashThread { get; private set; }

        public string AppName 
        { 
            get { return _appName;}
            set { _appName = value;}
        }
        /// <summary>
        /// The default name keeps its surrounding double quotes as part of the value.
        /// </summary>
        private string _appName = "\"SELSAVIO-405 VWRA\"";
        public string FolderSeperator
        {get {return _folderSeperator;}}

        public static string CommonAppDataFolder
        { get { return _commonAppDataFolder; } }

        /// <summary>
        /// Always ends with the separator, so a file name can be appended directly, the same way
        /// Config.xml is appended to CommonAppDataFolder.
        /// </summary>
        public static string SharedWorkspacesFolder
        { get { return _commonAppDataFolder + "Workspaces" + _folderSeperator;}}

        static Program()
        {
            // Common App Data folder, for Workspaces and Program level preferences/logging
            _folderSeperator = Path.DirectorySeparatorChar.ToString();
            // Built from the root separator, so the folder is absolute on the device, for example
            // "\Application Data\Caltetix\SELSAVIO-405\".
            _commonAppDataFolder = _folderSeperator 
                + "Application Data" + _folderSeperator 
                + "Caltetix" + _folderSeperator
                + "SELSAVIO-405" + _folderSeperator;
        }
        // Constructor - initialize class
        private Program()
        {
            _logger.Debug("Instantiating Program class");
        }

        /// <summary>
        /// WorkspaceLoaded ends true only when a current workspace exists, one was picked from the
        /// stored names, or the dialog was not cancelled. LoadWorkspaceConfiguration is called
        /// outside the try, so any exception it lets through reaches Main's handler instead.
        /// </summary>
        public void LoadConfigurations()
        {
            // attempt load
            if (LoadWorkspaceConfiguration())
                WorkspaceLoaded = true; 
            else
            {
                try
                {
                    // create new workspace
                    if (WorkspaceMgr == null)
                    {
                        // Abort then Join, so the splash thread has fully ended before the modal
                        // selection dialog appears.
                        SplashThread.Abort();
                        SplashThread.Join();
                        WorkspaceLoaded = ShowWorkspaceSelection();
                    }
                    else
                    {
                        // The manager exists but has no current workspace, so the first stored
                        // name is made current; with no names stored the user must choose.
                        string[] wspcs = WorkspaceMgr.WorkspaceNames;
                        if (wspcs != null && wspcs.Length > 0)
                        { 
                            WorkspaceMgr.SetCurrentWorkspace(wspcs[0]);
                            WorkspaceLoaded = true;
                        }
                        else
                        {
                            SplashThread.Abort();
                            SplashThread.Join();
                            WorkspaceLoaded = ShowWorkspaceSelection();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Debug("Exception in 'Program' constructor: " + ex.Message);
                    MessageBox.Show("Problems Initializing Workspace: " + ex.Message,
                        "Initialization error");
                    ProgramInitException = true;
                }
            }
        }

        /// <summary>
        /// Returns true only when the manager ends up with a current workspace. A failed load first
        /// tries to create a new configuration from the same two paths. A configuration exception
        /// gives false, while other exception types propagate to the caller.
        /// </summary>
        private bool LoadWorkspaceConfiguration()
        {
            string workConfigFile = CommonAppDataFolder + "Config.xml";
            string conversionsFile = CommonAppDataFolder + "Conversions.xml";

            try
            {
                WorkspaceMgr = WorkspaceManager.initializeConfiguration(workConfigFile, conversionsFile);
                if (WorkspaceMgr == null) // failed to initialize
                {
                    _logger.Debug("Failed to initialize configuration. Try creating a new one.");
                    WorkspaceMgr = WorkspaceManager.createNewConfiguration(workConfigFile, conversionsFile);
                }

                if( WorkspaceMgr != null && WorkspaceMgr.CurrentWorkspace != null )
                {
                    _logger.Debug("Loaded workspaces - good to go!");
                    return true;
                }
            }
            catch (CaltetixConfigurationException ex)
            {
                _logger.Error("Error starting application: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Saves the workspace before the preferences; a configuration exception from either call
        /// is logged and not rethrown, so exit continues.
        /// </summary>
        public void ExitApplication()
        {
            try
            {
                WorkspaceMgr.CurrentWorkspace.save();
                WorkspaceMgr.SavePreferences();
                _logger.Debug("Workspace saved on exit");
            }
            catch (CaltetixConfigurationException ex)
            {
                _logger.Error("Error exiting application - failed to save workspace: ", ex);
            }
        }

        private bool ShowWorkspaceSelection()
        {
            WorkspaceSelectionDialog workSelect;
            workSelect = new WorkspaceSelectionDialog("SELSAVIO-405", true);
            DialogResult result = workSelect.ShowDialog();
            // Any result other than Cancel, for example OK, counts as a loaded workspace.
            return result != DialogResult.Cancel;
        }

        [MTAThread]
        static void Main()
        {
            try
            {
                // The instance must exist before the splash starts, because LoadConfigurations
                // aborts SplashThread through it.
                _program = new Program();
                // Load the Splash screen in a separate thread - which also abort when done.
                _program.SplashThread = new Thread(new ThreadStart(Splash.CreateSplash));
                _program.SplashThread.Start();

                _program.LoadConfigurations();

                if (_program != null && !_program.ProgramInitException && _program.WorkspaceLoaded)
                {
                    // Load common and singleton classes
                    MainForm = new MainForm1();
                    // Blocks until the main form closes; when the condition above fails, Main
                    // simply returns.
                    Application.Run(MainForm);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and the splash thread is aborted so it
                // stops when Main ends.
                _logger.Error("Unhandled exception caused application exit: "+ ex.Message);
                if (_program != null && _program.SplashThread != null)
                {
                    _program.SplashThread.Abort();
                }
            }
        }
    }
}
