/*
 * Builds a settings pane that shows and edits the general fields of one sensor configuration. The
 * three-argument constructor stores the sensor and calls InitControls, which fills the combo boxes
 * according to the data logger model, lays the fields out as rows of a grouping panel, and wires
 * the event handlers. Picking a sensor type refills the model list through PopulateSensors. On
 * GK405, picking a model shows or hides the sensors-per-gage row. UpdateSettings writes the edited
 * values back into the same sensor object, and Dispose unhooks the focus, text and type handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using ResourceReader = BelveLio.Resources.MyResources;

namespace BelveLio.Settings.Sensor
{
    /// <summary>
    /// UI for configuring a general sensor information common between <see cref="SensorModel"/>
    /// </summary>
    public class GenericSensorPane : DialogPane
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The sensor being edited, changed in place by InitControls and UpdateSettings. Only the
        /// three-argument constructor sets it; the other constructors leave it null and build no
        /// controls.
        /// </summary>
        private SensorConfig _sensor;

        private TextBox _idField = new TextBox();
        private TextBox _nameField = new TextBox();
        private TextBox _descriptionField = new TextBox();
        private TextBox _dateCreatedField = new TextBox();
        private ComboBox _typeCB = new ComboBox();
        private ComboBox _modelCB = new ComboBox();
        private ComboBox _sensorEnabled = new ComboBox();
        private TextBox _sensorsPerGage = new TextBox();

        /// <summary>
        /// Designer-only constructors: they create the component container and nothing else, so the
        /// pane stays empty.
        /// </summary>
        public GenericSensorPane()
        {
            InitializeComponent();
        }

        public GenericSensorPane(IContainer container)
        {
            //Required for Windows.Forms Class Composition Designer support
            container.Add(this);

            InitializeComponent();
        }

        public GenericSensorPane(Control myParent, DataLoggerConfig logger, SensorConfig mySensor)
            : base(myParent, logger)
        {
            // Must be stored before InitControls, which reads the sensor throughout.
            this._sensor = mySensor;

            InitControls();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            // An ObjectDisposedException raised while unhooking or during base disposal is
            // swallowed.
            try
            {
                _nameField.GotFocus -= ControlGotFocus;
                _nameField.LostFocus -= ControlLostFocus;
                _nameField.TextChanged -= NameField_TextChanged;

                _descriptionField.GotFocus -= ControlGotFocus;
                _descriptionField.LostFocus -= ControlLostFocus;

                _sensorsPerGage.GotFocus -= ControlGotFocus;
                _sensorsPerGage.LostFocus -= ControlLostFocus;
                _sensorsPerGage.TextChanged -= NumberField_TextChanged;

                _typeCB.SelectedValueChanged -= _typeCB_SelectedValueChanged;

                base.Dispose(disposing);
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
        }

        #region  Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("ReSharper", "LocalizableElement")]
        private void InitializeComponent()
        {
            components = new Container();
        }
        #endregion

        private void InitControls()
        {
            // Both the Enable/Disable box and the type box stay locked unless a logger-model case
            // below sets this to true.
            var isEnabled = false;
            // Serves as the first list item and as the default shown value. Only GK405, GK402 and
            // GK410 replace it with the sensor's own state.
            var selectedEnableItem = "Enabled";

            // Add evaluate the sensor enabled UI, depending on the logger model type
            // These are for the sensor Enable/Disable box
            _sensorEnabled.Items.Add(selectedEnableItem);
            _sensorEnabled.Items.Add("Disabled");

            // Add the sensor id, name, description to UI
            _idField.Text = _sensor.Id;
            _nameField.Text = _sensor.Name;
            _descriptionField.Text = _sensor.Description;

            // Without a logger config, the else branch shows a fixed, locked "Enabled" and the
            // first type name.
            if (_dataLoggerCfg != null)
            {
                switch (_dataLoggerCfg.Model)
                {
                    case DataLoggerModel.DataLoggerModels.GK405:
                        _typeCB.Items.Add(SensorModel._typeNames[3]);   // Channel number
                        _typeCB.Items.Add(SensorModel._typeNames[4]);   // System
                        _typeCB.Items.Add(SensorModel._typeNames[5]);   // Equation

                        isEnabled = true;
                        selectedEnableItem = _sensor.IsSensorEnabled ? "Enabled" : "Disabled";
                        break;
                    case DataLoggerModel.DataLoggerModels.GK404:
                    case DataLoggerModel.DataLoggerModels.GK403:
                    case DataLoggerModel.DataLoggerModels.GK401:
                        _typeCB.Items.Add(SensorModel._typeNames[0]);   // Channel number
                        // For these models the sensor is forced to enabled while the pane is being
                        // built. The Enable/Disable box then shows "Enabled" and stays locked.
                        _sensor.IsSensorEnabled = true;
                        break;
                    case DataLoggerModel.DataLoggerModels.GK402:
                    case DataLoggerModel.DataLoggerModels.GK410:
                        isEnabled = true;
                        _typeCB.Items.Add(SensorModel._typeNames[0]);
                        selectedEnableItem = _sensor.IsSensorEnabled ? "Enabled" : "Disabled";
                        break;
                }

                _sensorEnabled.Text = selectedEnableItem;
                _sensorEnabled.Enabled = isEnabled;

                // For GK405, select the type 
                // The combobox is only disabled when there's only one item
                _typeCB.Text = SensorModel._typeNames[(int)_sensor.Type];
                // GK405 adds three type items and so leaves the box editable. Every other model
                // adds one item, which disables the box.
                _typeCB.Enabled = _typeCB.Items.Count > 1;
            }
            else // All other sensor types
            {
                _sensorEnabled.Text = "Enabled";
                _sensorEnabled.Enabled = isEnabled;
                _typeCB.Items.Add(SensorModel._typeNames[0]);
                _typeCB.Text = SensorModel._typeNames[0];
                _typeCB.Enabled = isEnabled;
            }

            // The model list is filtered by the stored sensor type, not by the type box's text.
            PopulateSensors(_sensor.Type);

            _dateCreatedField.Text = _sensor.DateCreated;
            _sensorsPerGage.Text = _sensor.SensorsPerGage.ToString();

            _myPane = new GroupingPanel("General Sensor Information", true);
            _myPane.Location = new Point(0, 0);
            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;
            _myPane.Width = Width;
            _myPane.Margin = new[] { ScaleY(5), 0, ScaleX(5), ScaleX(5) };
            _myPane.Xpad = ScaleX(10);
            _myPane.Ypad = ScaleY(8);
            _myPane.InterPad = ScaleY(3);
            _myPane.CtrlHite = ScaleY(14);
            _myPane.ValueWidth = ScaleX(115);
            _myPane.InitialPad = ScaleY(25);
            _myPane.CtrlFont = new Font("Tahoma", 8.5F, FontStyle.Regular);
            // GK405, or a missing logger config, gives "Sensor: ". Otherwise the channel is shown,
            // e.g. channel 3 gives "Sensor 3:".
            var label = IsGK405 || _dataLoggerCfg == null ? "Sensor: " : string.Format("Sensor {0}:", _sensor.ChannelNumber);
            _myPane.AddPropertyDisplayRow(label, _sensorEnabled);
            _myPane.AddPropertyDisplayRow("Sensor name:", _nameField);
            _myPane.AddPropertyDisplayRow("Description: ", _descriptionField);
            // Takes the description row's original height out of the running height, doubles the
            // box, then adds the new height back. Rows added later therefore sit below the taller
            // box, e.g. a 20 px name field makes the description 40 px.
            _myPane.AccumulatedHite -= _descriptionField.Height;

            // Doubling the textboxes size makes it easier to edit (instead of the scrollbar 9
            _descriptionField.Height = (int)(_nameField.Height * 2.0);
            _myPane.AccumulatedHite += _descriptionField.Height;

            // Read only ID
            _myPane.AddPropertyDisplayRow("Sensor ID:", _idField);

            // Read only creation date:
            _myPane.AddPropertyDisplayRow("Date created: ", _dateCreatedField);
            _myPane.AddPropertyDisplayRow("Sensor type: ", _typeCB);

            _myPane.AddPropertyDisplayRow("Sensor model:", _modelCB);

            // Only GK405 gets the sensors/gage row and the model-change handler. Other models end
            // the panel just below the model box plus Ypad.
            if (IsGK405)
            {
                _myPane.AddPropertyDisplayRow("Sensors/Gage:", _sensorsPerGage);
                _modelCB.TextChanged += _modelCB_TextChanged;
            }
            else
                _myPane.Height = _modelCB.Bottom + _myPane.Ypad;

            Controls.Add(errorMessageLabel);
            _idField.ReadOnly = true;
            _dateCreatedField.ReadOnly = true;
            _modelCB.Enabled = true;
            _myPane.Visible = true;
            Controls.Add(_myPane);

            _nameField.GotFocus += ControlGotFocus;
            _nameField.LostFocus += ControlLostFocus;

            _descriptionField.GotFocus += ControlGotFocus;
            _descriptionField.LostFocus += ControlLostFocus;


            // On GK405 the model handler is already attached by this point. Setting this text
            // therefore runs _modelCB_TextChanged once, which sizes the panel for the starting
            // model.
            _modelCB.Text = SensorModel.Models[(int)_sensor.Model];


            _nextBtn.Size = new Size(ScaleX(24), ScaleY(24));
            // The next button sits 29 scaled pixels from the right edge and 47 from the bottom.
            // The previous button shares its top edge.
            _nextBtn.Location = new Point(Right - ScaleX(29), Bottom - ScaleY(47));
            _prevBtn.Size = new Size(ScaleX(24), ScaleY(24));
            // they both alway show up on this page here's 
            _prevBtn.Location = new Point(ScaleX(5), _nextBtn.Top);

            // The error label fills the gap between the two buttons: the pane width less both
            // button widths and a 3 px gap on each side.
            errorMessageLabel.Size = new Size(_myPane.Width - (2 * (_prevBtn.Width + 3)), _prevBtn.Height);
            errorMessageLabel.Location = new Point(_prevBtn.Right + 3, _prevBtn.Top);
            errorMessageLabel.Visible = false;


            _nextBtn.Image = ResourceReader.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
            // The previous button gets the disabled image and is disabled below, while next stays
            // usable.
            _prevBtn.Image = ResourceReader.GetImage(_hiRes ? "IMG_Prev_48x48_Disab" : "IMG_Prev_24x24_Disab");


            _prevBtn.Visible = true;
            _prevBtn.Enabled = false;
            _nextBtn.Visible = true;
            _nextBtn.Enabled = true;

            // let us know if user enters new name so we could change the tabs name
            _nameField.TextChanged += NameField_TextChanged;

            _sensorsPerGage.GotFocus += ControlGotFocus;
            _sensorsPerGage.LostFocus += ControlLostFocus;
            _sensorsPerGage.TextChanged += NumberField_TextChanged;

            // Hooked after the type text was set, so building the pane does not refill the model
            // list a second time.
            _typeCB.SelectedValueChanged += _typeCB_SelectedValueChanged;

            Visible = true;
        }

        /// <summary>
        /// Displays the specific sensors per sensor type
        /// </summary>
        /// <param name="type"></param>
        private void PopulateSensors(SensorType type)
        {
            // Clearing first keeps repeated calls from piling up duplicate entries.
            _modelCB.Items.Clear();

            // look for this sensor's type
            for (var i = 0; i < SensorModel.Models.Length; i++)
            {
                // Models and Types are read as parallel arrays: entry i of Types is the type of
                // model i.
                if (SensorModel.Types[i] == type)
                {
                    _modelCB.Items.Add(SensorModel.Models[i]);
                }
            }
        }

        void _modelCB_TextChanged(object sender, EventArgs e)
        {
            // The sensors/gage row is shown only while the model text equals the USER_DEFINED
            // model name.
            var showSensorsPerGage = _modelCB.Text == SensorModel.Models[(int)SensorModel.SensorModels.USER_DEFINED];

            // The panel ends below the sensors/gage field when it is shown, otherwise below the
            // model box, plus Ypad in both cases. The field's Tag is cast to a Label and hidden
            // along with it.
            var baseline = showSensorsPerGage ? _sensorsPerGage.Bottom : _modelCB.Bottom;
            baseline += _myPane.Ypad;
            _sensorsPerGage.Visible = showSensorsPerGage;
            ((Label)_sensorsPerGage.Tag).Visible = showSensorsPerGage;

            _myPane.Height = baseline;

            _myPane.Invalidate();
        }

        void _typeCB_SelectedValueChanged(object sender, EventArgs e)
        {
            // The model list is rebuilt from the type box's text. The model box's current text is
            // not reset here.
            PopulateSensors(SensorModel.GetType(_typeCB.Text));
        }


        #region Properties/Methods for DialogPane implementation

        /// <summary>
        /// Makes the label between the navigation buttons visible with the given text.
        /// </summary>
        public override void setErrorMessage(string blah)
        {
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = blah;
        }

        public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
        {

        }

        /// <summary>
        /// These overrides are left empty, so the pane itself does nothing on model change or
        /// button clicks.
        /// </summary>
        public override void NextButtonClickAction()
        {
        }

        public override void PreviousButtonClickAction()
        {
        }
        #endregion

        /// <summary>
        /// Update whatever values the user entered so far
        /// </summary>
        public override void UpdateSettings()
        {
            // Any text other than exactly "Enabled" stores the sensor as disabled.
            _sensor.IsSensorEnabled = _sensorEnabled.Text == "Enabled";
            _sensor.Name = _nameField.Text;
            _sensor.Description = _descriptionField.Text;
            // Type and model are converted back from the combo texts through SensorModel lookups.
            _sensor.Type = SensorModel.GetType(_typeCB.Text);
            _sensor.Model = SensorModel.GetEnum(_modelCB.Text);
            // SensorsPerGage is read back only for user-defined models. Empty or non-numeric text
            // keeps the count it had.
            int sensorsPerGage;
            if (_sensor.Model == SensorModel.SensorModels.USER_DEFINED && int.TryParse(_sensorsPerGage.Text, out sensorsPerGage))
            {
                _sensor.SensorsPerGage = sensorsPerGage;
            }
        }

    }
}
