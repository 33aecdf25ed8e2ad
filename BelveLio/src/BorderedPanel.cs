using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelveLio.utils;
using BelveLio.Properties;

namespace BelveLio {
    /// <summary>
    /// Summary description for BorderedPanel.
    /// </summary>
    public class BorderedPanel : System.Windows.Forms.UserControl {
        private string _title = "title";

        private Label titleLabel;

        private System.ComponentModel.IContainer components;

        private int _padX = 10;
        private int _padY = 10;
        private int _padding = 10;

        private float _scaleX = 1.0f;
        private float _scaleY = 1.0f;

        public event ComboSelectionChangedEvent SettingsTypeChangedEvent;
        public event ObjectSelectEvent ConfigObjectSelectEvent;
        public event ParameterSelectEvent ConfigParameterSelectEvent;
        private ArrayList statusFields;

        private string _statusType = "";

        private int _maxPairWid;
        private int _maxLabelWid;
        private int _HeightAllStatFlds;

        private ImageButton _imageButton1;
        private ImageButton _contextMenu;
        private Bitmap _buttonBmp;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes a new instance of the BorderedPanel class.
        /// </summary>
        public BorderedPanel() {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            this.Initialize(true);
        }

        /// <summary>
        /// Initializes a new instance of the BorderedPanel class.
        /// </summary>
        public BorderedPanel(bool hasContext) {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            this.Initialize(hasContext);
        }

        /// <summary>
        /// Initializes a new instance of the BorderedPanel class.
        /// </summary>
        public BorderedPanel(Bitmap bmp, string type) {
            this._buttonBmp = bmp;
            this._statusType = type;
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            this.Initialize(true);
        }

        /// <summary>
        /// Initializes a new instance of the BorderedPanel class.
        /// </summary>
        public BorderedPanel(Bitmap bmp, string type, bool hasContext) {
            this._buttonBmp = bmp;
            this._statusType = type;
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            this.Initialize(hasContext);
        }

        /// <summary>
        /// Initializes a new instance of the BorderedPanel class.
        /// </summary>
        public BorderedPanel(Bitmap bmp, string type, bool hasContext, float scaleX, float scaleY) {
            this._buttonBmp = bmp;
            this._statusType = type;
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            this._scaleX = scaleX;
            this._scaleY = scaleY;
            this.Initialize(hasContext);
        }

        /// <summary>
        /// The finalizer disposes the button images and the bitmap.
        /// </summary>
        ~BorderedPanel() {
            if (_imageButton1 != null) {
                if (_imageButton1.Image != null) {
                    this._imageButton1.Image.Dispose();
                }
                this._imageButton1.Dispose();
            }
            if (_contextMenu != null) {
                if (_contextMenu.Image != null) {
                    this._contextMenu.Image.Dispose();
                }
                this._contextMenu.Dispose();
            }
            if (_buttonBmp != null) {
                this._buttonBmp.Dispose();
            }
        }

        public Bitmap ButtonBmp {
            get { return (this._buttonBmp); }
            set {
                this._buttonBmp = value;
                this._imageButton1.Image = this._buttonBmp;
            }
        }

        public int Padding {
            get { return (_padding); }
            set { _padding = value; }
        }

        public int PadX {
            get { return (_padX); }
            set { _padX = value; }
        }

        public int PadY {
            get { return (_padY); }
            set { _padY = value; }
        }

        public string StatusType {
            get { return (this._statusType); }
            set { this._statusType = value; }
        }

        public string Title {
            get { return (_title); }
            set { _title = value; }
        }

        public int TitleHeight {
            get { return (titleLabel.Height); }
        }

        protected override void OnPaint(PaintEventArgs e) {
            // Labels and text are refreshed on every paint, so changes to Title or ForeColor take
            // effect on the next redraw.
            this.InitControls();
            base.OnPaint(e);
        }

        /// <summary>
        /// Sets up control colors, text and font
        /// </summary>
        private void InitControls() {
            titleLabel.Text = _title;
            // The title is shifted right past the context button when that button exists, so the
            // two do not overlap.
            titleLabel.Left = (_contextMenu != null) ? _contextMenu.Width : 0;
            foreach (StatusField statusField in statusFields) {
                statusField.Label.ForeColor = this.ForeColor;
                statusField.ControlRight.ForeColor = this.ForeColor;
            }
        }

        /// <summary>
        /// Common initialization for this class
        /// 
        /// </summary>
        private void Initialize(bool displayContextButton) {
            statusFields = new ArrayList(8);

            // This button is created hidden. It only appears once AlignFields finds a combo whose
            // Tag is null.
            this._imageButton1 = new ImageButton(true, "", this._buttonBmp, this._scaleX, this._scaleY);
            this._imageButton1.Click += new EventHandler(this.imageButton1_Click);
            this.Controls.Add(this._imageButton1);
            this._imageButton1.Visible = false;

            if (displayContextButton) {
                this._contextMenu = new ImageButton(false);
                this._contextMenu.Image = Properties.Resources.IMG_DownBtn2;
                this.Controls.Add(this._contextMenu);
                this._contextMenu.Top = 0;
                this._contextMenu.Left = 0;
                this._contextMenu.Click += new EventHandler(this._contextMenu_Click);
            }
        }

        private void _contextMenu_Click(object sender, EventArgs e) {
            // The entity name is the title up to the first colon, or the whole title if there is
            // no colon.
            int colonIndex = this._title.IndexOf(':');
            string EntityName = (colonIndex >= 0) ? this._title.Substring(0, colonIndex) : this._title;
            MessageBox.Show("ID = 1234567890", "Edit " + EntityName);
        }

        private void imageButton1_Click(object sender, EventArgs e) {
            // Get the "settings panel" combo box selection.  That would be the selected panel we want.
            string panelType = ((ComboBox)((ImageButton)sender).Tag).Text;
            StatusEventArgs evArgs = new StatusEventArgs(panelType);
            if (ConfigObjectSelectEvent != null) {
                ConfigObjectSelectEvent(this, evArgs);
            }
        }

        /// <summary>
        /// This method assumes the fields have been sized: need to call SizeFields() prior to this
        /// </summary>
        private int AlignFields() {
            // Requires SizeFields to have run first, since it reads _maxLabelWid, _maxPairWid and
            // _HeightAllStatFlds. Returns the content height the caller can use to size the
            // container.
            int totHite = 0;

            int panelWidth = this.Width;
            int hiteClient = this.Height;
            int num = statusFields.Count;
            int y = this.titleLabel.Height;
            int y1 = 0;
            hiteClient -= y;
            int newPadY = PadY;
            int newPadYOffset = PadY / 2;
            int padX2 = PadX / 2;

            this.AutoScroll = false;
            // Gap budget is one pad between each pair of rows plus four more for top and bottom
            // margins. With 3 rows of 20 px and PadY 10, that is 60 + 10 * 6 = 120.
            totHite = _HeightAllStatFlds + (newPadY * (num - 1 + 4));

            while ((_HeightAllStatFlds + (newPadY * (num - 1 + 4)) > hiteClient) && (newPadY > 0)) newPadY -= 1;

            // fix the final zero entry...
            if (newPadY == 0) {
                // Even a zero gap cannot fit the rows, so scrolling is turned on and half of PadY
                // is used as the gap.
                this.AutoScroll = true;
                newPadY = newPadYOffset;
                y1 = PadY;
                totHite = _HeightAllStatFlds + (newPadY * (num - 1 + (newPadYOffset - 1)));
            } else if (newPadY == PadY) {
                // we start at the no bias period.  For now, this means half the free space above, and half below
                y1 = (hiteClient - (_HeightAllStatFlds + (newPadY * (num - 1)))) / 2;
            } else {
                totHite = _HeightAllStatFlds + (newPadY * (num - 1 + (newPadYOffset - 1)));
                // hang out the pairs under the top border
                y1 = (int)(newPadY * 1.75);
            }
            y += y1;

            Label label;
            Control valRight;

            //Set the size heights, widths, positions, then add to the container
            foreach (StatusField curStat in statusFields) {
                label = curStat.Label;
                valRight = curStat.ControlRight;

                label.Top = y;
                valRight.Top = y;

                // Labels are right-aligned to a shared column edge, so values all start at the
                // same x.
                label.Left = padX2 + (_maxLabelWid - label.Width);
                valRight.Left = label.Right + padX2;

                // The row advance uses the value control's height, because multi-line values can
                // be taller than their labels.
                y += valRight.Height + newPadY;

                // A combo whose Tag is null was added with hasButton. It is narrowed to leave room
                // for the single shared image button, and that button moves to this row. If
                // several rows have a null Tag, the last one processed ends up with the button.
                if (valRight is ComboBox) {
                    if (valRight.Tag == null) {
                        valRight.Width = this.Width - (label.Right + (3 * padX2) + this._imageButton1.Width);
                        this._imageButton1.Left = valRight.Right + padX2;
                        this._imageButton1.Top = valRight.Top;
                        // The button's Tag holds the combo, so the click handler can read which
                        // panel type is selected.
                        this._imageButton1.Tag = valRight;
                        this._imageButton1.Visible = true;
                    } else {
                        valRight.Width = this.Width - (label.Right + (2 * padX2));
                    }
                }
            }

            // See if any pairs go off the side of the panel, if so make it scroll
            if (_maxPairWid > panelWidth) {
                this.AutoScroll = true;
            }

            return (totHite);
        }


        /// <summary>
        /// Scans the ArrayList of StatusFields and returns one with the label (of the label-value pair) that matches the
        /// string name.  Currently the match is case insensitive
        /// </summary>
        /// <param name="text">The string to match</param>
        /// <returns>Null if the no StatusField in the ArrayList has a label of name</returns>
        private StatusField FindStatusFieldWithLabelText(string text) {
            StatusField label = null;

            foreach (StatusField curStat in statusFields) {
                // The match ignores case. The first matching label wins when labels are
                // duplicated.
                if (curStat.Label.Text.ToLower() == text.ToLower()) {
                    label = curStat;
                    break;
                }
            }
            return (label);
        }

        public string GetStatusFieldValue(string name) {
            StatusField stf = FindStatusFieldWithLabelText(name);
            if (stf != null) {
                return (stf.ControlRight.Text);
            } else {
                // Returns null when no row has this label, so callers must check before using the
                // text.
                return (null);
            }
        }

        /// <summary>
        /// Measures every row and stores the widest label, the widest pair and the total row height
        /// that AlignFields relies on. All three values are reset first, so calling it again does
        /// not add to stale totals.
        /// </summary>
        private void SizeFields() {
            int colSpacer = this.PadX / 2;
            SizeF txtSize;
            Size recSize;
            int maxRightWidth = 0;
            int IndPairWid = 0;

            _maxPairWid = 0;
            _maxLabelWid = 0;
            _HeightAllStatFlds = 0;

            Label label;
            Control valRight;

            Rectangle ctlImg;
            // One Graphics measures every row, and is released after them.
            Graphics g = this.CreateGraphics();

            //set and save the max width of the strings
            foreach (StatusField curStat in statusFields) {
                label = curStat.Label;
                valRight = curStat.ControlRight;

                txtSize = g.MeasureString(label.Text, this.Font);
                label.Width = (int)txtSize.Width + colSpacer;
                _maxLabelWid = Math.Max(_maxLabelWid, label.Width);

                // An empty value has nothing to measure, so it takes the label's height instead of
                // collapsing to zero.
                if (valRight.Text != "") {
                    ctlImg = new Rectangle(valRight.Left, valRight.Top, valRight.Width, valRight.Height);
                    if (curStat.MultiLine) {
                        // adjust height to accommodate the string (which has been wrapped inside MeasureString)
                        recSize = CMeasureString.MeasureString(valRight, valRight.Text, ctlImg);
                        maxRightWidth = Math.Max(maxRightWidth, recSize.Width);
                        valRight.Height = recSize.Height;
                    } else {
                        txtSize = g.MeasureString(valRight.Text, this.Font);
                        maxRightWidth = Math.Max(maxRightWidth, (int)txtSize.Width);
                        valRight.Height = (int)txtSize.Height;
                    }
                } else {
                    valRight.Height = label.Height;
                }
            }
            g.Dispose();

            foreach (StatusField curStat in statusFields) {
                // Make the data column width uniform over all the rows
                if (curStat.ControlRight is Label) {
                    curStat.ControlRight.Width = maxRightWidth + colSpacer;
                    IndPairWid = curStat.Label.Width + colSpacer + curStat.ControlRight.Width;
                } else {
                    // The image button is kept square and matched to the height of the non-label
                    // control.
                    this._imageButton1.Height = curStat.ControlRight.Height;
                    this._imageButton1.Width = curStat.ControlRight.Height;
                    IndPairWid = curStat.Label.Width + colSpacer + curStat.ControlRight.Width + colSpacer + this._imageButton1.Width;
                }
                _maxPairWid = Math.Max(_maxPairWid, IndPairWid);
                // Add them all up to set the container's exact height, including room for spacers and padding
                _HeightAllStatFlds += curStat.ControlRight.Height;
            }

        }

        /// <summary>
        /// </summary>
        /// <returns>index of the new status field</returns>
        public int AddStatusField(string label, string value, bool multiLine) {
            //add label+value pair passed to "statusFields"
            int newHite = 0;
            int fieldIndex = 0;
            StatusField newStatusField = new StatusField(label, value, this.titleLabel.Height, multiLine);
            this.Controls.Add(newStatusField.Label);
            this.Controls.Add(newStatusField.ControlRight);
            // attach event handler
            newStatusField.ControlRight.MouseUp += new MouseEventHandler(this.ControlRight_Click);
            fieldIndex = statusFields.Add(newStatusField);
            // The Tag stores the row's index, which ControlRight_Click uses to find the row. Rows
            // are only ever appended, so the indexes stay valid.
            newStatusField.ControlRight.Tag = fieldIndex;
            //realign - adjusting heights accordingly
            this.SizeFields();
            newHite = this.AlignFields();
            return (newHite);
        }

        public int AddStatusField(string label, string[] vals, bool hasButton) {
            int newHite = 0;
            StatusField newStatusField = new StatusField(label, vals, this.titleLabel.Height, false);

            this.Controls.Add(newStatusField.Label);
            this.Controls.Add(newStatusField.ControlRight);
            statusFields.Add(newStatusField);

            // A null Tag is how AlignFields marks the combo that gets the image button. Any
            // non-null value means no button.
            if (hasButton) {
                newStatusField.ControlRight.Tag = null;
            } else {
                newStatusField.ControlRight.Tag = "Taken";
            }
            //realign - adjusting heights accordingly
            this.SizeFields();
            newHite = this.AlignFields();

            return (newHite);
        }

        // This one for true text boxes, the one above stays for combo boxes
        public int AddStatusField(string label, string value, bool multiLine, bool editControl) {
            int newHite = 0;
            int fieldIndex = 0;
            StatusField newStatusField = new StatusField(label, value, this.titleLabel.Height, multiLine, editControl);
            this.Controls.Add(newStatusField.Label);
            this.Controls.Add(newStatusField.ControlRight);
            // attach event handler
            newStatusField.ControlRight.MouseUp += new MouseEventHandler(this.ControlRight_Click);
            fieldIndex = statusFields.Add(newStatusField);
            newStatusField.ControlRight.Tag = fieldIndex;
            //realign - adjusting heights accordingly
            this.SizeFields();
            newHite = this.AlignFields();
            return (newHite);
        }

        public int AddStatusField(string label, string[] vals, string initialText) {
            int newHite = 0;
            StatusField newStatusField = new StatusField(label, vals, this.titleLabel.Height, false);
            newStatusField.ControlRight.Text = initialText;

            this.Controls.Add(newStatusField.Label);
            this.Controls.Add(newStatusField.ControlRight);
            statusFields.Add(newStatusField);
            // Only this kind of combo raises SettingsTypeChangedEvent. Its handler casts the
            // sender to ComboBox.
            newStatusField.ControlRight.TextChanged += new EventHandler(this.controlRight_TextChanged);
            // "Taken" keeps the image button off this combo.
            newStatusField.ControlRight.Tag = "Taken";

            //realign - adjusting heights accordingly
            this.SizeFields();
            newHite = this.AlignFields();

            return (newHite);
        }

        public void Realign() {
            this.AlignFields();
        }

        private void controlRight_TextChanged(object sender, EventArgs e) {
            // The event carries the new text together with this panel's StatusType.
            string val = ((ComboBox)sender).Text;
            StatusEventArgs evArgs = new StatusEventArgs(val, _statusType);

            if (SettingsTypeChangedEvent != null) {
                SettingsTypeChangedEvent(this, evArgs);
            }
        }
        private void ControlRight_Click(object sender, EventArgs e) {
            string name;
            string typeOfClick = ((Control)sender).Text;
            // The Tag must be the int index set when the row was added. Rows whose Tag holds
            // anything else would throw here.
            int fieldIndex = (int)((Control)sender).Tag;
            StatusField stf = (StatusField)statusFields[fieldIndex];
            Label lab = stf.Label;
            name = lab.Text;
            StatusEventArgs evArgs = new StatusEventArgs(name, typeOfClick);
            if (ConfigParameterSelectEvent != null) {
                ConfigParameterSelectEvent(this, evArgs);
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.titleLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.titleLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.titleLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.titleLabel.Location = new System.Drawing.Point(0, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(316, 15);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.titleLabel);
            this.Name = "BorderedPanel";
            this.Size = new System.Drawing.Size(316, 249);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
