using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelveLio;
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
            Assert.Equal(DialogResult.Yes, Ui.Run(dlg));
        }

        [Fact]
        public void DataViewerLoadsADelimitedFileIntoItsGrid()
        {
            string file = WorkspaceTests.NewFolder() + "reads.csv";
            File.WriteAllText(file, "2026;348;12;30;01;6250.0;21.5\n2026;348;12;31;01;6251.5;21.6\n");
            DataViewer viewer = new DataViewer(file, "VW1", new[] { "Year", "Day", "h", "m", "s", "Digits", "Temp" }, new[] { 30, 30, 20, 20, 20, 50, 40 }, ';');
            DataGridEx grid = Ui.Find<DataGridEx>(viewer, g => true);
            DataTable table = (DataTable)grid.DataSource;
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("6251.5", table.Rows[1][5]);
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

            Rectangle cell = grid.GetCellBounds(1, 1);
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0) });
            form.Close();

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

            SensorPropertiesDialog sensors = new SensorPropertiesDialog(node, added);
            Ui.When<SensorPropertiesDialog>(d =>
            {
                Ui.Find<TextBox>(d, t => t.Text == "Channel1").Text = "Tilt A";
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d, new object[] { new KeyPressEventArgs('>') });
                Ui.Find<ComboBox>(d, c => c.Items.Contains("G(R0 - R1)")).Text = "G(R0 - R1)";
                Ui.Menu(d, "Save Settings");
            });
            Assert.Equal(DialogResult.OK, Ui.Run(sensors));

            AddressableStringConfig read = ProjectConfig.createFromConfiguration(project.FullPath).FindString(added.Id);
            Assert.Equal("Hole 1", read.Name);
            Assert.Equal(JallaNix.Workspace.Conversions.DataFileMode.Type.WRITE_NEW, read.DataFileModeType);
            Assert.Equal("Tilt A", read.SensorList.Single().Name);
        }

        [Fact]
        public void GroupingPanelStacksItsRowsUnderTheirLabels()
        {
            GroupingPanel pane = new GroupingPanel("Rows", true) { Width = 240 };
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
            Assert.Equal("Second:", ((Label)second.Tag).Text);
            Assert.Equal(second.Top, ((Label)second.Tag).Top);
            Assert.Same(second, pane.PrevCtrl);
        }
    }
}
