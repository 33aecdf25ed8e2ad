namespace JallaNix.Workspace.Models
{
    public enum SensorType
    {
        // Sensor types contained in Model-700
        VIBRATING_WIRE,
        /// <summary>
        /// VIBRATING_WIRE and SYSTEM keep values 0 and 1, and the MEMS types follow in order.
        /// </summary>
        SYSTEM,
        // Additional MEMS Model types contained in Model900, MEMS, etc. 
        MEMS,               // inclinometer
        /// <summary>
        /// INVALID is fixed at 100 independently of how many types precede it.
        /// </summary>
        MEMS_INT,           // internal mems
        MEMS_EXT_UNI,       // uni-axial external (should be called H)
        MEMS_EXT_BI,        // bi-axial external (should be called V)
        Channel,            // a logger channel whose type is not chosen yet
        /** invalid sensor type error flag */
        INVALID = 100
    }
}
