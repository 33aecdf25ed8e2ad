namespace JallaNix.Workspace.Models
{
    /// <summary>
    /// VIBRATING_WIRE and SYSTEM keep values 0 and 1, and the MEMS types follow in order.
    /// INVALID is fixed at 100 independently of how many types precede it.
    /// </summary>
    public enum SensorType
    {
        // Sensor types contained in Model-700
        VIBRATING_WIRE,
        SYSTEM,
        // Additional MEMS Model types contained in Model900, MEMS, etc. 
        MEMS,               // inclinometer
        MEMS_INT,           // internal mems
        MEMS_EXT_UNI,       // uni-axial external (should be called H)
        MEMS_EXT_BI,        // bi-axial external (should be called V)
        Channel,            // a logger channel whose type is not chosen yet
        /** invalid sensor type error flag */
        INVALID = 100
    }
}
