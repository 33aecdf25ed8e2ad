using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace BelveLio
{
    /// <summary>
    /// A panel that can be used to organize (group) and display a collection of "label - value" pairs.
    /// A title label can be optionally displayed at the top of the group, and the panel can optionally be displayed 
    /// with a light gray border with 5-pixel rounded corners.
    /// </summary>
    public class GroupingPanel : Panel, IDisposable
    {
        /// <summary>
        /// Margin indexes. TOP and LEFT shift where the first row and the border start, and all
        /// four shrink the drawn border.
        /// </summary>
        public const int TOP = 0; // inset

        public const int BOTTOM = 1;

        public const int LEFT = 2; // inset margin

        public const int RIGHT = 3;

        /// <summary>
        /// Four entries, read through TOP, BOTTOM, LEFT and RIGHT. A shorter array assigned through
        /// Margin throws IndexOutOfRangeException on the next row or paint.
        /// </summary>
        int[] _margin = new int[4];

        /// <summary>
        /// A negative width makes the next row stretch its value to fill the panel. This field then
        /// keeps that computed width, and later rows reuse it.
        /// </summary>
        int _valueWid = 115; // width of control holding value
        int _xPad = 5; // horizontal distance between controls
        int _yPad = 10; // vertical padding below the last control
        int _hite = 12; // height of controls
        int _interPad = 5; // vertical distance between controls
        /// <summary>
        /// Negative means unset; the first row added copies Xpad into it.
        /// </summary>
        int _interPadX = -1; // horizontal distance between controls
        int _initialPad = 20; // vertical distance from top edge to first control

        double _radius = 5; // corner radius for group's border

        ContentAlignment _propertyAlign = ContentAlignment.TopLeft; // alignment of description 

        Font _font = new Font("Tahoma", 8, FontStyle.Regular);

        public int AccumulatedHite
        {
            get { return _cumHite; }
            set { _cumHite = value; }
        }

        public bool Border
        {
            get { return _border; }
            set { _border = value; }
        }

        public bool CenterControls
        {
            get { return _centerControls; }
            set { _centerControls = value; }
        }

        /// <summary>
        /// font used for control labels
        /// </summary>
        public Font CtrlFont
        {
            get { return _font; }
            set { _font = value; }
        }

        public int CtrlHite
        {
            get { return _hite; }
            set { _hite = value; }
        }

        public int GroupBottom
        {
            // Throws NullReferenceException until a row has been added or PrevCtrl has been set.
            get { return _prevCtrl.Bottom + _yPad; }
        }

        /// <summary>
        /// the distance between the top of the group and the top of the first control
        /// </summary>
        public int InitialPad
        {
            get { return _initialPad; }
            set { _initialPad = value; }
        }

        public int InterPad
        {
            get { return _interPad; }
            set { _interPad = value; }
        }

        public int InterPadX
        {
            get { return _interPadX; }
            set { _interPadX = value; }
        }

        public int[] Margin
        {
            get { return _margin; }
            set { _margin = value; }
        }

        public Control PrevCtrl
        {
            get { return _prevCtrl; }
            set { _prevCtrl = value; }
        }

        public ContentAlignment PropertyAlign
        {
            get { return _propertyAlign; }
            set { _propertyAlign = value; }
        }

        public string TitleText
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }

        public int ValueWidth
        {
            get { return _valueWid; }
            set { _valueWid = value; }
        }

        public int Xpad
        {
            get { return _xPad; }
            set { _xPad = value; }
        }

        public int Ypad
        {
            get { return _yPad; }
            set { _yPad = value; }
        }

        #region Private Member Variables

        private System.ComponentModel.IContainer components;

        private Label _title;
        /// <summary>
        /// The last value control added; the next row is placed relative to its bottom.
        /// </summary>
        protected Control _prevCtrl;

        private bool _border;
        private bool _centerControls;
        private bool _isDisposed;

        int _rowCounter = 0;
        /// <summary>
        /// Sums the value control heights only; labels and padding are not counted.
        /// </summary>
        int _cumHite = 0;

        #endregion

        /// <summary>
        /// default CTOR
        /// </summary>
        public GroupingPanel()
        {
            InitializeComponent();
        }

        public GroupingPanel(string title, bool hasBorder) : this()
        {
            _title.Text = title;
            _border = hasBorder;
        }

        ~GroupingPanel()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// for each row added: Adds a label (name) and a control of some sort (value) to the panel
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddPropertyDisplayRow(string name, Control value)
        {
            // Rows stack downwards. The first sits at InitialPad + Margin[TOP], and each later one
            // sits InterPad below the previous value control. Example: InitialPad 20, top margin
            // 0, CtrlHite 12 and InterPad 5 give rows at 20, 37 and 54.
            int ypos = 0; // vertical location for the label and value controls
            int xpos = _xPad + Margin[LEFT]; // horizontal location for the label and value controls
            int descriptionWid = 0; // width of the descriptive label text

            if (_interPadX < 0)
                _interPadX = _xPad;

            Label descriptionLabel = new Label();
            descriptionLabel.TextAlign = _propertyAlign;
            descriptionLabel.Text = name;

            value.Size = new Size(_valueWid, _hite);

            using (Graphics g = this.CreateGraphics())
            {
                // Measured in CtrlFont with 2 pixels of slack, rounded up.
                descriptionWid = (int)Math.Ceiling(g.MeasureString(name, _font).Width) + 2;
                if (_valueWid < 0)
                {
                    // Stretch mode gives the value whatever width the measured label leaves.
                    // Example: panel 240, label 60, Xpad 5 and InterPadX 5 give 240 - (60 + 10 +
                    // 5) = 165.
                    value.Width = this.Width - (descriptionWid + 2 * _xPad + _interPadX);
                    descriptionLabel.Width = descriptionWid;
                    _valueWid = value.Width;
                }
                else if (_centerControls)
                {
                    // Centres the label and value pair. Example: panel 240, Xpad 5, value 115 and
                    // label 60 give (240 - 185) / 2 = 27.
                    xpos = (this.Width - ((2 * _xPad) + _valueWid + descriptionWid)) / 2;
                    descriptionLabel.Width = descriptionWid + _xPad;
                }
                else
                {
                    // use this odd calc to set the width of the label 
                    // because (for some reason) I can't get it measure up like I want 
                    // with auto size and (new Point()) set to the right location.
                    // value.Width is equal to _valueWid - unless the value control 
                    // is of the NumericUpDown variety, in which case the controls 
                    // total width is somewhat larger than _valueWid.
                    // Previously, I was relying on g.MeasureString() to get the width
                    // right and it was close.
                    descriptionLabel.Width = this.Width - (2 * _xPad + _interPadX + (this.Margin[RIGHT] + this.Margin[LEFT])) - _valueWid;
                }
                // An empty name collapses the label to zero width. Outside centred mode, the value
                // then spans the panel width less three Xpad.
                if (name.Length == 0)
                {
                    descriptionLabel.Width = 0;
                    if (!_centerControls)
                    {
                        value.Size = new Size(this.Width - 3 * _xPad, _hite);
                    }
                }

                _rowCounter++;

                ypos = _initialPad + _margin[TOP];
                if (_prevCtrl != null)
                {
                    ypos = _prevCtrl.Bottom + _interPad;
                }

                this.Controls.Add(descriptionLabel);
                descriptionLabel.Location = new Point(xpos, ypos);

                if (_centerControls)
                {
                    // Centred rows separate label and value by Xpad; left-aligned rows use
                    // InterPadX.
                    value.Location = new Point(xpos + descriptionLabel.Width + _xPad, ypos);
                }
                else
                {
                    value.Location = new Point(_xPad + descriptionLabel.Width + _interPadX, ypos);
                }

                this.Controls.Add(value);

                descriptionLabel.Height = _hite;
                descriptionLabel.Font = _font;
                value.Font = _font;

                _prevCtrl = value;
                _cumHite += (value.Height); // cumulative height of all of the controls

                value.Tag = descriptionLabel; // associate the value control with it's descriptive label
            }
        }

        #region Designer stuff

        /// <summary>
        /// Runs the overridden Dispose(bool), then skips the finalizer because cleanup is already
        /// done.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated calls do nothing, so the font is disposed only once.
            if (!_isDisposed)
            {
                if (disposing)
                    if (components != null) components.Dispose();
                base.Dispose(disposing);
                // Disposes whichever font CtrlFont holds at that time, including one assigned by a
                // caller; after the rows, which use it until they are gone.
                _font.Dispose();
            }
            _isDisposed = true;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._title = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _title
            // 
            this._title.Text = ""; // just to begin with
            this.Controls.Add(this._title); // start with it because I like the way controls look in the Controls
                                            // panel when I AddPropertyDisplayRow() -- labels with the same index as
                                            // the label description
            this.ResumeLayout(false);

        }

        /// <summary>
        /// override OnPaint to draw the group border and title (if present)
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = null;
            Pen p = null;
            Font f = null;

            // The title label is positioned and sized only here, so without a border it keeps its
            // default placement.
            if (_border)
            {
                g = this.CreateGraphics();

                #region calculate spacing factor for taking resolution into account when drawing the border and title

                // Scale relative to 96 DPI. At 192 DPI the factor is 2, so the 8-pixel title
                // offset becomes 16.
                float hres = g.DpiX / 96F;
                float vres = g.DpiY / 96F;

                #endregion

                p = new Pen(Color.LightGray);
                p.Width = 1;

                Rectangle rc = this.ClientRectangle;
                // Pulls the right and bottom edges one pixel in so they fall inside the client
                // area.
                rc.Width -= 1;
                rc.Height -= 1;
                rc.Width -= (_margin[RIGHT] + _margin[LEFT]);
                rc.Height -= (_margin[TOP] + _margin[BOTTOM]);

                if (_title != null && _title.Text.Length > 0)
                {
                    // Lowers the border top by 8 scaled pixels so the line runs through the
                    // title's height.
                    rc.Height -= (int)(8 * vres);

                    Rectangle r0 = this.ClientRectangle;

                    rc.Location = new Point(r0.Left + _margin[LEFT], this.ClientRectangle.Top + (int)(8 * vres) + _margin[TOP]);

                    _title.Location = new Point((int)(16 * hres) + _margin[LEFT], _margin[TOP]);

                    // This font is used only for measuring; the title label's own Font is not
                    // changed.
                    f = new Font ("Tahoma", 8.5f, FontStyle.Regular);

                    // The size is set once, so a paint that leaves it as it was does not resize the
                    // title and paint the panel again.
                    Size titleSize = g.MeasureString(_title.Text, f).ToSize();
                    titleSize.Width += (int)(30 * hres);
                    titleSize.Height = (int)(16 * vres);
                    _title.Size = titleSize;

                    _title.TextAlign = ContentAlignment.TopCenter;
                    _title.Visible = true;

                    _title.ForeColor = Color.CornflowerBlue;
                }

                Point[] pts = CalculateRoundedRectanglePts(rc, _radius);
                g.DrawPolygon(p, pts);
            }

            base.OnPaint(pe);

            if (g != null)
                g.Dispose();
            if (p != null)
                p.Dispose();
            if (f != null)
                f.Dispose();
        }

        /// <summary>
        /// Builds a closed outline clockwise from the top-left corner. Each corner is a quarter arc
        /// sampled in steps of pi/44 (about 22 points), joined by straight edges. Coordinates are
        /// truncated to whole pixels, so with radius 5 neighbouring samples often coincide, e.g.
        /// angle 0 gives (5,0).
        /// </summary>
        private Point[] CalculateRoundedRectanglePts(Rectangle rc, double radius)
        {
            List<Point> cornerPts = new List<Point>(22);
            List<Point> outlinePts = new List<Point>(360);

            int x = 0, y = 0;
            double incAngle = (Math.PI / 2D) / 22D;
            double angle = 0D;

            while (angle < Math.PI / 2D)
            {
                y = (int)(Math.Sin(angle) * radius);
                x = (int)(Math.Cos(angle) * radius);
                cornerPts.Add(new Point(x, y));
                angle += incAngle;
            }

            foreach (Point pt in cornerPts)
            {
                x = rc.Left + (int)radius - pt.X;
                y = rc.Top + (int)radius - pt.Y;
                outlinePts.Add(new Point(x, y));
            }

            outlinePts.Add(new Point(rc.Left + (int)radius, rc.Top));
            outlinePts.Add(new Point(rc.Right - (int)radius, rc.Top));

            for (int i = cornerPts.Count - 1; i >= 0; i--)
            {
                Point pt = cornerPts[i];
                x = rc.Right - ((int)radius - pt.X);
                y = rc.Top + ((int)radius - pt.Y);
                outlinePts.Add(new Point(x, y));
            }

            outlinePts.Add(new Point(rc.Right, rc.Bottom - (int)radius));

            foreach (Point pt in cornerPts)
            {
                x = rc.Right - ((int)radius - pt.X);
                y = rc.Bottom - ((int)radius - pt.Y);
                outlinePts.Add(new Point(x, y));
            }

            outlinePts.Add(new Point(rc.Right - (int)radius, rc.Bottom));
            outlinePts.Add(new Point(rc.Left + (int)radius, rc.Bottom));

            for (int i = cornerPts.Count - 1; i >= 0; i--)
            {
                Point pt = cornerPts[i];
                x = rc.Left + ((int)radius - pt.X);
                y = rc.Bottom - ((int)radius - pt.Y);
                outlinePts.Add(new Point(x, y));
            }

            outlinePts.Add(new Point(rc.Left, rc.Bottom - (int)radius));
            outlinePts.Add(new Point(rc.Left, rc.Top + (int)radius));

            Point[] res = outlinePts.ToArray();
            outlinePts.Clear();
            cornerPts.Clear();
            return res;
        }

        #endregion
    }
}
