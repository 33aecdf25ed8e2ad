/*
 * Helpers for opening or creating Xmlconfig files under a base directory and for reading
 * single-valued fields from a ConfigSetting. Loading and creating log their errors instead of
 * throwing them, so callers must check what they get back. The typed getters fall back to a
 * default when the field is missing or cannot be parsed. More than one child with the same field
 * name raises ApplicationException. Small enum, digit-check and busy-wait utilities complete the
 * class.
 */
using System;
using JallaNix;
using JallaNix.XMLConfiguration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NLog;

namespace JallaNix.Workspace.Configuration
{
    public class ConfigUtils
    {
        private static Logger Log = LogManager.GetLogger("*");

        public static Xmlconfig getConfiguration(string basePath, string fileName)
        {
            Xmlconfig gconfig = null;

            // A trailing backslash is added when missing, so "C:\nets\N1" with ".net" becomes
            // "C:\nets\N1\.net".
            if (!basePath.EndsWith(@"\"))
            {
                basePath += @"\";
            }

            try
            {
                gconfig = new Xmlconfig(basePath + fileName, false);
            }
            catch (Exception e)
            {
                // Any load failure is logged and gives null. NetworkConfig.createFromConfiguration
                // checks for that null.
                Log.Error("Error loading configuration from file: " + basePath + fileName + ": " + e.Message);
                gconfig = null;
            }
            return gconfig;
        }

        public static Xmlconfig createNewConfiguration(string basePath, string fileName, string rootElement)
        {
            Xmlconfig gconfig = null;

            if (!basePath.EndsWith(@"\"))
            {
                basePath += @"\";
            }

            try
            {
                // The object exists before the directory or file step runs. If either step fails,
                // the error is logged and this object is still returned, so a non-null result does
                // not prove the file was written.
                gconfig = new Xmlconfig();

                // if the directory doesn't exist, create it
                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }

                // new configs need the xml header tag and root element created
                gconfig.NewXml(rootElement);
                gconfig.Save(basePath + fileName);
            }
            catch (Exception e)
            {
                Log.Error("Error creating new configuration: " + e.Message);
            }
            return gconfig;
        }

        /// <summary>
        /// Unlike the typed getters below, this one has no default. A missing field fails at
        /// children[0] instead of returning a value.
        /// </summary>
        public static String GetConfigString(ConfigSetting settings, String param)
        {
            var children = settings.GetNamedChildren(param);
            if (children.Count > 1)
            {
                throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
            }
            return children[0].Value;
        }

        /// <summary>
        /// The default covers a missing field and a value that cannot be parsed (FormatException);
        /// duplicates throw.
        /// </summary>
        public static double GetConfigDouble(ConfigSetting settings, String param, double defaultVal)
        {
            var children = settings.GetNamedChildren(param);
            if (children.Count > 1)
            {
                throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
            }
            if (children.Count == 0)
            {
                return defaultVal;
            }
            try
            {
                return children[0].DoubleValue;
            }
            catch (FormatException)
            {
                return defaultVal;
            }
        }

        /// <summary>
        /// Same rules as GetConfigDouble: the default applies when the field is missing or its value
        /// will not parse.
        /// </summary>
        public static int GetConfigInteger(ConfigSetting settings, String param, int defaultVal)
        {
            var children = settings.GetNamedChildren(param);
            if (children.Count > 1)
            {
                throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
            }
            if (children.Count == 0)
            {
                return defaultVal;
            }
            try
            {
                return children[0].IntValue;
            }
            catch (FormatException)
            {
                return defaultVal;
            }
        }

        /// <summary>
        /// Same rules as GetConfigDouble: the default applies when the field is missing or its value
        /// will not parse.
        /// </summary>
        public static bool GetConfigBoolean(ConfigSetting settings, String param, bool defaultVal)
        {
            var children = settings.GetNamedChildren(param);
            if (children.Count > 1)
            {
                throw new System.ApplicationException(settings.Name + " Configuration Error: cannot have more than one " + param + " field per configuration!");
            }
            if (children.Count == 0)
            {
                return defaultVal;
            }
            try
            {
                return children[0].BoolValue;
            }
            catch (FormatException)
            {
                return defaultVal;
            }
        }

        /// <summary>
        /// Reflection collects the public fields marked IsLiteral. For an enum these are its named
        /// members, and the instance field that holds the value is left out. GetValue ignores its
        /// argument for constant fields.
        /// </summary>
        public static System.Collections.Generic.List<T> getEnumValues<T>() where T : new()
        {
            Type enumType = typeof(T);
            var values = new System.Collections.Generic.List<T>();
            var fields = from field in enumType.GetFields()
                         where field.IsLiteral
                         select field;
            foreach (FieldInfo field in fields)
            {
                var value = field.GetValue(enumType);
                values.Add((T)value);
            }

            return values;
        }

        /// <summary>
        /// An empty string returns true. char.IsDigit accepts any Unicode decimal digit, and a sign
        /// makes "-5" return false.
        /// </summary>
        public static bool IsNumber(string val)
        {
            foreach (char c in val)
            {
                if (!char.IsDigit(c)) return false;
            }
            return true;
        }

        /// <summary>
        /// Dots and commas are accepted in any number and position, so "1,2.3", "." and the empty
        /// string all return true.
        /// </summary>
        public static bool IsFloat(String val)
        {
            foreach (char c in val)
            {
                if (!char.IsDigit(c) && c != '.' && c != ',') return false;
            }
            return true;
        }

        /// <summary>
        /// Busy-waits for delay milliseconds, counted in ticks.
        /// Thread.Sleep(0) only yields, so the loop keeps the CPU busy.
        /// </summary>
        public static void Sleep(int delay)
        {
            var cur = DateTime.Now.Ticks;
            // TicksPerMillisecond is 10,000, so a delay of 5 waits 50,000 ticks. A delay of zero
            // or less returns at once.
            var diff = delay * TimeSpan.TicksPerMillisecond;
            while (DateTime.Now.Ticks - cur < diff) Thread.Sleep(0);
        }
    }
}
