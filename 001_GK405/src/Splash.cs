using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BelveLio.Resources;

namespace GK_405
{
    /// <summary>
    /// The window shown while the configuration loads, on its own thread and message loop.
    /// </summary>
    public class Splash : Form
    {
        private Splash()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(240, 120);
            BackColor = Color.White;
            PictureBox logo = new PictureBox { Image = MyResources.GetImage("IMG_Caltetix_Logo"), Location = new Point(104, 10), Size = new Size(32, 32) };
            Label title = new Label { Text = Program.Instance.AppName + "\nLoading...", TextAlign = ContentAlignment.MiddleCenter, Bounds = new Rectangle(0, 50, 240, 60) };
            Controls.Add(logo);
            Controls.Add(title);
        }

        /// <summary>
        /// Thread start of the splash: runs until its thread is aborted, by Program or by the main
        /// window as it comes up.
        /// </summary>
        public static void CreateSplash()
        {
            Splash splash = null;
            try
            {
                splash = new Splash();
                Application.Run(splash);
            }
            catch (Exception)
            {
                // The abort, as it is or wrapped by the call it cut short.
                Program.Log.Debug("Splash closed");
            }
            finally
            {
                if (splash != null) splash.Dispose();
            }
        }
    }
}
