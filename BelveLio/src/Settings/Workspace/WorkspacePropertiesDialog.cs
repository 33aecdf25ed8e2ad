/*
 * Adds or edits a workspace in a dialog built in code on the PropertiesDialog base. InitControls
 * lays out a settings panel with the workspace's values, or blank fields when there is none, and
 * hooks the menu items. Save runs saveWorkspace and closes with OK only when it succeeds, while
 * Cancel closes without saving. Whether a workspace was passed in decides which mode applies.
 */
namespace BelveLio.Settings.Workspace
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using JallaNix.Workspace.Manager;
    using JallaNix.Workspace.Configuration;

    public class WorkspacePropertiesDialog : PropertiesDialog
    {
        private System.ComponentModel.IContainer components;
        private WorkspaceConfig _workspace;

        /// <summary>
        /// Add mode: the chained constructor runs first and sets the edit title, which this body
        /// then replaces.
        /// </summary>
        public WorkspacePropertiesDialog(TreeNode parentNode)
            : this(null, parentNode)
        {
            this.Text = "Add Workspace";
        }

        /// <summary>
        /// A null workspace means add mode. InitializeComponent runs before InitControls, which
        /// sizes the panel from the form's width.
        /// </summary>
        public WorkspacePropertiesDialog(WorkspaceConfig wrkSpace, TreeNode parentNode) : base(parentNode)
        {
            _workspace = wrkSpace;
            this.Text = "Edit Workspace Settings";
            InitializeComponent();
            InitControls();
        }

        private void InitControls()
        {
            _settingsPane = new GroupingPanel("Workspace Settings", true);
            _settingsPane.Location = new System.Drawing.Point(0, 0);
            _settingsPane.Width = this.Width;
            _settingsPane.Margin = new int[] { ScaleY(_xPad), 0, ScaleX(_xPad), ScaleX(_xPad) };
            _settingsPane.Xpad = ScaleX(7);
            _settingsPane.Ypad = ScaleY(_yPad);
            _settingsPane.InterPad = ScaleY(5);
            _settingsPane.CtrlHite = ScaleY(14);
            _settingsPane.ValueWidth = ScaleX(132);
            _settingsPane.InitialPad = ScaleY(25);
            _settingsPane.CtrlFont = new Font("Tahoma", 8.5f, FontStyle.Regular);
            // With no workspace every field starts blank, and ConvertDate is only called when a
            // workspace exists.
            _idField.Text = _workspace == null ? "" : _workspace.Id;
            _nameField.Text = _workspace == null ? "" : _workspace.Name;
            _dateCreatedField.Text = _workspace == null ? "" : ConvertDate(_workspace.DateCreated);
            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;
            _descriptionField.Text = _workspace == null ? "" : _workspace.Description;
            _settingsPane.AddPropertyDisplayRow(ID, _idField);
            _settingsPane.AddPropertyDisplayRow(NAME, _nameField);
            _settingsPane.AddPropertyDisplayRow(DESCRIPTION, _descriptionField);
            // The panel's running height is adjusted by the description box's growth so later rows
            // sit below the taller box. Example: a name field 20 high makes the description 50,
            // and the height grows by 50 minus the box's old height.
            _settingsPane.AccumulatedHite = _settingsPane.AccumulatedHite - _descriptionField.Height;
            _descriptionField.Height = (int)(_nameField.Height * 2.5);
            _settingsPane.AccumulatedHite = _settingsPane.AccumulatedHite + _descriptionField.Height;
            _settingsPane.AddPropertyDisplayRow(CREATED, _dateCreatedField);
            // An unlabelled row holds the error label, shown in red.
            _settingsPane.AddPropertyDisplayRow("", errorMessageLabel);
            this.Controls.Add(_settingsPane);
            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;
            // The panel ends one pad below the last row added, the error label.
            _settingsPane.Height = _settingsPane.PrevCtrl.Bottom + ScaleY(_yPad);
            _settingsPane.Visible = true;
            menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            menuSaveSettings.Click += new System.EventHandler(this.menuSaveSettings_Click);
            _nameField.GotFocus += new System.EventHandler(this.GotFocusEvent);
            _nameField.LostFocus += new System.EventHandler(this.LostFocusEvent);
            _descriptionField.GotFocus += new System.EventHandler(this.GotFocusEvent);
            _descriptionField.LostFocus += new System.EventHandler(this.LostFocusEvent);
            _nameField.TextChanged += new EventHandler(this.NameField_TextChanged);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            errorMessageLabel.ForeColor = Color.Red;
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void menuSaveSettings_Click(object sender, EventArgs e)
        {
            // A failed save keeps the dialog open, to try again or cancel.
            if (!saveWorkspace())
            {
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// With no workspace, this creates and registers a new one using the ID field, which starts
        /// empty in Add mode. Otherwise only the name and description are updated and saved.
        /// A failure is shown and gives false.
        /// </summary>
        protected bool saveWorkspace()
        {
            if (_workspace == null)
            { // Add Workspace
                _workspace = new WorkspaceConfig(_idField.Text, _nameField.Text, _descriptionField.Text, "", true);
                try
                {
                    WorkspaceManager.getInstance().AddWorkspace(_workspace);
                }
                catch (Exception ex)
                {
                    // Not added: the next save makes it anew.
                    _workspace = null;
                    MessageBox.Show("Problem adding workspace: " + ex.Message, "Workspace problem");
                    return false;
                }
            }
            else
            {
                string oldName = _workspace.Name;
                // The configuration lists workspaces by name, so another workspace's name is refused.
                if (_nameField.Text != oldName && WorkspaceManager.getInstance().GetWorkspacePath(_nameField.Text) != "")
                {
                    MessageBox.Show("A workspace named " + _nameField.Text + " exists already.", "Workspace problem");
                    return false;
                }
                // The workspace object is updated before the save, so after a failed save it
                // already holds the new name and description.
                _workspace.UpdateParams(_nameField.Text, _descriptionField.Text);
                try
                {
                    // Only the configuration exception caught below becomes a message; any other
                    // exception leaves the method.
                    _workspace.save();
                }
                catch (CaltetixConfigurationException ex)
                {
                    MessageBox.Show("Problem saving workspace: " + ex.Message, "Workspace problem");
                    return false;
                }
                // The configuration lists workspaces by name, so a renamed one is listed anew.
                if (oldName != _workspace.Name)
                {
                    WorkspaceManager.getInstance().RemoveWorkspace(oldName);
                    WorkspaceManager.getInstance().AddWorkspace(_workspace);
                }
            }
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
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

        /// <summary>
        /// Designer setup: DPI autoscaling at 96 dpi, a 240 by 294 client area and no control box;
        /// the settings panel is added later by InitControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WorkspacePropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkspacePropertiesDialog";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
