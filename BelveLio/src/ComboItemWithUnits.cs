/*
 * Declares three event delegate types that each pass a sender and StatusEventArgs to handlers.
 */
namespace BelveLio
{
    public delegate void ComboSelectionChangedEvent(object sender, StatusEventArgs e);
    public delegate void ObjectSelectEvent(object sender, StatusEventArgs e);
    public delegate void ParameterSelectEvent(object sender, StatusEventArgs e);
}
