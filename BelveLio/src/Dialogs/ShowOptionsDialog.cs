/*
 * Shows a modal message with an optional icon above a vertical stack of buttons built from the
 * caller's captions. Each button's Tag carries the DialogResult for its position (OK, Yes, No,
 * Cancel), so the caller learns which button was pressed from ShowDialog's result. All buttons get
 * the width of the widest measured caption. A click sets the result, disposes the buttons and icon
 * image, and closes the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BelveLio.utils;

namespace BelveLio.Dialogs
{
	public class ShowOptionsDialog : BelveLio.Dialogs.DialogBase
	{
        /// <summary>
        /// The icons that iconIdx names; 0 shows none.
        /// </summary>
        public const int MB_ERROR = 0x10, MB_QUESTION = 0x20, MB_EXCLAMATION = 0x30, MB_INFORMATION = 0x40;

        private System.ComponentModel.IContainer components;

        private Label labelText;
        private PictureBox pictureBox1;

        private Button[] _myButtons;
        private int _buttonIdx = 0;

        /// <summary>
        /// Ten scaled pixels; half of it is the label's top offset when no icon is shown.
        /// </summary>
        private int _pad;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelText = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.Location = new System.Drawing.Point(52, 14);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(184, 146);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(3, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(43, 49);
            // 
            // ShowOptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(239, 297);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelText);
            this.MinimizeBox = false;
            this.Name = "ShowOptionsDialog";
            this.Text = "ShowOptionsDialog";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion

		/// <summary>
		/// An icon index of 0 matches none of the MB_ values, so no icon is shown.
		/// </summary>
		public ShowOptionsDialog(string text, string caption, string[] buttonText, int defButton) : this(text, caption, buttonText, defButton, 0)
		{ 
		}

		public ShowOptionsDialog(string text, string caption, string[] buttonText, int defButton, int iconIdx)
		{
			InitializeComponent();

			this.Text = caption;

			_pad = base.ScaleY(10);

			this.InitControls(text, buttonText, iconIdx);
			// Only the upper bound is checked: an index at or past the button count leaves focus
			// where it was.
			if (defButton < _myButtons.Length)
			{
				_myButtons[defButton].Focus();
			}
		}

		private void InitControls(string mainLabel, string[] buttonsText, int iconIdx)
		{
			// At most four captions: a fifth would index past buttonResults and throw
			// IndexOutOfRangeException.
			int buttonCnt = buttonsText.Length;
			int maxWidth = 0;

			labelText.Text = mainLabel;
			if (this.Menu != null)
			{
				this.Menu = null;
			}
			this.pictureBox1.Visible = false;
			this.labelText.Width = this.Width - ScaleX(10);
			this.labelText.Location = new Point(ScaleX(5), _pad/2);

			// With an icon, the label narrows by the picture width and starts at its right edge; a
			// value matching none of the four constants shows the picture box with no image.
			if (iconIdx != 0) 
			{
				this.pictureBox1.Visible = true;
				this.labelText.Width = this.Width - (pictureBox1.Width + this.ScaleX(10));
				this.labelText.Location = new Point(this.pictureBox1.Right, ScaleY(20));
				switch (iconIdx) 
				{
					case MB_INFORMATION:
						// _hiRes picks the 32x32 or the 16x16 resource.
						GraphicUtils.SetImage(ref pictureBox1, _hiRes ? Properties.Resources.IMG_Info_32x32 : Properties.Resources.IMG_Info_16x16);
						break;
					case MB_EXCLAMATION:
						GraphicUtils.SetImage(ref pictureBox1, _hiRes ? Properties.Resources.IMG_Exclamation_32x32 : Properties.Resources.IMG_Exclamation_16x16);
						break;
					case MB_ERROR:
						GraphicUtils.SetImage(ref pictureBox1, _hiRes ? Properties.Resources.IMG_Hand_32x32 : Properties.Resources.IMG_Hand_16x16);
						break;
					case MB_QUESTION:
						GraphicUtils.SetImage(ref pictureBox1, _hiRes ? Properties.Resources.IMG_Help_32x32 : Properties.Resources.IMG_Help_16x16);
						break;
				}
			}
			this._myButtons = new Button[buttonCnt];
			// Chained placement: the first button sits 6 scaled pixels under the label, each later
			// one 6 under the button before it.
			Control prevControl = labelText;

			DialogResult[] buttonResults = new DialogResult[] { 
				DialogResult.OK,
				DialogResult.Yes,
				DialogResult.No,
				DialogResult.Cancel
			};

			Graphics g = this.CreateGraphics();
			for (int i = 0; i < buttonCnt; i++)
			{
				this._myButtons[i] = new Button();

				this._myButtons[i].Text = buttonsText[i];
				maxWidth = Math.Max(maxWidth, (int)g.MeasureString(buttonsText[i], this.Font).Width);

				this._myButtons[i].Tag = buttonResults[i];
				this.Controls.Add(this._myButtons[i]);
				this._myButtons[i].Height = ScaleY(18);
				this._myButtons[i].Location = new System.Drawing.Point(ScaleX(10), prevControl.Bottom + ScaleY(6));
				
				this._myButtons[i].Click+=new EventHandler(ShowOptionsDialog_Click);
				prevControl = this._myButtons[i];
			}
			g.Dispose();
			for (int j = 0; j < buttonCnt; j++)
			{
				// Applied after every caption is measured, so widths match: captions 40 and 62
				// pixels wide both give 62 plus ScaleX(20).
				this._myButtons[j].Width = maxWidth + ScaleX(20);
			}
		}

		/// <summary>
		/// Holds -1 after any click; the pressed button is reported through DialogResult.
		/// </summary>
		public int ButtonIndex
		{
			get { return this._buttonIdx; }
			set { this._buttonIdx = value; }
		}

		/// <summary>
		/// Detaches and disposes every button and the icon image; each click path calls it once
		/// just before Close.
		/// </summary>
		private void DisposeAll()
		{
			for (int i = 0; i < this._myButtons.Length; i++)
			{
				this._myButtons[i].Click-= new EventHandler(ShowOptionsDialog_Click);
				this._myButtons[i].Dispose();
			}
			if (pictureBox1.Image != null)
			{
				pictureBox1.Image.Dispose();
			}

		}

		private void ShowOptionsDialog_Click(object sender, EventArgs e)
		{
			_buttonIdx = -1;
			for (int i = 0; i < this._myButtons.Length; i++)
			{
				// Matching by reference finds the pressed button's position and the DialogResult
				// stored in its Tag.
				if (((Button)sender).Equals(_myButtons[i]))
				{
					this.DialogResult = (DialogResult)this._myButtons[i].Tag;
					this.DisposeAll();
					this.Close();
					return; //  Found the dialog...
				}
			}
			//  IF we get here, someone must have pressed the X key...
			this.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.DisposeAll();
			this.Close();
		}
	}
}
