/*
 * Settings pane showing a probe's A and B zero shift, gage factor and gage offset in six text
 * boxes inside a GroupingPanel, filled from the ProbeConfig when built. Only the constructor
 * taking a parent and a probe lays out controls; the two designer constructors leave the probe
 * unset. UpdateSettings parses the boxes back into that ProbeConfig, and the base Next and
 * Previous buttons sit below the coefficients with Next disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Models;
using JallaNix.Workspace.Configuration;

using BelveLio.Resources;
using BelveLio.utils;

namespace BelveLio.Settings.Probe
{
   /// <summary>
   /// Conversion Pane for Manually Adding Probes
   /// </summary>
   public class ProbeConversionPane : DialogPane
   {
      /*===============================================================================================*/
      /* FIELDS ********************************************************************/

      /* Private control fields */
      private TextBox _zeroReading = new TextBox();
      private TextBox _zeroReadingB = new TextBox();
      private TextBox _gageFactor = new TextBox();
      private TextBox _gageFactorB = new TextBox();
      private TextBox _gageOffset = new TextBox();
      private TextBox _gageOffsetB = new TextBox();
      private TextBox _interval = new TextBox();

      /* Private working fields */
      private ProbeConfig _probe;

      private System.ComponentModel.IContainer components;


      /*===============================================================================================*/
      /* CONSTRUCTOR_DESTRUCTOR ********************************************************************/
      public ProbeConversionPane() { InitializeComponent(); }
      /// <summary>
      /// Registers the pane with the container so it is disposed along with it; like the
      /// parameterless constructor it sets no probe, which UpdateSettings needs.
      /// </summary>
      public ProbeConversionPane(System.ComponentModel.IContainer container)
      {
         container.Add(this);
         InitializeComponent();
      }
      /// <summary>
      /// The base constructor runs first, sizing the pane, creating the hidden buttons and reading
      /// DPI, all of which InitControls relies on.
      /// </summary>
      public ProbeConversionPane(Control myParent, ProbeConfig mySensor)
         : base(myParent)
      {
         _probe = mySensor;
         InitControls();
      }


      /*===============================================================================================*/
      /* PRIVATE METHODS ********************************************************************/
      /// <summary>
      /// Initializes the display panel controls
      /// </summary>
      private void InitControls()
      {
         // Stored in the base's _myPane so ControlWithFocus, ShiftPane and base Dispose act on it.
         _myPane = new GroupingPanel("Probe Coefficients (" + _probe.Name + ")", true);
         _myPane.Width = base.Width;
         _myPane.Margin = new int[] { _yPad, 0, _xPad, _xPad };
         _myPane.Xpad = 2 * _xPad;
         _myPane.Ypad = _yPad;
         // Pads from base fields stay unscaled while sizes are scaled: at 144 dpi the row height
         // ScaleY(14) is 21 and ValueWidth ScaleX(110) is 165.
         _myPane.InterPad = ScaleY(5);
         _myPane.CtrlHite = ScaleY(14);
         _myPane.ValueWidth = ScaleX(110);
         _myPane.InitialPad = ScaleY(25);
         _myPane.CtrlFont = new Font("Tahoma", 9f, FontStyle.Regular);

         // Default ToString uses the current culture, as does double.Parse in UpdateSettings, so
         // values round-trip under one culture.
         _zeroReading.Text = _probe.ZeroReadingA.ToString();
         _zeroReadingB.Text = _probe.ZeroReadingB.ToString();
         _gageFactor.Text = _probe.GageFactorA.ToString();
         _gageFactorB.Text = _probe.GageFactorB.ToString();
         _gageOffset.Text = _probe.GageOffsetA.ToString();
         _gageOffsetB.Text = _probe.GageOffsetB.ToString();
         _interval.Text = _probe.Interval.ToString();

         _myPane.AddPropertyDisplayRow("Zero Shift A:", _zeroReading);
         _myPane.AddPropertyDisplayRow("Zero Shift B:", _zeroReadingB);
         _myPane.AddPropertyDisplayRow("Gage Factor A:", _gageFactor);
         _myPane.AddPropertyDisplayRow("Gage Factor B:", _gageFactorB);
         _myPane.AddPropertyDisplayRow("Gage Offset A:", _gageOffset);
         _myPane.AddPropertyDisplayRow("Gage Offset B:", _gageOffsetB);

         _myPane.Height = _myPane.PrevCtrl.Bottom + _yPad;
         Controls.Add(_myPane);

         /* Add Events */
         _zeroReading.GotFocus += new EventHandler(ControlGotFocus);
         _zeroReading.LostFocus += new EventHandler(ControlLostFocus);

         _zeroReadingB.GotFocus += new EventHandler(ControlGotFocus);
         _zeroReadingB.LostFocus += new EventHandler(ControlLostFocus);

         _gageFactor.GotFocus += new EventHandler(ControlGotFocus);
         _gageFactor.LostFocus += new EventHandler(ControlLostFocus);

         _gageFactorB.GotFocus += new EventHandler(ControlGotFocus);
         _gageFactorB.LostFocus += new EventHandler(ControlLostFocus);

         _gageOffset.GotFocus += new EventHandler(ControlGotFocus);
         _gageOffset.LostFocus += new EventHandler(ControlLostFocus);

         _gageOffsetB.GotFocus += new EventHandler(ControlGotFocus);
         _gageOffsetB.LostFocus += new EventHandler(ControlLostFocus);

         // At 96 dpi the 24-pixel buttons placed 30 pixels above the bottom leave 6 pixels beneath
         // them.
         int btnYPos = Bottom - ScaleY(30);

         /* Next Button */
         _nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
         _nextBtn.Location = new Point(_myPane.Right - (_nextBtn.Width + _xPad), btnYPos);

         /* Prev Button */
         _prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
         _prevBtn.Location = new Point(_xPad, btnYPos);

         // Scaled buttons on high-resolution screens get 48x48 images; Next shows its
         // disabled-look image to match its disabled state.
         if (_hiRes)
         {
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Next_48x48_Disab");
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Prev_48x48");
         }
         else
         {
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Next_24x24_Disab");
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage("IMG_Prev_24x24");
         }
         _prevBtn.Visible = true;
         _prevBtn.Enabled = true;

         _nextBtn.Visible = true;
         _nextBtn.Enabled = false;

         // One control row tall, spanning the panel less padding, just below it, and hidden until
         // setErrorMessage shows it.
         errorMessageLabel.Size = new Size(_myPane.Width - 2 * _xPad, _myPane.CtrlHite);
         errorMessageLabel.Location = new Point(_xPad, _myPane.Bottom + _yPad);
         errorMessageLabel.Visible = false;
         Controls.Add(errorMessageLabel);

         Visible = true;
      }


      /*===============================================================================================*/
      /* PUBLIC METHODS ********************************************************************/
      public override void setLoggerModel(DataLoggerModel.DataLoggerModels model) { }
      public override void setErrorMessage(string blah)
      {
         errorMessageLabel.Visible = true;
         errorMessageLabel.Text = blah;
      }

      /* NEXT/PREV BUTTON FUNCTION DEFINITIONS ***********/
      public override void NextButtonClickAction() { Cursor.Current = Cursors.WaitCursor; }
      /// <summary>
      /// Both actions run before the base raises the matching event: Next only sets the wait
      /// cursor, Previous does nothing.
      /// </summary>
      public override void PreviousButtonClickAction() { }


      /*===============================================================================================*/
      /* PROTECTED METHODS ********************************************************************/
      /// <summary>
      /// Update the ProbeConfig with our local TextFields
      /// </summary>
      public override void UpdateSettings()
      {
         // Values are rounded to four decimals, so "1.234567" is stored as 1.2346. double.Parse
         // throws on empty or non-numeric text, stopping the method with earlier fields already
         // written.
         _probe.ZeroReadingA = Math.Round(double.Parse(_zeroReading.Text), 4);
         _probe.ZeroReadingB = Math.Round(double.Parse(_zeroReadingB.Text), 4);

         _probe.GageFactorA = Math.Round(double.Parse(_gageFactor.Text), 4);
         _probe.GageFactorB = Math.Round(double.Parse(_gageFactorB.Text), 4);

         _probe.GageOffsetA = Math.Round(double.Parse(_gageOffset.Text), 4);
         _probe.GageOffsetB = Math.Round(double.Parse(_gageOffsetB.Text), 4);

         // Interval is written only for pressure probes. Its text box is not shown, so it keeps
         // the probe's own interval.
         if (_probe.Type == JallaNix.Workspace.Models.ProbeType.Pressure)
         {
            // Unlike the coefficients, the interval is stored without rounding.
            _probe.Interval = double.Parse(_interval.Text);
         }
      }


      /// <summary>
      /// Fresh delegates compare equal to the ones added, so the handlers come off before the boxes
      /// are disposed; the interval box, in no Controls collection, is disposed here explicitly. An
      /// ObjectDisposedException anywhere in the try is swallowed.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         try
         {
            _zeroReading.GotFocus -= new EventHandler(ControlGotFocus);
            _zeroReading.LostFocus -= new EventHandler(ControlLostFocus);
            _zeroReadingB.GotFocus -= new EventHandler(ControlGotFocus);
            _zeroReadingB.LostFocus -= new EventHandler(ControlLostFocus);
            _gageFactor.GotFocus -= new EventHandler(ControlGotFocus);
            _gageFactor.LostFocus -= new EventHandler(ControlLostFocus);
            _gageFactorB.GotFocus -= new EventHandler(ControlGotFocus);
            _gageFactorB.LostFocus -= new EventHandler(ControlLostFocus);
            _gageOffset.GotFocus -= new EventHandler(ControlGotFocus);
            _gageOffset.LostFocus -= new EventHandler(ControlLostFocus);
            _gageOffsetB.GotFocus -= new EventHandler(ControlGotFocus);
            _gageOffsetB.LostFocus -= new EventHandler(ControlLostFocus);

            _zeroReading.Dispose();
            _zeroReadingB.Dispose();
            _gageFactor.Dispose();
            _gageFactorB.Dispose();
            _gageOffset.Dispose();
            _gageOffsetB.Dispose();
            _interval.Dispose();
            base.Dispose(disposing);
         }
         catch (ObjectDisposedException) { }
      }

      /* Designer support ***********/
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
      }
   }
}
