namespace JallaNix.Workspace.Configuration
{
    public enum ConnectionType
    {   /** connection type - serial port passthrough */
        /// <summary>
        /// How a logger is reached; UNKNOWN and INVALID are separate values.
        /// </summary>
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
