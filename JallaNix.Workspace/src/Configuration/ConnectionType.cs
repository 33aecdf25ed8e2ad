namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// How a logger is reached; UNKNOWN and INVALID are separate values.
    /// </summary>
    public enum ConnectionType
    {   /** connection type - serial port passthrough */
        SERIAL_PORT_CONNECTION,
        /** connection type - modem passthrough */
        MODEM_CONNECTION,
        /** connection type - network ip connection */
        NETWORK_CONNECTION,
        /** connection type - unknown */
        UNKNOWN,
        /** invalid connection */
        INVALID
    }
}
