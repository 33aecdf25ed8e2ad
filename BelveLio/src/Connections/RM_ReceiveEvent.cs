/*
 * Declares a receive event delegate that carries TextUpdateEventArgs from the Serial namespace.
 */
namespace BelveLio.Connections
{
    public delegate void RM_ReceiveEvent(object sender, BelveLio.Serial.TextUpdateEventArgs e);
}
