/*
 * Lets the user pick data files from the inherited table and export each row marked "Yes", either
 * by plain copy or through an extended formatting dialog. Each constructor chains to the basic
 * one, so the menu is always built before the other settings are applied. On Export, each checked
 * row's target name is taken from a save dialog, or from the common folder once the user picks it,
 * and source and target paths are collected in step. The folder chosen for the last target is kept
 * in _exportPath, and ExportPath can read or preset it.
 */
using JallaNix.Workspace.Configuration;
using BelveLio.utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace BelveLio.Dialogs
{
    public class DataExportDialog : DataFileSelectionDlg
    {
        private string _extension = ".gkn";
        private MetaData _metaData, _multiChanMetaData;
        protected bool _extendedFormatting;
        protected bool _useFilesExtension;
        private IContainer components;
        private MenuItem menuCancel;
        private MenuItem menuExport;

        public DataExportDialog(String[] files, string name)
            : base(files, name, true)
        {
            InitControls();
        }

        public DataExportDialog(String[] files, string name, bool useFilesExtension)
            : this(files, name)
        {
            _useFilesExtension = useFilesExtension;
        }

        public DataExportDialog(String[] files, string name, bool extendedFormat, MetaData metaData)
            : this(files, name)
        {
            _extendedFormatting = extendedFormat;
            _metaData = metaData;
        }

        /// <summary>
        /// metaData[0] is used as the main metadata when present, otherwise metaData[1]; the second
        /// entry is kept as multi-channel metadata only when both are non-null. For example {null,
        /// m} gives main m and no alternate, while {a, b} gives main a and alternate b.
        /// </summary>
        public DataExportDialog(String[] files, string name, bool extendedFormat, MetaData[] metaData)
            : this(files, name, extendedFormat, (metaData[0] != null) ? metaData[0] : metaData[1])
        {
            _multiChanMetaData = ((metaData[0] != null) && (metaData[1] != null)) ? metaData[1] : null;
        }

        private void InitControls()
        {
            this.Text = "Select File to Export";
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menuExport = new System.Windows.Forms.MenuItem();

            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menuExport);

            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);

            this.menuExport.Text = "Export";
            this.menuExport.Click += new System.EventHandler(this.menuExport_Click);
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void menuExport_Click(object sender, EventArgs e)
        {
            List<string> input = new List<string>();
            List<string> output = new List<string>();
            int checkedCount = 0;
            bool useCommonFolder = false;

            // Counts checked rows first so the save dialog can be told whether more than one file
            // will be exported.
            for (int j = 0; j < _dataTab.Rows.Count; j++)
            {
                if ("Yes" == ((string)_dataTab.Rows[j][1]).Trim())
                    checkedCount++;
            }

            for (int j = 0; j < _dataTab.Rows.Count; j++)
            {
                DataRow row = _dataTab.Rows[j];
                if ("Yes" == ((string)row[1]).Trim())
                {
                    // Row j of _dataTab is read against _fileInfo[j], so both must be in the same
                    // order. For "run1.dat" this gives base "run1" and extension ".dat", or ".gkn"
                    // unless the file's own extension is kept.
                    String justFileName = _fileInfo[j].Name;
                    string extension = justFileName.Substring(justFileName.LastIndexOf('.'));
                    justFileName = justFileName.Substring(0, justFileName.LastIndexOf('.') );
                    extension = _useFilesExtension ? extension : _extension;
                    string commonExport = justFileName + extension;

                    // After the user opts for a common folder, later rows skip the dialog and use
                    // the current _exportPath with their default base name plus extension.
                    if (!useCommonFolder)
                    {
                        SaveFileDlgEx dlg = new SaveFileDlgEx(checkedCount > 1);

                        dlg.Folder = _exportPath;
                        dlg.ControlBox = false;
                        dlg.SaveWhat = "the data file";
                        dlg.Extension = extension;
                        dlg.MenuSaveLabel = "Select";
                        dlg.FileName = justFileName;

                        // A cancelled dialog skips only this row; the remaining checked rows still
                        // get their own prompts.
                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            MessageBox.Show("No file selected!", "Unspecified Data File");
                            dlg.Dispose();
                            continue;
                        }
                        else
                        {
                            if (System.IO.Directory.Exists(dlg.Folder) == false)
                            {
                                string tmp = dlg.Folder;

                                // The trailing backslash is trimmed only for the message text; the
                                // folder is created from the untrimmed path.
                                if (tmp[tmp.Length - 1].Equals('\\'))
                                    tmp = tmp.Substring(0, tmp.Length - 1);

                                // Answering No, which is the default button, ends the whole
                                // export, and no file is copied, including rows already collected.
                                if (DialogResult.No == MessageBox.Show("The folder, \"" + tmp + "\" does not exist! Create?", "Folder non-existent", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                                {
                                    dlg.Dispose();
                                    return;
                                }

                                Directory.CreateDirectory(dlg.Folder);
                            }

                            _exportPath = dlg.Folder;
                            useCommonFolder = dlg.UseCommonFolder;
                            commonExport = dlg.FileName;
                            dlg.Dispose();
                        }
                    }

                    // Folder and file name are joined by plain concatenation, with no separator
                    // added here.
                    output.Add(_exportPath + commonExport);
                    input.Add(_fileInfo[j].FullName);
                }
            }

            // Reached with an empty list when no row is checked or every save dialog was
            // cancelled.
            if (output.Count == 0)
            {
                MessageBox.Show("No files selected for export!", "Unspecified Data File");
                return;
            }

            if (_extendedFormatting)
            {
                // AltMeta is set before ShowDialog so the formatting dialog has both metadata sets
                // while it runs.
                ExtendedFormattingDlg extFormat = new ExtendedFormattingDlg(input, output, _metaData);
  
                extFormat.AltMeta = _multiChanMetaData;
                extFormat.ShowDialog();
                extFormat.Dispose();
            }
            else
            {
                // input and output are filled together, so index k pairs a source with its target.
                // An existing target is deleted first because File.Copy without overwrite throws
                // when the target exists; a file exported onto itself is already there.
                for (int k = 0; k < output.Count; k++)
                {
                    // Slashes are normalised so that mixed separators still match. The string
                    // comparison is ordinal and case-sensitive.
                    if (Path.GetFullPath(output[k]).Replace('\\', '/') == Path.GetFullPath(input[k]).Replace('\\', '/'))
                    {
                        continue;
                    }
                    if (System.IO.File.Exists(output[k]))
                    {
                        System.IO.File.Delete(output[k]);
                    }

                    System.IO.File.Copy(input[k], output[k]);
                }
            }

            // The dialog closes after either export path, whatever the outcome of each copy.
            this.Close();
        }

        public string ExportPath
        {
            get
            {
                return _exportPath;
            }

            set
            {
                // An empty string is ignored and the previous folder kept; a null value is not
                // equal to "" and is stored.
                if (value != "")
                    _exportPath = value;
            }
        }

        public string Extension
        {
            get
            {
                return _extension;
            }

            set
            {
                // An empty string is ignored, so the default ".gkn" or the last non-empty value
                // stays in use.
                if (value != "")
                    _extension = value;
            }
        }

        /// <summary>
        /// Releases the components container when present, then lets the base form dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

    }

}
