/*
 * Builds a settings pane for choosing an export folder and, optionally, how each sensor's files
 * are exported. Two grouping panels are stacked top to bottom: the folder panel is always shown,
 * while the export-mode panel stays hidden until a caller sets ShowFileOptionsPanel. Callers read
 * and write every choice through the public properties. Ticking the single-file checkbox reveals a
 * file-name row and grows the mode panel; unticking hides the row and shrinks the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NLog;

using BelveLio.Settings;

using static JallaNix.Workspace.Models.DataLoggerModel;
using JallaNix.Workspace.Configuration;
using MobilePractices.OpenFileDialogEx;

namespace BelveLio.Dialogs
{
	public class ExportFolderPane : DialogPane
	{
		TextBox _exportFolderTxtBox = new TextBox();
		Button _browseButton = new Button();

		GroupingPanel _exportFolderPanel;
		GroupingPanel _exportFilesPanel;

		ComboBox _exportFilesCombo;
		CheckBox _exportToSingleFile;
		TextBox _exportFileName;

		string _folderSeperator = "\\";

		public ExportFolderPane(Control myParent, DataLoggerConfig logger) : base(myParent, logger)
		{
			// The paddings and control height are scaled here, before InitControls, because every
			// position and size computed there is built from them.
			_xPad = ScaleX(_xPad);
			_yPad = ScaleY(_yPad);
			_hite = ScaleY(_hite);

			InitControls();
			this.Visible = true;
		}

		private void InitControls()
		{
			#region Folder Name
			_exportFolderPanel = new GroupingPanel("Select Export Folder", true);
			base.Controls.Add(_exportFolderPanel);
			_exportFolderPanel.Visible = true;
			_exportFolderPanel.Location = new Point(_xPad, _yPad / 2);
			_exportFolderPanel.Width = this.Width - _xPad * 2;

			_exportFolderPanel.Controls.Add(_exportFolderTxtBox);
			// The width leaves room for three pads plus the scaled button: left pad, gap and right
			// pad. With a panel 200 wide, a pad of 5 and a button of 25, the box is 160 wide, and
			// the button sits at 170 and ends at 195.
			_exportFolderTxtBox.Size = new Size(_exportFolderPanel.Width - (3 * _xPad + ScaleX(25)), _hite);
			_exportFolderTxtBox.Location = new Point(_xPad, 2 * _yPad);
			_exportFolderPanel.Height = _exportFolderTxtBox.Bottom + _yPad;

			_exportFolderPanel.Controls.Add(_browseButton);
			_browseButton.Text = @" ... ";
			_browseButton.Location = new Point(_exportFolderTxtBox.Right + _xPad, _exportFolderTxtBox.Top);
			_browseButton.Size = new Size(ScaleX(25), _exportFolderTxtBox.Height);
			_browseButton.Click += new EventHandler(_browseButton_Click);

			// Without a logger config the folder defaults to "\My Documents\"; otherwise it shows
			// the config's stored export location.
			_exportFolderTxtBox.Text = (null == _dataLoggerCfg ? "\\My Documents\\" : _dataLoggerCfg.ExportLocation);
			#endregion //Folder Name

			#region File Names
			_exportFilesPanel = new GroupingPanel("Select Export Mode", true);
			base.Controls.Add(_exportFilesPanel);
			_exportFilesPanel.Visible = false;
			_exportFilesPanel.Location = new Point(_xPad, _exportFolderPanel.Bottom + _yPad);
			_exportFilesPanel.Width = this.Width - _xPad * 2;

			Label forEachSensor = new Label();
			forEachSensor.Text = "For Each Sensor, Export: ";
			_exportFilesPanel.Controls.Add(forEachSensor);
			forEachSensor.Size = new System.Drawing.Size(ScaleX(135), ScaleY(15));
			forEachSensor.Location = new System.Drawing.Point(_xPad, 2 * _yPad);

			_exportFilesCombo = new ComboBox();
			_exportFilesCombo.Items.Add(" All Files");
			_exportFilesCombo.Items.Add("Newest File");
			_exportFilesPanel.Controls.Add(_exportFilesCombo);
			_exportFilesCombo.Size = new System.Drawing.Size(ScaleX(80), ScaleY(15));
			_exportFilesCombo.Location = new System.Drawing.Point(forEachSensor.Right + _xPad, forEachSensor.Top);

			_exportToSingleFile = new CheckBox();
			_exportToSingleFile.Text = "Combine All Sensor Data into One File";
			_exportFilesPanel.Controls.Add(_exportToSingleFile);
			_exportToSingleFile.Location = new System.Drawing.Point(_xPad, _exportFilesCombo.Bottom + _yPad);
			_exportToSingleFile.Size = new System.Drawing.Size(_exportFilesPanel.Width - 2 * _xPad, ScaleY(15));
			// The panel's height stops just below the checkbox, so the file-name row added below
			// lies outside it until the checkbox handler grows the panel.
			_exportFilesPanel.Height = _exportToSingleFile.Bottom + _yPad;

			Label forFileName = new Label();
			forFileName.Text = "File Name:";
			this._exportFilesPanel.Controls.Add(forFileName);
			forFileName.Location = new System.Drawing.Point(_xPad, _exportToSingleFile.Bottom + _yPad);
			forFileName.Size = new System.Drawing.Size(ScaleX(65), ScaleY(15));

			_exportFileName = new TextBox();
			_exportFilesPanel.Controls.Add(_exportFileName);
			_exportFileName.Location = new Point(forFileName.Right + _xPad, forFileName.Top);
			_exportFileName.Size = new System.Drawing.Size(_exportFilesPanel.Width - 2 * _xPad - forFileName.Right, ScaleY(15));
			_exportFileName.Visible = false;
			// The label is kept in the text box's Tag so the checkbox handler can show or hide
			// both controls without a separate field.
			_exportFileName.Tag = forFileName;
			forFileName.Visible = false;

			_exportToSingleFile.CheckStateChanged += new EventHandler(_exportToSingleFile_CheckStateChanged);
			#endregion //File Names
		}

		#region Properties
		/// <summary>
		/// The getter always ends the path with FolderSeperator. For example, "\Temp" becomes
		/// "\Temp\", while "\Temp\" is returned unchanged. An empty text box yields just the
		/// separator.
		/// </summary>
		public string ExportPath
		{
			get
			{
				if (!_exportFolderTxtBox.Text.EndsWith(_folderSeperator))
				{
					return _exportFolderTxtBox.Text + _folderSeperator;
				}
				else
				{
					return _exportFolderTxtBox.Text;
				}
			}
			set { _exportFolderTxtBox.Text = value; }
		}
		/// <summary>
		/// Changing this affects only the trailing character that ExportPath checks for and
		/// appends.
		/// </summary>
		public string FolderSeperator
		{
			get { return _folderSeperator; }
			set { _folderSeperator = value; }
		}
		public string SensorExportMode 
		{
			// Trim removes the leading space of the " All Files" item, so callers get "All Files".
			get { return _exportFilesCombo.Text.Trim(); }
			set
			{
				string temp;
				// The setter selects the first item that contains the given text, so "All Files"
				// matches " All Files". An empty string matches the first item. A value that
				// matches nothing leaves the current text as it is.
				foreach(object o in _exportFilesCombo.Items)
				{
					temp = (string)o;
					if (temp.Contains(value))
					{
						_exportFilesCombo.Text = temp;
						break;
					}
				}
			}
		}
		public bool SingleFileExport
		{
			get { return _exportToSingleFile.Checked; }
			set { _exportToSingleFile.Checked = value; }
		}
		public string SingleExportFileName
		{
			get { return _exportFileName.Text; }
			set { _exportFileName.Text = value; }
		}
		public bool ShowFileOptionsPanel
		{
			get { return _exportFilesPanel.Visible; }
			set { _exportFilesPanel.Visible = value; }
		}
		#endregion //Properties

		#region Event Handlers
		private void _browseButton_Click(object sender, EventArgs e)
		{
			// The picker opens in directory mode at the folder currently typed in. The text box
			// changes only when the user confirms with OK.
			OpenFileDialogEx ofd = new OpenFileDialogEx();
			ofd.Text = "Select folder";
            ofd.SelectionMode = OpenFileDialogEx.SelectionModes.Directory;
			ofd.InitialDirectory = _exportFolderTxtBox.Text;

			DialogResult result = ofd.ShowDialog();

			if (result == DialogResult.OK)
			{
                _exportFolderTxtBox.Text = ofd.CurrentPath;
			}
		}

		private void _exportToSingleFile_CheckStateChanged(object sender, EventArgs e)
		{
			// When the row is shown, the controls are made visible first and the panel then grows
			// to the text box's bottom. When it is hidden, the panel shrinks back to the
			// checkbox's bottom before the controls are hidden.
			if (_exportToSingleFile.Checked)
			{
				_exportFileName.Visible = true;
				((Label)_exportFileName.Tag).Visible = true;
                _exportFilesPanel.Height = _exportFileName.Bottom + _yPad;
			}
			else
			{
                _exportFilesPanel.Height = _exportToSingleFile.Bottom + _yPad;
				_exportFileName.Visible = false;
				((Label)_exportFileName.Tag).Visible = false;
				
			}

			// Invalidate forces the resized panel to repaint.
			_exportFilesPanel.Invalidate();
		}
		#endregion //Event Handlers

		#region DialogPane funtions
		/// <summary>
		/// This sets only the label's text and leaves its visibility unchanged.
		/// </summary>
		override public void setErrorMessage(string message)
		{
			errorMessageLabel.Text = message;
		}

		/// <summary>
		/// These overrides do nothing in this pane. Its values reach callers only through the
		/// public properties above.
		/// </summary>
		public override void NextButtonClickAction()
		{
		}

		public override void PreviousButtonClickAction()
		{

		}

		public override void setLoggerModel(DataLoggerModels model)
		{
		}

		public override void UpdateSettings()
		{
		}

		#endregion //DialogPane funtions
	}
}
