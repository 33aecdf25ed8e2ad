/*
 * Shows a small modal form that asks for a file name and a destination folder, and hands both back
 * to the caller. The caller sets Extension, SaveWhat, Object and MenuSaveLabel before showing the
 * form. The Load handler then uses those values to build the prompt text and the Save menu
 * caption. Save and Cancel only set DialogResult and close the form, so the caller reads FileName,
 * Folder and UseCommonFolder once ShowDialog returns.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BelveLio.Dialogs {
	public class SaveFileDlgEx : Form {
		#region Private Variables

		/// <summary>
		/// Set only by the bool constructor. It controls whether the check box is shown and whether
		/// UseCommonFolder can ever be true.
		/// </summary>
		private bool _commonDestFolder;
		private string _extension = ".gkn";
		private string _saveWhat = "data";
		private string _menuSaveLabel = "Save";
		private string _object = "hole";

		#endregion

		#region Designer Variables

		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuCancel;
		private Label label1;
		private Label label3;
		private TextBox textBox2;
		private Label label2;
		private Button btnBrowse;
		private TextBox textBox1;
		private MenuItem menuSave;
		private CheckBox checkBox1;

		#endregion

		#region Constructors

		public SaveFileDlgEx() {
			InitializeComponent();
			Load += SaveFileDlgEx_Load;
		}

		public SaveFileDlgEx(bool commonFolder) : this() {
			_commonDestFolder = commonFolder;
		}

		/// <summary>
		/// Runs from Load rather than the constructor, so property values set after construction
		/// still reach the controls. It overwrites the label text that the designer loaded from
		/// resources.
		/// </summary>
		private void InitControls() {
			checkBox1.Visible = _commonDestFolder;
			label1.Text = "Enter a file name to save " + _saveWhat + " to. A file extension of \"" + _extension +
			              "\" will automatically be appended to this filename.\n\n If no folder is specified, the file will " +
			              "be saved in the default data folder for the selected " + _object + ". Tap the \"Browse\" button if another folder is desired.";
			menuSave.Text = _menuSaveLabel;
		}

		#endregion

		#region Public Properties

		public string Extension {
			get { return _extension; }
			set { _extension = value; }
		}

		/// <summary>
		/// Appends the extension only when it appears nowhere in the typed text, e.g. "run1" gives
		/// "run1.gkn" while "run1.gkn" is returned unchanged; empty text gives just the extension.
		/// </summary>
		public string FileName {
			get {
				string result = textBox1.Text;
				if(!result.Contains(_extension)) {
					result += _extension;
				}
				return result;
			}
			set { textBox1.Text = value; }
		}

		/// <summary>
		/// Always ends in a backslash so callers can concatenate a file name, e.g. "\Data" becomes
		/// "\Data\"; an empty folder yields "\".
		/// </summary>
		public string Folder {
			get {
				return textBox2.Text.EndsWith("\\") ? textBox2.Text : textBox2.Text + "\\";
			}
			set {
				textBox2.Text = value;
			}
		}

		public string MenuSaveLabel {
			get { return _menuSaveLabel; }
			set { _menuSaveLabel = value; }
		}

		public string Object {
			get { return _object; }
			set { _object = value; }
		}

		public string SaveWhat {
			get { return _saveWhat; }
			set { _saveWhat = value; }
		}

		/// <summary>
		/// False for a dialog built without the common-folder option, even if the hidden box is
		/// checked.
		/// </summary>
		public bool UseCommonFolder {
			get { return _commonDestFolder && checkBox1.Checked; }
		}

		#endregion

		#region Overridden Methods

		private void SaveFileDlgEx_Load(object sender, EventArgs e) {
			InitControls();
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Button Clicks

		/// <summary>
		/// textBox2 is read-only, so this picker is the only way the user changes the folder; both
		/// OK and Yes count as acceptance.
		/// </summary>
		private void btnBrowse_Click_1(object sender, EventArgs e) {
			MobilePractices.OpenFileDialogEx.OpenFileDialogEx dlg = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();
			dlg.Text = "Select data folder";
			dlg.InitialDirectory = textBox2.Text;
			dlg.SelectionMode = MobilePractices.OpenFileDialogEx.OpenFileDialogEx.SelectionModes.DirectoriesOnly;

			DialogResult ret = dlg.ShowDialog();
			if(ret == DialogResult.OK || ret == DialogResult.Yes) {
				textBox2.Text = dlg.CurrentPath;
			}
			dlg.Dispose();
		}

		private void menuCancel_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void menuSave_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		#region Designer Generated Code

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveFileDlgEx));
			mainMenu1 = new MainMenu();
			menuCancel = new MenuItem();
			menuSave = new MenuItem();
			label1 = new Label();
			label3 = new Label();
			textBox2 = new TextBox();
			label2 = new Label();
			btnBrowse = new Button();
			textBox1 = new TextBox();
			checkBox1 = new CheckBox();
			SuspendLayout();
			// 
			// mainMenu1
			// 
			mainMenu1.MenuItems.Add(menuCancel);
			mainMenu1.MenuItems.Add(menuSave);
			// 
			// menuCancel
			// 
			menuCancel.Text = "Cancel";
			menuCancel.Click += menuCancel_Click;
			// 
			// menuSave
			// 
			menuSave.Text = "Save";
			menuSave.Click += menuSave_Click;
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(2, 4);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(234, 124);
			label1.Text = resources.GetString("label1.Text");
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(4, 192);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(81, 16);
			label3.Text = "Folder Name:";
			// 
			// textBox2
			// 
			textBox2.Location = new System.Drawing.Point(3, 208);
			textBox2.Name = "textBox2";
			textBox2.ReadOnly = true;
			textBox2.Size = new System.Drawing.Size(174, 21);
			textBox2.TabIndex = 12;
			// 
			// label2
			// 
			label2.Location = new System.Drawing.Point(3, 146);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(70, 16);
			label2.Text = "File Name:";
			// 
			// btnBrowse
			// 
			btnBrowse.Location = new System.Drawing.Point(184, 209);
			btnBrowse.Name = "btnBrowse";
			btnBrowse.Size = new System.Drawing.Size(54, 20);
			btnBrowse.TabIndex = 10;
			btnBrowse.Text = "Browse";
			btnBrowse.Click += btnBrowse_Click_1;
			// 
			// textBox1
			// 
			textBox1.Location = new System.Drawing.Point(3, 164);
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(174, 21);
			textBox1.TabIndex = 9;
			// 
			// checkBox1
			// 
			checkBox1.Location = new System.Drawing.Point(1, 241);
			checkBox1.Name = "checkBox1";
			checkBox1.Size = new System.Drawing.Size(200, 21);
			checkBox1.TabIndex = 15;
			checkBox1.Text = "Use common folder for all files";
			// 
			// SaveFileDlgEx
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			ClientSize = new System.Drawing.Size(240, 268);
			Controls.Add(checkBox1);
			Controls.Add(label3);
			Controls.Add(textBox2);
			Controls.Add(label2);
			Controls.Add(btnBrowse);
			Controls.Add(textBox1);
			Controls.Add(label1);
			Menu = mainMenu1;
			MinimizeBox = false;
			Name = "SaveFileDlgEx";
			Text = "Save File";
			ResumeLayout(false);
		}

		#endregion
	}
}
