/*
 * Drives the running program through a sensor's Data Files menu items (View, Export, Export
 * Formatted and Delete) and checks the grid, the exported copies and the deletion on disk. Three
 * tests start from NewAppDataWithFile, a workspace whose sensor VW1 has one saved data file of two
 * readings. The empty-file test writes its own zero-length file instead. TickAll marks every row
 * of a file-selection dialog, so that the dialog acts on all of its files.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelveLio.Dialogs;
using BelveLio.utils;
using GK_405.Model;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A sensor's data files, reached from the main window's Data Files menu.
    /// </summary>
    public class DataFilesTests
    {
        /// <summary>
        /// The workspace of ProgramTests whose sensor VW1 has saved one data file of two readings,
        /// then saved again with nothing stored; gives the file.
        /// </summary>
        private static string NewAppDataWithFile(out string appData)
        {
            appData = ProgramTests.NewAppData();
            // Single throws unless the generated workspace has exactly one project holding exactly
            // one logger, so the helper depends on that layout.
            DataLoggerConfig logger = DataLoggerConfig.createFromConfiguration(WorkspaceManager.Instance.CurrentProjects.Single().getDataLoggers().Single().FullPath);
            // As the tree's Add Sensor leaves it: each save is a new file.
            logger.DataFileModeType = JallaNix.Workspace.Conversions.DataFileMode.Type.Periodic;
            Sensor sensor = new Sensor(logger, logger.SensorList.Single());
            sensor.StoreValue(new StoredRead(new DateTime(2026, 12, 14, 10, 20, 30).Ticks, new double[] { 6250, 0, 0, 0, 0, 0 }, "875.00", "21.5", "VW1"), true);
            sensor.StoreValue(new StoredRead(new DateTime(2026, 12, 14, 10, 21, 30).Ticks, new double[] { 6200, 0, 0, 0, 0, 0 }, "900.00", "21.6", "VW1"), true);
            sensor.SaveData();
            sensor.DeleteData();
            // The first save writes the two readings. After DeleteData, the second save must
            // report zero.
            Assert.Equal(0, sensor.SaveData());
            // Single also throws unless the data folder holds exactly one file, so the empty
            // second save must not have added a file of its own.
            return Directory.GetFiles(sensor.DataPath).Single();
        }

        /// <summary>
        /// Ticks every file of the selection dialog.
        /// </summary>
        private static void TickAll(DataFileSelectionDlg dlg)
        {
            // Every row's second column is set to "Yes", the value that marks a file as chosen in
            // the dialog's table.
            foreach (DataRow row in Ui.Field<DataTable>(dlg, "_dataTab").Rows) row[1] = "Yes";
        }

        [Fact]
        public void ViewShowsTheNewestFile()
        {
            string appData;
            NewAppDataWithFile(out appData);
            ProgramTests.RunProgram(appData, f =>
            {
                f.ProjectExplorer.SelectedNode = ProgramTests.Node(f.ProjectExplorer, "Sensor: VW1");
                Ui.When<DataViewer>(v =>
                {
                    // The grid's data source is a DataTable whose columns are named by the data
                    // file's header.
                    DataTable table = (DataTable)Ui.Find<DataGridEx>(v, g => true).DataSource;
                    // Under the file's own header, in the culture's decimals.
                    Assert.Equal(new[] { "875,0", "900,0" }, table.Rows.Cast<DataRow>().Select(r => (string)r["VW Rdgs"]));
                    v.Close();
                });
                // In a culture with decimal commas, whose header takes ';'.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                // The culture is de-DE only around the View click and is set to en-US afterwards,
                // so the later assertions and tests are unaffected.
                Ui.Menu(f, "View");
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            });
        }

        [Fact]
        public void OnlyEmptyFilesAreNoDataFiles()
        {
            string appData = ProgramTests.NewAppData();
            DataLoggerConfig logger = WorkspaceManager.Instance.CurrentProjects.Single().getDataLoggers().Single();
            // FullPath takes "data" appended directly, so it must end in a separator. The
            // zero-length file is named like a VW1 data file.
            Directory.CreateDirectory(logger.FullPath + "data");
            File.WriteAllText(logger.FullPath + "data/VW1_20261214_102030.dat", "");
            bool told = false;
            ProgramTests.RunProgram(appData, f =>
            {
                f.ProjectExplorer.SelectedNode = ProgramTests.Node(f.ProjectExplorer, "Sensor: VW1");
                // The message box is recognised by its type name and its caption. The told flag
                // records that it appeared, and OK closes it.
                Ui.When<Form>(box => { told = true; Ui.Click(box, "OK"); }, box => box.GetType().Name == "MessageBoxForm" && box.Text == "Data Files");
                Ui.Menu(f, "Export");
            });
            // Export on a sensor whose only data file is empty must raise the Data Files message.
            Assert.True(told);
        }

        [Fact]
        public void ExportCopiesOrFormatsTheChosenFile()
        {
            string appData;
            string file = NewAppDataWithFile(out appData);
            string plain = WorkspaceTests.NewFolder(), formatted = WorkspaceTests.NewFolder();
            // The file exported into its own folder is kept as it is.
            string own = Path.GetDirectoryName(file.Replace('\\', '/')) + "/", saved = File.ReadAllText(file);
            ProgramTests.RunProgram(appData, f =>
            {
                f.ProjectExplorer.SelectedNode = ProgramTests.Node(f.ProjectExplorer, "Sensor: VW1");
                // The same export runs three times: a plain copy, a formatted export, and a copy
                // into the source file's own folder.
                foreach (string folder in new[] { plain, formatted, own })
                {
                    Ui.When<DataExportDialog>(d =>
                    {
                        TickAll(d);
                        Ui.When<SaveFileDlgEx>(s =>
                        {
                            s.Folder = folder;
                            Ui.Menu(s, "Select");
                        });
                        if (folder == formatted)
                        {
                            Ui.When<ExtendedFormattingDlg>(x =>
                            {
                                Ui.Find<CheckBox>(x, c => c.Text == "Include Column Header Text").Checked = true;
                                Ui.Find<ComboBox>(x, c => c.Items.Contains("MM/dd/yyyy")).Text = "MM/dd/yyyy";
                                Ui.Menu(x, "Save");
                            });
                        }
                        Ui.Menu(d, "Export");
                    });
                    // Only the formatted folder goes through Export Formatted and its formatting
                    // dialog.
                    Ui.Menu(f, folder == formatted ? "Export Formatted" : "Export");
                }
            });
            // Exporting the file onto its own folder must leave its contents unchanged.
            Assert.Equal(saved, File.ReadAllText(file));
            Assert.Equal(saved, File.ReadAllText(plain + Path.GetFileName(file)));
            string[] lines = File.ReadAllLines(Directory.GetFiles(formatted).Single());
            // In the formatted row the date is in the chosen MM/dd/yyyy layout and the time is
            // split into hour, minute and second fields.
            Assert.Contains(lines, l => l.StartsWith("VW1,12/14/2026,10,20,30,875.00,21.5"));
            Assert.Contains(lines, l => l.Contains("VW Rdgs"));
        }

        [Fact]
        public void DeleteRemovesTheChosenFiles()
        {
            string appData;
            string file = NewAppDataWithFile(out appData);
            ProgramTests.RunProgram(appData, f =>
            {
                f.ProjectExplorer.SelectedNode = ProgramTests.Node(f.ProjectExplorer, "Sensor: VW1");
                Ui.When<DeleteDataFilesDlg>(d =>
                {
                    TickAll(d);
                    Ui.Answer("Yes");
                    Ui.Answer("OK");
                    Ui.Menu(d, "Delete");
                });
                Ui.Menu(f, "Delete");
            });
            // The helper's file is gone once all ticked rows are deleted.
            Assert.False(File.Exists(file));
        }
    }
}
