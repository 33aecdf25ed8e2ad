namespace JallaNix.Workspace.Configuration
{
    /// <summary>
    /// Type tag passed to the base configuration object by each configuration class.
    /// </summary>
    public enum ConfigurationType
    {   /** type flag for workspace configurations */
        WORKSPACE,
        /** type flag for project configurations */
        PROJECT,
        /** type flag for hole configurations */
        HOLE,
        /** type flag for network configurations */
        NETWORK,
        /** type flag for datalogger configurations */
        DATA_LOGGER,
        /** type flag for tranducer configurations */
        SENSOR,
        /** type flag for TransducerLib configurations  */
        PROB_LIB,
        /** transducer configuration type  */
        PROBE,
        /** type flag for modem configurations */
        MODEM,
        /** type flag for addr string configurations */
        ADDR_STRING
    }
}
