/*
 * Shows one dialog for both adding a new project and editing an existing one; a null ProjectConfig
 * means add mode. InitControls lays out a grouping panel of id, name, description, creation date
 * and error rows, filled from the project or, when adding, with a newly generated id and blank
 * fields. Save either builds and registers a new project with the workspace manager or updates and
 * saves the existing one. The result is reported through DialogResult, and Project exposes the
 * config afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;

namespace BelveLio.Settings.Project
{
    public class ProjectPropertiesDialog : PropertiesDialog
    {
        private ProjectConfig _project;
        private IContainer components;

        /// <summary>
        /// Chains to the edit constructor, which sets "Edit Project Settings", so this title must
        /// be assigned after the chained call to win.
        /// </summary>
        public ProjectPropertiesDialog(TreeNode parentNode)
            : this(null, parentNode)
        {
            this.Text = "Add Project";
        }

        public ProjectPropertiesDialog(ProjectConfig project, TreeNode parentNode)
            : base(parentNode)
        {
            _project = project;
            this.InitializeComponent();
            this.Text = "Edit Project Settings";

            this.InitControls();
        }

        public ProjectConfig Project
        {
            get
            {
                return _project;
            }
        }

        private void InitControls()
        {
            _settingsPane = new GroupingPanel("Project Settings", true);
            _settingsPane.Location = new System.Drawing.Point(0, 0);
            _settingsPane.Width = this.Width;
            _settingsPane.Margin = new int[] { this.ScaleY(_xPad), 0, this.ScaleX(_xPad), this.ScaleX(_xPad) };
            _settingsPane.Xpad = this.ScaleX(7);
            _settingsPane.Ypad = this.ScaleY(_yPad);
            _settingsPane.InterPad = this.ScaleY(5);
            _settingsPane.CtrlHite = this.ScaleY(14);
            _settingsPane.ValueWidth = this.ScaleX(130);
            _settingsPane.InitialPad = this.ScaleY(25);
            _settingsPane.CtrlFont = new Font("Tahoma", 8.5F, FontStyle.Regular);

            // A new id is generated only in add mode; the field is read-only, so this value
            // becomes the new project's id on save.
            _idField.Text = (this.Project == null) ?  ProjectConfig.generateNewId() : this.Project.Id;

            _nameField.Text = (this.Project == null) ? "" : this.Project.Name;
            _dateCreatedField.Text = (this.Project == null) ? "" : this.ConvertDate(this.Project.DateCreated);

            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;
            _descriptionField.Text = (this.Project == null) ? "" : this.Project.Description;

            _settingsPane.AddPropertyDisplayRow(PROJECT_ID, _idField);
            _settingsPane.AddPropertyDisplayRow(PROJECT_NAME, _nameField);
            
            _settingsPane.AddPropertyDisplayRow(DESCRIPTION, _descriptionField);
            // The description row was added at its default height. The panel's running height is
            // reduced by that height, the field is resized to 2.5 times the name field, for
            // example 20 to 50, and the new height is added back so later rows sit below it.
            _settingsPane.AccumulatedHite -= _descriptionField.Height;
            _descriptionField.Height = (int)((_nameField.Height) * 2.5);
            _settingsPane.AccumulatedHite += _descriptionField.Height;

            _settingsPane.AddPropertyDisplayRow(DATECREATED, _dateCreatedField);

            _settingsPane.AddPropertyDisplayRow("", errorMessageLabel);

            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;

            // The panel height follows the bottom of the last row added, the error label, plus the
            // vertical padding.
            _settingsPane.Height = _settingsPane.PrevCtrl.Bottom + this.ScaleY(_yPad);

            _settingsPane.Visible = true;

            this.Controls.Add(_settingsPane);
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            this.menuSaveSettings.Click += new System.EventHandler(this.menuSave_Click);
            // The cursor is reset whenever the dialog is activated.
            this.Activated += new EventHandler(ProjectPropertiesDialog_Activated);

            this.errorMessageLabel.ForeColor = System.Drawing.Color.Red;
        }

        void ProjectPropertiesDialog_Activated(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
            this.SaveProject();
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected void SaveProject()
        {
            if (this.Project == null)
            {
                // The id shown in the read-only field is used for the new config, and name and
                // description are copied in before it is registered. On failure the method returns
                // without closing, so the dialog stays open.
                _project = new ProjectConfig(this._idField.Text);
                _project.Name = this._nameField.Text;
                _project.Description = this._descriptionField.Text;
                try
                {
                    WorkspaceManager.getInstance().addProject(this.Project);
                }
                catch (CaltetixConfigurationException)
                {
                    // Not added: the next save makes it anew.
                    _project = null;
                    return;
                }
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // Edits are applied to the existing object before saving, so they stay on it even
                // if the save fails.
                _project.Name = this._nameField.Text;
                _project.Description = this._descriptionField.Text;
                try
                {
                    _project.save();
                    this.DialogResult = DialogResult.OK;
                }
                catch (CaltetixConfigurationException)
                {
                    // A failed save is reported as Abort, and the dialog still closes below.
                    this.DialogResult = DialogResult.Abort;
                }
            }
            this.Close();
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ProjectPropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Name = "ProjectPropertiesDialog";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
