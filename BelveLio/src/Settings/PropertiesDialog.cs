/*
 * Base form for the settings dialogs that derived dialogs fill with their own pane of fields.
 * InitializeComponent builds a hidden tab control plus a Cancel item and a Menu item holding "Save
 * Settings", and derived dialogs attach their own Click handlers to those items. The focus
 * handlers tie the soft keyboard to field focus, and GotFocusEvent also records in _paneShift how
 * far the focused field sits below the area left free for the keyboard. ConvertDate turns stored
 * date strings into display text.
 */
using BelveLio.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using JallaNix.Workspace.Manager;

namespace BelveLio.Settings
{
    /// <summary>
    /// Base for the settings dialogs. It holds the shared label text and layout sizes, and it shows
    /// the soft keyboard while a field has focus.
    /// </summary>
    public class PropertiesDialog : DialogBase
    {
        protected const string WORKSPACE_ID = "Workspace ID: ";
        protected const string ID = "ID: ";
        protected const string WORKSPACE_NAME = "Workspace name: ";
        protected const string NAME = "Name: ";
        protected const string DESCRIPTION = "Description:";
        protected const string DATECREATED = "Date created: ";
        protected const string CREATED = "Created: ";

        protected const string PROJECT_ID = "Project ID: ";
        protected const string PROJECT_NAME = "Project Name: ";

        protected const string HOLE_ID = "Hole ID: ";
        protected const string HOLE_NAME = "Hole name: ";

        protected const string MODEM_ID = "Modem ID: ";
        protected const string MODEM_NAME = "Modem name: ";
        protected const string COM_PORT = "COM Port: ";
        protected const string SERIAL_NUMBER = "Serial Number: ";

        protected Label errorMessageLabel = new Label();
        /// <summary>
        /// _paneShift starts at -1 and changes only when CalculatePaneShift finds a focused control
        /// reaching below the keyboard area.
        /// </summary>
        protected int _pad = 7, _paneShift = -1;

        protected Font font = new System.Drawing.Font("Tahoma", 8f, FontStyle.Regular);

        /// <summary>
        /// These sizes are unscaled, and derived dialogs pass them through ScaleX or ScaleY before
        /// use, as the project dialog does with _xPad and _yPad.
        /// </summary>
        protected int _xPad = 5,
           _yPad = 10,
           _hite = 12,
           _valueWid = 115,
           _interPad = 5,
           _yPadStart = 30;

        /// <summary>
        /// These boxes exist from construction, so a derived dialog only sets their text and adds
        /// them to its pane.
        /// </summary>
        protected TextBox _idField = new TextBox();
        protected TextBox _nameField = new TextBox();
        protected TextBox _descriptionField = new TextBox();
        protected TextBox _dateCreatedField = new TextBox();

        protected TreeNode _parentNode;

        protected int _rowCounter, _cumHite;
        protected GroupingPanel _settingsPane;

        private IContainer components;
        protected TabControl tabControl1;
        protected TabPage generalPage;
        protected TabPage intervalsPage;
        protected TabPage connectionPage;
        protected TabPage collectionPage;
        protected TabPage formatPage;
        protected MenuItem menuCancel;
        protected MenuItem menu;
        protected MenuItem menuSaveSettings;
        private InputPanel inputPanel1;

        public PropertiesDialog()
        {
            InitializeComponent();
            // The designer tab control is hidden; derived dialogs add their own settings pane
            // instead.
            tabControl1.Visible = false;
        }

        /// <summary>
        /// _parentNode is set before the designer code runs; the parameterless constructor leaves
        /// it null.
        /// </summary>
        public PropertiesDialog(TreeNode parentNode)
        {
            _parentNode = parentNode;
            InitializeComponent();
            tabControl1.Visible = false;
        }

        protected void CalculatePaneShift(Control ctrl, Panel myPane)
        {
            // myPane.Bottom - myPane.Height is the pane top, so this is the control's bottom in
            // form coordinates. ScaleY(106) is kept free at the screen bottom for the soft
            // keyboard.
            int bottom = myPane.Bottom - (myPane.Height - (ctrl.Parent.Top + ctrl.Bottom));
            int screenBottom = this.Bottom - this.ScaleY(106);

            if (bottom > screenBottom)
            {
                // This is the overflow plus _yPad. For example, bottom 250 and screenBottom 200
                // give 60. When there is no overflow, the previous value stays.
                _paneShift = bottom - screenBottom + _yPad;
            }

        }

        /// <summary>
        /// Input must match "MM/dd/yyyy HH:mm:ss" exactly, or ParseExact throws. Empty input
        /// returns empty. The output uses the device's short date format with a 24-hour time.
        /// </summary>
        protected string ConvertDate(string date)
        {
            // Only the empty string returns early; a null date reaches ParseExact, which throws.
            if (date == "")
                return "";
            DateTime dt = DateTime.ParseExact(date, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // The date part follows the device's current culture, while the time part always uses
            // 24-hour form with seconds.
            String tmp = dt.ToShortDateString() + " " + dt.ToString("HH:mm:ss");
            return tmp;
        }

        private void menuSaveSettings_Click(object sender, EventArgs e)
        {

        }

        protected void NameField_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;

            try
            {
                // These are characters not allowed in file names, plus '!'. The first one is
                // removed, wherever it was typed or pasted. Setting Text raises TextChanged again,
                // and the next pass removes the next one.
                char[] charTrap = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '!' };

                // IndexOfAny returns -1 when no trapped character is present, so clean text is
                // left untouched and no further TextChanged is raised.
                if (tb.Text.IndexOfAny(charTrap) >= 0)
                {
                    int pos = tb.Text.IndexOfAny(charTrap);
                    tb.Text = tb.Text.Remove(pos, 1);
                    tb.SelectionStart = pos;
                    tb.SelectionLength = 0;
                }
            }
            catch (Exception) { }
        }

        protected void LostFocusEvent(object sender, EventArgs e)
        {
            // The keyboard is turned off on every lost focus; the next field's GotFocusEvent turns
            // it back on.
            this.Keyboard.Enabled = false;
        }
        protected void GotFocusEvent(object sender, EventArgs e)
        {
            // The shift is worked out before the keyboard appears, so _settingsPane must already
            // be assigned and the sender must have a parent, or CalculatePaneShift throws.
            this.CalculatePaneShift((Control)sender, _settingsPane);
            this.Keyboard.Enabled = true;
        }

        /// <summary>
        /// This returns the designer-built input panel, so derived dialogs can show or hide the
        /// soft keyboard without holding the private field.
        /// </summary>
        protected InputPanel Keyboard
        {
            get
            {
                return this.inputPanel1;
            }
        }

        /// <summary>
        /// inputPanel1 was created with components as its container, so disposing components here
        /// releases it as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.generalPage = new System.Windows.Forms.TabPage();
            this.intervalsPage = new System.Windows.Forms.TabPage();
            this.connectionPage = new System.Windows.Forms.TabPage();
            this.collectionPage = new System.Windows.Forms.TabPage();
            this.formatPage = new System.Windows.Forms.TabPage();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menu = new System.Windows.Forms.MenuItem();
            this.menuSaveSettings = new System.Windows.Forms.MenuItem();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel(this.components);

            this.tabControl1.SuspendLayout();
            this.SuspendLayout();

            ///
            /// tabControl1
            /// 
            this.tabControl1.Controls.Add(this.generalPage);
            this.tabControl1.Controls.Add(this.intervalsPage);
            this.tabControl1.Controls.Add(this.connectionPage);
            this.tabControl1.Controls.Add(this.collectionPage);
            this.tabControl1.Controls.Add(this.formatPage);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 1;
            ///
            /// generalPage
            /// 
            this.generalPage.Location = new System.Drawing.Point(0, 0);
            this.generalPage.Name = "generalPage";
            this.generalPage.Size = new System.Drawing.Size(240, 245);
            this.generalPage.Text = "General";
            ///
            /// intervalsPage
            /// 
            this.intervalsPage.Location = new System.Drawing.Point(0, 0);
            this.intervalsPage.Name = "intervalsPage";
            this.intervalsPage.Size = new System.Drawing.Size(232, 242);
            this.intervalsPage.Text = "Intervals";
            ///
            /// connectionPage
            /// 
            this.connectionPage.Location = new System.Drawing.Point(0, 0);
            this.connectionPage.Name = "connectionPage";
            this.connectionPage.Size = new System.Drawing.Size(232, 242);
            this.connectionPage.Text = "Connection";
            ///
            /// collectionPage
            /// 
            this.collectionPage.Location = new System.Drawing.Point(0, 0);
            this.collectionPage.Name = "collectionPage";
            this.collectionPage.Size = new System.Drawing.Size(232, 242);
            this.collectionPage.Text = "Collection";
            ///
            /// formatPage
            /// 
            this.formatPage.Location = new System.Drawing.Point(0, 0);
            this.formatPage.Name = "formatPage";
            this.formatPage.Size = new System.Drawing.Size(232, 242);
            this.formatPage.Text = "Memory";
            ///
            /// mainMenu1
            /// 
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menu);
            ///
            /// menuCancel
            /// 
            this.menuCancel.Text = "Cancel";
            ///
            /// menu
            /// 
            this.menu.MenuItems.Add(this.menuSaveSettings);
            this.menu.Text = "Menu";
            ///
            /// menuSaveSettings
            /// 
            this.menuSaveSettings.Text = "Save Settings";

            ///
            /// PropertiesDialog
            /// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tabControl1);
            this.Menu = this.mainMenu1;
            this.Name = "PropertiesDialog";
            this.Text = "PropertiesDialog";
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
