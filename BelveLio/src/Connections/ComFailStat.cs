/*
 * Lists communication failure causes, with NONE as zero meaning no failure.
 */
namespace BelveLio.Connections
{
    public enum ComFailStat : int
    {
        NONE = 0,
        UNITS_MISMATCH,
        CONNECT_TIMEOUT,
        ACK_TIMEOUT,
    }
}
