using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelveLio.utils
{
    /// <summary>
    /// Measures text in a control's font, wrapped to a rectangle's width.
    /// </summary>
    public static class CMeasureString
    {
        public static Size MeasureString(Control ctl, string text, Rectangle rect)
        {
            using (Graphics gr = ctl.CreateGraphics())
            {
                SizeF size = gr.MeasureString(text, ctl.Font, rect.Width);
                return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
            }
        }
    }
}
