using System.Windows.Forms;

using Microsoft.WindowsCE.Forms;

namespace BelveLio.Dialogs
{
/*   ***
     The factors refered to  in this class corresponds
	 to the DPI of the device the application is running on,
	 relative to a 96 Dpi display.  All dimensions are referenced
	 to Pixels and scaled by these factors.  In landscape
	 orientation the X and Y factors are swapped.
	 
	 _hiRes is set when the display is greater than 96 Dpi. *** */
	 
	 public class DialogBase : Form
	 {
		/// <summary>
		/// Angle270 is the only orientation treated as landscape; any other orientation, including
		/// Angle90, uses the portrait factors.
		/// </summary>
		protected const ScreenOrientation LANDSCAPE = ScreenOrientation.Angle270;
		protected bool _hiRes;
		protected float _factorX;
		protected float _factorY;
		protected float _lndScpFctrX;
		protected float _lndScpFctrY;
		
		public MainMenu mainMenu1;
		private System.ComponentModel.IContainer components;
		
		 public DialogBase ()
		{
			InitializeComponent();         
			// DpiX and DpiY give the factors below; at 192 Dpi both come to 2.0, so ScaleX(50)
			// returns 100.
			float dpiX, dpiY;
			using (System.Drawing.Graphics g = this.CreateGraphics())
			{
				dpiX = g.DpiX;
				dpiY = g.DpiY;
			}
			if (dpiX > 96 || dpiY > 96)
			{
				_hiRes = true;
			}
			_factorX = dpiX/96F;
			_factorY = dpiY/96F;
			// The landscape factors are the portrait ones swapped, so X takes the vertical Dpi
			// when the screen is rotated.
			_lndScpFctrX = dpiY/96F;
			_lndScpFctrY = dpiX/96F;
		}

		protected float FactorX
		{
			get {return SystemSettings.ScreenOrientation == LANDSCAPE ? _lndScpFctrX : _factorX;}
		}
		
		protected float FactorY
		{
			get { return SystemSettings.ScreenOrientation == LANDSCAPE ? _lndScpFctrY : _factorY; }
		}
		
		/// <summary>
		/// The orientation is read on every call, so one dialog gives different pixel sizes before
		/// and after a rotation.
		/// </summary>
		protected int ScaleX (int val)
		{
			return SystemSettings.ScreenOrientation == LANDSCAPE ? (int) (val * _lndScpFctrX) : (int) (val * _factorX);
		}

		protected int ScaleY (int val)
		{
			return SystemSettings.ScreenOrientation == LANDSCAPE ? (int) (val * _lndScpFctrY) : (int) (val * _factorY);
		}

		/// <summary>
		/// UnScale truncates, so a round trip can lose a pixel: at a factor of 1.5, ScaleX(5) is 7
		/// and UnScaleX(7) is 4.
		/// </summary>
		protected int UnScaleX (int val)
		{
			return SystemSettings.ScreenOrientation == LANDSCAPE ? (int) (val / _lndScpFctrX) : (int) (val / _factorX);
		}

		protected int UnScaleY (int val)
		{
			return SystemSettings.ScreenOrientation == LANDSCAPE ? (int) (val / _lndScpFctrY) : (int) (val / _factorY);
		}
	 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
               components.Dispose();
            }
            base.Dispose(disposing);
        }
	  #region Windows Form Designer generated code

        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
			
			this.Menu = mainMenu1;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Text = "DialogBase";
			this.AutoScroll = true;
			
		}
		#endregion
	}
	
}
