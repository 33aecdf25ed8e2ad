/*
 * Exercises BelveLio dialogs and controls on their own, outside the running program. Each test
 * builds its form or control, scripts the input, runs it, then checks fields, configuration read
 * back from disk, written files or painted pixels. Several tests build a throwaway workspace with
 * WorkspaceTests.NewWorkspace and reload it through createFromConfiguration, so the assertions see
 * what was saved rather than what stayed in memory. Protected handlers such as OnMouseUp and
 * OnPaint are invoked through reflection, and some fields are named by strings such as
 * "_nameField", so renaming them breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelveLio;
using BelveLio.CustomControls;
using BelveLio.Dialogs;
using BelveLio.utils;
using BelveLio.Settings.AddressableString;
using BelveLio.Settings.Sensor;
using JallaNix.Workspace.Configuration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs of the dialog library (002) that the program does not reach on its own.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void ShowOptionsDialogAnswersThePressedButton()
        {
            ShowOptionsDialog dlg = new ShowOptionsDialog("Workspace exists", "Title", new[] { "Import", "Rename", "Try Again", "Cancel" }, 0, ShowOptionsDialog.MB_QUESTION);
            Ui.When<ShowOptionsDialog>(f => Ui.Click(f, "Rename"));
            // Pressing the second of the four buttons, Rename, must come back as DialogResult.Yes.
            Assert.Equal(DialogResult.Yes, Ui.Run(dlg));
        }

        [Fact]
        public void DataViewerLoadsADelimitedFileIntoItsGrid()
        {
            string file = WorkspaceTests.NewFolder() + "reads.csv";
            File.WriteAllText(file, "2026;348;12;30;01;6250.0;21.5\n2026;348;12;31;01;6251.5;21.6\n");
            // Seven headers and seven widths match the seven ';'-separated fields of each row.
            DataViewer viewer = new DataViewer(file, "VW1", new[] { "Year", "Day", "h", "m", "s", "Digits", "Temp" }, new[] { 30, 30, 20, 20, 20, 50, 40 }, ';');
            DataGridEx grid = Ui.Find<DataGridEx>(viewer, g => true);
            DataTable table = (DataTable)grid.DataSource;
            Assert.Equal(2, table.Rows.Count);
            // Cells keep the file's text: row 1, column 5 is the string "6251.5", not a number.
            Assert.Equal("6251.5", table.Rows[1][5]);
            // The grid gets one column style per header.
            Assert.Equal(7, grid.TableStyles[0].GridColumnStyles.Count);
        }

        [Fact]
        public void DataGridExReportsTheTappedCell()
        {
            DataTable table = new DataTable();
            table.Columns.Add("a");
            table.Columns.Add("b");
            table.Rows.Add("1", "2");
            table.Rows.Add("3", "4");
            Form form = new Form();
            DataGridEx grid = new DataGridEx { Size = new Size(200, 200), DataSource = table };
            form.Controls.Add(grid);
            grid.SetColumnStyles(new[] { "A", "B" }, new[] { 80, 80 }, table);
            form.Show();
            SelectionEventArgs seen = null;
            grid.CellSelected += (s, e) => seen = e;

            // Row 1, column 1 holds "4". The simulated tap lands 5 pixels inside the cell's
            // top-left corner.
            Rectangle cell = grid.GetCellBounds(1, 1);
            // OnMouseUp is protected on Control, so it is called through reflection. The form is
            // shown first so that the grid has cell bounds to hit.
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0) });
            form.Close();

            // If CellSelected never fired, seen stays null and this line throws instead of failing
            // quietly.
            Assert.Equal(1, seen.Row);
            Assert.Equal(1, seen.Column);
            Assert.Equal("4", seen.CellValue);
        }

        [Fact]
        public void StringDialogSavesTheStringAndItsSensor()
        {
            string dir = WorkspaceTests.NewFolder();
            ProjectConfig project;
            DataLoggerConfig logger;
            WorkspaceTests.NewWorkspace(dir, out project, out logger);
            TreeNode node = new TreeNode("Project: Dam") { Tag = project };

            AddrStringPropertiesDialog strings = new AddrStringPropertiesDialog(node);
            Ui.When<AddrStringPropertiesDialog>(d =>
            {
                Ui.Field<TextBox>(d, "_nameField").Text = "Hole 1";
                Ui.Field<ComboBox>(d, "dataFileOptionCombo").Text = "Write data to new file";
                Ui.Menu(d, "Save Settings");
            });
            Assert.Equal(DialogResult.OK, Ui.Run(strings));
            AddressableStringConfig added = strings.AddrString;

            // Each add comes after the sensors before it; ids are taken from the clock to the second.
            foreach (string name in new[] { "Tilt A", "Tilt B" })
            {
                // Sleeps to the start of the next second, so the two adds cannot fall within the
                // same second and receive the same id.
                System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond);
                // The name box is found by its default text, "Channel" followed by the next index:
                // Channel1 for the first add, then Channel2.
                string channel = "Channel" + (added.SensorList.Count + 1);
                Ui.When<SensorPropertiesDialog>(d =>
                {
                    Ui.Find<TextBox>(d, t => t.Text == channel).Text = name;
                    ProgramTests.Press(d, '>');
                    Ui.Find<ComboBox>(d, c => c.Items.Contains("G(R0 - R1)")).Text = "G(R0 - R1)";
                    Ui.Menu(d, "Save Settings");
                });
                Assert.Equal(DialogResult.OK, Ui.Run(new SensorPropertiesDialog(node, added)));
            }

            // The string is looked up by its id in the project reloaded from disk, so the checks
            // cover the saved file.
            AddressableStringConfig read = ProjectConfig.createFromConfiguration(project.FullPath).FindString(added.Id);
            Assert.Equal("Hole 1", read.Name);
            Assert.Equal(JallaNix.Workspace.Conversions.DataFileMode.Type.WRITE_NEW, read.DataFileModeType);
            Assert.Equal(new[] { "Tilt A", "Tilt B" }, read.SensorList.Select(s => s.Name));
        }

        /// <summary>
        /// A file whose rows carry their sensor's name and a two-digit year, under metadata of its
        /// own, is formatted without the name in the layout chosen.
        /// </summary>
        [Fact]
        public void ExtendedFormattingReadsEachFileByItsOwnMetadata()
        {
            string dir = WorkspaceTests.NewFolder();
            // The single row carries the sensor name, a two-digit-year date, a colon-separated
            // time, the reading, the temperature and one more field.
            File.WriteAllText(dir + "reads.dat", "VW1,03/15/21,10:20:30,875.00,21.5,1\n");
            MetaData sensor = new MetaData(new string[0], "", "", "yyyy,ddd", "HH,mm,ss") { ObjectType = "Sensor", Delimiter = "," };
            MetaData file = new MetaData(new string[0], "", "", "MM/dd/yy", "HH:mm:ss") { DataContainsName = true, Delimiter = "," };
            ExtendedFormattingDlg dlg = new ExtendedFormattingDlg(new List<string> { dir + "reads.dat" }, new List<string> { dir + "out.dat" }, sensor);
            // The file's own metadata, MM/dd/yy with the name in the data, must be used in place
            // of the sensor's layout.
            dlg.SensorMetas = new List<MetaData> { file };
            Ui.When<ExtendedFormattingDlg>(x =>
            {
                Ui.Find<CheckBox>(x, c => c.Text == "Include Sensor Name").Checked = false;
                Ui.Find<ComboBox>(x, c => c.Items.Contains("MM/dd/yyyy")).Text = "MM/dd/yyyy";
                Ui.Menu(x, "Save");
            });
            Ui.Run(dlg);
            // Asking for out.dat yields out.CSV. The name is dropped, the year 21 becomes 2021 in
            // the chosen layout, and the time is split into comma fields.
            Assert.Contains("03/15/2021,10,20,30,875.00,21.5,1", File.ReadAllLines(dir + "out.CSV"));
        }

        /// <summary>
        /// A new workspace, once a pasted '/' is taken out, or a renamed one, under a name the
        /// manager has is refused with a message, and the dialog stays open.
        /// </summary>
        [Fact]
        public void WorkspaceDialogRefusesANameInUse()
        {
            string dir = WorkspaceTests.NewFolder();
            ProjectConfig project;
            DataLoggerConfig logger;
            JallaNix.Workspace.Manager.WorkspaceManager mgr = WorkspaceTests.NewWorkspace(dir, out project, out logger);
            // A second workspace, Quarry, is saved and registered, so that renaming it to Site can
            // collide with the workspace NewWorkspace created.
            WorkspaceConfig quarry = new WorkspaceConfig("", "Quarry", "", dir + "Workspaces/Quarry", false);
            quarry.saveAsNewConfiguration(dir + "Workspaces/Quarry");
            mgr.AddWorkspace(quarry);
            int told = 0;
            foreach (string name in new[] { "Si/te", "Site" })
            {
                Ui.When<BelveLio.Settings.Workspace.WorkspacePropertiesDialog>(d =>
                {
                    Ui.Field<TextBox>(d, "_nameField").Text = name;
                    Ui.When<Form>(box => { told++; Ui.Click(box, "OK"); }, box => box.GetType().Name == "MessageBoxForm" && box.Text == "Workspace problem");
                    Ui.Menu(d, "Save Settings");
                    Assert.True(d.Visible);
                    Ui.Menu(d, "Cancel");
                });
                // "Si/te" goes to the new-workspace dialog, and "Site" to the dialog that edits
                // Quarry.
                Ui.Run(name == "Si/te" ? new BelveLio.Settings.Workspace.WorkspacePropertiesDialog(new TreeNode("Workspaces")) : new BelveLio.Settings.Workspace.WorkspacePropertiesDialog(quarry, new TreeNode("Workspace: Quarry")));
            }
            // Both attempts raised the message while the dialog stayed open.
            Assert.Equal(2, told);
            // Only the two original names remain, so neither refused attempt created or renamed a
            // workspace.
            Assert.Equal(new[] { "Quarry", "Site" }, mgr.WorkspaceNames.OrderBy(n => n));
        }

        /// <summary>
        /// A disabled sensor of a GK402 logger shows as disabled, and stays so when saved; a user
        /// defined sensor of a GK405 keeps its sensors per gage when the box is left empty.
        /// </summary>
        [Fact]
        public void SensorDialogKeepsWhatIsNotChanged()
        {
            foreach (var model in new[] { JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.GK402, JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.GK405 })
            {
                ProjectConfig project;
                DataLoggerConfig logger;
                WorkspaceTests.NewWorkspace(WorkspaceTests.NewFolder(), out project, out logger);
                logger = DataLoggerConfig.createFromConfiguration(logger.FullPath);
                logger.Model = model;
                SensorConfig sensor = logger.SensorList.Single();
                // The sensor is enabled only for GK405, so the GK402 pass checks that a disabled
                // sensor is shown and saved as disabled.
                sensor.IsSensorEnabled = model == JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.GK405;
                sensor.OutputCalcType = JallaNix.Workspace.Models.OutputCalculation.Type.R0_MINUS_R1;
                sensor.Type = JallaNix.Workspace.Models.SensorType.VIBRATING_WIRE;
                sensor.Model = JallaNix.Workspace.Models.SensorModel.SensorModels.USER_DEFINED;
                sensor.SensorsPerGage = 3;
                logger.save();
                Ui.When<SensorPropertiesDialog>(d =>
                {
                    Assert.Equal(sensor.IsSensorEnabled ? "Enabled" : "Disabled", Ui.Find<ComboBox>(d, c => c.Items.Contains("Disabled")).Text);
                    // Emptying the box must keep the stored three sensors per gage rather than
                    // clear them.
                    Ui.Field<TextBox>(Ui.Find<GenericSensorPane>(d, p => true), "_sensorsPerGage").Text = "";
                    ProgramTests.Press(d, '>');
                    Ui.Menu(d, "Save Settings");
                });
                Ui.Run(new SensorPropertiesDialog(new TreeNode("Sensor: VW1") { Tag = logger }, logger, 0));
                // The sensor is read back from its own file under the logger's folder, named by
                // its id.
                SensorConfig saved = SensorConfig.createFromConfiguration(logger.FullPath + sensor.Id);
                Assert.Equal(sensor.IsSensorEnabled, saved.IsSensorEnabled);
                Assert.Equal(3, logger.SensorList.Single().SensorsPerGage);
            }
        }

        [Fact]
        public void GroupingPanelStacksItsRowsUnderTheirLabels()
        {
            GroupingPanel pane = new GroupingPanel("Rows", true) { Width = 240 };
            // With InitialPad 20 and InterPad 5, the first row's top is 20 and each later row
            // starts 5 below the one before.
            pane.Margin = new[] { 0, 0, 5, 5 };
            pane.InitialPad = 20;
            pane.InterPad = 5;
            pane.CtrlHite = 14;
            pane.ValueWidth = 100;
            TextBox first = new TextBox(), second = new TextBox();
            pane.AddPropertyDisplayRow("First:", first);
            pane.AddPropertyDisplayRow("Second:", second);
            Assert.Equal(20, first.Top);
            Assert.Equal(first.Bottom + 5, second.Top);
            Assert.Equal(first.Left, second.Left);
            // Each value control carries its caption label in Tag, and the label sits on the same
            // top line.
            Assert.Equal("Second:", ((Label)second.Tag).Text);
            Assert.Equal(second.Top, ((Label)second.Tag).Top);
            // PrevCtrl is the control added last.
            Assert.Same(second, pane.PrevCtrl);
        }

        [Fact]
        public void BorderedPanelLinesUpItsStatusFields()
        {
            BorderedPanel panel = new BorderedPanel(false) { Size = new Size(240, 200) };
            panel.AddStatusField("Model:", "6100D-E", false);
            panel.AddStatusField("Serial number:", "SN123", false);
            // The first Label is skipped. The rest pair up as caption and value: [0] and [2] are
            // captions, [1] and [3] values.
            Label[] labels = panel.Controls.OfType<Label>().Skip(1).ToArray();
            Assert.Equal(labels[0].Right, labels[2].Right);
            Assert.Equal(labels[1].Left, labels[3].Left);
            Assert.Equal(labels[1].Bottom + panel.PadY, labels[3].Top);
            // The caption is given in capitals, so the lookup is expected to ignore case.
            Assert.Equal("SN123", panel.GetStatusFieldValue("SERIAL NUMBER:"));
        }

        /// <summary>
        /// The font shrinks until the text fits, and no further than half a point.
        /// </summary>
        [Fact]
        public void CheckTextForFitStopsAtTheSmallestFont()
        {
            // Four hundred W's cannot fit a 20-pixel panel at any size, so the font shrinks until
            // it reaches the floor.
            Label label = new Label { Text = new string('W', 400), Font = new Font("Tahoma", 9) };
            Utils.CheckTextForFit(label, new Panel { Width = 20 });
            Assert.Equal(0.5f, label.Font.Size);
        }

        /// <summary>
        /// An opaque button whose image has a see-through corner paints, over all of its size after
        /// it grows.
        /// </summary>
        [Fact]
        public void ImageButtonPaintsItsWholeSizeAfterItGrows()
        {
            // A new Bitmap starts fully transparent, which makes the image see-through.
            ImageButton button = new ImageButton(false, new Bitmap(10, 10));
            Bitmap screen = new Bitmap(40, 40);
            foreach (int size in new[] { 20, 40 })
            {
                button.Size = new Size(size, size);
                using (Graphics g = Graphics.FromImage(screen))
                {
                    typeof(ImageButton).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { new PaintEventArgs(g, button.ClientRectangle) });
                }
            }
            // Pixel (35, 35) lies outside the first 20-pixel paint, so it is opaque only if the
            // paint at 40 pixels covered the whole grown area.
            Assert.Equal(255, screen.GetPixel(35, 35).A);
        }

        /// <summary>
        /// Three frames of one colour each, once round: the control ends on the first frame.
        /// </summary>
        [Fact]
        public void AnimatedControlDrawsItsFramesOnScreenForItsLoops()
        {
            // The strip holds three 10-pixel frames side by side: red, lime, then blue.
            Bitmap strip = new Bitmap(30, 10);
            using (Graphics g = Graphics.FromImage(strip))
            {
                g.FillRectangle(Brushes.Red, 0, 0, 10, 10);
                g.FillRectangle(Brushes.Lime, 10, 0, 10, 10);
                g.FillRectangle(Brushes.Blue, 20, 0, 10, 10);
            }
            Form form = new Form();
            AnimatedControl animation = new AnimatedControl();
            form.Controls.Add(animation);
            Color shown = Color.Empty;
            bool stopped = false;
            form.Shown += delegate
            {
                animation.StartAnimation(strip, 10, 50, 1, false);
                stopped = LiveReadingsTests.WaitFor(() => !animation.Running);
                Bitmap screen = new Bitmap(1, 1);
                using (Graphics g = Graphics.FromImage(screen))
                {
                    // CopyFromScreen samples the real screen at the control's point (5, 5). That
                    // is why the work runs in Shown, once the form is visible.
                    g.CopyFromScreen(animation.PointToScreen(new Point(5, 5)), Point.Empty, screen.Size);
                }
                shown = screen.GetPixel(0, 0);
                // Disposed while it animates, it stops.
                animation.StartAnimation(strip, 10, 50, -1, false);
                animation.Dispose();
                // stopped stays true only if both the finished run and the disposed run report
                // that they are not running.
                stopped &= !animation.Running;
                form.Close();
            };
            Ui.Run(form);
            Assert.True(stopped);
            // The control sized itself to a single 10-by-10 frame.
            Assert.Equal(new Size(10, 10), animation.Size);
            // Red is the first frame, so after its single loop the animation rests on frame one.
            Assert.Equal(Color.Red.ToArgb(), shown.ToArgb());
        }
    }
}
