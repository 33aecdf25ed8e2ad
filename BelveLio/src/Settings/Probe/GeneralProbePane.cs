/*
 * Builds and runs the "General" settings pane for one probe configuration. The constructor that
 * takes a ProbeConfig copies the probe's fields into text boxes and a type combo, then lays them
 * out as rows of a GroupingPanel. It also sets up the pane's navigation buttons and error label.
 * Editing the type raises TypeChanged and re-evaluates whether the serial number may be edited.
 * UpdateSettings writes the edited values back into the same ProbeConfig. Dispose detaches the
 * handlers under the same conditions used to attach them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using JallaNix.Workspace.Configuration;
using BelveLio.Resources;
using System.Drawing.Imaging;
using JallaNix.Workspace.Models;

using System.ComponentModel;

namespace BelveLio.Settings.Probe {
	public class GeneralProbePane : DialogPane {
		/// <summary>
		/// Assigned only by the constructor that takes a probe; the other constructors leave it
		/// null and never call InitControls.
		/// </summary>
		ProbeConfig _probe;
		private IContainer components;
		#region Events

		public event TypeChangeEvent TypeChanged;

		#endregion

		#region Control Objects

		readonly TextBox _idField = new TextBox();
		readonly TextBox _serialNumField = new TextBox();
		readonly TextBox _nameField = new TextBox();
		readonly TextBox _descriptionField = new TextBox();
		readonly TextBox _dateCreatedField = new TextBox();
		readonly TextBox _lastEditedField = new TextBox();
		readonly ComboBox _typeCB = new ComboBox();

		#endregion

		#region Construction

		public GeneralProbePane() {
			InitializeComponent();
		}

		public GeneralProbePane(IContainer container) {
			container.Add(this);
			InitializeComponent();
		}

		public GeneralProbePane(Control myParent, ProbeConfig myProbe) : base(myParent) {
			_probe = myProbe;
			InitControls();
		}

		private void InitControls() {
			// Padding is scaled first because every size and position below is derived from it.
			_xPad = ScaleX(_xPad);
			_yPad = ScaleY(_yPad);

			_idField.Text = _probe.Id;
			_nameField.Text = _probe.Name;
			_descriptionField.Text = _probe.Description;
			_serialNumField.Text = _probe.SerialNumber;
			_lastEditedField.Text = ConvertDate(_probe.LastEdited);

			// Fills the combo with the names at indices 0 through 4; an INVALID type is shown as
			// empty text instead of indexing the name table.
			for(int i = 0; i <= 4; i++) {
				_typeCB.Items.Add(ProbeModel.TypeNames[i]);
			}
			_typeCB.Text = _probe.Type == ProbeType.INVALID ? "" : ProbeModel.TypeNames[(int)_probe.Type];

			_dateCreatedField.Text = ConvertDate(_probe.DateCreated);

			_myPane = new GroupingPanel("General Probe Settings", true);
			_myPane.Location = new Point(0, 0);
			_myPane.Width = Width;
			_myPane.Margin = new int[] { _yPad, 0, _xPad, _xPad };
			_myPane.Xpad = 2 * _xPad;
			_myPane.Ypad = _yPad;
			_myPane.InterPad = ScaleY(5);
			_myPane.CtrlHite = ScaleY(14);
			_myPane.ValueWidth = ScaleX(125);
			_myPane.InitialPad = ScaleY(20);
			_myPane.CtrlFont = new Font("Tahoma", 9, FontStyle.Regular);
			_descriptionField.Multiline = true;
			_descriptionField.WordWrap = true;
			_myPane.AddPropertyDisplayRow("Probe ID:", _idField);
			_myPane.AddPropertyDisplayRow("Serial #:", _serialNumField);
			_myPane.AddPropertyDisplayRow("Probe name:", _nameField);
			_myPane.AddPropertyDisplayRow("Description:", _descriptionField);
			// The description row was added at single-line height, so the accumulated height is
			// corrected for its new size. If both fields are 21 high, the description becomes 42
			// and the total grows by 21, pushing later rows down.
			_myPane.AccumulatedHite -= _descriptionField.Height;
			_descriptionField.Height = (int) (_nameField.Height * 2.0);
			_myPane.AccumulatedHite += _descriptionField.Height;

			_myPane.AddPropertyDisplayRow("Probe type:", _typeCB);
			_myPane.AddPropertyDisplayRow("Created on:", _dateCreatedField);
			_myPane.AddPropertyDisplayRow("Last edited:", _lastEditedField);
			// Sizes the pane to end one vertical pad below the last row added.
			_myPane.Height = _myPane.PrevCtrl.Bottom + _yPad;
			_myPane.Visible = true;
			Controls.Add(errorMessageLabel);
			errorMessageLabel.Size = new Size(_myPane.Width - 2 * _xPad, _myPane.CtrlHite);
			errorMessageLabel.Visible = false;

			_idField.ReadOnly = true;
			// Manual and DIGITAL probes keep their serial number fixed; only an editable field
			// gets focus handlers, the same test Dispose uses.
			_serialNumField.ReadOnly = _probe.Type == ProbeType.Manual || _probe.Type == ProbeType.DIGITAL;
			_dateCreatedField.ReadOnly = true;
			_lastEditedField.ReadOnly = true;

			Controls.Add(_myPane);

			if(!_serialNumField.ReadOnly) {
				_serialNumField.GotFocus += ControlGotFocus;
				_serialNumField.LostFocus += ControlLostFocus;
			}

			_nameField.GotFocus += ControlGotFocus;
			_nameField.LostFocus += ControlLostFocus;
			_descriptionField.GotFocus += ControlGotFocus;
			_descriptionField.LostFocus += ControlLostFocus;
			_typeCB.SelectedValueChanged += _typeCB_SelectedValueChanged;

			_nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
			_nextBtn.Location = new Point(Right - ScaleX(29), Bottom - ScaleY(30));
			_prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
			_prevBtn.Location = new Point(_xPad, Bottom - ScaleY(30));
			// Centres the error label vertically beside the previous button, e.g. button 24 and
			// label 14 high gives a 5-pixel offset.
			errorMessageLabel.Location = new Point(_prevBtn.Right + _xPad, _prevBtn.Top + (_prevBtn.Height - errorMessageLabel.Height) / 2);
			_prevBtn.Visible = true;
			// The previous button starts disabled, and the "_Disab" images below match that state.
			_prevBtn.Enabled = false;
			_nextBtn.Visible = true;
			_nextBtn.Enabled = true;

			if(_hiRes) {
				_nextBtn.Image = MyResources.GetImage("IMG_Next_48x48");
				_prevBtn.Image = MyResources.GetImage("IMG_Prev_48x48_Disab");
			}
			else {
				_nextBtn.Image = MyResources.GetImage("IMG_Next_24x24");
				_prevBtn.Image = MyResources.GetImage("IMG_Prev_24x24_Disab");
			}

			_nameField.TextChanged += NameField_TextChanged;
		}

		/// <summary>
		/// The serial field's read-only state is recomputed only inside the null check, so without
		/// a listener it keeps the value set in InitControls.
		/// </summary>
		void _typeCB_SelectedValueChanged(object sender, EventArgs e) {
			if(TypeChanged != null) {
				TypeChanged(sender, new EventArgs());
				_serialNumField.ReadOnly = IsDigital;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Compares the combo text with the names for DIGITAL and Manual, the same pair that locks
		/// the serial number.
		/// </summary>
		public bool IsDigital {
			get { return _typeCB.Text == ProbeModel.TypeNames[(int) ProbeType.DIGITAL] || _typeCB.Text == ProbeModel.TypeNames[(int) ProbeType.Manual]; }
		}

		public bool IsIPI {
			get { return false; }
		}

		public string ProbeId {
			get { return _idField.Text; }
		}

		public bool TypeComboEnabled {
			get { return _typeCB.Enabled; }
			set { _typeCB.Enabled = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Makes the label visible; nothing in this pane hides it again.
		/// </summary>
		public override void setErrorMessage(string blah) {
			errorMessageLabel.Visible = true;
			errorMessageLabel.Text = blah;
		}

		public override void setLoggerModel(DataLoggerModel.DataLoggerModels model) {
		}

		#region Overridden Methods

		public override void NextButtonClickAction() {
		}

		public override void PreviousButtonClickAction() {
		}

		/// <summary>
		/// The type is parsed back from the combo text. The serial number is stored trimmed, and
		/// only for types whose field is editable.
		/// </summary>
		public override void UpdateSettings() {
			_probe.Name = _nameField.Text;
			_probe.Description = _descriptionField.Text;
			_probe.Type = ProbeModel.GetType(_typeCB.Text);
			if(_probe.Type != ProbeType.Manual && _probe.Type != ProbeType.DIGITAL) {
				_probe.SerialNumber = _serialNumField.Text.Trim();
			}
		}

		#endregion

		#endregion

		#region IDispose Methods

		/// <summary>
		/// The _isDisposed flag turns repeat calls into no-ops. The owned text boxes and combo are
		/// disposed explicitly before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(_isDisposed) return;
			if(disposing && (components != null)) {
				components.Dispose();
			}
			if(!_serialNumField.ReadOnly) {
				_serialNumField.GotFocus -= ControlGotFocus;
				_serialNumField.LostFocus -= ControlLostFocus;
			}
			_nameField.GotFocus -= ControlGotFocus;
			_nameField.LostFocus -= ControlLostFocus;
			_nameField.TextChanged -= NameField_TextChanged;
			_descriptionField.GotFocus -= ControlGotFocus;
			_descriptionField.LostFocus -= ControlLostFocus;
			if(_typeCB.Enabled) {
				_typeCB.SelectedValueChanged -= _typeCB_SelectedValueChanged;
			}
			_idField.Dispose();
			_serialNumField.Dispose();
			_nameField.Dispose();
			_descriptionField.Dispose();
			_dateCreatedField.Dispose();
			_lastEditedField.Dispose();
			_typeCB.Dispose();
			base.Dispose(disposing);
			_isDisposed = true;
		}

		#endregion

		#region Designer Generated Code

		/// <summary>
		/// Only creates the component container; all controls are built in InitControls.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
