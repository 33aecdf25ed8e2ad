/*
 * A WinForms control that paints an optional image and caption into an offscreen bitmap and then
 * copies that bitmap to the screen in one draw. The constructors chain together: the bool
 * constructor hooks the focus handlers, the text constructor measures the caption, and the image
 * constructors size the control to the image plus the caption height. The scaled constructor also
 * computes _imageRect, which OnPaint then uses for placement. Mouse down and up toggle _pushed and
 * repaint, so the image shifts by one pixel and gains a frame while held. When transparency is on,
 * one colour key is made see-through. It is taken from _backColor, or else from the image's
 * top-left pixel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelveLio
{
    public class ImageButton : Control
    {
        #region	private members

        /// <summary>
        /// Owned by the control: the Image setter and the finalizer dispose it.
        /// </summary>
        private Image _image = null;
        bool _border = false;
        bool _hasFocus = false;
        bool _pushed = false;
        /// <summary>
        /// Set only by the scaled constructor; it makes OnPaint take the image position and size
        /// from _imageRect.
        /// </summary>
        bool _scaling = false;
        private bool _transparent = true;

        /// <summary>
        /// The text constructor also assigns this font to Font, so _txtSz and _lgTxtSz measure the
        /// same font at construction.
        /// </summary>
        private System.Drawing.Font _smallFont = new System.Drawing.Font("Tahoma", 7, FontStyle.Regular);

        /// <summary>
        /// Reused across paints and rebuilt only when ClientSize differs from its size.
        /// </summary>
        private Bitmap m_bmpOffscreen = null;

        /// <summary>
        /// Assigned only by the scaled constructor; otherwise it stays an empty rectangle at the
        /// origin.
        /// </summary>
        private Rectangle _imageRect;
        private string _myText = "";
        /// <summary>
        /// Used for the caption under an image, both for layout height and horizontal centring.
        /// </summary>
        private SizeF _txtSz;
        /// <summary>
        /// Used only to centre the caption on a button that has no image.
        /// </summary>
        private SizeF _lgTxtSz;
        /// <summary>
        /// Transparent here means no explicit key colour, so BackgroundImageColor samples the image
        /// instead.
        /// </summary>
        private Color _backColor = Color.Transparent;
        #endregion

        #region	constructors
        public ImageButton()
        {
            _pushed = false;
            this.Size = new System.Drawing.Size(21, 18);
        }
        /// <summary>
        /// Only this constructor and those chaining to it subscribe the focus handlers; with the
        /// parameterless one _hasFocus stays false, so the border never thickens.
        /// </summary>
        public ImageButton(bool transparent)
            : this()
        {
            _transparent = transparent;
            this.GotFocus += new EventHandler(ImageButton_GotFocus);
            this.LostFocus += new EventHandler(ImageButton_LostFocus);

        }
        /// <summary>
        ///  Also use this for an image with text
        /// </summary>
        /// <param name="text">The text to be placed on the button</param>
        /// <param name="transparent">To make image shapes transparent</param>
        public ImageButton(bool transparent, string text)
            : this(transparent)
        {
            _myText = text;
            this.Font = _smallFont;

            // Only the measured copy has its spaces replaced; _myText keeps the original string
            // for drawing.
            text = text.Replace(' ', '_');
            this._txtSz = this.CreateGraphics().MeasureString(text, _smallFont);
            this._lgTxtSz = this.CreateGraphics().MeasureString(text, this.Font);
        }
        public ImageButton(bool transparent, string text, Image img)
            : this(transparent, text)
        {
            _image = img;
            // The size is the image size plus the caption height, and the width is the wider of
            // the two; a 32x32 image with a 40x12 caption gives a 40x44 control.
            int w = (_image == null) ? 0 : _image.Width;
            int h = (_image == null) ? 0 : _image.Height;
            if (_myText != "")
            {
                h += (int)_txtSz.Height;
                w = Math.Max(w, (int)_txtSz.Width);
            }
            this.Height = h;
            this.Width = w;

        }
        public ImageButton(bool transparent, string text, Image img, float scaleX, float scaleY)
            : this(transparent, text, img)
        {
            // Example: a 32x32 image at scale 1.5 with a 40x12 caption gives w=h=48, Height
            // max(60,44)=60, Width max(48,40)=48, and _imageRect (0,0,48,48).
            int w = (_image == null) ? 0 : (int)(_image.Width * scaleX);
            int h = (_image == null) ? 0 : (int)(_image.Height * scaleY);
            this.Height = Math.Max(h + (int)_txtSz.Height, this.Height);
            this.Width = Math.Max(w, this.Width);
            // Centres the whole block of scaled image plus caption within the control.
            _imageRect = new Rectangle((this.Width - w) / 2, (this.Height - (h + (int)_txtSz.Height)) / 2, w, h);

            _scaling = true;
        }
        /// <summary>
        /// Sizes the control exactly to the image with no caption; a null image gives 0x0.
        /// </summary>
        public ImageButton(bool transparent, Image img)
            : this(transparent)
        {
            _image = img;
            _myText = "";
            int w = (_image == null) ? 0 : _image.Width;
            int h = (_image == null) ? 0 : _image.Height;
            this.Height = h;
            this.Width = w;
        }
        public ImageButton(bool transparent, string text, Image img, Color backGround)
            : this(transparent, text, img)
        {
            this._backColor = backGround;
        }


            #endregion

            #region	destructor
        ~ImageButton()
        {
            if (this.Image != null)
            {
                this.Image.Dispose();
            }
            if (m_bmpOffscreen != null)
                m_bmpOffscreen.Dispose();

            this.GotFocus -= new EventHandler(ImageButton_GotFocus);
            this.LostFocus -= new EventHandler(ImageButton_LostFocus);

        }
        #endregion
        //--------------------------------------------------
        #region	public properties
        public Color Background
        {
            get
            {
                return this._backColor;
            }
            set
            {
                _backColor = value;
            }
        }
        /// <summary>
        /// The setter disposes the previous image before storing the new one, so an image handed in
        /// earlier must not be used again afterwards.
        /// </summary>
        public Image Image
        {
            get
            {
                return _image;
            }
            set
            {
                if (_image != null)
                {
                    //delete old image if any
                    _image.Dispose();
                }
                _image = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Setting this does not invalidate, so the change appears on the next paint.
        /// </summary>
        public bool HasBorder
        {
            get
            {
                return _border;
            }
            set
            {
                _border = value;
            }
        }
        #endregion
        //--------------------------------------------------
        #region	private methods
        /// <summary>
        /// figures out the color of the transparency background
        /// </summary>
        private Color BackgroundImageColor(Image image)
        {
            if (Color.Transparent != _backColor)
            {
                return _backColor;
            }
            // The top-left pixel of a temporary bitmap copy becomes the key colour, and the copy
            // is disposed on return.
            using (Bitmap imageBmp = new Bitmap(image))
            {
                return imageBmp.GetPixel(0, 0);
            }
        }

        private void ImageButton_LostFocus(object sender, EventArgs e)
        {
            this._hasFocus = false;

        }
        private void ImageButton_GotFocus(object sender, EventArgs e)
        {
            this._hasFocus = true;
        }
        #endregion
        //--------------------------------------------------
        #region	protected event overrides
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Key codes 40 and 38 are Down and Up; both move forward through the parent's tab
            // order with wrap-around, and the key is marked handled.
            if (e.KeyValue == 40 || e.KeyValue == 38)
            {
                this.Parent.SelectNextControl(this, true, true, true, true);
                e.Handled = true;

            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Held state drives the grey fill, the one-pixel offset and the frame in OnPaint.
            _pushed = true;
            Invalidate();
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _pushed = false;
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g;
            Rectangle r = _imageRect;
            // The buffer is made again when the client size has changed since the last paint.
            if (null == m_bmpOffscreen || m_bmpOffscreen.Size != this.ClientSize)
            {
                if (m_bmpOffscreen != null) m_bmpOffscreen.Dispose();
                m_bmpOffscreen = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            }
            g = Graphics.FromImage(m_bmpOffscreen);
            // The clear colour can have been changed by the opaque branch of the previous paint.
            g.Clear(this.BackColor);

            Brush br;
            // A transparent image that is not pushed sits on the parent's BackColor so the keyed
            // pixels blend with the parent; while pushed the fill is LightGray.
            if (!_pushed)
            {
                if (Image != null && _transparent)
                    br = new SolidBrush(Parent.BackColor);
                else
                    br = new SolidBrush(this.BackColor);
            }
            else
                br = new SolidBrush(System.Drawing.Color.LightGray);

            g.FillRectangle(br, this.ClientRectangle);
            br.Dispose();

            if (_border == true)
            {
                Rectangle borderBox = this.ClientRectangle;
                // Shrinking by one keeps the right and bottom edges of DrawRectangle inside the
                // client area.
                borderBox.Width -= 1;
                borderBox.Height -= 1;
                Pen redLine = new Pen(Color.Black);

                if (_hasFocus)
                {
                    // A focused border is drawn 3 pixels wide instead of 1.
                    redLine.Width += 2f;
                }

                g.DrawRectangle(redLine, borderBox);
                redLine.Dispose();
            }

            if (_image != null)
            {
                int xImageLoc;
                int yImageLoc;

                // The default position centres the image: a 40-wide control with a 32-wide image
                // gives x=4. Scaling uses _imageRect's corner instead, and a caption forces y to
                // 0.
                xImageLoc = (this.Width - _image.Width) / 2;
                yImageLoc = (this.Height - _image.Height) / 2;
                if (_scaling)
                {
                    xImageLoc = r.Left;
                    yImageLoc = r.Top;
                }
                if (_myText != "")
                {
                    yImageLoc = 0;
                }
                // When not pushed and not scaling, the image is drawn at its natural size; a
                // scaled image keeps _imageRect unchanged. When pushed, the image is offset by one
                // pixel right and down.
                if (!_pushed)
                {
                    if (!_scaling)
                    {
                        r = new Rectangle(xImageLoc, yImageLoc, _image.Width, _image.Height);
                    }
                }
                else
                {
                    if (_scaling)
                    {
                        r = new Rectangle(xImageLoc + 1, yImageLoc + 1, r.Width, r.Height);
                    }
                    else
                    {
                        r = new Rectangle(xImageLoc + 1, yImageLoc + 1, _image.Width, _image.Height);
                    }
                }
                if (_transparent)
                {
                    System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
                    // Low and high keys are the same colour, so only that exact colour turns
                    // transparent; each call may make its own bitmap copy.
                    ia.SetColorKey(this.BackgroundImageColor(_image), this.BackgroundImageColor(_image));
                    g.DrawImage(_image, r, 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel, ia);
                }
                else
                {
                    g.DrawImage(_image, r, new Rectangle(0, 0, _image.Width, _image.Height), GraphicsUnit.Pixel);
                    // An opaque image makes its keyed colour, without its transparency, the
                    // control's BackColor, which the next paint clears the buffer with.
                    this.BackColor = Color.FromArgb(255, this.BackgroundImageColor(_image));
                }
                if (_myText != "")
                {
                    Brush circBrush = new SolidBrush(Color.Black);
                    int xPos = (this.Width - (int)_txtSz.Width) / 2;
                    // The caption is drawn at y=r.Height, just under an image that starts at the
                    // top, and is centred by its _txtSz width.
                    g.DrawString(_myText, _smallFont, circBrush, xPos, r.Height);

                }
            }
            else
            {
                if (_myText != "")
                {
                    Brush circBrush = null;
                    // An image-less caption is grey when the control is disabled and is centred in
                    // both directions using _lgTxtSz.
                    if (this.Enabled)
                    {
                        circBrush = new SolidBrush(Color.Black);
                    }
                    else
                    {
                        circBrush = new SolidBrush(SystemColors.GrayText);
                    }
                    int xPos = (this.Width - (int)_lgTxtSz.Width) / 2;
                    int yPos = (this.Height - (int)_lgTxtSz.Height) / 2;
                    g.DrawString(_myText, this.Font, circBrush, xPos, yPos);
                    circBrush.Dispose();
                }
            }
            // The pushed frame is drawn last so it stays on top of the image and the text.
            if (_pushed)
            {
                Rectangle borderBox = this.ClientRectangle;
                borderBox.Width -= 1;
                borderBox.Height -= 1;
                Pen redLine = new Pen(Color.Black);
                g.DrawRectangle(redLine, borderBox);
                redLine.Dispose();
            }
            // Copying the finished buffer in one call is the only drawing done on the screen
            // surface.
            e.Graphics.DrawImage(this.m_bmpOffscreen, 0, 0);
            base.OnPaint(e);

            g.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint fills every pixel itself, so the background erase is skipped.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #region	public methods
        public void UpdateText(string text)
        {
            this._myText = text;
            // Only _txtSz is measured again; _lgTxtSz and the control's size stay as they were.
            this._txtSz = this.CreateGraphics().MeasureString(text, _smallFont);

            Invalidate();
        }
        #endregion
    }
}
#endregion
