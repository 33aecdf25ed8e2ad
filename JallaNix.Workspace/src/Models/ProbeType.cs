namespace JallaNix.Workspace.Models
{
    /// <summary>
    /// Declaration order gives the values 0 to 8; INVALID is pinned to 100 so new types can be
    /// added before it without changing it.
    /// </summary>
    public enum ProbeType
    {   /** wire stretch */
        ANALOG,
        /** most gauges have or plan to have a digital highspeed model 8002 over rs485 (attached to addressable string) */
        DIGITAL,
        /** rs232 compass sensor */
        COMPASS,
        /** tilt plate (old interface behind m702s) */
        TILT_PLATE,
        /** digital highspeed 8002 tilt meter */
        DIG_TILTMTR,
        /** an IpiString */
        IPI_STRING,
        /** a probe read by hand */
        Manual,
        /** a probe behind a data logger */
        DataLogger,
        /** a pressure probe */
        Pressure,
        /** invalid sensor type error flag */
        INVALID = 100
    }
}
