/*
 * Edits one probe configuration in a dialog that swaps between a general pane and a conversion
 * pane through Next and Previous. Every constructor funnels into the (parent, probe) constructor,
 * which works on a clone of the given probe or on a freshly initialized probe. Save and "Save and
 * Upload" both run SaveSensor. SaveSensor validates the name and type and stamps the dates. It
 * adds a new probe to a probe-library parent, or copies the edited fields onto the library's
 * stored probe, may ask for units, and saves. Focus changes in the pane toggle the on-screen
 * Keyboard and shift the pane, and the Closing handler undoes all event wiring.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using BelveLio.Dialogs;
using NLog;

namespace BelveLio.Settings.Probe
{
    public class ProbePropertiesDialog : PropertiesDialog
    {
        #region Properties
        private static Logger _logger = LogManager.GetLogger("*");
        /// <summary>
        /// True only when the dialog was built without a probe, so it also keeps the type combo
        /// editable after going back from the conversion pane.
        /// </summary>
        private bool _newProbe;
        /// <summary>
        /// Set by the constructors that take a bool; when true, SaveSensor takes the add-to-library
        /// path even for an existing probe.
        /// </summary>
        private bool _newToLib;
        private bool _digitalProbe;
        /// <summary>
        /// Set only after "Save and Upload" saves successfully; callers read it through
        /// UploadPending.
        /// </summary>
        private bool _uploadPending;
        /// <summary>
        /// Selects the tab page that UpdateAndRemovePage detaches the pane from.
        /// </summary>
        private int _currentSensorIndex;
        /// <summary>
        /// Saves go through the library only when this object's runtime type is exactly
        /// ProbeLibConfig, because the checks compare types rather than using "is".
        /// </summary>
        private BaseConfigObject _parent;
        /// <summary>
        /// Working copy that the panes edit; SaveSensor may replace it with the library's stored
        /// probe.
        /// </summary>
        private ProbeConfig _probe;
        /// <summary>
        /// The probe that was passed in, or null when creating a new one.
        /// </summary>
        private ProbeConfig _currentProbe;
        private DialogPane _sensorPane;

        private MenuItem menuUploadSettings;

        private IContainer components = null;
        #endregion

        /// <summary>
        /// The chained constructor sets "Edit Probe" first; this body runs last, so "Add Probe" is
        /// the title that remains.
        /// </summary>
        public ProbePropertiesDialog(TreeNode parentNode)
            : this(parentNode, null)
        {
            //creating new probe
            Text = "Add Probe";
        }

        /// <summary>
        /// Adding from lib to configuration
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="probe"></param>
        public ProbePropertiesDialog(TreeNode parentNode, ProbeConfig probe, bool newProbe)
            : this(parentNode, probe)
        {
            // Runs after the chained constructors, so it overrides their "Edit Probe" title.
            Text = "Add Probe";
            _newToLib = newProbe;
        }

        /// <summary>
        /// parentNode.Tag must hold a BaseConfigObject, or the cast in the chained call throws
        /// before any field is set.
        /// </summary>
        public ProbePropertiesDialog(TreeNode parentNode, ProbeConfig probe)
            : this((BaseConfigObject)parentNode.Tag, probe)
        {
            // Assigned after the chained constructor has already built the panes, so those panes
            // see the base field unset during construction.
            _parentNode = parentNode;
        }

        /// <summary>
        /// Same as the TreeNode overload, for callers that already hold the parent object.
        /// </summary>
        public ProbePropertiesDialog(BaseConfigObject parent, ProbeConfig probe, bool newProbe)
            : this(parent, probe)
        {
            Text = "Add Probe";
            _newToLib = newProbe;
        }

        /// <summary>
        /// Every other constructor ends up here, so this is where the working probe and the
        /// controls are built.
        /// </summary>
        public ProbePropertiesDialog(BaseConfigObject parent, ProbeConfig probe)
        {
            _parent = parent;

            // A null probe means "create": the probe gets a generated Id and is initialized before
            // any pane reads it.
            if (probe == null)
            {
                _probe = new ProbeConfig(ProbeConfig.GenerateNewId());
                
                _newProbe = true;
                _probe.InitializeProbe();
            }
            else
            {
                // Cloning with the same Id keeps edits off the caller's object until SaveSensor
                // copies fields back by Id.
                _probe = probe.Clone(probe.Id);
            }
            _currentProbe = probe;

            Text = "Edit Probe";

            // InitializeComponent must run before InitControls, because InitControls adds controls
            // and menu items to the form.
            InitializeComponent();

            // With ControlBox off, the window can only be left through the Cancel, Save and Upload
            // menu items.
            ControlBox = false;

            InitControls();
        }

        public ProbeConfig Probe
        {
            get { return _probe; }
        }

        public bool UploadPending
        {
            get { return _uploadPending; }
        }

        #region InitControls

        /// <summary>
        /// Starts on the general pane, wires focus, navigation and keyboard events, and adds the
        /// upload menu item. The Closing handler removes each of these hooks again.
        /// </summary>
        private void InitControls()
        {
            //initialize with general sensorPane
            _sensorPane = new GeneralProbePane(this, _probe);
            Controls.Add(_sensorPane);
            _sensorPane.GotFocusEvent +=
                new FocusChangedEvent(_sensorPane_GotFocusEvent);
            _sensorPane.LostFocusEvent +=
                new FocusChangedEvent(_sensorPane_LostFocusEvent);
            _sensorPane.PreviousButtonClick +=
                new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick +=
                new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
            Keyboard.EnabledChanged +=
                new EventHandler(Keyboard_EnabledChanged);

            menuUploadSettings = new MenuItem();
            menu.MenuItems.Add(menuUploadSettings);

            //register the menu clicks
            menuCancel.Click +=
                new EventHandler(menuCancel_Click);
            menuSaveSettings.Click +=
                new EventHandler(menuSaveSettings_Click);
            menuUploadSettings.Text = "Save and Upload Settings";
            menuUploadSettings.Click +=
                new EventHandler(menuUploadSettings_Click);

            // The cast is valid here because the pane created above is always a GeneralProbePane.
            Cursor.Current = Cursors.Default;
            //if dig probe, make sure the upload button appears
            _digitalProbe = ((GeneralProbePane)_sensorPane).IsDigital;
            ((GeneralProbePane)_sensorPane).TypeChanged +=
                new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);
            // Upload is offered only for digital probes; TypeChanged keeps this flag current as
            // the user changes the type.
            menuUploadSettings.Enabled = _digitalProbe;

            //if we are making a new probe, let the user choose the type 
            //(so we know which menus to load)
            ((GeneralProbePane)_sensorPane).TypeComboEnabled =
                _newProbe || (_probe != null && _probe.Type == ProbeType.INVALID);

            // Subscribed last, so the unhooking in the Closing handler covers every event wired
            // above.
            Closing +=
                new CancelEventHandler(ProbePropertiesDialog_Closing);
        }
        #endregion

        /// <summary>
        /// Calls UpdateSettings on the outgoing pane before disposing it, so its edits reach _probe
        /// first. The replacement comes from reflection: each public constructor with exactly two
        /// parameters is called with this dialog and the working probe. The result becomes the
        /// current pane with the same four event hooks.
        /// </summary>
        private void MakeNewSensorPane(Type sensorPaneType)
        {
            _sensorPane.UpdateSettings();
            Controls.Remove(_sensorPane);
            _sensorPane.Dispose();

            ConstructorInfo[] info = sensorPaneType.GetConstructors();
            // Both panes share _probe, so edits carry over between the general and conversion
            // steps.
            if (info != null)
            {
                Object obj;
                foreach (ConstructorInfo ci in info)
                {
                    if (ci.GetParameters().Length == 2)
                    {
                        obj = ci.Invoke(new object[] { this, _probe });
                        _sensorPane = (DialogPane)obj;

                        _sensorPane.PreviousButtonClick +=
                            new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
                        _sensorPane.NextButtonClick +=
                            new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
                        _sensorPane.GotFocusEvent +=
                            new FocusChangedEvent(_sensorPane_GotFocusEvent);
                        _sensorPane.LostFocusEvent +=
                            new FocusChangedEvent(_sensorPane_LostFocusEvent);

                        Controls.Add(_sensorPane);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the pane's edits into the probe and returns null when there are no tab pages.
        /// Otherwise it detaches the pane from the page at _currentSensorIndex and returns that
        /// page.
        /// </summary>
        private TabPage UpdateAndRemovePage()
        {
            _sensorPane.UpdateSettings();
            if (tabControl1.TabPages.Count == 0)
            {
                //no sensor page to remove from
                return null;
            }
            TabPage page = tabControl1.TabPages[_currentSensorIndex];
            page.Controls.Remove(_sensorPane);

            return page;
        }

        #region Event handlers
        /// <summary>
        /// When the keyboard appears, the pane moves by _paneShift, where -1 means the shift is not
        /// yet known. In that case it is calculated from the focused control. When the keyboard
        /// hides, the same amount is applied in reverse and reset to -1, so the pane returns to
        /// where it started.
        /// </summary>
        private void Keyboard_EnabledChanged(object sender, EventArgs e)
        {
            if (Keyboard.Enabled)
            {
                if (_paneShift > -1)
                {
                    _sensorPane.ShiftPane(_paneShift);
                }
                else
                {
                    Control cntrl = _sensorPane.ControlWithFocus();
                    if (cntrl != null)
                    {
                        CalculatePaneShift(cntrl, _sensorPane);
                        if (_paneShift > -1)
                        {
                            _sensorPane.ShiftPane(_paneShift);
                        }
                    }
                }
            }
            else
            {
                if (_paneShift > -1)
                {
                    _sensorPane.ShiftPane(-_paneShift);
                    _paneShift = -1;
                }
            }
        }

        /// <summary>
        /// Each removal uses a new delegate, which still matches because delegates compare equal
        /// when their target and method match.
        /// </summary>
        private void ProbePropertiesDialog_Closing(object sender, CancelEventArgs e)
        {
            _sensorPane.GotFocusEvent -=
                new FocusChangedEvent(_sensorPane_GotFocusEvent);
            _sensorPane.LostFocusEvent -=
                new FocusChangedEvent(_sensorPane_LostFocusEvent);
            _sensorPane.PreviousButtonClick -=
                new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick -=
                new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);
            Keyboard.EnabledChanged -=
                new EventHandler(Keyboard_EnabledChanged);

            //unregister the menu clicks
            menuCancel.Click -=
                new EventHandler(menuCancel_Click);
            menuSaveSettings.Click -=
                new EventHandler(menuSaveSettings_Click);
            menuUploadSettings.Click -=
                new EventHandler(menuUploadSettings_Click);
            //release resources
            menuUploadSettings.Dispose();
            // An exact type check, because only the general pane carries the TypeChanged
            // subscription.
            if (_sensorPane.GetType() == typeof(GeneralProbePane))
            {
                ((GeneralProbePane)_sensorPane).TypeChanged -=
                    new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);
            }
            _sensorPane.Dispose();
        }

        /// <summary>
        /// Re-reads the digital flag whenever the user picks another type, so the upload item
        /// follows the current choice.
        /// </summary>
        private void ProbePropertiesDialog_TypeChanged(object o, EventArgs ea)
        {
            GeneralProbePane pane = (GeneralProbePane)_sensorPane;
            _digitalProbe = pane.IsDigital;
            menuUploadSettings.Enabled =
                    _digitalProbe;

            bool ipi = pane.IsIPI;
        }

        void _sensorPane_LostFocusEvent(object sender, EventArgs e)
        {
            Keyboard.Enabled = false;
        }

        /// <summary>
        /// Computes the shift before enabling the keyboard, so Keyboard_EnabledChanged already has
        /// a _paneShift to apply.
        /// </summary>
        void _sensorPane_GotFocusEvent(object sender, EventArgs e)
        {
            CalculatePaneShift((Control)sender, _sensorPane);
            Keyboard.Enabled = true;
        }

        /// <summary>
        /// The cast assumes the general pane is current, which holds because Next is the general
        /// pane's step forward.
        /// </summary>
        private void _sensorPane_NextButtonClick(object sender, EventArgs e)
        {
            //remove the event wireup from the GeneralProbePane to avoid
            //leaving the GeneralProbePane off the tree
            ((GeneralProbePane)_sensorPane).TypeChanged -=
                new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);

            //next, create the appropriate conversion settings for this probe type
            MakeNewSensorPane(typeof(ProbeConversionPane));
            // Invalidate repaints the form after the pane swap.
            Invalidate();
        }

        /// <summary>
        /// A new general pane is built on the same _probe, so the values entered earlier reappear.
        /// </summary>
        private void _sensorPane_PreviousButtonClick(object sender, EventArgs e)
        {
            //go back to the general sensor settings
            MakeNewSensorPane(typeof(GeneralProbePane));
            ((GeneralProbePane)_sensorPane).TypeChanged +=
                new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);
            //we don't let users change the type anymore...
            ((GeneralProbePane)_sensorPane).TypeComboEnabled = _newProbe;

            // Invalidate repaints the form after the pane swap.
            Invalidate();
        }

        /// <summary>
        /// On a modal form, setting DialogResult closes it; a failed save leaves the dialog open
        /// for correction.
        /// </summary>
        private void menuSaveSettings_Click(object sender, EventArgs e)
        {
            if (SaveSensor())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Yes rather than OK tells the caller to upload after saving.
        /// </summary>
        private void menuUploadSettings_Click(object sender, EventArgs e)
        {
            if (SaveSensor())
            {
                _uploadPending = true;
                DialogResult = DialogResult.Yes;
            }
        }
        #endregion

        #region Utility functions

        /// <summary>
        /// Pulls the pane's edits, rejects a missing name or INVALID type, and stamps the creation
        /// and edit dates. It then either adds a new probe to the library or copies the edited
        /// fields onto the stored probe, fills in units for DataLogger probes, and saves. It
        /// returns false, with the cursor restored, on each early exit.
        /// </summary>
        protected bool SaveSensor()
        {
            
            int indexUnits = -1;
            string currentUnits, modelNum;
            currentUnits = modelNum = "";

            Cursor.Current = Cursors.WaitCursor; ;
            // Must run first so the validation below sees what the user typed in the current pane.
            _sensorPane.UpdateSettings();
            // Under a parent that is no probe library, the probe itself is saved.
            ProbeConfig newProbe = _probe;

            // The name check comes before the type check, so a probe missing both reports only the
            // name.
            if (string.IsNullOrEmpty(_probe.Name))
            {
                //name is required
                MessageBox.Show("Please select a valid name for the probe.", "Missing parameter", MessageBoxButtons.OK,
                                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Cursor.Current = Cursors.Default;
                return false;
            }
            else if (_probe.Type == ProbeType.INVALID)
            {
                //probe type is required
                MessageBox.Show("Please select a probe type.", "Missing parameter", MessageBoxButtons.OK,
                                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Cursor.Current = Cursors.Default;
                return false;
            }

            //save off the creation date since it's going to get clobbered when 
            //we read the properties
            string smartCreationDate = _probe.DateCreated;
            // The stored creation date is written back only when it is non-empty, so a new probe
            // keeps whatever InitializeProbe set.
            if (smartCreationDate.Length > 0)
            {
                _probe.UpdateCreationDate(smartCreationDate);
            }
            /*Setting last update date to right now*/
            _probe.LastEdited = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss",
                                                             CultureInfo.InvariantCulture);
            try
            {
                // A new probe is added and saved only when the parent is exactly a ProbeLibConfig;
                // otherwise newProbe stays the working copy.
                if (_newProbe || _newToLib)
                {
                    //only add to the lib
                    if (_parent.GetType() == typeof(ProbeLibConfig))
                    {
                        ((ProbeLibConfig)_parent).AddProbe(_probe);
                        _probe.save();

                        newProbe = _probe;
                    }
                }
                else //editing
                {
                    // The library's stored probe is looked up by the clone's Id, and only the ten
                    // fields below are copied onto it. Under any other parent, newProbe is the
                    // clone itself, so these assignments change nothing.
                    if (_parent.GetType() == typeof(ProbeLibConfig))
                    {
                        newProbe = ((ProbeLibConfig)_parent).GetProbe(_probe.Id);
                    }
                    newProbe.Name = _probe.Name;
                    newProbe.Description = _probe.Description;
                    newProbe.LastEdited = _probe.LastEdited;
                    newProbe.Type = _probe.Type;
                    newProbe.ZeroReadingA = _probe.ZeroReadingA;
                    newProbe.ZeroReadingB = _probe.ZeroReadingB;
                    newProbe.GageFactorA = _probe.GageFactorA;
                    newProbe.GageFactorB = _probe.GageFactorB;
                    newProbe.GageOffsetA = _probe.GageOffsetA;
                    newProbe.GageOffsetB = _probe.GageOffsetB;
                }
            }
            catch (CaltetixConfigurationException gex)
            {
                // A configuration error is shown as a warning and keeps the dialog open.
                MessageBox.Show(gex.Message, "Probe settings problem", MessageBoxButtons.OK,
                               MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                Cursor.Current = Cursors.Default;
                return false;
            }

            // Treats a missing model number as empty, so IndexOf and the append below can run.
            if (newProbe.ModelNum == null) newProbe.ModelNum = "";
            // Units are read from the suffix starting at the first '-', upper-cased. For example,
            // "ab-12m" gives "-12M", which contains M, so no prompt appears. "1234" has no dash,
            // leaves modelNum empty and triggers the prompt.
            indexUnits = newProbe.ModelNum.IndexOf('-');
            if (indexUnits >= 0)
            {
                modelNum = newProbe.ModelNum.Substring(indexUnits).ToUpper();
            }

            // check for missing units when model number is missing or doesn't contain units info
            if (newProbe.Type == ProbeType.DataLogger &&
                !modelNum.Contains("M") && !modelNum.Contains("E"))
            {
                // Only DataLogger probes whose suffix has neither M nor E reach this prompt.
                string[] items = new string[] { "English", "Metric" };
                string prompt = "Probe's units cannot be determined from the the model number. Please select units below:";
                ShowOptionsDialog dlg = new ShowOptionsDialog(prompt, "Probe units unknown",  items, 0, 0);
                DialogResult result = dlg.ShowDialog();
                dlg.Dispose();
                modelNum = "";
                // A dash is added only when the model number has none. So "1234" becomes "1234-E"
                // on OK, and "ab-12" becomes "ab-12M" on Yes.
                if (indexUnits < 0)
                {
                    modelNum = "-";
                }

                switch (result)
                {
                    case DialogResult.OK:
                        modelNum = modelNum + "E";
                        newProbe.ModelNum = newProbe.ModelNum + modelNum;
                        break;
                    case DialogResult.Yes:
                        modelNum = modelNum + "M";
                        newProbe.ModelNum = newProbe.ModelNum + modelNum;
                        break;
                    // Any other result leaves the model number as it was, and the probe is still
                    // saved.
                    default:
                        //only getting here if the user dismissed the window
                        //without selecting a units type
                        break;
                }
            }

            
            // The probe is saved before its library, and _probe then points at the saved object,
            // which Probe returns to the caller.
            newProbe.save();
            _probe = newProbe;

            if (_parent.GetType() == typeof(ProbeLibConfig))
            {
                ((ProbeLibConfig)_parent).save();
            }
            Cursor.Current = Cursors.Default;
            return true;
        }
        #endregion

        #region dispose
        /// <summary>
        /// Disposes the designer container, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Dpi;
        }

        #endregion
    }
}
