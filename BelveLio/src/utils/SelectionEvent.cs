/*
 * Declares the selection event delegate, which passes SelectionEventArgs to handlers.
 */
namespace BelveLio.utils
{
    public delegate void SelectionEvent(object sender, SelectionEventArgs e);

}
