/*
 * Lets the user mark data files in the base dialog's table and deletes the marked ones after a
 * confirmation prompt. The Delete handler walks the table rows and pairs row i with file i. It
 * collects every row whose second column reads "Yes" and asks for confirmation. It then calls
 * File.Delete on each file separately, counting successes and keeping failures for
 * FilesNotDeleted. The caller gets Cancel from the Cancel item, No when the user declines, and Yes
 * after a delete run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace BelveLio.Dialogs
{
    public class DeleteDataFilesDlg : DataFileSelectionDlg
    {
        #region Properties

        /// <summary>
        /// Stays null until the user confirms a delete run, and only then holds the files whose
        /// File.Delete call threw.
        /// </summary>
        private List<FileInfo> _filesNotDeleted = null;

        /// <summary>
        /// The base constructor runs first and builds the file array, the data table and mainMenu1,
        /// which InitControls then extends.
        /// </summary>
        public DeleteDataFilesDlg(string[] files, string name)
            : base(files, name, true)
        {
            InitControls();
        }

        /// <summary>
        /// Counts rows marked "Yes" during Delete clicks and feeds both the empty-selection check
        /// and the confirmation text.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// This is the base dialog's array, in the same order as the table rows.
        /// </summary>
        public FileInfo[] Files
        {
            get { return _fileInfo; }
        }

        public FileInfo[] FilesNotDeleted
        {
            get
            {
                return _filesNotDeleted.ToArray();
            }
        }

        #endregion

        private void InitControls()
        {
            Text = "Select Files to Delete:";

            // Cancel is added before Delete, so it sits first in the menu bar.
            var cancelMenuItem = new MenuItem();
            var deleteMenuItem = new MenuItem();
            mainMenu1.MenuItems.Add(cancelMenuItem);
            mainMenu1.MenuItems.Add(deleteMenuItem);

            cancelMenuItem.Text = "Cancel";
            cancelMenuItem.Click += new EventHandler(CancelMenuItem_Click);

            deleteMenuItem.Text = "Delete";
            deleteMenuItem.Click += new EventHandler(DeleteMenuItem_Click);
        }

        private void CancelMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void DeleteMenuItem_Click(object sender, EventArgs e)
        {
            var selectedFiles = new List<FileInfo>();

            // Row i is matched to _fileInfo[i], so the table rows must keep the order of the file
            // array.
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow dr = _dataTab.Rows[i];
                // Only an exact "Yes" after trimming selects a row, so "yes" or "Y" leave the file
                // untouched.
                if ("Yes" == ((string)dr[1]).Trim())
                {
                    selectedFiles.Add(_fileInfo[i]);
                    Count++;
                }
            }

            // Returns without closing, so the user can mark files and press Delete again.
            if (Count == 0)
            {
                MessageBox.Show("No data files selected to delete. Please try again!", "Files not selected", MessageBoxButtons.OK,
                             MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                //User pressed the Delete button without a selected file - let's give it another try?
                return;
            }

            //Prompt for delete confirmation
            DialogResult result = MessageBox.Show(string.Format("Are you REALLY sure you want to delete {0} data files?{1}", Count.ToString(), "\n" + "\n" + "Tap \"Yes\" to confirm or \"No\" to cancel the delete operation."),
                                     "Confirm Deletion", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            // The prompt defaults to Button2 ("No"), and declining hands that result back without
            // deleting anything.
            if (result != DialogResult.Yes)
            {
                //User doesn't want to delete the selected files: let's return this result to the caller.
                DialogResult = result;
                Close();
                return;
            }

            //Actually delete the selected Data Files
            int deleted = 0;
            _filesNotDeleted = new List<FileInfo>();

            // Each file is tried on its own, so one failure does not stop the rest. For example,
            // with 3 files selected and 1 locked, deleted ends at 2, one file lands in
            // _filesNotDeleted, and both messages appear.
            foreach (FileInfo fileInfo in selectedFiles)
            {
                try
                {
                    File.Delete(fileInfo.FullName);
                    deleted++;
                }
                catch (Exception)
                {
                    //Files we couldn't delete, otherwise the ones prone to be deleted
                    _filesNotDeleted.Add(fileInfo);
                }
            }

            if (deleted > 0)
            {
                //Have at least deleted a file: let's inform the user of the successful operation
                MessageBox.Show("Deleted " + deleted.ToString() + " Data Files.", "Delete Data Files", MessageBoxButtons.OK,
                                MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }

            if (_filesNotDeleted.Count > 0)
            {
                //Have some files that we couldn't delete: inform the user about it!
                MessageBox.Show(string.Format("{0} files could not be deleted!", _filesNotDeleted.Count), "Delete Data Files", 
                                            MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }

            // At this point result can only be Yes, because every other answer has already closed
            // the dialog.
            DialogResult = result;
            Close();
        }
    }
}
