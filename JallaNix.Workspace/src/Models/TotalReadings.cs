/*
 * Maps total-reading counts between enum, logger setting string and integer through the
 * index-aligned _names array.
 */
using System;

namespace JallaNix.Workspace.Models
{
    public class TotalReadings
    {
        public enum Type
        {
            RT_3555,
            RT_8000,
            RT_16000,
            RT_10666,
            RT_21000
        };

        static string[] _names = new string[] { "3555", "8000", "16000", "10666", "21000" };

        /// <summary>
        /// Unknown or null text defaults to RT_8000 rather than failing; "16000" gives RT_16000.
        /// </summary>
        public static Type fromString(string value)
        {
            Type result = Type.RT_8000;

            for (int i=0; i< _names.Length; i++)
            {
                if(value == _names[i])
                {
                    result = (Type)i;
                    break;
                }
            }

            return result;

        }

        public static string getLoggerSetting(Type type)
        {
            return _names[(int)type];
        }

        /// <summary>
        /// Parses the name, so RT_10666 gives 10666; enum order differs from numeric order.
        /// </summary>
        public static int ToInt(Type type)
        {
            return int.Parse(_names[(int)type]);
        }
    }
}
