/*
 * Maps data-logger model names to enum members. types lists the display strings in the same order
 * as the members, so an array index doubles as the enum value.
 */
using System;
namespace JallaNix.Workspace.Models
{
    public class DataLoggerModel
    {
        public enum DataLoggerModels
        {
            LC1, LC2, LC2x4, LC2x16, LC3, INVALID, GK405,
            GK401, GK402, GK403, GK404, GK410, CR800, CR850, CR1000, CR3000, MICROLOG
        }

        public static string[] types = { "LC-1", "LC-2", "LC-2x4", "LC-2x16", "LC-3", "INVALID", "GK405",
            "GK401", "GK402", "GK403", "GK404", "GK410", "CR800", "CR850", "CR1000", "CR3000", "MICROLOG" };

        public static DataLoggerModels FromType(string type)
        {
            for (int i = 0; i < types.Length; i++)
            {
                // The match ignores case, so "lc-2x4" matches index 2 and gives LC2x4.
                if (types[i].Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    return (DataLoggerModels)i;
                }
            }
            return DataLoggerModels.INVALID;
        }

        public static DataLoggerModels fromString(String typeName)
        {
            // Enum.Parse matches member names ignoring case, so "LC2x4" works. "LC-2x4" throws
            // ArgumentException.
            DataLoggerModels type = (DataLoggerModels)Enum.Parse(typeof(DataLoggerModels), typeName, true);
            return type;
        }
    }
}
