/*
 * Maps time-format names to the Type enum and to numeric codes through the index-aligned arrays
 * _names and _codes.
 */
using System;

namespace JallaNix.Workspace.Conversions
{
    /**
     *  Time Formats
     */
    public class TimeFormat
    {
        public enum Type
        {
            TF0_HHMM,
            TF1_HH_MM,
            TF2_HH_MM,
            INVALID
        }

        private static String[] _names = {"hhmm", "hh,mm", "hh:mm", "INVALID"};
        /// <summary>
        /// INVALID gets code "9" rather than its index 3.
        /// </summary>
        private static String[] _codes = { "0", "1", "2", "9"};

        /// <summary>
        /// Unknown names fall through to INVALID; a null value throws, since Equals is called on
        /// it.
        /// </summary>
        public static Type fromString(String value)
        {
            Type result = Type.INVALID;

            int j = 0;
            foreach (string str in _names)
            {
                if (value.Equals(str))
                {
                    result = (Type)j;
                    break;
                }
                j++;
            }
            return result;
        }

        public static String getCode(Type type)
        {
            return _codes[(int)type];
        }
    }
}
