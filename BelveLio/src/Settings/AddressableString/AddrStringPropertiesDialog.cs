/*
 * Builds a Windows Forms dialog that either creates a new addressable string config under a
 * project tree node or edits an existing one. The constructor runs InitializeComponent and then
 * InitControls, which lays out a settings panel (id, name, description, created date) and, below
 * it, a panel holding a combo of data file modes. On save, SetProperties copies the fields and the
 * chosen mode into the config. A new config is then added to the project held in the parent node's
 * Tag, while an existing one is saved directly. DialogResult becomes OK only when that step
 * succeeds, but the save handler closes the form either way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using JallaNix.Workspace;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;

namespace BelveLio.Settings.AddressableString
{
	/// <summary>
	/// Dialog for adding or editing an Addressable String.
	/// </summary>
	public class AddrStringPropertiesDialog : PropertiesDialog
    {
        /// <summary>
        /// Null while adding; SaveString creates it on save, and the AddrString property lets the
        /// caller read the result after the dialog closes.
        /// </summary>
        private AddressableStringConfig _addrString;

        /// <summary>
        /// Its three item strings are matched literally in InitControls and SetProperties, so
        /// renaming one means changing it in all three places.
        /// </summary>
        ComboBox dataFileOptionCombo = new ComboBox();

        // <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Chains to the edit constructor with a null config, then replaces the title that
        /// constructor set, so the add title is the one shown.
        /// </summary>
        public AddrStringPropertiesDialog(TreeNode parentNode)
            : this(null, parentNode)
        {
            this.Text = "Add Addressable String";
        }

		public AddrStringPropertiesDialog(AddressableStringConfig addrString, TreeNode parentNode) : base(parentNode)
		{
            _addrString = addrString;

            this.Text = "Edit Addressable String Settings";

			InitializeComponent();
            // InitControls sizes panels from this.Width, so it must run after InitializeComponent
            // has set ClientSize.
            InitControls();
		}

        public AddressableStringConfig AddrString
        {
            get { return _addrString; }
        }
		
		#region Initialization Code

        private void InitControls()
        {
            // Settings Panel and its Controls
            _settingsPane = new GroupingPanel("Addressable String Settings", true);

            _settingsPane.Location = new Point(0, 0);
            _settingsPane.Width = this.Width;
            _settingsPane.Margin = new int[] { ScaleY(_xPad), 0, ScaleX(_xPad), ScaleX(_xPad) };
            _settingsPane.Xpad = ScaleX(2 * _xPad);
            _settingsPane.Ypad = ScaleY(_yPad);
            _settingsPane.InterPad = ScaleY(5);
            _settingsPane.CtrlHite = ScaleY(14);
            _settingsPane.ValueWidth = ScaleX(125);
            _settingsPane.InitialPad = ScaleY(25);
            _settingsPane.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);

            // For a new string a fresh id is generated here, shown read-only, and later passed to
            // the AddressableStringConfig constructor in SaveString.
            _idField.Text = (_addrString == null ? AddressableStringConfig.generateNewId() : _addrString.Id);
            _nameField.Text = (_addrString == null ? "" : _addrString.Name);
            _dateCreatedField.Text =  (_addrString == null ? "" : ConvertDate(_addrString.DateCreated));
            _descriptionField.Text = (_addrString == null ? "" : _addrString.Description);
            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;

            _settingsPane.AddPropertyDisplayRow(ID, _idField);
            _settingsPane.AddPropertyDisplayRow(NAME, _nameField);
            _settingsPane.AddPropertyDisplayRow(DESCRIPTION, _descriptionField);
            // The description row is made taller after being added: its original height is taken
            // out of AccumulatedHite, the box is set to 2.5 times the name field's height (a
            // 20-pixel name field gives 50), and the new height is added back so the created-date
            // row lands below it.
            _settingsPane.AccumulatedHite -= _descriptionField.Height;
            _descriptionField.Height = (int)(_nameField.Height * 2.5);
            _settingsPane.AccumulatedHite += _descriptionField.Height;
            _settingsPane.AddPropertyDisplayRow(CREATED, _dateCreatedField);

            this.Controls.Add(this._settingsPane);

            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;

            // finally now we adjust the control's heights to
            // fit the layout - NOTE this has to be done AFTER 
            // we add the controls to the panel (since it's
            // the panel which initializes their sizes)
            this._settingsPane.Height = this._dateCreatedField.Bottom + ScaleY(_yPad);
            _settingsPane.Visible = true;

            //-------------------------------------------------------
            // ASSIGN EVENT HANDLERS
            //-------------------------------------------------------
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            this.menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);
            _nameField.GotFocus +=new EventHandler(GotFocusEvent);
            _nameField.LostFocus +=new EventHandler(LostFocusEvent);
            _descriptionField.GotFocus +=new EventHandler(GotFocusEvent);
            _descriptionField.LostFocus +=new EventHandler(LostFocusEvent);
            _nameField.TextChanged += new EventHandler(NameField_TextChanged);

            Cursor.Current = Cursors.Default;

            // Used below as the combo's height.
            _hite = ScaleY(16);

            dataFileOptionCombo.Items.Add("Append data to existing file");
            dataFileOptionCombo.Items.Add("Write data to new file");
            dataFileOptionCombo.Items.Add("Create new file then append data");

            GroupingPanel dataFileOptionsPanel = new GroupingPanel("Data file options", true);
            dataFileOptionsPanel.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);;
            dataFileOptionsPanel.Width = this.Width;
            dataFileOptionsPanel.Margin = new int[] { ScaleY(_xPad), 0, ScaleX(_xPad), ScaleX(_xPad) };


            dataFileOptionsPanel.Controls.Add(dataFileOptionCombo);
            // A new string defaults to the create-then-append mode.
            if (_addrString == null)
            {
                dataFileOptionCombo.Text = "Create new file then append data";
            }
            else
            {
                // If the stored mode matches none of the three cases, the combo text stays empty,
                // and SetProperties' default branch then leaves the mode as it was.
                switch (_addrString.DataFileModeType)
                {
                    case DataFileMode.Type.APPEND:
                        dataFileOptionCombo.Text = "Append data to existing file";
                        break;
                    case DataFileMode.Type.WRITE_NEW:
                        dataFileOptionCombo.Text = "Write data to new file";
                        break;
                    case DataFileMode.Type.WRITE_NEW_THEN_APPEND:
                        dataFileOptionCombo.Text = "Create new file then append data";
                        break;
                }
            }

            // Placed relative to _settingsPane.Bottom, which depends on the settings pane height
            // having been set above.
            dataFileOptionsPanel.Location = new Point(0, _settingsPane.Bottom + ScaleY(2 * _yPad));
            dataFileOptionCombo.Location = new Point(2 * ScaleX(_xPad), ScaleY(30));
            dataFileOptionCombo.Size = new Size(this.Width - ScaleX(6 * _xPad), _hite);

            // The panel ends a padded gap below the combo, so its height follows the combo's
            // position and size.
            dataFileOptionsPanel.Height = dataFileOptionCombo.Bottom + ScaleY(2 * _yPad);
            this.Controls.Add(dataFileOptionsPanel);
        }

        #endregion

        // Persists the settings entries to the
        // Addressable String object and its Project
        private void SaveString()
        {
            if (_addrString == null)
            {
                _addrString = new AddressableStringConfig(_idField.Text);

                SetProperties();

                // add the new Addressable String
                // to its parent Project
                try
                {
                    // An invalid cast of Tag and any exception from AddString are handled alike: a
                    // message is shown and DialogResult is left unset.
                    ProjectConfig theProject = (ProjectConfig)_parentNode.Tag;
                    theProject.AddString(_addrString);
                }
                catch (Exception)
                {
                    MessageBox.Show("Problems adding Addressable String to Project!");
                    return;
                }
            }
            else
            {
                SetProperties();
                // need to save addrString
                try
                {
                    _addrString.save();
                }
                catch (CaltetixConfigurationException)
                {
                    MessageBox.Show("Problems saving Addressable String!");
                    return;
                }
            }
            // Reached only after a successful add or save.
            this.DialogResult = DialogResult.OK;
        }
        
        // copies the entry control values
        // into the actual Addressable String
        // Config Object
        private void SetProperties()
        {
            _addrString.Name = this._nameField.Text;
            _addrString.Description = this._descriptionField.Text;
            // Selection is mapped back to a mode by exact text comparison with the combo items.
            switch (dataFileOptionCombo.Text)
            {
                case "Append data to existing file":
                    _addrString.DataFileModeType = DataFileMode.Type.APPEND;
                    break;
                case "Write data to new file":
                    _addrString.DataFileModeType = DataFileMode.Type.WRITE_NEW;
                    break;
                case "Create new file then append data":
                    _addrString.DataFileModeType = DataFileMode.Type.WRITE_NEW_THEN_APPEND;
                    break;
                // Unrecognised or empty text keeps the config's current mode.
                default:
                    break;
            }
        }

        #region Event Handlers

        private void menuCancel_Click(object sender, System.EventArgs e)
        {
            // Cancel closes without touching the config, so a new dialog's AddrString stays null.
            this.Close();
        }

        private void menuSaveSettings_Click(object sender, EventArgs e)
        {
            // SaveString reports its own failures; Close runs afterwards regardless, so callers
            // must check DialogResult to know whether anything was saved.
            this.SaveString();
            this.Close();
        }

        #endregion

        #region InitializeComponent

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing explicitly, not from a finalizer
			// path.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Sets a 96 dpi scaling baseline and a fixed client size; the controls themselves are
		/// built in InitControls.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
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
