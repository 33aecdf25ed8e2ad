/*
 * HeaderControl draws a row of column titles, double-buffered through an off-screen bitmap.
 * SetColumnsTextAndWidth lays out Header entries left to right, sizes the control to fit and
 * recreates the bitmap; OnPaint draws through that bitmap, so it needs one of these calls first.
 * AddScrollMargin appends a blank column. Mouse down and up set and clear a header's Pushed flag,
 * which nudges its text by one pixel. SortWrapper pairs a ListViewItem with a column index, and
 * its SortComparer orders wrappers by that sub-item's text, ascending or descending.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NLog;

namespace BelveLio.utils
{
	#region HeaderControl

    internal class HeaderControl : System.Windows.Forms.Control
    {
        #region Init and Dispose

        /// <summary>
        /// Starts with system colours, a black border pen and a height of 30; the width and bitmap
        /// wait for SetColumnsTextAndWidth.
        /// </summary>
        public HeaderControl()
            : base()
        {
            backColor = SystemColors.Control;
            foreColor = SystemColors.ControlText;
            borderPen = new Pen(Color.Black);
            textBrush = new SolidBrush(foreColor);
            _headerList = new ArrayList();
            this.Height = 30;
        }

        /// <summary>
        /// Releases the GDI pen, brush, graphics and bitmap; the last two exist only after columns
        /// have been set.
        /// </summary>
        ~HeaderControl()
        {
            //clenup code
            borderPen.Dispose();
            textBrush.Dispose();
            if (gxOff != null)
                gxOff.Dispose();
            if (bitmapOff != null)
                bitmapOff.Dispose();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

        #endregion

        #region Message 

        /// <summary>
        /// High resolution doubles the separator (1 to 2) and the scroll margin (15 to 30). Only as
        /// many columns as the shorter array holds are used. For example, widths {40, 60} with
        /// separator 1 give lefts 0 and 41 and a control width of 102, which includes the trailing
        /// separator.
        /// </summary>
        public void SetColumnsTextAndWidth(string[] hdrTxt, int[] hdrWid, 
                                                bool hiRes)
        {
            int cols = hdrTxt.Length;
            int hdr_wid = 0;
            if (hiRes)
            {
                _sepWid = 2;
                _scrollMargin = 30;
            }
            // Safety for arrays.
            cols = Math.Min(cols, hdrWid.Length);
            // Setup headers for the grid
            _headerList.Clear();
            for (int i = 0; i < cols; i++)
            {
                AddColumnHeader(hdrTxt[i], hdrWid[i], ref hdr_wid);
            }
            // The buffer is rebuilt to the new width, because OnPaint copies the whole bitmap to
            // the screen.
            this.Width = hdr_wid;
            // Update buffer
            this.bitmapOff = new Bitmap(this.Width, this.Height);
            this.gxOff = Graphics.FromImage(this.bitmapOff);
        }

        /// <summary>
        /// Places the header at leftPos and advances leftPos by the width plus one separator, so
        /// the next column starts after the gap.
        /// </summary>
        private void AddColumnHeader(string txt, int wid, ref int leftPos)
        {
            Header hd = new Header(txt);
            hd.Width = wid;
            hd.Left = leftPos;
            hd.TextAlign = HorizontalAlignment.Center;
            leftPos = leftPos + (wid + _sepWid);
            _headerList.Add(hd);        
        }

        /// <summary>
        /// Continues from the current width, so with defaults a 102-pixel header grows to 102 + 15
        /// + 1 = 118.
        /// </summary>
        public void AddScrollMargin()
        {
            int width = this.Width;
            AddColumnHeader("", _scrollMargin, ref width);
            this.Width = width;
            // Update buffer
            this.bitmapOff = new Bitmap(this.Width, this.Height);
            this.gxOff = Graphics.FromImage(this.bitmapOff);
            this.Invalidate();
        }

        #endregion

        // indent to make header line up with sensor values above it
        private int _sepWid = 1;
        // add extra space on line to account for scroll bars on table 
        private int _scrollMargin = 15;

        #region Properties

        /// <summary>
        /// Stores the colour that clears the off-screen buffer in OnPaint.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return (backColor);
            }
            set
            {
                backColor = value;
            }
        }
        public Color ForeColor
        {
            get
            {
                return (foreColor);
            }
            // The brush is replaced only on an actual change, and the old one is disposed before
            // the swap.
            set
            {
                if (foreColor != value)
                {
                    foreColor = value;
                    textBrush.Dispose();
                    textBrush = new SolidBrush(foreColor);
                }
            }
        }
        public Color BorderColor
        {
            get
            {
                return (borderColor);
            }
            // The pen is rebuilt only when the colour changes.
            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    borderPen.Dispose();
                    borderPen = new Pen(borderColor);
                }

            }
        }

        #endregion

        #region Drawing routines

        /// <summary>
        /// Everything is drawn into gxOff first and copied to the screen in one DrawImage call, so
        /// the header does not flicker.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Graphics gxtemp = this.gxOff;

            gxtemp.Clear(backColor);

            // Draw the background
            GradientFill.Fill(gxtemp, this.ClientRectangle, Color.White, Color.LightGray, GradientFill.FillDirection.TopToBottom);

            Rectangle strRect = new Rectangle();
            int x = 0;
            // Draw the header
            for (int i = 0; i < _headerList.Count; i++)
            {
                Header head = (Header)_headerList[i];
                // Get the size of the string
                SizeF sz = gxtemp.MeasureString(head.Text, this.Font);
                // Align the sting
                switch (head.TextAlign)
                {
                    case HorizontalAlignment.Center:
                        // Centring example: a 60-pixel column with 20-pixel-wide text starts at x
                        // + 20, and 14-pixel-high text in a 30-pixel control starts at y 8.
                        strRect = new Rectangle((int)(head.Width - sz.Width) / 2 + x, (int)(this.Height - sz.Height) / 2, (int)sz.Width, (int)sz.Height);
                        break;
                    case HorizontalAlignment.Left:
                        strRect = new Rectangle(x + 5, (int)(this.Height - sz.Height) / 2, (int)sz.Width, (int)sz.Height);
                        break;
                    case HorizontalAlignment.Right:
                        strRect = new Rectangle((int)(head.Width - (head.Width - sz.Width)) + x, (int)(this.Height - sz.Height) / 2, (int)sz.Width, (int)sz.Height);
                        break;
                }
                // A pushed header's text moves one pixel right and down to look pressed.
                if (head.Pushed)
                {
                    strRect.X = strRect.X + 1;
                    strRect.Y = strRect.Y + 1;
                }
                // Draw the string
                gxtemp.DrawString(head.Text, this.Font, textBrush, strRect);
                // Draw cell border
                gxtemp.DrawLine(borderPen, x, 0, x, this.Height);
                gxtemp.DrawLine(new Pen(Color.White), x + 1, 0, x + 1, this.Height);

                // Increment x with width + separator so that the titles keep to their columns.
                x = x + (head.Width + _sepWid);
            }

            // Draw the border of this control
            DrawBorder(gxtemp);          
                
          

            // Draw the bitmap onto the screen
            e.Graphics.DrawImage(this.bitmapOff, 0, 0);
        }

        /// <summary>
        /// Three triangle vertices filled by PrepareArrowpoints.
        /// </summary>
        internal Point[] m_arrowPoints = new Point[3];
        private Size DropArrowSize = new Size(7, 4);

        #endregion

        #region mouse routines

        /// <summary>
        /// Walks the headers in order and clears Pushed on each miss. It stops at the first header
        /// containing the point, marks it pushed and repaints; headers after it keep their state.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);

            for (int i = 0; i < _headerList.Count; i++)
            {
                Header hd = (Header)_headerList[i];
                Rectangle clickRect = new Rectangle(hd.Left, this.Top, hd.Width, this.Height);
                if (clickRect.Contains(e.X, e.Y))
                {
                    // Push the button
                    hd.Pushed = true;
                    this.Invalidate();
                    return;
                }
                else
                    hd.Pushed = false;
            }
        }

        /// <summary>
        /// Clears only the first pushed header and repaints; with nothing pushed, no repaint
        /// happens.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);

            for (int i = 0; i < _headerList.Count; i++)
            {
                Header hd = (Header)_headerList[i];
                if (hd.Pushed)
                {
                    // Pop the button
                    hd.Pushed = false;
                    this.Invalidate();
                    return;
                }
            }

        }

        #endregion

        #region drawing data

        /// <summary>
        /// Erasing is skipped because OnPaint covers the whole surface from the buffer, which
        /// avoids a flash of background.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {

            // When the control needs to be redrawn you don't need to erase the background
        }


        /// <summary>
        /// Draws a border around this control.  Similar to a group box.
        /// </summary>
        /// <param name="gr"></param>
        private void DrawBorder(Graphics gr)
        {
            // DrawRectangle includes the right and bottom edge pixels, so shrinking by one keeps
            // the frame inside; a 102-wide control is framed from x 0 to 101.
            Rectangle rect = this.ClientRectangle;
            // Lower the height and width of the rectangle by one for the pen draw.
            rect.Height = rect.Height - 1;
            rect.Width = rect.Width - 1;
            gr.DrawRectangle(borderPen, rect);
        }

        #endregion

        private System.ComponentModel.IContainer components=null;
		private System.Drawing.Brush textBrush;
		private System.Drawing.Pen borderPen;
		private System.Drawing.Color backColor;
		private System.Drawing.Color foreColor;
		private System.Drawing.Color borderColor;
        /// <summary>
        /// Holds Header objects in display order; the paint and mouse code cast each element back
        /// to Header.
        /// </summary>
        private ArrayList _headerList;

        /// <summary>
        /// Both shapes start 11 pixels left of xPos. For example, xPos 100 puts the base corners at
        /// x 89 and 96 and the tip at x 92 when pointing down. Pointing up, the base corners are at
        /// x 89 and 98 and the tip at x 93. The tip sits below the base when pointing down and
        /// above it when pointing up.
        /// </summary>
        private void PrepareArrowpoints(int xPos, bool arrowDown)
        {
            if (arrowDown == true)
            {
                this.m_arrowPoints[0].X = xPos - this.DropArrowSize.Width - 4;
                this.m_arrowPoints[0].Y = (this.Height - this.DropArrowSize.Height + 1) / 2 + (int)this.Font.Size / 2 - 2;

                this.m_arrowPoints[1].X = this.m_arrowPoints[0].X + this.DropArrowSize.Width;
                this.m_arrowPoints[1].Y = this.m_arrowPoints[0].Y;

                this.m_arrowPoints[2].X = this.m_arrowPoints[0].X + this.DropArrowSize.Width / 2;
                this.m_arrowPoints[2].Y = this.m_arrowPoints[0].Y + this.DropArrowSize.Height;
            }
            else
            {
                this.m_arrowPoints[0].X = xPos - this.DropArrowSize.Width - 4;
                this.m_arrowPoints[0].Y = (this.Height - this.DropArrowSize.Height +1) / 2 + (int)this.Font.Size / 2- 2;

                this.m_arrowPoints[1].X = this.m_arrowPoints[0].X + this.DropArrowSize.Width + 2;
                this.m_arrowPoints[1].Y = this.m_arrowPoints[0].Y;

                this.m_arrowPoints[2].X = this.m_arrowPoints[0].X + this.DropArrowSize.Width / 2 + 1;
                this.m_arrowPoints[2].Y = this.m_arrowPoints[0].Y - this.DropArrowSize.Height - 1;
            }
        }
        
        Graphics gxOff;Bitmap bitmapOff;
    }
	
    /// <summary>
    /// Per-column state for HeaderControl: title, width, alignment, pushed flag and left position.
    /// </summary>
    public class Header
    {
        private string text;

        internal bool ascending;

        private int width;
        internal bool Pushed;

        public int Width
        {
            set
            {
                width = value;
            }
            get
            {
                return (width);
            }
        }
        public string Text
        {
            set
            {
                text = value;
            }
            get
            {
                return (text);
            }
        }
        private HorizontalAlignment textAlign;
        public HorizontalAlignment TextAlign
        {
            set
            {
                this.textAlign = value;
            }
            get
            {
                return (this.textAlign);
            }
        }

        /// <summary>
        /// Set by AddColumnHeader and used for mouse hit testing.
        /// </summary>
        internal int Left = 0;

        /// <summary>
        /// Defaults to left alignment, but AddColumnHeader switches every header it creates to
        /// centred.
        /// </summary>
        public Header(string text)
        {
            this.text = text;
            this.ascending = false;
            this.textAlign = HorizontalAlignment.Left;
        }
    }
	#endregion
      
    #region SortWrapper

    /// <summary>
    /// Class to wrap ListViewItems to client can sort on text other than default Text of Item; 
    /// </summary>
    public class SortWrapper
    {
        /// <summary>
        /// The wrapped item; its sub-item at sortColumn supplies the sort key.
        /// </summary>
        internal ListViewItem sortItem;

        internal int sortColumn;

        /// <summary>
        /// The column index must be within the item's SubItems, or the lookup throws.
        /// </summary>
        public string Text
        {
            get
            {
                return sortItem.SubItems[sortColumn].Text;
            }
        }

        public SortWrapper(ListViewItem Item, int iColumn)
        {
            sortItem = Item;
            sortColumn = iColumn;
        }

        /// <summary>
        /// IComparer class to compare SortWrapper
        /// </summary>
        public class SortComparer : IComparer
        {
            private bool ascending;
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="asc">if true is ascending</param>
            public SortComparer(bool asc)
            {
                ascending = asc;
            }

            /// <summary>
            /// Both arguments must be SortWrapper objects. The order comes from string.CompareTo on
            /// the chosen sub-items, which is culture-sensitive, and the sign is flipped for
            /// descending. For example, "b" against "a" is positive ascending and negative
            /// descending.
            /// </summary>
            public int Compare(object x, object y)
            {
                SortWrapper wrapX = (SortWrapper)x;
                SortWrapper wrapY = (SortWrapper)y;
                string textX = wrapX.sortItem.SubItems[wrapX.sortColumn].Text;
                string textY = wrapY.sortItem.SubItems[wrapY.sortColumn].Text;
                return textX.CompareTo(textY) * (ascending ? 1 : -1);
            }
        }
    }

    #endregion
 
}
