/*
 * Declares callback delegates that each take a Control and set its text, a combo item or its
 * visibility, or return its text.
 */
using System.Windows.Forms;

namespace BelveLio.utils
{
    public delegate void SetTextCallback(Control ctrl, string text);
    public delegate void SetComboItemCallback(Control ctrl, object val, bool clear);
    public delegate void SetControlVisibleCallback(Control ctrl, bool visibility);
    public delegate string GetTextCallback(Control ctrl);
}
