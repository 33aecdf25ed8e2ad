#region Using directives


using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

#endregion

namespace BelveLio.utils
{
    /// <summary>
    /// Supporting utility methods for working with bitmaps
    /// </summary>
    public class GraphicUtils
    {
        #region Public methods

        /// <summary>
        /// Copies a specified section of a Bitmap producing a new Bitmap that's a copy of the section of image specified,
        /// but scaled to the height and width of the section specified. The width and height should be of the same ratio
        /// as the image we're copying from, if not - we'll stretch the image.
        /// </summary>
        /// <param name="srcBitmap">Bitmap to copy a section from.</param>
        /// <param name="section">Rectangle area to copy from the source image.</param>
        /// <returns></returns>
        public static Bitmap Copy (Bitmap srcBitmap, Rectangle section)
        {
            // Create the new bitmap and associated graphics object
            Bitmap bmp = new Bitmap(section.Width, section.Height);
            // Draws the section 1:1 at the origin, so the copy is exactly section.Width by
            // section.Height with no scaling. The caller owns the returned bitmap.
            Graphics g = Graphics.FromImage(bmp);

            // Copy the portion of the source bitmap into the new one.
            g.DrawImage(srcBitmap, 0, 0, section, GraphicsUnit.Pixel);
            g.Dispose();

            // Return the new bitmap
            return bmp;
        }
        /// <summary>
        /// Disposes the image currently shown before replacing it. Passing the bitmap that is
        /// already displayed would dispose it and then show it.
        /// </summary>
        public static void SetImage(ref PictureBox ctrl, Bitmap srcBitmap)
        {
            if (ctrl.Image != null)
                ctrl.Image.Dispose();
            ctrl.Image = srcBitmap;
        }
        #endregion
    }
}
