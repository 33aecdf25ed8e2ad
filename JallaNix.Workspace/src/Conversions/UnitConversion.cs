/*
 * Holds one conversion between two units of a measurement type, with a numeric factor; every field
 * is set only in the constructor and read through getters, and the unit names come from
 * UnitType.GetName.
 */
using System;
using System.Linq;

namespace JallaNix.Workspace.Conversions
{
    /**
     *  Represents a unit conversion...
     */
    public class UnitConversion
    {
        public UnitConversion(MeasurementType type, UnitType.UnitTypes fromUnit, UnitType.UnitTypes toUnit, double factor)
        {
            this.type = type;
            this.fromUnit = fromUnit;
            this.toUnit = toUnit;
            this.factor = factor;
        }

        private MeasurementType type;
        public MeasurementType Type
        {
            get { return type; }
        }

        private UnitType.UnitTypes fromUnit;
        public UnitType.UnitTypes FromUnit
        {
            get { return fromUnit; }
        }

        /// <summary>
        /// Looks up the display label by the enum's integer value, so FEET gives "feet".
        /// </summary>
        public string FromUnitName
        {
            get { return UnitType.GetName(fromUnit); }
        }

        private UnitType.UnitTypes toUnit;
        public UnitType.UnitTypes ToUnit
        {
            get { return toUnit; }
        }

        public string ToUnitName
        {
            get { return UnitType.GetName(toUnit); }
        }

        private double factor;
        public double Factor
        {
            get{return factor;}
        }

        /// <summary>
        /// Prints the enum member names, such as METERS, not the display labels.
        /// </summary>
        public override string ToString()
        {
            return type + " conversion from " + fromUnit + " to " + toUnit + " using factor " + factor;
        }
    }
}
