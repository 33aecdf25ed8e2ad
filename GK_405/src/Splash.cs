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
        private static volatile bool _mainWindowUp;
        private readonly System.Windows.Forms.Timer _mainWindowCheck = new System.Windows.Forms.Timer();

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

            // The splash closes itself, on its own thread, once the main window comes up.
            _mainWindowCheck.Interval = 50;
            _mainWindowCheck.Tick += delegate
            {
                if (_mainWindowUp) Close();
            };
            _mainWindowCheck.Start();
        }

        /// <summary>
        /// Tells the splash that the main window comes up.
        /// </summary>
        internal static void MainWindowUp()
        {
            _mainWindowUp = true;
        }

        /// <summary>
        /// Thread start of the splash: runs until the main window comes up or Program aborts the
        /// thread.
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
