/*
 * Carries a tapped cell's row, column and value from DataGridEx.OnMouseUp to CellSelected
 * handlers; only this class can set the values after construction.
 */
using System;

namespace BelveLio.utils
{
    /// <summary>
    /// The cell a SelectionEvent reports.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(int row, int column, object cellValue)
        {
            Row = row;
            Column = column;
            CellValue = cellValue;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public object CellValue { get; private set; }
    }
}
