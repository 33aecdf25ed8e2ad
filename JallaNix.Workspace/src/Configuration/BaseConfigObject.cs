using System;
using System.Globalization;

namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Common fields, defaults and ordering for configuration objects saved to workspace files.
    /// </summary>
    public abstract class BaseConfigObject : IComparable
    {
        /* Used to assign a generic point to a mutable extention e.g. .prob/.proj/etc */
        public static string
            WKSPC_CONFIG_FILE = ".wkspc",
            PROBE_LIB_CONFIG_FILE = ".prblib";

        protected static string
            PROJ_CONFIG_FILE = ".proj",
            ADDR_STRING_CONFIG_FILE = ".string",
            DATA_LOGGER_CONFIG_FILE = ".logger",
            SENSOR_CONFIG_FILE = ".gage",
            PROBE_CONFIG_FILE = ".probe",
            HOLE_CONFIG_FILE = ".hole";

        protected static string CFG_MODEL = "model";
        protected static string CFG_DESCRIPTION = "description";
        protected static string CFG_CREATION_DATE = "dateCreated";
        protected static string CFG_NAME = "name";
        protected static string CFG_ID = "id";
        protected static string CFG_ORDINAL_POSITION = "ordinalPosition";
        protected static string CFG_SENSOR = "sensors";

        /// <summary>
        /// One shared logger for every config object, under the name "*".
        /// </summary>
        protected static NLog.Logger Log = NLog.LogManager.GetLogger("*");

        protected string _id;

        public int OrdinalPosition { get; protected set; }

        public ConfigurationType ConfigType { get; protected set; }

        /// <summary>
        /// Gets the complete path to this object, including filename.logger or whatever file type
        /// </summary>
        public string FullPath { get; protected set; }
        public string DateCreated { get; protected set; }
        public string Description { get; set; }
        public string Id
        {
            get { return _id; }
            protected set { _id = value; }
        }
        public string Name { get; set; }

        public abstract string GetLabel();
        public abstract bool delete(BaseConfigObject childObject);
        public abstract void save();

        /// <summary>
        /// String fields start empty rather than null, so callers can read them before loading;
        /// OrdinalPosition starts at 0.
        /// </summary>
        protected BaseConfigObject(string id, ConfigurationType configType)
        {
            this.FullPath = "";
            this.Name = "";
            this.Description = "";
            this.DateCreated = "";
            this._id = id;
            this.ConfigType = configType;
        }


        /// <summary>
        /// Builds the current date in the proper format.
        /// </summary>
        /// <returns></returns>
        protected string getCurrentDate()
        {
            // Fixed US format and culture so saved dates read the same on any machine locale.
            return DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Compares this config object to another based on ordinal position
        /// </summary>
        /// <param name="o"></param>
        /// <returns>
        /// 0 if the objects have the same position
        /// 1 if this object has a higher position
        /// -1 if this object has a lower position
        /// </returns>
        public int CompareTo(object o)
        {
            // The argument must be a ProjectChildConfig; any other object, including another
            // BaseConfigObject, throws InvalidCastException, and null throws on access.
            ProjectChildConfig child = (ProjectChildConfig)o;
            int result = 0;

            // Equal positions compare as 0, so sorting does not keep a stable order among ties.
            if (this.OrdinalPosition > child.OrdinalPosition)
            {
                result = 1; /* this child has a higher order number */
            }
            else if (this.OrdinalPosition < child.OrdinalPosition)
            {
                result = -1; /* this child has a lower order number */
            }

            return result;
        }
    }
}
