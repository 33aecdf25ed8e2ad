/*
 * Plays a frame animation on a Windows Forms control by drawing straight onto a Graphics from
 * CreateGraphics on each timer tick; OnPaint only defers to the base class, so frames appear only
 * when the timer fires. Either StartAnimation overload stores the frames, frame count and loop
 * limit, resizes the control to one frame unless scaling, rebuilds the Graphics and starts the
 * timer. Each tick advances the frame counter, wrapping to 0 and counting a finished pass, then
 * draws that frame stretched to the control or unscaled at the top-left corner.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BelveLio.CustomControls
{
    public class AnimatedControl : Control
    {
        private System.ComponentModel.IContainer components;

        private bool _scale;

        /// <summary>
        /// Number of full passes to play; -1 plays until Running is set false, and 0 stops on the
        /// first tick before anything is drawn.
        /// </summary>
        private int _loopCount;
        private int _loopCounter;

        private int _frameCount;
        /// <summary>
        /// Index of the frame drawn last; StartAnimation does not reset it, so the first tick of a
        /// new animation continues from its current value.
        /// </summary>
        private int _frameCounter;

        /// <summary>
        /// _bitmap holds a horizontal strip cut into equal-width frames, _bitmaps holds separate
        /// frames; Draw uses the strip only while _bitmaps is null.
        /// </summary>
        private Bitmap _bitmap;
        private Bitmap[] _bitmaps;

        private Graphics _graphics;
        private Rectangle _controlBounds;

        private Timer _timer;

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
                // The timer stops with the control, and nothing draws on it afterwards.
                _timer.Dispose();
                _graphics.Dispose();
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
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Pauses or resumes the timer without touching the counters; re-enabling after the last
        /// pass stops again on the next tick because the loop counter already equals the limit.
        /// </summary>
        public bool Running
        {
            get { return _timer.Enabled; }
            set { _timer.Enabled = value; }
        }

        private int _frameWidth = -1;

        public AnimatedControl()
        {
            InitializeComponent();
            this.InitControl();
        }

		~AnimatedControl()
		{
			if (_timer != null)
			{
				_timer.Tick -= new EventHandler(_timer_Tick);
			}
		}

        private void InitControl()
        {
            _graphics = CreateGraphics();
            _timer = new Timer();
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        /// <summary>
        /// With loopCount 2 and three frames, ticks draw frames 1, 2, 0, 1, 2, 0 (the loop counter
        /// reaching 2 at the second wrap) and the seventh tick disables the timer. Only -1 is
        /// treated as endless.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            if (_loopCount == -1)
            {
                this.DrawFrame();
                return;
            }

            if (_loopCount == _loopCounter)
            {
                _timer.Enabled = false;
                return;
            }

            this.DrawFrame();

        }

        private void DrawFrame()
        {

            if (_frameCounter < (_frameCount - 1))
            {
                _frameCounter++;
            }
            else
            {
                _loopCounter++;
                _frameCounter = 0;
            }

            this.Draw(_frameCounter);

        }

        private void Draw(int iframe)
        {

            // Out-of-range indexes draw nothing, which also covers a frame count of 0 from a strip
            // narrower than one frame.
            if (((iframe < 0) || (iframe >= _frameCount)))
            {
                return;
            }

            if (_bitmaps == null)
            {
                // Source slice of the strip: frame 3 with 50-pixel frames starts at x = 150 and
                // spans 150..199 at full strip height.
                int x = iframe * _frameWidth;
                Rectangle bounds = new Rectangle(x, 0, _frameWidth, _bitmap.Height);

                if (_scale)
                {
                    _graphics.DrawImage(_bitmap, _controlBounds, bounds, GraphicsUnit.Pixel);
                }
                else
                {
                    _graphics.DrawImage(_bitmap,0,0, bounds, GraphicsUnit.Pixel);
                }
            }
            else
            {
                if (_scale)
                {
                    _graphics.DrawImage(_bitmaps[iframe], _controlBounds,
                        new Rectangle(0, 0, _bitmaps[iframe].Width, _bitmaps[iframe].Height),
                        GraphicsUnit.Pixel);
                }
                else
                {
                    _graphics.DrawImage(_bitmaps[iframe],0,0);
                }
            }

        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        public void StartAnimation(Bitmap frames, int frWidth,
            int delayInterval, int loopCount, bool scale)
        {

            if (frames == null)
            {
                return; // cannot draw null image
            }

            _bitmaps = null;

            _bitmap = frames;
            _scale = scale;

            this._frameWidth = frWidth; // (size of each image)
            // Integer division drops a partial trailing frame: a 260-pixel strip with 50-pixel
            // frames gives 5 frames and the last 10 pixels are never drawn; a frame width of 0
            // throws DivideByZeroException.
            _frameCount = (_bitmap.Width / _frameWidth);

            _loopCount = loopCount;
            _loopCounter = 0;

            if (!scale)
            {
                this.Size = new Size(_frameWidth, _bitmap.Height);
            }

            // Taken after any resize, so scaled drawing fills the final control area. The Graphics
            // is made again too: under Mono it keeps the size the control had when it was made.
            _controlBounds = new Rectangle(0, 0, Width, Height);
            _graphics.Dispose();
            _graphics = CreateGraphics();
            // Milliseconds between ticks; the Windows Forms Timer rejects values below 1 with
            // ArgumentOutOfRangeException.
            _timer.Interval = delayInterval;
            _timer.Enabled = true;
        }

        public void StartAnimation(Bitmap[] frames,
            int delayInterval, int loopCount, bool scale)
        {

            // Stored before the null or empty check, so such a call still replaces the frame array
            // and scale flag but leaves the timer as it was.
            _bitmaps = frames;
            _scale = scale;

            if ((_bitmaps == null) || (_bitmaps.Length == 0))
            {
                return;
            }

            _frameCount = _bitmaps.Length;

            _loopCount = loopCount;
            _loopCounter = 0;

            if (!scale)
            {
                this.Size = new Size(_bitmaps[0].Width, _bitmaps[0].Height);
            }

            _controlBounds = new Rectangle(0, 0, Width, Height);
            _graphics.Dispose();
            _graphics = CreateGraphics();
            _timer.Interval = delayInterval;
            _timer.Enabled = true;
        }
    }
}
