/*
 * Drives the live readings screens in two ways. DeviceStandIn has socat link a pty file to a
 * process that answers as the device, and RunReadings starts the program on a fresh workspace with
 * that pty as the last COM port, then opens Readings for a tree node and runs each act once the
 * screen is displaying. The later tests build a screen on a port named "none" and push frames
 * through its private message handler and response timer by reflection, so frame parsing, failure
 * flags and temperature correction are checked without a serial link. WaitFor pumps Windows
 * messages while polling, because the screens update on the test's own thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelveLio;
using BelveLio.Connections;
using BelveLio.Dialogs;
using BelveLio.Serial;
using GK_405;
using GK_405.Model;
using GK_405.View;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The device stand-in behind socat on a pty of its own, reading the given temperature and
    /// cell periods.
    /// </summary>
    public sealed class DeviceStandIn : IDisposable
    {
        private readonly Process _socat;

        public DeviceStandIn(string temperature, string periods)
        {
            // Device.exe is taken from the test's output folder and run under mono, with the
            // temperature and periods joined into one command line by spaces.
            _socat = Start("mono " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.exe") + " " + temperature + " " + periods);
        }

        /// <summary>
        /// A module of other answers: a bash script reading the commands, each ending in CR.
        /// </summary>
        public DeviceStandIn(string script)
        {
            // The script is written to a file and run by bash as socat's EXEC command, so its
            // stdin and stdout are the other end of the pty the program opens.
            string file = WorkspaceTests.NewFolder() + "device.sh";
            File.WriteAllText(file, script);
            _socat = Start("bash " + file);
        }

        private Process Start(string command)
        {
            Port = WorkspaceTests.NewFolder() + "COM5";
            // socat creates a pty, links it at Port and runs the command on it; raw with echo=0
            // stops the pty from echoing the program's commands back or changing their CR endings.
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " EXEC:\"" + command + "\"") { UseShellExecute = false });
            // Polls up to 100 times at 50 ms, about five seconds, for the link to appear; no error
            // is raised here if it never does.
            for (int i = 0; i < 100 && !File.Exists(Port); i++) Thread.Sleep(50);
            return socat;
        }

        /// <summary>
        /// Path of the pty link, which the program opens as its serial port.
        /// </summary>
        public string Port { get; private set; }

        public void Dispose()
        {
            if (!_socat.HasExited) _socat.Kill();
            _socat.WaitForExit();
        }
    }

    /// <summary>
    /// Jobs of the live readings screens, through the main window against the device stand-in,
    /// then the rules of the screens' frames.
    /// </summary>
    public class LiveReadingsTests
    {
        /// <summary>
        /// Pumps the screen's messages until the condition holds; false after ten seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Checks the condition before each pump, so a condition that already holds returns at
            // once without pumping.
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                // Runs queued messages, such as Windows Forms timer ticks, on this thread, which
                // the test otherwise keeps busy.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Checked once more after the loop, so a condition that turns true just as the ten
            // seconds run out still gives true.
            return condition();
        }

        private static string Shown(Form screen, string label)
        {
            // Reads the Text of the screen's Label field with this name through Ui.Field.
            return Ui.Field<Label>(screen, label).Text;
        }

        private static void Press(Form screen, Keys key)
        {
            // OnKeyDown is protected, so it is invoked by reflection; the screen's key handling
            // runs as for a real key, without focus or a message loop.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, new object[] { new KeyEventArgs(key) });
        }

        /// <summary>
        /// The sensor of the workspace just made, set to G(R0 - R1) with zero reading 8000 and
        /// gage factor 0.5, unsaved.
        /// </summary>
        private static SensorConfig LinearSensor(out DataLoggerConfig logger)
        {
            // Reads the logger config fresh from its folder; each Single throws unless the current
            // workspace has exactly one project, with one logger holding one sensor, as NewAppData
            // makes.
            logger = DataLoggerConfig.createFromConfiguration(WorkspaceManager.Instance.CurrentProjects.Single().getDataLoggers().Single().FullPath);
            SensorConfig sensor = logger.SensorList.Single();
            sensor.IsLinear = true;
            sensor.OutputCalcType = JallaNix.Workspace.Models.OutputCalculation.Type.R0_MINUS_R1;
            sensor.ZeroReading = 8000;
            sensor.GageFactor = 0.5;
            sensor.SensorsPerGage = 1;
            // Nothing is saved here: callers change further fields if they need to and then call
            // save themselves.
            return sensor;
        }

        /// <summary>
        /// Starts the program on the workspace of ProgramTests with the port set to the device,
        /// selects the node and opens the readings screen once for each act, and runs it there.
        /// </summary>
        private static string RunReadings<T>(DeviceStandIn device, string node, params Action<T>[] acts) where T : LiveReadingsBase
        {
            string appData = ProgramTests.NewAppData();
            DataLoggerConfig logger;
            // Saved before the program starts, so the program loads the sensor as linear.
            LinearSensor(out logger).save();
            ProgramTests.RunProgram(appData, f =>
            {
                Program.Instance.WorkspaceMgr.Preferences.LastComPort = device.Port;
                // The sensor first, so a screen for another node shows the selection moved on.
                f.ProjectExplorer.SelectedNode = ProgramTests.Node(f.ProjectExplorer, "Sensor: VW1");
                f.ProjectExplorer.SelectedNode = ProgramTests.Node(f.ProjectExplorer, node);
                // Each act gets a screen of its own: the handler is set up before the menu click
                // that opens the screen, and after the act "Sensors" leaves the screen, so the
                // next pass opens a new one.
                foreach (Action<T> act in acts)
                {
                    // Once the screen has set the remote module up, outside the wait of its Load.
                    Ui.When<T>(screen =>
                    {
                        act(screen);
                        Ui.Menu(screen, "Sensors");
                    }, screen => Ui.Field<bool>(screen, "_displayingCurrent"));
                    Ui.Menu(f, "Readings");
                }
            });
            // The logger's folder, where stored data is saved under data/ and from which the tests
            // reload the config.
            return logger.FullPath;
        }

        [Fact]
        public void SensorReadingsShowStoreSaveAndZero()
        {
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400"))
            {
                string loggerFolder = RunReadings<LiveSensorReadings>(device, "Sensor: VW1", screen =>
                {
                    // 400 µs is 6250 digits: (8000 - 6250) x 0.5.
                    Assert.True(WaitFor(() => Shown(screen, "_vwOut") == "875.00"), Shown(screen, "_vwOut"));
                    Assert.Equal("21.5", Shown(screen, "_thermOut"));
                    // Enter stores the current reading; this first store is saved on its own, then
                    // two more are stored before the second save.
                    Press(screen, Keys.Enter);
                    Ui.Answer("OK");
                    Ui.Menu(screen, "Save Stored Data");
                    Press(screen, Keys.Enter);
                    Press(screen, Keys.Enter);
                    Ui.Answer("OK");
                    Ui.Menu(screen, "Save Stored Data");
                    Ui.Answer("OK");
                    Ui.Menu(screen, "Store Zero Reading Value");
                });
                // Both saves go into the one file in data/; empty entries are dropped so CRLF
                // endings give no blank rows.
                string[] lines = File.ReadAllText(Directory.GetFiles(loggerFolder + "data/").Single()).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(3, lines.Length);
                // Fields 5 to 7 of a row are the reading, the temperature and the raw digits.
                Assert.Equal(new[] { "875.00", "21.5", "6250.0" }, lines[0].Split(',').Skip(5).Take(3));
                // The third row ends in 3, the count of the third store.
                Assert.EndsWith(",3", lines[2]);
                // Storing the zero reading writes the current digits, 6250, into the saved logger
                // config.
                Assert.Equal(6250, DataLoggerConfig.createFromConfiguration(loggerFolder).SensorList.Single().ZeroReading);
            }
        }

        /// <summary>
        /// Each store beeps. The beeps end, so the serial ticks of the first screen run in time and
        /// none runs late into the second.
        /// </summary>
        [Fact]
        public void ReadingsOpenedAgainAfterStoresShowTheReading()
        {
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400"))
            {
                RunReadings<LiveSensorReadings>(device, "Sensor: VW1", screen =>
                {
                    Assert.True(WaitFor(() => Shown(screen, "_vwOut") == "875.00"), Shown(screen, "_vwOut"));
                    // Sixty stores in a row, each one beeping.
                    for (int i = 0; i < 60; i++) Press(screen, Keys.Enter);
                    Ui.Answer("No");
                }, screen => Assert.True(WaitFor(() => Shown(screen, "_vwOut") == "875.00"), Shown(screen, "_vwOut")));
            }
        }

        [Fact]
        public void AutoStoreStoresOnItsIntervalAndAllReadsShowThem()
        {
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400"))
            {
                string loggerFolder = RunReadings<LiveSensorReadings>(device, "Sensor: VW1", screen =>
                {
                    Ui.When<AutoStoreSettingsDlg>(d =>
                    {
                        // The dialog's first check box and first number field, with the interval
                        // set to 1.
                        Ui.Find<CheckBox>(d, c => true).Checked = true;
                        Ui.Find<NumericUpDown>(d, n => true).Value = 1;
                        Ui.Menu(d, "Save");
                    });
                    Ui.Menu(screen, "Storage Configuration");
                    // At least two stores within the wait show the interval firing more than once.
                    Assert.True(WaitFor(() => int.Parse(Shown(screen, "_storedReadings")) >= 2));
                    Ui.Menu(screen, "All Reads for this Sensor ");
                    // Single throws unless the menu opened exactly one DataViewer.
                    DataViewer viewer = Application.OpenForms.OfType<DataViewer>().Single();
                    Assert.True(((System.Data.DataTable)Ui.Find<BelveLio.utils.DataGridEx>(viewer, g => true).DataSource).Rows.Count >= 2);
                    viewer.Close();
                    // A value stored while the save's message is up is kept for the next save.
                    Sensor sensor = Ui.Field<Sensor>(screen, "_currentSensor");
                    Ui.When<Form>(box =>
                    {
                        Assert.True(WaitFor(() => sensor.Arrays > 0));
                        Ui.Click(box, "OK");
                    }, box => box.GetType().Name == "MessageBoxForm" && box.Text == "Saved data");
                    Ui.Menu(screen, "Save Stored Data");
                    Assert.True(sensor.Arrays > 0);
                    Ui.Answer("No");
                });
                // Reloaded from disk: auto-store leaves the single-interval flag off and keeps the
                // interval of 1.
                DataLoggerConfig saved = DataLoggerConfig.createFromConfiguration(loggerFolder);
                Assert.False(saved.IsSingleIntervalEnabled);
                Assert.Equal(1, saved.IntervalLength);
            }
        }

        [Fact]
        public void RawReadingsShowEachModeCellAndAverage()
        {
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400 500"))
            {
                RunReadings<LiveRawReadings>(device, "Workspace: Site", screen =>
                {
                    ComboBox mode = Ui.Field<ComboBox>(screen, "_displayMode");
                    ComboBox index = Ui.Field<ComboBox>(screen, "_sensorIdx");
                    // The six modes, each with a leading space, are what the combo boxes hold.
                    Assert.Equal(new[] { " A", " B", " C", " D", " E", " F" }, mode.Items.Cast<string>());
                    mode.Text = " B";
                    // 400 and 500 µs are 6250 and 4000 digits.
                    Assert.True(WaitFor(() => Shown(screen, "_vwOut") == "5125.00"), Shown(screen, "_vwOut"));
                    mode.Text = " A";
                    // Mode A shows the mean period, (400 + 500) / 2 = 450; selecting index " 1"
                    // then shows that cell's own period, 400.
                    Assert.True(WaitFor(() => Shown(screen, "_vwOut") == "450.000"), Shown(screen, "_vwOut"));
                    index.Text = " 1";
                    Assert.True(WaitFor(() => Shown(screen, "_vwOut") == "400.000"), Shown(screen, "_vwOut"));
                    mode.Text = " C";
                    Assert.True(WaitFor(() => Shown(screen, "_vwOut") == "25387.50"), Shown(screen, "_vwOut"));
                    Assert.Equal("21.5", Shown(screen, "_thermOut"));
                });
            }
        }

        /// <summary>
        /// The port in the preferences has no device: the one named in ReConnectDialog is opened
        /// and kept. Then the device stops sending.
        /// </summary>
        [Fact]
        public void DevicePortFromReconnectThenStoppedDeviceEndsInTheNoDataMessage()
        {
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400"))
            {
                string appData = ProgramTests.NewAppData();
                bool told = false;
                ProgramTests.RunProgram(appData, f =>
                {
                    // A path with no device behind it, so opening it fails and ReConnectDialog is
                    // shown.
                    Program.Instance.WorkspaceMgr.Preferences.LastComPort = device.Port + "x";
                    Ui.When<ReConnectDialog>(d =>
                    {
                        // The trailing colon is not kept: the final check finds LastComPort equal
                        // to the bare port.
                        Ui.Find<ComboBox>(d, c => true).Text = device.Port + ":";
                        Ui.Menu(d, "Reconnect");
                    });
                    Ui.When<LiveRawReadings>(screen =>
                    {
                        Ui.Field<SerialPortConnection>(screen, "_connection").Send("VB", false);
                        // A minute of half-second ticks, all but the last few already passed.
                        typeof(LiveReadingsBase).GetField("_ticksWithoutRead", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, 114);
                        Ui.When<Form>(box => { told = true; Ui.Click(box, "OK"); }, box => box.GetType().Name == "MessageBoxForm" && box.Text == "Communication failure!");
                    }, screen => Ui.Field<bool>(screen, "_displayingCurrent"));
                    Ui.Menu(f, "Readings");
                    Assert.Equal(device.Port, Program.Instance.WorkspaceMgr.Preferences.LastComPort);
                });
                // Checked after Main returns, so a "Communication failure!" box that never showed
                // fails the test.
                Assert.True(told);
            }
        }

        /// <summary>
        /// A raw screen on a port that is not open, fed frames as the remote module sends them.
        /// </summary>
        private static void Feed(LiveReadingsBase screen, params string[] frames)
        {
            // The tick method is looked up on the screen's own type and the message handler on
            // LiveReadingsBase; both are invoked with a null sender.
            MethodInfo tick = screen.GetType().GetMethod("_responseTimer_Tick", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (string frame in frames)
            {
                typeof(LiveReadingsBase).GetMethod("_myConnect_OnMessageReceived", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(screen, new object[] { null, new TextUpdateEventArgs(frame) });
                // One tick after each frame lets the screen act on that frame before the next one
                // arrives.
                tick.Invoke(screen, new object[] { null, EventArgs.Empty });
            }
        }

        private static void StartDisplaying(LiveReadingsBase screen)
        {
            // Sets the remote module up directly, putting the screen into its displaying state
            // with no port open.
            typeof(LiveReadingsBase).GetMethod("InitializeRemoteForSensor", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, null);
        }

        [Fact]
        public void MultiCellFailureIsReportedWhenACellDrops()
        {
            ProgramTests.NewAppData();
            // The port "none" is never opened, so frames come only through Feed.
            using (LiveRawReadings screen = new LiveRawReadings(new SerialPortConnection("none", 9600), "B"))
            {
                StartDisplaying(screen);
                Feed(screen, "0400000 0500000 0000000 0000000 0000000 0000000 +21.5");
                // Two non-zero cells give the index list two entries plus Avg.
                Assert.Equal(new[] { " 1", " 2", "Avg" }, Ui.Field<ComboBox>(screen, "_sensorIdx").Items.Cast<string>());
                Assert.False(Ui.Field<Label>(screen, "errorMessage").Visible);
                // The second cell drops to zero in a multi-cell mode.
                Feed(screen, "0400000 0000000 0000000 0000000 0000000 0000000 +21.5");
                Assert.Equal("Possible gage failure in multi-cell sensor", Ui.Field<Label>(screen, "errorMessage").Text);
                // The display keeps to the remaining cell, 6250 digits.
                Assert.Equal("6250.00", Shown(screen, "_vwOut"));
                // A frame with an empty field or an eighth field is dropped.
                Feed(screen, "0400000  0500000 0000000 0000000 0000000 0000000 +21.5", "0500000 0500000 0000000 0000000 0000000 0000000 0000000 +21.5");
                Assert.Equal("6250.00", Shown(screen, "_vwOut"));
            }
        }

        [Fact]
        public void SensorReadingsFlagFailedGagesAndCorrectTemperatureInCelsius()
        {
            ProgramTests.NewAppData();
            DataLoggerConfig logger;
            SensorConfig config = LinearSensor(out logger);
            config.IsApplyTempCorrection = true;
            config.IsConvertTempToF = true;
            // 68 is in °F, being converted to Celsius: 20 °C, which gives the 21.5 - 20 of the
            // correction.
            config.InitialTemp = 68;
            config.TempFactor = 1;
            config.ConversionFactor = 1;
            // Named otherwise than its logger, which the screen still finds.
            config.Name = "Gage 1";
            config.save();
            using (LiveSensorReadings screen = new LiveSensorReadings(new Sensor(logger, config), new SerialPortConnection("none", 9600), "G"))
            {
                // The combo holds loggers, and the selected one is found by Id despite the
                // sensor's other name.
                Assert.Equal(logger.Id, ((DataLoggerConfig)Ui.Field<ComboBox>(screen, "_sensorNames").SelectedItem).Id);
                StartDisplaying(screen);
                // 21.5 °C is 70.7 °F; the correction is 1 x (21.5 - 20) on 875.
                Feed(screen, "0400000 0000000 0000000 0000000 0000000 0000000 +21.5");
                // 875 + 1 x 1.5 = 876.50.
                Assert.Equal("876.50", Shown(screen, "_vwOut"));
                Assert.Equal("70.7", Shown(screen, "_thermOut"));
                Assert.False(Ui.Field<Label>(screen, "errorMessage").Visible);
                // A second non-zero cell on this single-gage sensor is flagged as a gage failure.
                Feed(screen, "0400000 0500000 0000000 0000000 0000000 0000000 +21.5");
                Assert.Equal("Gage failure detected!", Ui.Field<Label>(screen, "errorMessage").Text);
                string shown = Shown(screen, "_vwOut");
                Feed(screen, "0500000  0000000 0000000 0000000 0000000 0000000 +21.5", "0500000 0000000 0000000 0000000 0000000 0000000 0000000 +21.5");
                // Neither malformed frame changes the display.
                Assert.Equal(shown, Shown(screen, "_vwOut"));
            }
        }
    }
}
