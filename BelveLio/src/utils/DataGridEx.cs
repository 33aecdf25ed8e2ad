using System.Data;
using System.Windows.Forms;

namespace BelveLio.utils
{
    /// <summary>
    /// A DataGrid that reports the cell tapped through CellSelected and lays its columns out from
    /// a header and widths.
    /// </summary>
    public class DataGridEx : DataGrid
    {
        private bool _hiRes;

        /// <summary>
        /// Raised when a cell is tapped, with its row, column and value.
        /// </summary>
        public event SelectionEvent CellSelected;

        /// <summary>
        /// Set on a high-resolution screen, where the rows are twice as high.
        /// </summary>
        public bool HiRes
        {
            set { _hiRes = value; }
        }

        /// <summary>
        /// The menu shown when a row is held.
        /// </summary>
        public ContextMenu ContextMnu
        {
            set { ContextMenu = value; }
        }

        /// <summary>
        /// One column for each header title, in the table's column order, with the given widths.
        /// </summary>
        public void SetColumnStyles(string[] header, int[] widths, DataTable table)
        {
            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = table.TableName;
            style.PreferredRowHeight = _hiRes ? 32 : 16;
            for (int i = 0; i < header.Length; i++)
            {
                DataGridTextBoxColumn column = new DataGridTextBoxColumn();
                column.MappingName = table.Columns[i].ColumnName;
                column.HeaderText = header[i];
                column.Width = widths[i];
                style.GridColumnStyles.Add(column);
            }
            TableStyles.Clear();
            TableStyles.Add(style);
        }

        /// <summary>
        /// Selects the row, and with makeCurrent also moves the current row to it.
        /// </summary>
        public void RowSelect(int row, bool makeCurrent)
        {
            // Before the grid is shown its first row is current, and it takes no other.
            if (makeCurrent && IsHandleCreated)
            {
                CurrentRowIndex = row;
            }
            Select(row);
        }

        public void ClearSelection()
        {
            DataTable table = DataSource as DataTable;
            for (int row = 0; table != null && row < table.Rows.Count; row++)
            {
                UnSelect(row);
            }
        }

        public int GetCurrentRowIndex()
        {
            return CurrentRowIndex;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            HitTestInfo hit = HitTest(e.X, e.Y);
            if (hit.Type == HitTestType.Cell && CellSelected != null)
            {
                CellSelected(this, new SelectionEventArgs(hit.Row, hit.Column, this[hit.Row, hit.Column]));
            }
        }
    }
}
