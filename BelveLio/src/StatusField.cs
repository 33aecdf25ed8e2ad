/*
 * Pairs a caption Label with a value control that is a Label, a TextBox or a ComboBox, depending
 * on which constructor runs. Each constructor gives both controls the same starting height and
 * text; BorderedPanel adds the pair to its Controls and later resizes and positions them.
 */
using System.Windows.Forms;

using System.Drawing;

namespace BelveLio
{
 public class StatusField
 {
        private Label _label;
  private Control _controlRight;
  bool    _allowMultiLine;    // True if a value condition occupies more than one line
  /// <summary>
  /// Set true only by the ComboBox constructor when its links argument is true; the other
  /// constructors set it false.
  /// </summary>
  private bool _areLinks;
  
        public bool AreLinks {
            get { return(_areLinks); }
            set { this._areLinks = value; }
        }
        public Control ControlRight {
            get { return(_controlRight); }
            set { this._controlRight = value; }
        }
        public Label Label {
            get { return(_label); }
            set { this._label = value; }
        }
        public bool MultiLine {
            get { return(_allowMultiLine); }
            set { this._allowMultiLine = value; }
        }
        /// <summary>
        /// LabWid and ValWid keep no width of their own; they read and write the current controls'
        /// Width.
        /// </summary>
        public int LabWid {
            get { return(_label.Width); }
            set { this._label.Width = value; }
        }
        public int ValWid {
            get { return(_controlRight.Width); }
            set { this._controlRight.Width = value; }
        }

  /// <summary>
  /// The value is always a top-centred Label here, and the caption is centred both ways, unlike the
  /// other constructors' left-aligned caption.
  /// </summary>
  public StatusField(string labTxt, string valTxt, int hite, bool multiLn)
  {
   this._label = new Label();
   this._controlRight = new Label();
   
            _label.TextAlign = ContentAlignment.MiddleCenter;
            ((Label)_controlRight).TextAlign = ContentAlignment.TopCenter;
   
   //Set initial sizes for both items
            this._label.Height = hite;
            this._controlRight.Height = hite;
   this._label.Text = labTxt;
   this._controlRight.Text = valTxt;
   this._allowMultiLine = multiLn;
            this._areLinks = false;
  }

  public StatusField(string labTxt, string valTxt, int hite, bool multiLn, bool isEdit)
  {
   this._label = new Label();
      
      // isEdit selects an editable, left-aligned TextBox; otherwise the value is a top-centred
      // Label.
      if (isEdit)
      {
    this._controlRight = new TextBox();
    ((TextBox)_controlRight).TextAlign = HorizontalAlignment.Left;
      }
      else
      {
    this._controlRight = new Label();
    ((Label)_controlRight).TextAlign = ContentAlignment.TopCenter;
      }
   
   this._label.TextAlign = ContentAlignment.MiddleLeft;
   
   //Set initial sizes for both items
            this._label.Height = hite;
            this._controlRight.Height = hite;
   this._label.Text = labTxt;
   this._controlRight.Text = valTxt;
   this._allowMultiLine = multiLn;
   this._areLinks = false;
  }

  /// <summary>
  /// </summary>
  /// <param name="labTxt"></param>
  /// <param name="vals"></param>
  /// <param name="hite"></param>
  /// <param name="links"> Did this originate from the links table?</param>
  public StatusField( string labTxt, string[] vals, int hite, bool links)
  {
   this._label = new Label();
   this._controlRight = new ComboBox();
   
   // Each string becomes one item in order, duplicates included.
   foreach (string str in vals)
   {
    ((ComboBox)_controlRight).Items.Add(str);
   }
   this._label.TextAlign = ContentAlignment.MiddleLeft;
   
   //Set initial sizes for both items
            this._label.Height = hite;
            this._controlRight.Height = hite;
   this._label.Text = labTxt;
   // An empty array leaves the combo text unset; otherwise the first item shows, so {"A","B"}
   // displays "A".
   if(vals.Length > 0)
    this._controlRight.Text = vals[0];
   this._allowMultiLine = false;
            this._areLinks = links;
  }  
 }
}
