// Stand-in for the Compact Framework's Microsoft.WindowsCE.Forms, which exists only on
// Windows CE: a desktop has no soft keyboard and no screen rotation, so InputPanel keeps its
// Enabled flag and SystemSettings keeps the orientation the program sets.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// The soft keyboard: remembers whether it is shown and tells when that changes.
    /// </summary>
    public class InputPanel : Component
    {
        private bool _enabled;

        public InputPanel(IContainer container)
        {
            container.Add(this);
        }

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The device's settings: the screen orientation last set, upright at start.
    /// </summary>
    public static class SystemSettings
    {
        public static ScreenOrientation ScreenOrientation { get; set; }
    }
}
