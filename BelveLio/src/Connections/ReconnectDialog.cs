/*
 * Shows a communications-error dialog that lets the user choose a COM port before retrying a
 * connection. Both constructors build the designer menu first, and then InitControls lays out a
 * colored panel holding a heading and two message labels. Below the panel it adds a caption and a
 * combo box listing COM1: to COM9:. The caller reads ComPort after the dialog closes, and the menu
 * handlers report the choice as DialogResult.Cancel or DialogResult.Yes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelveLio.Dialogs;

namespace BelveLio.Connections
{
    /// <summary>
    /// Dialog shown after a communications error, letting the user pick a COM port and reconnect.
    /// </summary>
    public class ReConnectDialog : DialogBase
    {
        private System.ComponentModel.IContainer components;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private ComboBox _comNumber;

        // texts displayed by the dialog
        string _labTxt = "Bluetooth COM port:";

        /// <summary>
        /// Default message texts; the four-argument constructor replaces them before any label is
        /// created.
        /// </summary>
        string _line1 = "The application was unable to connect " +
                        "to the Remote Module. Please ensure that " +
                        "a valid Bluetooth pairing exists between " +
                        "the Field PC and the Remote Module (reel).";

        string _line2 = "Before trying to reconnect, please select " +
                        "the appropriate COM port below, then press " +
                        "the \"POWER ON\" button (on the reel) and " +
                        "make sure that the blue indicator is blinking.";
        
        #region Designer stuff

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // menu
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Cancel";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Reconnect";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // ReConnectDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.Name = "ReConnectDialog";
            this.Text = "Reconnect...";
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Constructor with whichever COM port to set initially
        /// </summary>
        /// <param name="currentCom"></param>
        public ReConnectDialog(string currentCom)
        {
            InitializeComponent();
            InitControls(currentCom);
        }

        /// <summary>
        /// Constructor with explicit text for the dialog window
        /// </summary>
        /// <param name="currentCom"></param>
        public ReConnectDialog(string currentCom, string line1, string line2, string labelTxt)
        {
            // These must be assigned before InitControls runs, because it copies the fields into
            // the labels only once, so values set later would never appear.
            _line1 = line1;
            _line2 = line2;
            _labTxt = labelTxt;
            this.InitializeComponent();
            this.InitControls(currentCom);
        }
        /// <summary>
        /// Set up our contents
        /// </summary>
        private void InitControls(string comPort)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;

            // The panel takes the form's width, and each label in it takes the panel's width, so
            // the message text wraps inside the form.
            Panel p1 = new Panel();
            p1.Width = this.Width;
            p1.BackColor = Color.Azure;
            Label head = new Label();
            head.Width = p1.Width;
            head.Height = ScaleY(14);
            head.Top = p1.Top;
            head.Text = "Communications error:";
            head.Font = new Font("Tahoma", 10, FontStyle.Bold);
            p1.Controls.Add(head);
            Label l1 = new Label();
            l1.Width = p1.Width;
            l1.Height = ScaleY(56);
            // Each label is placed 10 scaled units below the bottom of the one above it; l1 gets
            // its text further down, after all positions are fixed.
            l1.Top = head.Bottom+ScaleY(10); 

            p1.Controls.Add(l1);
            Label l2 = new Label();
            l2.Width = p1.Width; 
            l2.Height = ScaleY(70);
            l2.Top = l1.Bottom + ScaleY(10);
            p1.Controls.Add(l2);

            // The panel fills two-thirds of the form height with integer division, so a form 300
            // high gives a panel 200 high; the port caption and combo box are placed below this.
            p1.Height = (this.Height*2)/3;

            this.Controls.Add(p1);
            p1.Visible = true;

            this._comNumber = new ComboBox();
            // The loop runs for i from 1 to 9, giving nine entries of the form "COM1:" through
            // "COM9:".
            for (int i = 1; i < 10; i++)
                this._comNumber.Items.Add(string.Format("COM{0}:", i));

            Label l3 = new Label();
            this.Controls.Add(l3);
            l3.Height = ScaleY(14);
            l3.Visible = true;
            l3.Top = p1.Bottom + ScaleY(20);

            l1.Text = _line1;
            l2.Text = _line2;
            l3.Text = _labTxt;
            l3.Width = this.Width/2;

            this.Controls.Add(this._comNumber);
            this._comNumber.Visible = true;
            this._comNumber.Width = this.Width/3;
            this._comNumber.Top = l3.Bottom + ScaleY(5);
            this._comNumber.Left = ScaleX(15);
            l3.Left = _comNumber.Left;
            // The initial port is set through Text, so a value that is not one of the nine entries
            // is still shown as it was passed in.
            this._comNumber.Text = comPort;

        }
        /// <summary>
        /// Give the caller the COM port selected by the user
        /// </summary>
        public string ComPort
        {
            // Returns whatever the combo box shows, whether picked from the list or typed in.
            get {return _comNumber.Text;}
        }
        /// <summary>
        /// Cancel Reconnecting
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog ends the modal loop, so no
            // explicit Close is needed here.
            DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// Retry our connection
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Yes, rather than OK, is the result that tells the caller to try reconnecting.
            DialogResult = DialogResult.Yes;
        }
    }
}
