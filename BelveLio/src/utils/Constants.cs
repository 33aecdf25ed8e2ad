using System;

namespace BelveLio.utils
{
    /// <summary>
    /// placeholder for project constants - so we don't have to go hunting for names
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Bare file names with no folder, so where they are found depends on the caller's path.
        /// </summary>
        public const string CONFIG_FILE = "Config.xml";
        public const string CONVERSIONS_FILE = "Conversions.xml";

        /// <summary>
        /// The data file header line takes three format arguments. Its fixed text is written into
        /// every file, so editing it changes the output format.
        /// </summary>
        public const string FILE_HEADER = "GK 604{0}(v{1},{2});2.0;FORMAT II";
        /// <summary>
        /// Header labels are padded to one width so the colons line up. For example, "PROJECT  :",
        /// "HOLE NO. :" and "#READINGS:" are all ten characters.
        /// </summary>
        public const string PROJ_NAME = "PROJECT  :{0}";
        public const string HOLE_NUM = "HOLE NO. :{0}";
        public const string LOC_NAME = "LOCATION :{0}";
        public const string SURVEY_DATE = "DATE     :{0}";
        public const string SURVEY_TIME = "TIME     :{0}";
        public const string PROBE_NUM = "PROBE NO.:{0}";
        public const string FILENAME = "FILE NAME:{0}";
        public const string NUM_READS = "#READINGS:{0}";
        public const string READ_UNITS = "UNITS    :{0}";

        /// <summary>
        /// Column header spacing is part of the written file text.
        /// </summary>
        public const string DATA_HEADER = "FLEVEL,    A+,    A-,    B+,    B-";
        public const string DATA_HDR_COMPASS = "FLEVEL,    HEADING";
        public const string DATA_HEADER_TM = "    A+,    A-,    Date/Time";
        public const string DATA_HEADER_DIGI_TM = "    A+,      A-,      B+,      B-,      Date/Time";

        public const string FOUR_CHANNEL_MULTIPLEXER = "4 Channel Multiplexer";
        public const string SIXTEEN_CHANNEL_MULTIPLEXER = "16 Channel Multiplexer";

        public const string LOGGING_STOPPED = "Logging Stopped.";
        public const string LOGGING_STARTED = "Logging started.";
        public const string LOG_INTERVALS_DISABLED = "Log intervals disabled.";
        public const string MONITOR_MODE_ENABLED = "Monitor mode enabled.";

        public const string LOG_INTERVALS = "Log intervals disabled";

        /// <summary>
        /// Command string for taking a 'Reel: A+,A-' reading
        /// </summary>
        public const string CMD_TAKE_VA_READING = "0";

        /// <summary>
        /// Command string for taking a 'B+,B-' reading
        /// </summary>
        public const string CMD_TAKE_VB_READING = "1";

        /// <summary>
        /// Command string for taking a 'BATTERY' reading
        /// </summary>
        public const string CMD_TAKE_BATTERY_READING = "2";

        /// <summary>
        /// Command string for taking a '-12V' reading
        /// </summary>
        public const string CMD_TAKE_NEG_12V_READING = "3";

        /// <summary>
        /// Command string for taking the reel's firmware version;
        /// </summary>
        public const string CMD_GET_FIRMWARE_VERSION = "4";

        /// <summary>
        /// Command string for calibrating the compass
        /// </summary>
        public const string CMD_CALIBRATE_COMPASS = "C";

        /// <summary>
        /// Command string for entering gauge parameters
        /// </summary>
        public const string CMD_ENTER_OR_GET_GAGE_PARAMS = "G";

        /// <summary>
        /// Like the other commands, a single-character string; CMD_END_LOOP alone is a numeric
        /// short.
        /// </summary>
        public const string CMD_GET_PROBE_SERIAL_NUMBER = "#";

        /// <summary>
        /// Command string for uploading an inclinometer temperature
        /// </summary>
        public const string CMD_GET_PROBE_TEMPERATURE = "T";

        /// <summary>
        /// Single-character command string, like the others.
        /// </summary>
        public const string CMD_GET_DIGI_REEL_VERSION = "V";

        /// <summary>
        /// Command string for acknowledging a yes/no question
        /// </summary>
        public const string CMD_ACK_YES = "Y";

        /// <summary>
        /// Command string for responding in the negative (when asked a yes/no question by the probe)
        /// </summary>
        public const string CMD_ACK_NO = "N";

        /// <summary>
        /// Command string for terminating a loop on the inclinometer
        /// </summary>
        public const short CMD_END_LOOP = 32;

        /// <summary>
        /// Major revision number of a digital inclinometer firmware where firmware supports the compass
        /// </summary>
        public const int DIGI_PRB_COMPASS_MAJ_REV = 2;

        /// <summary>
        /// Minor revision number of a digital inclinometer firmware where firmware supports the compass
        /// </summary>
        public const int DIGI_PRB_COMPASS_MIN_REV = 5;

        /// <summary>
        /// Major revision number of the reel where the firmware supports the compass
        /// </summary>
        public const int DIGI_REEL_COMPASS_MAJ_REV = 2;

        /// <summary>
        /// Minor revision number of the reel where the firmware supports the compass
        /// </summary>
        public const int DIGI_REEL_COMPASS_MIN_REV = 5;

        /// <summary>
        /// The maximum time to listen for a response from the 
        /// sensor before throwing a timeout exception.
        /// </summary>
        public const int PROBE_TIMEOUT = 60;

        public const string PREFS_NOTHING = "Nothing";
        public const string PREFS_BLANKS = "Blanks";
        public const string PREFS_NANS = "NaN(s)";

        /// <summary>
        /// Lower-case value text, distinct from the PREFS_NANS option label.
        /// </summary>
        public const string NAN_VALUE = "nan";

        public const string MSG_Enable = "Enable";
        public const string MSG_Disable = "Disable";

        // used by WorkspaceInfo.GetDescription
        public const string MSG_Created_on = "Created on:";

        public const string WORKSPACE = "Workspace";

        public const string PROJECT = "Project";

        public const string ADDR_STRING = "String";

        public const string DATALOGGER = "DataLogger";

        public const string SENSOR = "Sensor";

        public const string MSG_WRKSPC_TITLE_FOLDER = "Select Workspace Folder";

        public const string MSG_WRKSPC_TITLE_NAME = "Select Workspace Name";

        public const string MSG_WRKSPC_LINE1_FOLDER = "LogView stores your projects in a folder called a workspace.";

        public const string MSG_WRKSPC_LINE2_FOLDER = "Choose a workspace folder for this session.";

        public const string MSG_NO_WORKSPACES_LINE1 = "An initial folder called a workspace must be created to store projects and data in.";

        public const string MSG_NO_WORKSPACES_LINE2 = "Enter a workspace folder or use the Browse button [...] to navigate to or create a new folder.";

        public const string MSG_WORKSPACES_INIT_LINE1 = "Enter a unique, descriptive, name for the initial workspace.";

        public const string MSG_WORKSPACES_INIT_LINE2 = "After pressing \"Select\", you'll be asked to specify a location for your new (or existing) workspace.";

        public const string MSG_WRKSPC_LINE2_NAME = "Select the workspace to switch to from the list of names below (or enter a new name):";

        /// <summary>
        /// {0} takes the file count. STR_Confirm_Yes_No starts with two newlines, so passing it as
        /// {1} puts the instructions in a separate paragraph.
        /// </summary>
        public const string STR_ConfirmDataFileDelete = "Are you REALLY sure you want to delete {0} data files?{1}";

        public const string STR_Confirm_Yes_No = "\n\nTap \"Yes\" to confirm or \"No\" to cancel the delete operation.";

        /// <summary>
        /// Used in DataViewForm.dataGrid_CurrentCellChanged(object sender, EventArgs e)
        /// </summary>
        public const string STR_SaveSurveyData = "Would you like to save survey data?";

        /// <summary>
        /// Used in OnDisconnectReel()
        /// </summary>
        public const string STR_SaveCompassData = "Save compass survey data?";

        /// <summary>
        /// Used in OnDisconnectReel()
        /// </summary>
        public const string STR_SaveTiltmeterData = "Save tiltmeter data?";

        /// <summary>
        /// Used in OnDisconnectReel()
        /// </summary>
        public const string STR_UnsavedData = "Unsaved data";

        /// <summary>
        /// Used in DataViewForm.cs
        /// </summary>
        public const string STR_SaveUsingAutoInc = "Save using auto-increment suffix?";

        /// <summary>
        /// Displayed in info area when disconnecting from a sensor
        /// by FormMain.cs
        /// </summary>
        public const string STR_SavedUsing = "Saved using...";

        public const string STR_Disconnecting = "Disconnecting...";

        public const string STR_Compass = "Compass";

        public const string STR_Tiltmeter = "Tiltmeter";

        public const string STR_feet = "feet";

        public const string STR_meters = "meters";

        /// <summary>
        /// default workspace location: C:{0}Users{0}Public{0}Documents{0}Caltetix{0}LogView{0}Workspaces{0}{1}
        /// </summary>
        public const string STR_LOGVIEW_WRKSPC_BASE_FOLDER = "C:{0}Users{0}Public{0}Documents{0}Caltetix{0}LogView{0}Workspaces{0}{1}";

        // used in DataFileDlg.cs
        public const string DATA_FILE_APPEND = "Append data to existing file";
        public const string DATA_FILE_WRITE_NEW = "Write data to new file";
        public const string DATA_FILE_CREATE_NEW_THEN_APPEND = "Create new file then append data";
        public const string DATA_FILE_NA = "No data file was found";

        // used in SensorPropertyPanel.cs
        public static char[] VERBOTEN_CHARS = { '@', '#', '$', '%', '^', '&', '*', ':', ';', '\'', '|', '[', ']', '{', '}', ',', '.', '<', '>', '/', '?', '\\', '"' };
    }
}
