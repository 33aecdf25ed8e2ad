/*
 * Lists probe connection states, from CONNECTING at zero through IDLE.
 */
namespace BelveLio.Connections
{
    public enum ProbeStatus : int
    {
        CONNECTING = 0,
        CONNECTED,
        CONNECTION_FAILED,
        WAITING_FOR_ACK,
        IDLE
    }
}
