/*
 * Edits a sensor's auto-store switch and interval in a two-row panel, and writes both to the
 * sensor only when Save is chosen, answering OK. The constructor clamps the stored interval into
 * the spinner's range, so saving after a stored 0 writes 1 even if the field was never touched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelveLio;
using BelveLio.Dialogs;
using GK_405.Model;

namespace GK_405.View
{
    /// <summary>
    /// Sets whether readings of a sensor are stored on their own, and every how many seconds.
    /// Answers OK when saved.
    /// </summary>
    public class AutoStoreSettingsDlg : DialogBase
    {
        private Sensor _sensor;
        private CheckBox _enabled = new CheckBox();
        private NumericUpDown _interval = new NumericUpDown();
        private MenuItem menuCancel = new MenuItem();
        private MenuItem menuSave = new MenuItem();

        public AutoStoreSettingsDlg(Sensor sensor)
        {
            _sensor = sensor;
            Text = "Auto Store";
            ClientSize = new Size(240, 150);

            GroupingPanel pane = new GroupingPanel("Storage Configuration", true);
            pane.Bounds = new Rectangle(0, 0, ClientSize.Width, ScaleY(110));
            pane.Xpad = ScaleX(7);
            pane.InitialPad = ScaleY(25);
            pane.InterPad = ScaleY(8);
            pane.CtrlHite = ScaleY(20);
            pane.ValueWidth = ScaleX(80);
            pane.AddPropertyDisplayRow("Auto store:", _enabled);
            pane.AddPropertyDisplayRow("Interval (s):", _interval);
            Controls.Add(pane);

            _interval.Minimum = 1;
            _interval.Maximum = 86400;
            // Minimum and Maximum are set first because Value must lie between them; a stored
            // 100000 shows as 86400.
            _interval.Value = Math.Max(1, Math.Min(86400, sensor.AutoStoreInterval));
            // A stored interval of 0 or less shows the switch off, whatever the stored flag says.
            _enabled.Checked = sensor.AutoStoreEnable && sensor.AutoStoreInterval > 0;

            menuCancel.Text = "Cancel";
            // Setting DialogResult closes the dialog; Cancel leaves the sensor as it was.
            menuCancel.Click += delegate { DialogResult = DialogResult.Cancel; };
            menuSave.Text = "Save";
            menuSave.Click += menuSave_Click;
            mainMenu1.MenuItems.Add(menuCancel);
            mainMenu1.MenuItems.Add(menuSave);
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
            _sensor.AutoStoreEnable = _enabled.Checked;
            _sensor.AutoStoreInterval = (int)_interval.Value;
            DialogResult = DialogResult.OK;
        }
    }
}
