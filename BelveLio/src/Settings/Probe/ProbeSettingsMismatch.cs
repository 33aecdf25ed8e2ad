/*
 * Shows calibration values read from a probe beside the values held in saved settings, and lets
 * the user choose which set to keep. InitControls lays out one panel row per value, with the probe
 * textbox added through AddPropertyDisplayRow and a matching settings textbox placed to its right.
 * "Actual" and "Saved" headings sit above the two columns. The menu handlers end the dialog
 * through DialogResult. Cancel returns Cancel and upload returns Yes. Save copies the probe values
 * into the settings object, saves it, and returns No.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using BelveLio.Dialogs;

using JallaNix.Workspace.Configuration;

namespace BelveLio.Settings.Probe
{
	public class ProbeSettingsMismatch : DialogBase
	 {
		#region class data
		protected int _interPad = 2;
		protected int _xPad = 5;
		protected int _yPad = 5;
		protected int _hite = 8;
		protected int _valueWid = 115;
		protected int _cumHite;
		protected int _rowCounter;
		
		/// <summary>
		/// _cfgProbe holds the values read from the probe and _cfgSettings the saved ones; the
		/// panel title and the save path both use _cfgSettings.
		/// </summary>
		ProbeConfig _cfgProbe;
		ProbeConfig _cfgSettings;
		protected Control _prevCtrl;
		
		TextBox _zeroReadingA_Cfg = new TextBox();
		TextBox _zeroReadingB_Cfg = new TextBox();
		TextBox _gageFactorA_Cfg = new TextBox();
		TextBox _gageFactorB_Cfg = new TextBox();
		TextBox _gageOffsetA_Cfg = new TextBox();
		TextBox _gageOffsetB_Cfg = new TextBox();
		
		TextBox _zeroReadingA_Prb = new TextBox();
		TextBox _zeroReadingB_Prb = new TextBox();
		TextBox _gageFactorA_Prb = new TextBox();
		TextBox _gageFactorB_Prb = new TextBox();
		TextBox _gageOffsetA_Prb = new TextBox();
		TextBox _gageOffsetB_Prb = new TextBox();
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuCancel;
		private System.Windows.Forms.MenuItem menu;
		private System.Windows.Forms.MenuItem menuUploadSettingsToProbe;
		private System.Windows.Forms.MenuItem menuSaveSettingsFromProbe;
		
		/// <summary>
		/// InitializeComponent must run before InitControls; it adds the Cancel and Menu items to
		/// mainMenu1, which the DialogBase constructor has already created.
		/// </summary>
		public ProbeSettingsMismatch(ProbeConfig myProbe, ProbeConfig myCfg)
		{
			_cfgProbe = myProbe;
			_cfgSettings = myCfg;
			InitializeComponent();
			this.ControlBox = false;
			this.Text = "Settings Mismatch";
			
			InitControls ();
		}
		#region Window/Control Layout related methods
		 private void InitControls ()
		 {
			// The pads are scaled in place, so InitControls runs once, from the constructor; a
			// second call would scale them again.
			_xPad = ScaleX (_xPad);
			_yPad = ScaleY (_yPad);
			
			GroupingPanel _grpPane = new GroupingPanel ("Probe Values (" + _cfgSettings.Name + ")", true);
			
			_grpPane.Location = new Point (0,0);
			_grpPane.Width = this.Width;
			_grpPane.Margin = new int[]{_yPad, 0, _xPad, _xPad};
			_grpPane.Xpad = 2 * _xPad;
			_grpPane.Ypad = _yPad;
			_grpPane.InterPad = ScaleY (3);
			_grpPane.CtrlHite = ScaleY (14);
			_grpPane.ValueWidth = ScaleX (100);
			_grpPane.InitialPad = ScaleY (55);
			_grpPane.CtrlFont = new Font ("Tahoma", 9, FontStyle.Regular);
			
			_zeroReadingA_Prb.Text = _cfgProbe.ZeroReadingA.ToString();
			_zeroReadingB_Prb.Text = _cfgProbe.ZeroReadingB.ToString();
			_gageFactorA_Prb.Text = _cfgProbe.GageFactorA.ToString();
			_gageFactorB_Prb.Text = _cfgProbe.GageFactorB.ToString();
			_gageOffsetA_Prb.Text = _cfgProbe.GageOffsetA.ToString();
			_gageOffsetB_Prb.Text = _cfgProbe.GageOffsetB.ToString();
			
			_zeroReadingA_Prb.ReadOnly = _zeroReadingB_Prb.ReadOnly = true;
			_gageFactorA_Prb.ReadOnly = _gageFactorB_Prb.ReadOnly = true;
			_gageOffsetA_Prb.ReadOnly = _gageOffsetB_Prb.ReadOnly = true;

			_grpPane.AddPropertyDisplayRow ("Zero Shift A:", _zeroReadingA_Prb);
			_grpPane.AddPropertyDisplayRow ("Zero Shift B:", _zeroReadingB_Prb);
			_grpPane.AddPropertyDisplayRow ("Gage Factor A:", _gageFactorA_Prb);
			_grpPane.AddPropertyDisplayRow ("Gage Factor B:", _gageFactorB_Prb);
			_grpPane.AddPropertyDisplayRow ("Gage Offset A:", _gageOffsetA_Prb);
			_grpPane.AddPropertyDisplayRow ("Gage Offset B:", _gageOffsetB_Prb);
			
			
			// The panel ends one vertical pad below the last control the panel added.
			_grpPane.Height = _grpPane.PrevCtrl.Bottom + _yPad;

			
			this.Controls.Add (_grpPane);
			
			
			// The probe boxes are narrowed after being added to the panel. The settings boxes
			// below copy these sizes and are placed from their right edges, so this step must come
			// first.
			_zeroReadingA_Prb.Width = _zeroReadingB_Prb.Width = ScaleX (50);
			_gageFactorA_Prb.Width = _gageFactorB_Prb.Width = ScaleX (50);
			_gageOffsetA_Prb.Width = _gageOffsetB_Prb.Width = ScaleX (50);
			
			_zeroReadingA_Cfg.Text = _cfgSettings.ZeroReadingA.ToString();
			_zeroReadingB_Cfg.Text = _cfgSettings.ZeroReadingB.ToString();
			_gageFactorA_Cfg.Text = _cfgSettings.GageFactorA.ToString();
			_gageFactorB_Cfg.Text = _cfgSettings.GageFactorB.ToString();
			_gageOffsetA_Cfg.Text = _cfgSettings.GageOffsetA.ToString();
			_gageOffsetB_Cfg.Text = _cfgSettings.GageOffsetB.ToString();
			
			_zeroReadingA_Cfg.ReadOnly = _zeroReadingB_Cfg.ReadOnly = true;
			_gageFactorA_Cfg.ReadOnly = _gageFactorB_Cfg.ReadOnly = true;
			_gageOffsetA_Cfg.ReadOnly = _gageOffsetB_Cfg.ReadOnly = true;

			_grpPane.Controls.Add (_zeroReadingA_Cfg);
			_grpPane.Controls.Add (_zeroReadingB_Cfg);
			_grpPane.Controls.Add (_gageFactorA_Cfg);
			_grpPane.Controls.Add (_gageFactorB_Cfg);
			_grpPane.Controls.Add (_gageOffsetA_Cfg);
			_grpPane.Controls.Add (_gageOffsetB_Cfg);
			
			// Each settings box takes its probe box's size, so both columns line up row for row.
			_zeroReadingA_Cfg.Size = new Size (_zeroReadingA_Prb.Width, _zeroReadingA_Prb.Height);
			_zeroReadingB_Cfg.Size = new Size (_zeroReadingB_Prb.Width, _zeroReadingB_Prb.Height);
			_gageFactorA_Cfg.Size = new Size (_gageFactorA_Prb.Width, _gageFactorA_Prb.Height);
			_gageFactorB_Cfg.Size = new Size (_gageFactorB_Prb.Width, _gageFactorB_Prb.Height);
			_gageOffsetA_Cfg.Size = new Size (_gageOffsetA_Prb.Width, _gageOffsetA_Prb.Height);
			_gageOffsetB_Cfg.Size = new Size (_gageOffsetB_Prb.Width, _gageOffsetB_Prb.Height);
			
			// Each settings box sits _xPad to the right of its probe box at the same top. For
			// example, at factor 1 a 50 pixel probe box at left L puts the saved box at L + 55.
			_zeroReadingA_Cfg.Location = new Point (_zeroReadingA_Prb.Right + _xPad, _zeroReadingA_Prb.Top);
			_zeroReadingB_Cfg.Location = new Point (_zeroReadingB_Prb.Right + _xPad, _zeroReadingB_Prb.Top);
			_gageFactorA_Cfg.Location = new Point (_gageFactorA_Prb.Right + _xPad, _gageFactorA_Prb.Top);
			_gageFactorB_Cfg.Location = new Point (_gageFactorB_Prb.Right + _xPad, _gageFactorB_Prb.Top);
			_gageOffsetA_Cfg.Location = new Point (_gageOffsetA_Prb.Right + _xPad, _gageOffsetA_Prb.Top);
			_gageOffsetB_Cfg.Location = new Point (_gageOffsetB_Prb.Right + _xPad, _gageOffsetB_Prb.Top);
			
			// Both headings sit 20 scaled pixels above the first row, one over each column of
			// textboxes.
			Label lblActual = new Label()
								{
								Text = "Actual",
								Location = new Point (_zeroReadingA_Prb.Left, _zeroReadingA_Prb.Top - ScaleY (20)),
								Size = new Size (ScaleX(50), ScaleY (14)),
								Font = new Font ("Tahoma", 9, FontStyle.Underline)
								};
			                    
			Label lblSaved = new Label()
								{
								Text = "Saved",
								Location = new Point (_zeroReadingA_Cfg.Left, _zeroReadingA_Prb.Top - ScaleY (20)),
								Size = new Size (ScaleX(50), ScaleY (14)),
								Font = new Font ("Tahoma", 9, FontStyle.Underline)
								};

			_grpPane.Controls.Add (lblActual);
			_grpPane.Controls.Add (lblSaved);
			
		 }
		#endregion
		
		#region event handlers
		void menuCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
		
		/// <summary>
		/// Only sets the result to Yes; the uploading itself is left to the code that showed the
		/// dialog.
		/// </summary>
		void menuUploadSettingsToProbe_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Yes;
		}

		/// <summary>
		/// Copies all six probe values into the saved settings and stamps LastEdited in invariant
		/// culture so the text does not depend on the device locale. It then saves and returns No,
		/// which lets the caller tell this path from upload (Yes) and Cancel.
		/// </summary>
		void menuSaveSettingsFromProbe_Click(object sender, EventArgs e)
		{
			_cfgSettings.ZeroReadingA = _cfgProbe.ZeroReadingA;
			_cfgSettings.ZeroReadingB = _cfgProbe.ZeroReadingB;
			_cfgSettings.GageFactorA = _cfgProbe.GageFactorA;
			_cfgSettings.GageFactorB = _cfgProbe.GageFactorB;
			_cfgSettings.GageOffsetA = _cfgProbe.GageOffsetA;
			_cfgSettings.GageOffsetB = _cfgProbe.GageOffsetB;
			_cfgSettings.LastEdited = DateTime.Now.ToString ("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
			
			_cfgSettings.save();
			this.DialogResult = DialogResult.No;
		}
		#endregion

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
			this.menuCancel = new System.Windows.Forms.MenuItem();
			this.menu = new System.Windows.Forms.MenuItem();
			this.menuUploadSettingsToProbe = new System.Windows.Forms.MenuItem();
			this.menuSaveSettingsFromProbe = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuCancel);
			this.mainMenu1.MenuItems.Add(this.menu);
			// 
			// menuCancel
			// 
			this.menuCancel.Text = "Cancel";
			this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
			// 
			// menu
			// 
			this.menu.MenuItems.Add(this.menuUploadSettingsToProbe);
			this.menu.MenuItems.Add(this.menuSaveSettingsFromProbe);
			this.menu.Text = "Menu";
			// 
			// menuUploadSettingsToProbe
			// 
			this.menuUploadSettingsToProbe.Text = "Upload Settings to Probe";
			this.menuUploadSettingsToProbe.Click += new System.EventHandler(this.menuUploadSettingsToProbe_Click);
			// 
			// menuSaveSettingsFromProbe
			// 
			this.menuSaveSettingsFromProbe.Text = "Save Settings from Probe ";
			this.menuSaveSettingsFromProbe.Click += new System.EventHandler(this.menuSaveSettingsFromProbe_Click);
			// 
			// ProbeSettingsMismatch
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.MinimizeBox = false;
			this.Name = "ProbeSettingsMismatch";
			this.Text = "ProbeSettingsMismatch";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
