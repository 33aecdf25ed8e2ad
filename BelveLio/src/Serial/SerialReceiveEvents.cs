/*
 * Declares the serial receive event delegate, which carries TextUpdateEventArgs to handlers.
 */
namespace BelveLio.Serial
{
    public delegate void SerialReceiveEvent(object sender, TextUpdateEventArgs e);
}
