using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JallaNix.XMLConfiguration;
using NLog;
using System.Threading;
using JallaNix.Workspace.Models;
using System.Drawing;
using JallaNix.Workspace.Configuration;

namespace BelveLio.utils
{
    /// <summary>
    /// Static helpers for settings files, data file lists, input checks and cross-thread control
    /// updates.
    /// </summary>
    public class Utils
    {
        #region Public Methods

        /// <summary>
        /// This shrinks the font in 0.5 pt steps until the text is narrower than the container
        /// minus 5 px, e.g. 9 → 8.5 → 8.0, and no further than 0.5 pt.
        /// </summary>
        public static void CheckTextForFit(Control labelName, Panel myContainer)
        {
            int panelWidth = myContainer.Width - 5;
            String testString = labelName.Text;
            float fontSize = labelName.Font.Size;

            while (true)
            {
                // The measurement uses the reassigned font, so each pass tests the new size.
                int width;
                using (Graphics g = myContainer.CreateGraphics())
                {
                    width = (int)g.MeasureString(testString, labelName.Font).Width;
                }
                if (width < panelWidth || fontSize <= 0.5f)
                {
                    break;
                }
                else
                {
                    fontSize -= 0.5f;
                    labelName.Font = new Font(labelName.Font.Name, fontSize, labelName.Font.Style);
                }
            }
        }

        /// <summary>
        /// The instance is created before anything that can fail. If the directory or save step
        /// throws, the error is logged and a non-null, unsaved configuration is still returned.
        /// </summary>
        public static Xmlconfig createNewConfiguration(string basePath, string fileName, string rootElement)
        {
            Xmlconfig config = null;
            // basePath is dereferenced outside the try, so it must be non-null.
            if (!basePath.EndsWith("\\")) basePath += "\\";
            try
            {
                //create the new configuration
                config = new Xmlconfig();
                if (!Directory.Exists(basePath)) Directory.CreateDirectory(basePath);
                config.NewXml(rootElement);
                config.Save(basePath + fileName);
            }
            catch (Exception ex)
            {
                _logger.Error("Error creating new configuration: " + ex.Message);
            }
            return config;
        }

        /// <summary>
        /// Any load failure is logged and gives null, so callers must check the result.
        /// </summary>
        public static Xmlconfig getConfiguration(string basePath, string fileName)
        {
            Xmlconfig config = null;
            if (!basePath.EndsWith("\\")) basePath += "\\";
            try
            {
                //open the existing configuration
                config = new Xmlconfig(basePath + fileName, false);
            }
            catch (Exception ex)
            {
                _logger.Error("Error loading configuration from file: " + basePath + fileName + ": " + ex.Message);
                config = null;
            }
            return config;
        }

        /// <summary>
        /// Exactly one child with this name is expected. More than one throws ApplicationException,
        /// and with none, values[0] fails instead of returning a default.
        /// </summary>
        public static string GetConfigString(ConfigSetting settings, string param)
        {
            IList<ConfigSetting> values = settings.GetNamedChildren(param);
            if (values.Count > 1)
                throw new ApplicationException(settings.Name+" Configuration Error: cannot have more than one " + param + " field per configuration!");

            return values[0].Value;
        }

        private static Logger _logger = NLog.LogManager.GetLogger("*");

        /// <summary>
        /// Gets a WinForm Control's Text String in a thread-safe way
        /// </summary>
        /// <param name="recip">Control whose 'Text' property is to be received</param>
        /// <returns>Control's 'Text' property</returns>
        public static string GetControlText(Control recip)
        {
            // On a worker thread, the call is marshalled to the control's thread through Invoke,
            // which blocks until the UI thread returns the text.
            if (recip.InvokeRequired)
            {
                GetTextCallback d = new GetTextCallback(Utils.GetControlText);
                return (String)recip.Invoke(d, new object[] { recip });
            }
            else
            {
                return recip.Text;
            }
        }

        /// <summary>
        /// Acquires the names of all data files found in the given path and optionally contains
        /// some string identifier.  The path is optionally included in resulting file names.
        /// </summary>
        /// <param name="dataPath">Path to data files folder</param>
        /// <param name="id">string to include in file name</param>
        /// <param name="includeId">If true, only file names that contain the 'id' string are returned.  If
        /// false, all file names are reeturned</param>
        /// <param name="includePath">If true, the path is included in result</param>
        /// <returns>List of file names found in given path</returns>
        public static List<string> GetDataFiles(string dataPath, string id, bool includeId, bool includePath)
        {
            List<string> result = new List<string>();
            IEnumerable<string> files;
            try
            {
                // Directory.GetFiles runs when the query is built, so a missing folder is caught
                // here and gives an empty list. Other I/O errors propagate. The ".DAT" test looks
                // anywhere in the upper-cased full path, not just the extension.
                files = from file in Directory.GetFiles(dataPath) where file.ToUpper().Contains(".DAT") select file;
            }
            catch (DirectoryNotFoundException)
            {
                return result;
            }

            if (includeId)
                files = from file in files where file.Contains(id) select file;
            result.AddRange(files);

            if (!includePath)
            {
                // Stripping assumes every path starts with dataPath. For "C:\data" a result is
                // "\a.dat"; for "C:\data\" it is "a.dat".
                int pathLen = dataPath.Length;
                for (int ix = 0; ix < result.Count; ++ix)
                    result[ix] = result[ix].Substring(pathLen);
            }
            return result;
        }

        /// <summary>
        /// To be used with enums - https://stackoverflow.com/questions/972307/can-you-loop-through-all-enum-values
        /// </summary>
        public static List<T> getEnumValues<T>()
            where T : new()
        {
            Type t = typeof(T);
            List<T> values = new List<T>();
            // Enum members are public literal fields. Aliased members that share a value each add
            // an entry, so duplicates can appear.
            var fields = t.GetFields().
                Where(field => field.IsLiteral);
            foreach (FieldInfo field in fields)
            {
                object value = field.GetValue(t);
                values.Add((T)value);
            }

            return values;
        }

        /// <summary>
        /// Determines whether all characters in the submitted string are valid floating point characters
        /// </summary>
        /// <param name="val">String to be checked</param>
        /// <returns>True if the string consists only of characters that are valid in floating-point
        /// representation, otherwise returns false.</returns>
        public static bool IsFloat(string val)
        {
            // Only characters are checked, not their order. Empty text returns true, "1-2..3"
            // passes, and exponent notation fails.
            foreach (char c in val)
            {
                if (!Char.IsDigit(c) &&
                    c != '.' &&
                    c != ',' &&
                    c != '+' &&
                    c != '-')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether all characters in the submitted string are valid integer characters
        /// </summary>
        /// <param name="val">String to be checked</param>
        /// <returns>True if the string consists only of characters that are valid in integer
        /// representation, otherwise returns false.</returns>
        public static bool IsNumber(string val)
        {
            foreach (char c in val)
            {
                // Empty text returns true and signs are rejected. Char.IsDigit also accepts
                // non-ASCII decimal digits.
                if (!Char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pause execution for a specified number of milliseconds.
        /// </summary>
        /// <param name="delay">The number of milliseconds to sleep.</param>
        public static void Sleep(int delay)
        {
            // The delay is counted in ticks. The loop spins with Sleep(0) instead of blocking for
            // the whole delay.
            long desiredTicks = delay * TimeSpan.TicksPerMillisecond;
            long startTicks = DateTime.Now.Ticks;
            while ((DateTime.Now.Ticks - startTicks) < desiredTicks)
            {
                Thread.Sleep(0);
            }

        }

        /// <summary>
        /// Updates a Windows ComboBox from another thread.
        /// The routine calls itself recursively until it is back on the same thread as the ComboBox.
        /// </summary>
        /// <param name="recip">Control to be updated.  Note that this call is applicable only to the
        /// ComboBox control.
        /// </param>
        /// <param name="val">new Item to update</param>
        /// <param name="clear">If true, clear the control's current Items</param>
        public static void UpdateComboItems(Control recip, object val, bool clear)
        {
            if (recip.InvokeRequired)
            {
                SetComboItemCallback d = new SetComboItemCallback(UpdateComboItems);
                recip.Invoke(d, new object[] { recip, val, clear });
            }
            else
            {
                // recip must be a ComboBox, otherwise the cast throws.
                if (clear)
                    ((ComboBox)recip).Items.Clear();
                ((ComboBox)recip).Items.Add(val);
            }
        }

        /// <summary>
        /// Updates a Windows GroupingPanel from another thread.
        /// The routine calls itself recursively until it is back on the same thread as the GroupingPanel.
        /// </summary>
        /// <param name="recip">Control to be updated.  Note that this call is applicable only to the
        /// third-party GroupingPanel Control.
        /// </param>
        /// <param name="text">Text to be assigned to the GroupingPanel Control's new 'TitleText' property</param>
        public static void UpdateGroupingPanelTitle(Control recip, string text)
        {
            if (recip.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(UpdateGroupingPanelTitle);
                recip.Invoke(d, new object[] { recip, text });
            }
            else
            {
                (recip as GroupingPanel).TitleText = text;
            }
        }

        /// <summary>
        /// Updates a Windows control's 'Text' property from another thread.
        /// The routine calls itself recursively until it is back on the same thread as the Control.
        /// </summary>
        /// <param name="recip">Control to be updated.</param>
        /// <param name="text">Text to be assigned to the Control's new 'Text' property</param>
        public static void UpdateResponseText(Control recip, string text)
        {
            if (recip.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(UpdateResponseText);
                recip.Invoke(d, new object[] { recip, text });
            }
            else
            {
                recip.Text = text;
            }
        }

        /// <summary>
        /// Updates a Windows control's visibility from another thread.
        /// The routine calls itself recursively until it is back on the same thread as the Control.
        /// </summary>
        /// <param name="recip">Control whose visibility is to be set.</param>
        /// <param name="visibility">Value to assign to Control's 'Visible' property</param>
        public static void UpdateVisibility(Control recip, bool visibility)
        {
            if (recip.InvokeRequired)
            {
                SetControlVisibleCallback d = new SetControlVisibleCallback(UpdateVisibility);
                recip.Invoke(d, new object[] { recip, visibility });
            }
            else
            {
                recip.Visible = visibility;
            }
        }
        #endregion Public Methods
    }

    /// <summary>
    /// The arguments are compared in reverse order, so sorting puts the most recently written file
    /// first.
    /// </summary>
    public class ModTimeCompare : System.Collections.Generic.IComparer<FileInfo>
    {
        public int Compare(FileInfo fi1, FileInfo fi2)
        {
            return fi2.LastWriteTime.CompareTo(fi1.LastWriteTime);
        }
    }

    /// <summary>
    /// Each constructor fills its own set of fields and leaves the rest at their defaults.
    /// Workspace data leaves the headers empty, the formats at "yyyy,ddd" and "HH:mm:ss", and
    /// ReportMetaDataRows null. Report rows leave the names empty and NumberOfSensors at 0.
    /// Delimiter stays null until set.
    /// </summary>
    public class MetaData
    {
        bool _dataContainsName;

        private String
            _scanInterval = "",
            _dateFormat = "yyyy,ddd",
            _timeFormat = "HH:mm:ss",
            _headerRow1 = "",
            _headerRow2 = "",
            _objectType = "",
            _objectName = "",
            _objectModel = "",
            _projectName = "",
            _loggerName = "",
            _workspaceName = "",
            _probeLibName = "",
            _dataCollectionDate = "";
        int _rawReadStartCol;
        int _rawReadEndColumn;
        int _numberOfSensors;
        String[] _reportMetaDataRows;
        #region Properties

        public string DataCollectionDate
        {
            get { return _dataCollectionDate; }
            set { _dataCollectionDate = value; }
        }

        public bool DataContainsName
        {
            get { return _dataContainsName; }
            set { _dataContainsName = value; }
        }

        public String DateFormat
        {
            get { return _dateFormat; }
        }

        public string Delimiter
        {
            get;
            set;
        }

        public string HeaderRow1
        {
            get { return _headerRow1; }
        }

        public string HeaderRow2
        {
            get { return _headerRow2; }
        }

        public String LoggerName
        {
            get { return _loggerName; }
            set { _loggerName = value; }
        }

        public int NumberOfSensors
        {
            get { return _numberOfSensors; }
        }

        public String ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        public String ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public String ObjectModel
        {
            get { return _objectModel; }
            set { _objectModel = value; }
        }

        public String ProbeLibName
        {
            get { return _probeLibName; }
            set { _probeLibName = value; }
        }

        public String ProjectName
        {
            get { return _projectName; }
            set { _projectName = value; }
        }

        public int RawReadEndColumn
        {
            get
            {
                return _rawReadEndColumn;
            }
            set
            {
                _rawReadEndColumn = value;
            }
        }

        public int RawReadStartCol
        {
            get
            {
                return _rawReadStartCol;
            }
            set
            {
                _rawReadStartCol = value;
            }
        }

        public String[] ReportMetaDataRows
        {
            // This returns the stored array itself, so changes to its elements are seen by this
            // object.
            get { return _reportMetaDataRows; }
        }

        public String ScanInterval
        {
            get { return _scanInterval; }
            set { _scanInterval = value; }
        }

        public String TimeFormat
        {
            get { return _timeFormat; }
        }

        public String WorkspaceName
        {
            get { return _workspaceName; }
            set { _workspaceName = value; }
        }

        #endregion Properties

        #region Constructors ...

        public MetaData(
            string[] metaDataRows,
            string header1,
            string header2,
            string dateFormat,
            string timeFormat
        )
        {
            _reportMetaDataRows = metaDataRows;
            _headerRow1 = header1;
            _headerRow2 = header2;
            _dateFormat = dateFormat;
            _timeFormat = timeFormat;
        }

        /// <summary>
        /// Construct an instance of a MetaData class based on user 
        /// input from the Workspace.
        /// </summary>
        /// <param name="wrkSpcName">WorkSpace Name</param>
        /// <param name="projName">Project Name</param>
        /// <param name="loggerName">Logger Name</param>
        /// <param name="scanRate">Scan rate (aka scan interval, in seconds)</param>
        /// <param name="lastCollectDate">Date of last data collection operation</param>
        /// <param name="sensors">Number of sensors in Site</param>
        public MetaData(
            string wrkSpcName,
            string projName,
            string loggerName,
            string scanRate,
            string lastCollectDate,
            int sensors
        )
        {
            _projectName = projName;
            _loggerName = loggerName;
            _workspaceName = wrkSpcName;
            _dataCollectionDate = lastCollectDate;
            _scanInterval = scanRate;
            _numberOfSensors = sensors;
        }
        #endregion Constructors ...
    }
}
