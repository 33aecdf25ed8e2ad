/*
 * Maps each UnitTypes member to a display name in _units and an abbreviation in _abbrev. Both
 * arrays are indexed by the enum's integer value, so all three must stay in the same order.
 * GetEnum and GetName convert between the enum and its name.
 */
namespace JallaNix.Workspace.Conversions
{
    public class UnitType
    {
        public enum UnitTypes
        {
            CENTIMETERS,      CENTIMETERS_H2O,      FEET,      FEET_H2O,      INCHES,      INCHES_H2O,      KILOGRAMS,
            KIPS,      MBAR,      METRIC_TON,      METERS,      METERS_H2O,      MILLIMETERS,      MILLIMETERS_H2O,
            POUNDS,      PSI,      TONS,      KPA,      MPA,      KNEWTONS,      NONE,      DIGITS,
            USTRAIN_C,      USTRAIN_D,      USTRAIN_E,      BAR,
            VOLT,      CUSTOM
        }

        /// <summary>
        /// 28 names, one per enum member; "none" sits at index 20, matching NONE.
        /// </summary>
        public static string[] _units = new string[] {
             "centimeters",      "centimeters H2O",      "feet",      "feet H2O",      "inches",      "inches H2O",      "kilograms", 
             "kips",      "mbar",      "metric tons",      "meters",      "meters H2O",      "millimeters",      "millimeters H2O", 
             "pounds",      "psi",      "tons",      "kPa",      "MPa",      "kilonewtons",      "none",      "digits", "microstrain(C)",
             "microstrain(D)", "microstrain(E)", "bar", "volts", "custom" };

        /// <summary>
        /// Matches exact, case-sensitive text; an unknown name such as "Feet" returns NONE, the
        /// same result as "none".
        /// </summary>
        public static UnitTypes GetEnum(string value) {
            int j = 0;

            foreach (string str in _units) {
                if (str == value) {
                    return (UnitTypes)j;
                }
                j++;
            }
            return UnitTypes.NONE; // if noting is found
        }

        /// <summary>
        /// Several units share an abbreviation, such as the three microstrain kinds, so this array
        /// can't be searched back to a unique unit.
        /// </summary>
        private static string[] _abbrev = new string[] { "cm", "cm H2O", "ft", "'H2O", "in", "\"H2O", "kg", "kip", "mbar", 
                                                         "MT", "m", "m H2O", "mm", "mm H2O", "lb", "psi", "tn", "kPa", "MPa", 
                                                         "kN", "dg", "dg", "μstrain", "μstrain", "μstrain", "bar", "V", "eng" };

        public static string[] Abbrev {
            get { return _abbrev; }
        }

        /// <summary>
        /// Reverse of GetEnum for any defined member, indexing _units by the enum value.
        /// </summary>
        public static string GetName(UnitTypes unit) {
            return _units[(int)unit];
        }
    }
}
