/*
 * Base WinForms panel for settings panes that subclasses fill with a GroupingPanel of labelled
 * value boxes held in _myPane. The parent constructor sizes the pane to the parent's client area,
 * records screen DPI for ScaleX and ScaleY, and creates hidden Next and Previous buttons for
 * subclasses to place and show. A button click runs the subclass's abstract action first, then
 * raises the matching public event with the pane as sender. Shared TextChanged and focus handlers
 * give subclasses input filtering and focus relaying, and Dispose releases the buttons and _myPane
 * on their owning thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

using BelveLio.utils;

namespace BelveLio.Settings
{
   /// <summary>
   /// Base panel for containing more refined controls
   /// </summary>
   public abstract class DialogPane : Panel
   {
      /*===============================================================================================*/
      /* FIELDS ********************************************************************/

      protected int _interPad = 5;     /* Padding between same row controls */
      protected int _xPad = 5;         /* Left pad between control columns */
      protected int _yPad = 10;        /* Bottom pad between control rows */
      protected int _hite = 12;        /* Control height */
      protected int _valueWid = 115;   /* Width of value control (TextBox, ComboBox...) */
      protected int _firstLinePad = 30;  /* Initial top pad */

      private bool _isX8;
      private bool _isGK405;
      protected bool _hiRes;
      protected bool _isError;
      /// <summary>
      /// NumberField_TextChanged sets this while it rewrites a box's Text, so the TextChanged
      /// raised by that write returns at once.
      /// </summary>
      protected bool _noCheck;
      protected bool _isDisposed;

      protected int _cumHite, _rowCounter;
      /// <summary>
      /// These stay 0 unless the Control parent constructor ran; ScaleX and ScaleY then return 0
      /// for every input.
      /// </summary>
      private float _dpiX, _dpiY;
      protected Control _prevCtrl;
      protected Label _propertyName;
      /// <summary>
      /// Every constructor chains to the parameterless one that colours this label red; subclasses
      /// size, place and add it themselves.
      /// </summary>
      protected Label errorMessageLabel = new Label();

      protected DataLoggerConfig _dataLoggerCfg;

      protected ImageButton _nextBtn;
      protected ImageButton _prevBtn;
      protected GroupingPanel _myPane;


      /*===============================================================================================*/
      /* EVENTS ********************************************************************/
      public event PrevNextButtonClickEvent PreviousButtonClick, NextButtonClick;

      /// <summary>
      /// Raised through ControlGotFocus and ControlLostFocus, so one handler on the pane covers
      /// every box a subclass wires up; the sender is the box itself.
      /// </summary>
      public event FocusChangedEvent GotFocusEvent, LostFocusEvent;


      /*===============================================================================================*/
      /* Base CONSTRUCTOR_DESTRUCTOR ****************************/
      protected DialogPane()
      {
         errorMessageLabel.ForeColor = Color.Red;
      }
      /*===============================================================================================*/
      /* CONSTRUCTOR_DESTRUCTOR ********************************************************************/
      protected DialogPane(Control parent) : this()
      {
         Parent = parent;
         // The client area: on a desktop the window's size also holds its frame.
         Width = Parent.ClientSize.Width;
         Height = Parent.ClientSize.Height;

         // Only this constructor creates the buttons, so after the logger-only constructor they
         // stay null, which Dispose checks for.
         _nextBtn = new ImageButton(false);
         Controls.Add(_nextBtn);
         _nextBtn.Click += new System.EventHandler(_nextBtn_Click);

         _prevBtn = new ImageButton(false);
         Controls.Add(_prevBtn);
         _prevBtn.Click += new System.EventHandler(_prevBtn_Click);

         _nextBtn.Visible = false;
         _prevBtn.Visible = false;

         // Client height over 550 pixels counts as X8. Either DPI axis above the 96 baseline marks
         // the pane high resolution, so 120 by 96 dpi sets _hiRes.
         _isX8 = Height > 550;
         _dpiX = CreateGraphics().DpiX;
         _dpiY = CreateGraphics().DpiY;
         if (_dpiX > 96 || _dpiY > 96) { _hiRes = true; }
      }
      protected DialogPane(DataLoggerConfig logger) : this()
      {
         _dataLoggerCfg = logger;
         // True only for a non-null logger whose model is GK405; a null logger leaves it false.
         _isGK405 = (logger != null && (logger.Model == DataLoggerModel.DataLoggerModels.GK405));
      }
      protected DialogPane(Control parent, DataLoggerConfig logger)
         : this(parent)
      {
         _dataLoggerCfg = logger;
         _isGK405 = (logger != null && (logger.Model == DataLoggerModel.DataLoggerModels.GK405));
      }
      ~DialogPane() { }


      /*===============================================================================================*/
      /* PROPERTIES ********************************************************************/
      public bool IsError { get { return _isError; } protected set { _isError = value; } }
      public bool IsGK405 { get { return _isGK405; } }
      public bool IsX8 { get { return _isX8; } }


      /*===============================================================================================*/
      /* PUBLIC METHODS ********************************************************************/
      public abstract void NextButtonClickAction();
      public abstract void PreviousButtonClickAction();
      public abstract void setErrorMessage(string message);
      public abstract void setLoggerModel(DataLoggerModel.DataLoggerModels model);
      public abstract void UpdateSettings();

      /// <summary>
      /// Searches only the direct children of _myPane, not nested controls, and returns the first
      /// with Focused set; null when _myPane is unset or nothing in it has focus.
      /// </summary>
      public Control ControlWithFocus()
      {
         if (_myPane == null) { return null; }

         foreach (Control control in _myPane.Controls)
         {
            if (control.Focused)
            {
               return control;
            }
         }
         return null;
      }


      /*===============================================================================================*/
      /* PROTECTED METHODS ********************************************************************/
      public void ShiftPane(int val) { if (_myPane != null) { _myPane.Top -= val; } }

      protected void ControlGotFocus(object sender, EventArgs e) { if (GotFocusEvent != null) { GotFocusEvent(sender, new EventArgs()); } }
      protected void ControlLostFocus(object sender, EventArgs e) { if (LostFocusEvent != null) { LostFocusEvent(sender, new EventArgs()); } }

      /// <summary>
      /// Input must match month/day/four-digit year and 24-hour time exactly, whatever the culture;
      /// the output writes the date in the current culture's short form and keeps the 24-hour time.
      /// Empty input returns empty; any other mismatch makes ParseExact throw FormatException to
      /// the caller.
      /// </summary>
      protected string ConvertDate(string date)
      {
         if (date == "") { return ""; }
         DateTime dt = DateTime.ParseExact(date, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
         string temp = dt.ToShortDateString() + " " + dt.ToString("HH:mm:ss");
         return temp;
      }
      /// <summary>
      /// Each button has its image disposed, its Click handler removed and then itself disposed,
      /// before _myPane; every step marshals onto the owning thread. An ObjectDisposedException
      /// from any step is swallowed so base.Dispose still runs.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         try
         {
            if (_nextBtn != null)
            {
               if (_nextBtn.Image != null) { DisposeImage(_nextBtn); }
               // A new delegate with the same target and method compares equal, so this detaches
               // the handler added in the constructor.
               RemoveHandler(_nextBtn, new System.EventHandler(_nextBtn_Click));
               DisposeControl(_nextBtn);
            }
            if (_prevBtn != null)
            {
               if (_prevBtn.Image != null) { DisposeImage(_prevBtn); }
               RemoveHandler(_prevBtn, new System.EventHandler(_prevBtn_Click));
               DisposeControl(_prevBtn);
            }
            if (_myPane != null)
            {
               DisposePanel(_myPane);
            }
         }
         catch (ObjectDisposedException) { }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Parses in the current culture; any failure, such as empty or non-numeric text, returns NaN
      /// instead of throwing, so the result must be checked with double.IsNaN.
      /// </summary>
      protected double ParseDouble(string val)
      {
         double res = double.NaN;
         try { res = double.Parse(val); }
         catch (Exception) { }

         return res;
      }

      /// <summary>
      /// Scales a 96 dpi pixel value and truncates: at 120 dpi ScaleX(5) is (int)6.25 = 6, at 144
      /// dpi ScaleX(24) is 36.
      /// </summary>
      protected int ScaleX(int val) { return (int)(val * (_dpiX / 96)); }
      protected int ScaleY(int val) { return (int)(val * (_dpiY / 96)); }


      /*===============================================================================================*/
      /* PRIVATE METHODS ********************************************************************/
      private delegate void DisposeControlCallback(Control ctrl);
      /// <summary>
      /// Off the UI thread the method re-enters itself through this.Invoke, so Dispose runs on the
      /// thread owning the handle; DisposeImage, DisposePanel and RemoveHandler follow the same
      /// pattern.
      /// </summary>
      private void DisposeControl(Control recip)
      {
         if (recip.InvokeRequired)
         {
            DisposeControlCallback d = new DisposeControlCallback(DisposeControl);
            this.Invoke(d, new object[] { recip });
         }
         else
         {
            recip.Dispose();
         }
      }
      private void DisposeImage(Control recip)
      {
         if (recip.InvokeRequired)
         {
            DisposeControlCallback d = new DisposeControlCallback(DisposeImage);
            this.Invoke(d, new object[] { recip });
         }
         else
         {
            ((ImageButton)recip).Image.Dispose();
         }
      }
      private delegate void DisposePanelCallback(Panel ctrl);
      private void DisposePanel(Panel recip)
      {
         if (recip.InvokeRequired)
         {
            DisposePanelCallback d = new DisposePanelCallback(DisposePanel);
            this.Invoke(d, new object[] { recip });
         }
         else
         {
            recip.Dispose();
         }
      }
      private delegate void RemoveHandlerCallback(Control ctrl, EventHandler ev);
      private void RemoveHandler(Control recip, EventHandler ev)
      {
         if (recip.InvokeRequired)
         {
            RemoveHandlerCallback d = new RemoveHandlerCallback(RemoveHandler);
            Invoke(d, new object[] { recip, ev });
         }
         else
         {
            recip.Click -= ev;
         }
      }

      /* TEXT FIELD COMMON EVENTS ***********/
      protected void NameField_TextChanged(object sender, EventArgs e)
      {
         TextBox nameField = (TextBox)sender;
         try
         {
            // Only the first forbidden character is removed per call, but assigning Text raises
            // TextChanged again, so the handler repeats until none is left. The caret returns to
            // where the character was.
            if (0 <= nameField.Text.IndexOfAny(BelveLio.utils.Constants.VERBOTEN_CHARS))
            {
               // The forbidden character is removed wherever it was typed or pasted.
               int pos = nameField.Text.IndexOfAny(BelveLio.utils.Constants.VERBOTEN_CHARS);
               nameField.Text = nameField.Text.Remove(pos, 1);
               nameField.SelectionStart = pos;
               nameField.SelectionLength = 0;
            }
         }
         catch (Exception)
         {
            /* Do nothing, but catch the exception */
         }
      }
      /// <summary>
      /// Strips every non-digit, so signs, decimal points and spaces go too: "1a2.5" becomes "125".
      /// </summary>
      protected void NumberField_TextChanged(object sender, EventArgs e)
      {
         if (_noCheck) { return; }

         _noCheck = true;
         TextBox tb = (TextBox)sender;
         string text = tb.Text;
         try
         {
            char c;
            string stext = tb.Text;
            for (int i = 0; i < stext.Length; i++)
            {
               c = stext[i];
               if (!Char.IsDigit(c))
               {
                  // The loop walks the original string while removing from the copy; IndexOf finds
                  // the first remaining occurrence, so "a1a" loses one 'a' per pass and ends as
                  // "1".
                  text = text.Remove(text.IndexOf(c), 1);
               }
            }
            // Text is written only when something was removed, which avoids a needless
            // TextChanged; the one it does raise is ignored because _noCheck is still set.
            if (text != tb.Text)
            {
               tb.Text = text;
            }
         }
         catch (Exception)
         {
            /* Was just checking the 'Text' when exception is thrown*/
         }
         _noCheck = false;
      }

      /* NEXT / PREV BUTTON HANDLERS ***********/
      private void _nextBtn_Click(object sender, EventArgs e)
      {
         // The subclass action runs before listeners hear NextButtonClick, so they see its
         // effects.
         this.NextButtonClickAction();
         if (NextButtonClick != null) { NextButtonClick(this, new EventArgs()); }
      }
      private void _prevBtn_Click(object sender, EventArgs e)
      {
         this.PreviousButtonClickAction();
         if (PreviousButtonClick != null) { PreviousButtonClick(this, new EventArgs()); }
      }
   }
}
