/*
 * Lets the user pick, create or import the current workspace of the WorkspaceManager singleton in
 * two stages that share one text box, idField. In the name stage Select takes the typed or listed
 * name: a listed name the manager can return becomes current and the dialog closes with OK, while
 * a new name, or any non-empty name on the first run, switches to the folder stage through
 * SetUpFolderSelection. In the folder stage Select loads any configuration in the typed folder,
 * importing it (after an optional rename through ShowOptionsDialog), reusing a registered one of
 * the same name or writing a new one, then makes it current and closes with OK. firstCall and
 * _selectingName carry the stage between presses.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using JallaNix.Workspace;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using MobilePractices.OpenFileDialogEx;

namespace BelveLio.Dialogs
{
	public class WorkspaceSelectionDialog : BelveLio.Dialogs.DialogBase
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// Logger named "*", used only when adding a found workspace fails.
		/// </summary>
		protected NLog.Logger log;

		private Label line1;
		private Label line2;
		private Label title;
		/// <summary>
		/// True while choosing the name of the first workspace; cleared once that name moves the
		/// dialog to the folder stage.
		/// </summary>
		private bool firstCall;

		private string folderSeperator;

		/// <summary>
		/// List of known names; outside the first run a borderless idField is laid over its edit
		/// area, and idField is what Select reads in every stage.
		/// </summary>
		ComboBox workspaceNameCB;
		private TextBox idField;
		private Button _browseButton;
		private Label lbWorkspace;

		/// <summary>
		/// True during the name stage; SetUpFolderSelection sets it false, after which
		/// menuItem2_Click treats idField as a folder path.
		/// </summary>
		private bool _selectingName = true;
		/// <summary>
		/// Name taken in the name stage; used for the default folder, for renaming a found
		/// workspace and for a new configuration.
		/// </summary>
		private String _wrkspcName = "";
		private String _appName = "";

		/// <summary>
		/// Snapshot taken once in InitControls; the name-stage lookup uses this list, not a fresh
		/// one.
		/// </summary>
		private string[] _workspaceNameList;

		private WorkspaceManager _myWorkSpaceMgr;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Cancel";
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Select";
			// 
			// WorkspaceSelectionDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.MinimizeBox = false;
			this.Name = "WorkspaceSelectionDialog";
			this.Text = "WorkspaceSelectionDialog";
			this.ResumeLayout(false);

		}
		#endregion

		public WorkspaceSelectionDialog(string appName, bool firstTime)
		{
			log = NLog.LogManager.GetLogger("*");

			folderSeperator = System.IO.Path.PathSeparator.ToString();
			InitializeComponent();

            this.Text = "Select...";

			firstCall = firstTime;

			// Shared manager instance; its CurrentWorkspace is what this dialog changes on
			// success.
			_myWorkSpaceMgr = WorkspaceManager.Instance;

			this._appName = appName;
			InitControls();
		}

		public WorkspaceSelectionDialog(string appName) : this(appName, false)
		{
		}

		private void InitControls()
		{
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			//  Set up title panel.

			Panel pnl = new Panel();
			pnl.Width = Width;
			pnl.BackColor = Color.AliceBlue;

			title = new Label();
			title.Width = pnl.Width;
			title.Height = base.ScaleY(14);
			title.Top = pnl.Top;
			title.Text = "...Workspace Name";
			title.Font = new Font("Tahoma", 10, FontStyle.Bold);
			pnl.Controls.Add(title);

			line1 = new Label();
			line1.Width = pnl.Width;
			line1.Height = this.ScaleY(28);
			line1.Top = title.Bottom + ScaleY(10);
			pnl.Controls.Add(line1);

			line2 = new Label();
			line2.Width = pnl.Width;
			line2.Height = line1.Height;
			line2.Top = line1.Bottom + ScaleY(10);
			pnl.Controls.Add(line2);

			// Sum of the three label heights plus 30 scaled pixels for the gaps between them.
			pnl.Height = title.Height + line1.Height + line2.Height + base.ScaleY(30);
			this.Controls.Add(pnl);
			// Stays empty when the manager has no current workspace; the later branches test for
			// that to skip preselection.
			string sCurrWkspcName = "";
			WorkspaceConfig currWkspc = _myWorkSpaceMgr.CurrentWorkspace;
			if (currWkspc != null)
			{
				sCurrWkspcName = currWkspc.Name;
			}

			pnl.Visible = true;

			menuItem1.Click += new EventHandler(menuItem1_Click);
			menuItem2.Click += new EventHandler(menuItem2_Click);

			_workspaceNameList = _myWorkSpaceMgr.WorkspaceNames;


			workspaceNameCB = new ComboBox();

			// The combo is filled and added only when names exist; with names but no current
			// workspace the first entry is selected.
			if ((this._workspaceNameList != null) && (this._workspaceNameList.Length > 0))
			{
				foreach (string s in this._workspaceNameList)
				{
					workspaceNameCB.Items.Add(s);
				}
				this.Controls.Add(this.workspaceNameCB);
				if ("" != sCurrWkspcName)
				{
					this.workspaceNameCB.SelectedItem = sCurrWkspcName;
				}
				else
				{
					this.workspaceNameCB.SelectedIndex = 0;
				}
			}


			lbWorkspace = new Label();
			this.Controls.Add(lbWorkspace);
			lbWorkspace.Height = this.ScaleY(14);
			lbWorkspace.Width = this.Width / 2;

			idField = new TextBox();
			this.Controls.Add(idField);



			lbWorkspace.Visible = true;
			lbWorkspace.Top = pnl.Bottom + this.ScaleY(20);

			// First run: only a free-standing text box for the new name is laid out.
			if (this.firstCall)
			{
				line1.Text = "Enter a unique, descriptive, name for the initial workspace.";
				line2.Text = "After pressing \"Select\", you'll be asked to specify a location for your new (or existing) workspace.";
				lbWorkspace.Text = "Workspace name:";
				idField.Top = lbWorkspace.Bottom + base.ScaleY(5);
				idField.Left = this.ScaleX(20);
				idField.Width = this.Width - (this.ScaleX(56));
			}
			else
			{
				if ("" != sCurrWkspcName)
				{
					this.workspaceNameCB.SelectedItem = sCurrWkspcName;
				}

				// Starts the text box with the current name; if that name is in the list, pressing
				// Select straight away makes it current again and closes with OK.
				this.idField.Text = sCurrWkspcName;

				line1.Visible = false;

				line2.Text = "Select the workspace to switch to from the list of names below (or enter a new name):";
				line2.Top = this.title.Bottom + ScaleY(20);
				line2.Height = this.ScaleY(42);

				this.lbWorkspace.Text = "Workspace names:";

				this.Controls.Add(this.workspaceNameCB);
				this.workspaceNameCB.Visible = true;
				lbWorkspace.Width = this.Width;

				this.workspaceNameCB.Width = this.Width - ScaleX(40);
				this.workspaceNameCB.Top = lbWorkspace.Bottom + base.ScaleY(5);
				this.workspaceNameCB.Left = this.ScaleX(20);
				this.workspaceNameCB.Width = this.Width - ScaleX(40);
				this.workspaceNameCB.Top = lbWorkspace.Bottom + base.ScaleY(5);
				this.workspaceNameCB.Left = this.ScaleX(20);

				//Setup the TextBox to be a bit smaller than the ComboBox so that its border stays visible
				idField.BorderStyle = BorderStyle.None;
				// The width leaves the drop-down arrow uncovered and the 2-pixel offsets leave the
				// combo border showing: with ScaleX returning its input, a 200-pixel combo gives a
				// 184-pixel text box placed 2,2 inside it.
				int dropDownButtonWidth = ScaleX(14);
				idField.Top = workspaceNameCB.Top + ScaleY(2);
				idField.Left = workspaceNameCB.Left + ScaleX(2);
				idField.Width = (workspaceNameCB.Width - (dropDownButtonWidth + ScaleX(2)));
				idField.Height = workspaceNameCB.Height;
				// Brought in front so the text box, not the combo's own edit area, takes the
				// typing.
				idField.BringToFront();
				idField.Focus();
                //Make sure that the ComboBox and TextBox are in sync - one cannot be changed without the other
                //seems goofy but there is no way to make the ComboBox entry field look like a border, hence the 
                //TextBox hack is being used here.


                this.workspaceNameCB.SelectedIndexChanged += new EventHandler(workspaceNameCB_SelectedIndexChanged);

            }

        }

        /// <summary>
        /// Picking from the list copies the entry into idField, keeping the list choice and the
        /// typed value in step; hooked only outside the first run.
        /// </summary>
        void workspaceNameCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.idField.Text = this.workspaceNameCB.Text;
            this.idField.Focus();
        }

		/// <summary>
		/// The first-run branch ignores an empty name and otherwise moves to the folder stage;
		/// since firstCall and _selectingName both end false, the next Select press takes the
		/// folder branch at the bottom.
		/// </summary>
		private void menuItem2_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			//  Get new workspace name (or first time select)...
			if (this.firstCall)
			{
				if (this.idField.Text.Length > 0)
				{
					this._wrkspcName = this.idField.Text;
					this.SetUpFolderSelection();
					this.firstCall = false;
				}
				Cursor.Current = Cursors.Default;
				return;
			}

			//
			//  Name exists - load the workspace.  Name doesn't exist - select a folder for the new workspace...
			//
			if (_selectingName)
			{
				this._wrkspcName = this.idField.Text;

				// Linq Contains uses default string equality, so a name differing only in case
				// counts as new and leads to the folder stage.
				if ((this._workspaceNameList != null)
					&& (this._workspaceNameList.Contains<string>(this._wrkspcName)))
				{
					WorkspaceConfig workspace = this._myWorkSpaceMgr.getWorkspace(this._wrkspcName);
					// A listed name the manager cannot return keeps the dialog in the name stage
					// after the message.
					if (workspace != null)
					{
						this._myWorkSpaceMgr.CurrentWorkspace = workspace;
						this.DialogResult = DialogResult.OK;
						Cursor.Current = Cursors.Default;
						this.Close();
					}
					else
					{
						MessageBox.Show("Problem with workspace: " + this._wrkspcName + " - please choose another!", "Workspace problem");
						Cursor.Current = Cursors.Default;
					}
				}
				else
				{
					this.SetUpFolderSelection();
				}
				return;
			
			}

			//  Select containing folder...

			string sCandidateFolderName = this.idField.Text;

			//  Look for the configuration in the folder (if so, add it to the resource file, otherwise create a new config and add it...)
			WorkspaceConfig candidateWorkspace = null;
			// A null result is taken as no configuration in the folder, which leads to creating
			// one below.
			candidateWorkspace = WorkspaceConfig.createFromConfiguration(sCandidateFolderName);
			if (candidateWorkspace != null)
			{
				// Found configuration not yet registered under its own name: import it, asking
				// first when its name differs from the one entered.
				if (_myWorkSpaceMgr.getWorkspace(candidateWorkspace.Name) == null)
				{
					if (this._wrkspcName.Equals(candidateWorkspace.Name) == false)
					{
						Cursor.Current = Cursors.Default;

						string[] text = new string[] {
							"Import", "Rename", "Try Again", "Cancel"
						};
						string msg = this._appName + " has detected a workspace (" + candidateWorkspace.Name + ") in the folder:\n\"" + sCandidateFolderName + "\".\n"
							+ "Press \"Import\" to add the existing workspace to the current config.\n"
							+ "Press \"Rename\" to rename the existing workspace then import it.\n"
							+ "Press \"Try Again\" to select another folder.\n";
						// Buttons map by position to OK, Yes, No and Cancel; any other result,
						// such as Abort, falls to default.
						ShowOptionsDialog dlg = new ShowOptionsDialog(msg, "Workspace exists!", text, 0, 0);
						DialogResult result = dlg.ShowDialog();
						dlg.Dispose();
						switch (result)
						{
							// Import keeps the found name and falls through to the add below.
							case DialogResult.OK:
								break;
							// Rename stores the entered name in the found configuration and saves
							// it before adding; a save failure shows a message and keeps the
							// dialog open in the folder stage.
							case DialogResult.Yes:  //  Rename button...
								try
								{
									Cursor.Current = Cursors.WaitCursor;
									candidateWorkspace.Name = this._wrkspcName;
									candidateWorkspace.save();
								}
								catch (CaltetixConfigurationException)
								{
									Cursor.Current = Cursors.Default;
									MessageBox.Show("Problem saving workspace: " + this._wrkspcName, "Workspace problem");
									return;
								}
								break;
							// Try Again returns with the dialog still open, so another folder can
							// be typed or browsed.
							case DialogResult.No:
								return;

							case DialogResult.Cancel:  //  Cancel button...
								Cursor.Current = Cursors.Default;
								this.DialogResult = DialogResult.Cancel;
								this.Close();
								return;  //  Return and let the calling application deal with it...
							default:  //  X was pressed...
								Cursor.Current = Cursors.Default;
								this.DialogResult = DialogResult.Cancel;
								this.Close();
								return;  //  Return and let the calling application deal with it...
						}
					}

					try
					{
						// An empty stored name is replaced by the entered name, or by "temp" when
						// that is empty too.
						if (candidateWorkspace.Name.Equals(""))
						{
							if (_wrkspcName.Equals(""))
							{
								candidateWorkspace.Name = "temp";
							}
							else
							{
								candidateWorkspace.Name = this._wrkspcName;
							}
						}
						this._myWorkSpaceMgr.AddWorkspace(candidateWorkspace);
					}
					catch (Exception er)
					{
						// A failed add closes with Cancel, leaving the current workspace as it was.
						log.Error("Error adding workspace: " + er.Message);
						Cursor.Current = Cursors.Default;
						this.DialogResult = DialogResult.Cancel;
						this.Close();
						return;
					}
				}
				else
				{
					// Already registered: the registered instance becomes current instead of the
					// freshly loaded copy.
					candidateWorkspace = this._myWorkSpaceMgr.getWorkspace(candidateWorkspace.Name);
				}
			}
			else
			{
				// No configuration found: a new one built from the entered name and folder is
				// written into that folder and registered.
				candidateWorkspace = new WorkspaceConfig("", this._wrkspcName, "", sCandidateFolderName, false);
				candidateWorkspace.saveAsNewConfiguration(sCandidateFolderName);
				this._myWorkSpaceMgr.AddWorkspace(candidateWorkspace);
			}

			// Each path reaching here holds a registered workspace, which becomes current before
			// closing with OK.
			this._myWorkSpaceMgr.CurrentWorkspace = candidateWorkspace;

			Cursor.Current = Cursors.Default;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Switches the dialog to its folder stage. The default path is built from the app and
		/// workspace names, for example \Application
		/// Data\Caltetix\&lt;app&gt;\Workspaces\&lt;name&gt;.
		/// </summary>
		private void SetUpFolderSelection()
		{
			char slash = System.IO.Path.DirectorySeparatorChar;
            // Runs at most once per dialog: both callers leave _selectingName false, and the
            // folder branch never calls it again.
            this._selectingName = false;

            this.title.Text = "...Workspace folder";

            this.lbWorkspace.Text = "New Workspace Folder:";

			
			// The combo is hidden so idField alone, bordered again below, holds the folder path.
			if (this.workspaceNameCB != null)
			{
				this.workspaceNameCB.Visible = false;
			}
			this.idField.Visible = true;
			this.idField.Text = string.Format(@"{0}Application Data{0}Caltetix{0}{1}{0}Workspaces{0}{2}",
				slash,
				this._appName,
				this._wrkspcName);
			this.lbWorkspace.Width = this.Width;
			this.idField.Top = this.lbWorkspace.Bottom + this.ScaleY(5);
			this.idField.Left = this.ScaleX(20);

			this._browseButton = new Button();
			this._browseButton.Text = "...";
			this._browseButton.Top = idField.Top;
			this._browseButton.Width = ScaleX(25);
			this._browseButton.Height = ScaleY(20);
			// Leaves room for the browse button 10 pixels to the right: on a 240-pixel form with
			// ScaleX returning its input, idField is 170 wide and the button starts at its right
			// edge plus 10.
			this.idField.Width = this.Width - (this._browseButton.Width + ScaleX(45));
			this._browseButton.Left = idField.Right + ScaleX(10);

			this.Controls.Add(this._browseButton);
			this._browseButton.Click += new EventHandler(_browseButton_Click);

			this.line1.Visible = false;
			this.line2.Text = "Enter a workspace folder or use the Browse button [...] to navigate to or create a new folder.";
			this.line2.Height = this.ScaleY(42);
			this.line2.Top = this.title.Bottom + this.ScaleY(20);

			this.idField.BorderStyle = BorderStyle.FixedSingle;
			this.idField.Focus();
			// The caret goes to the end of the default path so the user can extend it.
			this.idField.SelectionLength = 0;
			this.idField.SelectionStart = this.idField.Text.Length;

			Cursor.Current = Cursors.Default;
		}

		private void _browseButton_Click(object sender, EventArgs e)
		{
			//
			//  Just open up the file system for this...
			//
			OpenFileDialogEx ofd = new OpenFileDialogEx();
			ofd.SelectionMode = OpenFileDialogEx.SelectionModes.Folder;
			ofd.Text = "Select Folder";
			// Browsing starts at whatever path is typed; on OK the chosen folder replaces it, and
			// any other result leaves the text as it was.
			ofd.InitialDirectory = idField.Text;
			DialogResult res = ofd.ShowDialog();
			if (res == DialogResult.OK)
			{
				//  Drop the selected folder path into the idField...
				idField.Text = ofd.CurrentPath;
			}
		}

		/// <summary>
		/// Cancel leaves CurrentWorkspace unchanged and closes with Cancel.
		/// </summary>
		private void menuItem1_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
