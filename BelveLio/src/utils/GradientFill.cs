using System.Drawing;
using System.Drawing.Drawing2D;

namespace BelveLio.utils
{
    /// <summary>
    /// Fills a rectangle with a colour gradient.
    /// </summary>
    public static class GradientFill
    {
        public enum FillDirection { TopToBottom }

        /// <summary>
        /// Fills rc from startColor to endColor; false when there is nothing to fill.
        /// </summary>
        public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDir)
        {
            if (rc.Width <= 0 || rc.Height <= 0)
            {
                return false;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(rc, startColor, endColor, LinearGradientMode.Vertical))
            {
                gr.FillRectangle(brush, rc);
            }
            return true;
        }
    }
}
