/*
 * Lists file names as check boxes under a "Select All Files" box and returns the ones the user
 * ticks. Each file box keeps the user's own ticked state in its Tag. Because of this, turning
 * Select All off restores the earlier choices instead of clearing every box. Choosing Select
 * replaces the file array with the ticked names and returns OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;

namespace BelveLio.Dialogs
{
    public class SelectFileToDeleteDlg : DialogBase
    {
        private string[] _files;
        private CheckBox[] _chkBoxes;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label2;
        private MenuItem menuCancel;
        protected MenuItem menuSelect;
        private Panel panel1;

        public SelectFileToDeleteDlg(string[] files, string sensorName)
        {
            _files = files;
            InitializeComponent();
            label2.Text = sensorName;
            InitControls();
        }

        /// <summary>
        /// Before Select is chosen, and after Cancel, this still returns the full array passed to
        /// the constructor, so DialogResult decides whether it holds the user's choice.
        /// </summary>
        public string[] FilesToDelete
        {
            get { return _files; }
        }

        private void InitControls()
        {
            int count = _files.Length;
            int ypos = 0, hite = ScaleY(14);
            int xpos = ScaleX(5);
            int yOffset = ScaleY(5);
            CheckBox chkBox = new CheckBox();
            chkBox.Text = "Select All Files";
            panel1.Controls.Add(chkBox);
            chkBox.Location = new Point(xpos, yOffset);
            chkBox.Size = new Size(panel1.Width - 4 * xpos, hite);
            // Rows stack downward, each placed yOffset below the previous box's bottom; the panel
            // scrolls when they overflow.
            ypos = chkBox.Bottom;

            _chkBoxes = new CheckBox[count];
            for (int i = 0; i < count; i++)
            {
                _chkBoxes[i] = new CheckBox();
                _chkBoxes[i].Text = _files[i];
                panel1.Controls.Add(_chkBoxes[i]);
                _chkBoxes[i].Location = new Point(xpos, ypos + yOffset);
                _chkBoxes[i].Size = new Size(panel1.Width - 4 * xpos, hite);
                ypos = _chkBoxes[i].Bottom;
                // Tag starts false and is written again only by the Click handler, so it keeps the
                // user's own choice apart from changes made by Select All.
                _chkBoxes[i].Tag = false;
                _chkBoxes[i].Click += new EventHandler(SelectFileToDeleteDlg_Click);
            }

            // The handler is attached only after _chkBoxes is filled, because it walks that array.
            chkBox.CheckStateChanged += new EventHandler(selectAll_CheckStateChanged);
        }

        private void SelectFileToDeleteDlg_Click(object sender, EventArgs e)
        {
            ((CheckBox)sender).Tag = ((CheckBox)sender).Checked;
        }

        private void selectAll_CheckStateChanged(object sender, EventArgs e)
        {
            bool enableAll = ((CheckBox)sender).Checked;
            if (enableAll)
            {
                foreach (CheckBox chkBox in _chkBoxes)
                {
                    chkBox.Checked = enableAll;
                }
            }
            else
            {
                foreach (CheckBox chkBox in _chkBoxes)
                {
                    // Turning Select All off restores each box's saved state rather than
                    // unchecking everything.
                    chkBox.Checked = (bool)chkBox.Tag;
                }
            }
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void menuSelect_Click(object sender, EventArgs e)
        {
            // Names come from each box's Text, which holds the matching file string; if nothing is
            // ticked, the result is an empty array and the dialog still returns OK.
            List<string> _selectedFiles = new List<string>();
            foreach (CheckBox chkBox in _chkBoxes)
            {
                if (chkBox.Checked)
                    _selectedFiles.Add(chkBox.Text);
            }
            _files = _selectedFiles.ToArray();
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Designer stuff

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuSelect = new System.Windows.Forms.MenuItem();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuSelect);
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            // 
            // menuSelect
            // 
            this.menuSelect.Text = "Select";
            this.menuSelect.Click += new System.EventHandler(this.menuSelect_Click);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(140, 23);
            this.label1.Text = " Delete Files for Sensor:";
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label2.Location = new System.Drawing.Point(146, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 23);
            this.label2.Text = "Sensor1";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.panel1.Location = new System.Drawing.Point(0, 36);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(239, 229);
            // 
            // SelectFileToDeleteDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "SelectFileToDeleteDlg";
            this.Text = "Delete Data Files";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
