// Stand-in for MobilePractices.OpenFileDialogEx, a folder and file picker for Windows CE: it
// hands on to WinForms' FolderBrowserDialog, since every caller picks a folder.
using System.Windows.Forms;

namespace MobilePractices.OpenFileDialogEx
{
    public class OpenFileDialogEx : Form
    {
        public enum SelectionModes { Directory, Folder, DirectoriesOnly }

        public SelectionModes SelectionMode { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>
        /// The folder chosen.
        /// </summary>
        public string CurrentPath { get; private set; }

        public new DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Text;
                dialog.SelectedPath = InitialDirectory;
                DialogResult result = dialog.ShowDialog();
                CurrentPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
