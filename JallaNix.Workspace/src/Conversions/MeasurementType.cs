namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// DEFAULT is the first value, so it is what an unset field of this type holds.
    /// </summary>
    public enum MeasurementType
    {   /** measurement type enum - default */
        DEFAULT,
        /** measurement type enum - pressure */
        PRESSURE,
        /** measurement type enum - load */
        LOAD,
        /** measurement type enum - distance */
        DISTANCE,
        /** measurement type enum - strain */
        STRAIN,
        /** measurement type enum - raw digits, nothing converted */
        RAW_DIGITS,
        /** measurement type enum - none, units are not converted */
        NONE,
        /** measurement type enum - voltage */
        VOLTAGE
    }
}
