/*
 * Describes each supported sensor model through parallel static tables (display name, logger code,
 * alternate code, GK-403 mode, sensor type and description), all indexed by the integer value of
 * SensorModels. Lookups go two ways: an enum value is cast straight to an index, while text or a
 * code is searched for linearly, where the first match wins and a miss falls back to a fixed value
 * (GAGE_INVALID, STANDARD or INVALID). Thermistor types and sensor-type names follow the same
 * position rule with their own enum and table. The tables are shared static state, handed out by
 * getters that return the arrays themselves, so any change made through them is seen by every
 * later lookup.
 */
using System;
using System.Xml.Serialization;

namespace JallaNix.Workspace.Models
{
    /// <summary>
    /// Lowest level Sensor Model - hardware specific description of Gage
    /// and MEMS sensors supported by Caltetix
    /// </summary>
    public class SensorModel
    {
        /// <summary>
        /// Enum values index every parallel table below, so entries must be added in the same
        /// position in each table.
        /// </summary>
        public enum SensorModels : int
        {
            /// <summary>
            /// Members take consecutive values from 0, so GAGE_INVALID is 32 and
            /// VW_DC_Cell_Pressure is 46. The name, code, alternate-code, mode, type and
            /// description tables each hold 47 entries to match.
            /// </summary>
            GAGE_4000 = 0,
            GAGE_4050,
            GAGE_41XX,
            GAGE_4200,
            GAGE_4202,
            GAGE_4204,
            GAGE_421X,
            GAGE_4300BX,
            GAGE_4300EX,
            GAGE_4300NX,
            GAGE_43XX,
            GAGE_44XX,
            GAGE_45XX,
            GAGE_46XX,
            GAGE_4700,
            GAGE_48XX,
            GAGE_49XX,
            GAGE_63XX,
            /// <summary>
            /// Indices 18 to 24 are the logger's own system readings, each with a distinct code
            /// between 85 and 99 and no alternate code.
            /// </summary>
            GAGE_MAIN_BATTERY_3V,
            GAGE_BACKUP_BATTERY,
            GAGE_MAIN_BATTERY_12V,
            GAGE_LOGGER_THERMISTOR,
            GAGE_SENSOR_THERMISTOR,
            GAGE_VCO_SET_POINT,
            GAGE_INTERNAL_HUMIDITY,
            /// <summary>
            /// Indices 25 to 31 are MEMS channels with codes in the 800s and no alternate code.
            /// </summary>
            GAGE_UNIVERSAL_BI_MEMS_A,
            GAGE_UNIVERSAL_BI_MEMS_B,
            GAGE_UNIVERSAL_UNI_MEMS_A,
            GAGE_DUAL_UNI_MEMS_A,
            GAGE_DUAL_UNI_MEMS_B,
            GAGE_DUAL_UNI_TILT_SENSOR_A,
            GAGE_DUAL_UNI_TILT_SENSOR_B,
            /// <summary>
            /// Index 32: GetEnum returns it for unmatched text, and the codes table holds -1 here.
            /// </summary>
            GAGE_INVALID,
            /// <summary>
            /// From here to the end every model has code -1 and no alternate code, so a code cannot
            /// tell these models apart.
            /// </summary>
            USER_DEFINED,
            Microlog_Angle,
            ATANX,
            ATANY,
            CS451_Signal,
            CS451_Reference,
            CR10X_ChanA,
            CR10X_ChanB,
            Vibrating_Wire_GP,
            Paired_Embedment,
            NP_Embedment,
            Tiltmeter,
            Crackmeter,
            VW_DC_Cell_Pressure
        };

        /// <summary>
        /// Positions match _thermText, so STANDARD is shown as "Standard" and CUSTOM as "Other".
        /// </summary>
        public enum ThermTypes
        {
            STANDARD = 0,
            HI_TEMP_8_2K,
            HI_TEMP_10K,
            CUSTOM,
            NONE
        };

        private static String[] _thermText = new String[] { "Standard", "High-Temp 8.2K", 
            "High-Temp 10K", "Other", "None" };

        /// <summary>
        /// GetEnum matches these strings exactly and case-sensitively, e.g. "41xx" maps to
        /// GAGE_41XX but "41XX" does not.
        /// </summary>
        private static String[] _models = new String[] {
            "4000","4050","41xx","4200","4202",
            "4204","421X","4300BX","4300EX","4300NX",
            "43xx","44xx","45xx","46xx",
            "4700","48xx","49xx","63xx",
            "Main Battery 3V","Backup Battery","Main Battery 12V",
            "Logger Thermistor","Sensor Thermistor","VSO Set Point",
            "Internal Humidity",
            "61xx-2, A-axis, Logger ChA (80A)","61xx-2, B-axis, Logger ChB (80B)",
            "61xx-1, Ch1 (A), Ch2 (B) unused",
            "Internal - ChA (83A)","Internal - ChB (83B)",
            "61xx-1, Sensor1 on Ch1 (84A)","61xx-1, Sensor1 on Ch2 (84B)",
            "Undefined",
            "User Defined", "Microlog Angle",
            "61xx-2 A-Axis", "61xx-2, B-Axis",
            "Internal - Channel A", "Internal - Channel B",
            "61xx-1, Logger ChA", "61xx-1, Logger ChB",
            "Vibrating Wire (General Purpose)", "Paired Embedment", "NP Embedment",
            "Tiltmeter", "Crackmeter", "VW DC Cell Pressure"
        };

        /// <summary>
        /// Several models share a code, so a lookup by code returns the first model's entry only.
        /// </summary>
        private static int[] codes = new int[] { 
            3,1,1,3,1,6,1,1,5,1, // gage models
            1,1,1,1,1,1,1,1,97,95,87,    // digit based devices
            86,85,99,89,                // internal sensors (pw,ws,temps)
            800,801,               // MEMS universal logger
            810,830,831,
            840,841,
            -1, // Undefined
            -1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 // models with no logger code
        };

        /// <summary>
        /// UInt16.MaxValue marks models that have no alternate code.
        /// </summary>
        private static ushort[] _altCodes = new ushort[] { 
            3,1,1,3,1,6,1,1,5,1, // gage models
            1,1,1,1,1,1,1,1,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,    // digit based devices
            UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,    // internal sensors (pw,ws,temps)
            UInt16.MaxValue,UInt16.MaxValue,               // MEMS universal logger
            UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,
            UInt16.MaxValue, // Undefined
            UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,
            UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue,UInt16.MaxValue
        };

        /// <summary>
        /// One mode letter per model in SensorModels order. Every system and MEMS entry reads
        /// "N/A", as does Undefined, while USER_DEFINED and the last six vibrating wire models read
        /// "B".
        /// </summary>
        private static String[] _gk403mode = new String[] {
            "C","E","E","D","E","A","E","B","F","B",
            "B","B","B","B","B","B","B","B","N/A","N/A","N/A",
            "N/A","N/A","N/A",
            "N/A","N/A","N/A","N/A","N/A",
            "N/A","N/A","N/A","N/A",
            "B","N/A","N/A","N/A","N/A","N/A","N/A","N/A",
            "B","B","B","B","B","B"
        };

        /// <summary>
        /// Gives each model's SensorType in SensorModels order; GetTypeFromCode reads it at the
        /// index where a code is first found.
        /// </summary>
        private static SensorType[] types = new SensorType[] {
            SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,
            SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,
            SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,
            SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,SensorType.VIBRATING_WIRE,
            SensorType.SYSTEM, SensorType.SYSTEM, SensorType.SYSTEM, 
            SensorType.SYSTEM, SensorType.SYSTEM, SensorType.SYSTEM , 
            SensorType.SYSTEM,
            SensorType.MEMS_EXT_BI, SensorType.MEMS_EXT_BI,
            SensorType.MEMS_EXT_UNI,
            SensorType.MEMS_INT, SensorType.MEMS_INT,
            SensorType.MEMS_EXT_UNI, SensorType.MEMS_EXT_UNI,
            SensorType.INVALID,
            SensorType.VIBRATING_WIRE, SensorType.MEMS_EXT_BI,
            SensorType.MEMS_EXT_BI, SensorType.MEMS_EXT_BI,
            SensorType.MEMS_INT, SensorType.MEMS_INT,
            SensorType.MEMS_EXT_UNI, SensorType.MEMS_EXT_UNI,
            SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE,
            SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE
        };

        /// <summary>
        /// Long text per model in SensorModels order, read by GetDescription with a raw index. For
        /// example, GetDescription((int)SensorModels.GAGE_4300BX) reads index 7 and returns the BX
        /// stressmeter text.
        /// </summary>
        private static String[] descriptions = new String[] { 
            "Strain Gage","Strain Gage","Strain Gage","Strain Gage",
            "Strain Gage","Strain Gage","Strain Gage",
            "BX Borehole Stressmeter",
            "EX Borehole Stressmeter",
            "NX Borehole Stressmeter",
            "Embedment Stressmeter","Embedment Jointmeter","Piezometer",
            "Settlement Systems","Temperature transducer","Pressure Cell",
            "Load Cell","Load Bolts",
            // GK-403 / 404
            "Main battery 3V","Backup battery","Main battery 12V",
            "Loggger thermistor",
            "Sensor thermistor","VCO set point",
            "Internal Humidity",
            // Universal MEMS 
            "A biaxial MEMS sensor, A-axis, programmed as Channel 1 of the datalogger (type 80A)",
            "A biaxial MEMS sensor, B-axis, programmed as Channel 2 of the datalogger (type 80B)",
            "A uniaxial MEMS sensor programmed as Chan 1 (A) of the datalogger, Chan 2 (B) is not used (type 81A)",
            "A uniaxial MEMS sensor, mounted in the datalogger enclosure, programmed as Channel A (type 83A)",
            "A uniaxial MEMS sensor, mounted in the datalogger enclosure, programmed as Channel B (type 83B)",
            "A uniaxial MEMS sensor programmed as Channel 1 of the datalogger (type 84A)",
            "A uniaxial MEMS sensor programmed as Channel 2 of the datalogger (type 84B)",
            // Invalid Sensor
            "Undefined",
            "A vibrating wire gage with its own settings",
            "The angle from both channels of a biaxial MEMS sensor",
            "A biaxial MEMS sensor, A-axis", "A biaxial MEMS sensor, B-axis",
            "Internal - signal channel", "Internal - reference channel",
            "A uniaxial MEMS sensor on logger Channel A", "A uniaxial MEMS sensor on logger Channel B",
            "General purpose vibrating wire gage", "Paired embedment gage", "Non-paired embedment gage",
            "Tiltmeter", "Crackmeter", "Vibrating wire DC cell pressure gage"
        };

        /// <summary>
        /// Position i names SensorType value i, which GetType relies on when it casts the found
        /// index. This is a public array, so writing to it changes later lookups.
        /// </summary>
        public static String[] _typeNames = new String[] {
            "Vibrating Wire",
            "System",
            "MEMS",
            "MEMS (Internal Sensors)",
            "MEMS (External Uniaxial)",
            "MEMS (External Biaxial)",
            "Channel",
            "Invalid"
        };

        /// <summary>
        /// This table is shorter than the model list, so only the first entries have a default
        /// unit.
        /// </summary>
        private static String[] _defaultUnits = new String[] { 
            "microstrain","microstrain","microstrain","microstrain",
            "microstrain","microstrain","digits","digits",
            "digits","digits","digits","digits",
            "digits","digits","digits","digits",
            "digits","digits","digits",
            // GK-403
            "digits","digits","digits"
        };

        private static double[] _defaultMultiplier = new double[] { 
            4.062, .39102, 3.304, 1.0, 1.0 
        };

        /// <summary>
        /// Per-instance data for one model; the constructor is private, so instances can only be
        /// made inside this class.
        /// </summary>
        private String modelId;
        private int code;
        private String description;        
        /// <summary>
        /// Starts as INVALID and is replaced by the constructor.
        /// </summary>
        private SensorType type = SensorType.INVALID;


        /// <summary>
        /// Each of these getters returns the shared static array itself, not a copy. Writing an
        /// element through one therefore changes what every lookup in this class returns.
        /// </summary>
        public static ushort[] AltCodes { get { return _altCodes; } }
        public static int[] Codes
        {
            get { return codes; }
        }
        public static String[] Descriptions
        {
            get { return descriptions; }
        }
        public static String[] Gk403mode { get { return _gk403mode; } }
        public static String[] Models
        {
            get { return _models; }
        }
        public static SensorType[] Types
        {
            get { return types; }
        }
        public static String[] ThermText { get { return _thermText; } }
	


        /// <summary>
        /// Stores the four values as given, with no check against the static tables.
        /// </summary>
        private SensorModel(String modelId, int code, SensorType type, String description)
        {
            this.code = code;
            this.modelId = modelId;
            this.type = type;
            this.description = description;
        }

        /// <summary>
        /// Has no range check, so a value outside 0 to 46, such as one cast from an unknown int,
        /// throws IndexOutOfRangeException. Models without a logger code give -1; USER_DEFINED is
        /// one example.
        /// </summary>
        public static int getSensorCode(SensorModel.SensorModels model)
        {
            return codes[(int)model];
        }

        /// <summary>
        /// The ushort is widened to int, so a model without an alternate code gives 65535 rather
        /// than the -1 that getSensorCode gives. GAGE_4000 gives 3.
        /// </summary>
        public static int GetAltSensorCode(SensorModel.SensorModels model)
        {
            return _altCodes[(int)model];
        }

        public static SensorType GetType(String typeName)
        {
            // Stops one before the end so "Invalid" is never matched, and INVALID is returned for
            // it. The result is cast by position, so _typeNames must follow the SensorType order.
            for (int i = 0; i < _typeNames.Length-1;i++ )
            {
                // This is an ordinal, case-sensitive comparison. A null typeName matches nothing
                // and ends as INVALID.
                if ( _typeNames[i].Equals(typeName))
                    return (SensorType)i;
            }

            return SensorType.INVALID;
        }
        /// <summary>
        /// No bounds check; an index outside the table throws.
        /// </summary>
        public static String GetDescription(int idx)
        {
            return SensorModel.descriptions[idx];
        }

        /// <summary>
        /// A linear search that returns the first exact match. "Undefined" sits at index 32, so it
        /// ends as GAGE_INVALID, just like unknown or null text.
        /// </summary>
        public static SensorModel.SensorModels GetEnum(String enumModel)
        {
            for (int i = 0; i < _models.Length ; i++)
            {
                if (_models[i] == enumModel)
                    return (SensorModel.SensorModels) i;
            }

            return SensorModel.SensorModels.GAGE_INVALID;
        }

        public static SensorModel.ThermTypes GetThermEnum(String thermTxt)
        {
            for (int i = 0; i < _thermText.Length ; i++)
            {
                // The index is cast to ThermTypes, so "Other" gives CUSTOM and "None" gives NONE.
                if (_thermText[i] == thermTxt)
                    return (SensorModel.ThermTypes)i;
            }

            // Unknown text falls back to STANDARD, not CUSTOM.
            return SensorModel.ThermTypes.STANDARD;
        }

        /// <summary>
        /// For example, 800 is first found at index 25 (GAGE_UNIVERSAL_BI_MEMS_A) and gives
        /// MEMS_EXT_BI. A value of -1 is first found at index 32 (GAGE_INVALID), whose type is
        /// INVALID, the same as an unmatched code.
        /// </summary>
        public static SensorType GetTypeFromCode(int value)
        {
            SensorType type = SensorType.INVALID;

            // Searches codes in order, so a shared code such as 1 gives the type of the first
            // model that has it.
            for (int i = 0; i < SensorModel.codes.Length; i++)
            {
                if (SensorModel.codes[i] == value) return SensorModel.types[i];
            }
            return type;
        }

        public static bool isSystemTypeAvailableForLogger(DataLoggerModel model)
        {
            bool avail = false;

            return avail;
        }

    }   
}    
