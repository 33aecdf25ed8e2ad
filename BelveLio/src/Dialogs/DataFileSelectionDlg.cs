/*
 * Lets the user pick one or more non-empty files from a given list. The files appear in a
 * two-column grid, showing the file name and a Yes/No selection flag, with a panel below that
 * shows the name, folder and last-write time of the clicked file. The constructor drops
 * zero-length files, then InitControls builds the table, fills it in sorted order, binds it to the
 * grid and adds the info panel. Selection state lives only in the second column of _dataTab, which
 * both cell clicks and the context menu edit. The row indexes of the grid, the table and _fileInfo
 * must stay aligned.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using NLog;

using BelveLio.utils;
using BelveLio.Dialogs;

namespace BelveLio.Dialogs
{
	public class DataFileSelectionDlg : DialogBase
	{
		private static Logger _logger = LogManager.GetLogger ("*");
			
		#region class data
		/// <summary>
		/// NO and YES are both the shown cell text and the selection flag; the cell handler
		/// compares the cell value against NO exactly, so the leading spaces are part of the value.
		/// </summary>
		private const string NO = "     No";
		private const string YES = "     Yes";
		
		/// <summary>
		/// Pixel widths for the file name and selection columns; InitControls overwrites both from
		/// the grid width before the column styles are applied.
		/// </summary>
		int[] _wids = new int[]{125, 50};
		protected string _exportPath = "\\My Documents";
		protected string _name = "";
		
		private string[] _header = new string[] {"File Name", "Selected"};
		/// <summary>
		/// Holds only files with a length above zero, sorted in place by ParseDataFileInfo so that
		/// index n here matches row n of _dataTab and the grid.
		/// </summary>
		protected FileInfo[] _fileInfo;
		protected DataTable _dataTab;

		private bool _selectMultiple;
		
		TextBox _fileName = new TextBox();
		TextBox _filePath = new TextBox();
		TextBox _lastMod = new TextBox();
		GroupingPanel _myPane;
		Timer t1 = new Timer();
		
		#endregion

		private System.ComponentModel.IContainer components;
		
		private BelveLio.utils.DataGridEx dataGridEx1;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.dataGridEx1 = new BelveLio.utils.DataGridEx();
			this.SuspendLayout();
			// 
			// dataGridEx1
			// 
			this.dataGridEx1.Location = new System.Drawing.Point(3, 3);
			this.dataGridEx1.Name = "dataGridEx1";
			this.dataGridEx1.Size = new System.Drawing.Size(234, 161);
			this.dataGridEx1.TabIndex = 0;
			// 
			// DataFileSelectionDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this.dataGridEx1);
			this.MinimizeBox = false;
			this.Name = "DataFileSelectionDlg";
			this.Text = "DataFileSelectionDlg";
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Constructor
		/// <summary>
		/// Each path is opened as a FileInfo and zero-length files are left out. _fileInfo must be
		/// filled before InitControls, which builds rows from it and shows its first entry in the
		/// info panel.
		/// </summary>
		public DataFileSelectionDlg (string[] files, string name, bool selectMultiple)
		{
			_name = name;
			_selectMultiple = selectMultiple;
			List<FileInfo> nonEmptyFiles = new List<System.IO.FileInfo>();
			FileInfo fInfo;
			foreach (string fn in files)
			{
				fInfo = new FileInfo (fn);
				if (fInfo.Length > 0)
				{
					nonEmptyFiles.Add(fInfo);
				}
			}
			_fileInfo = nonEmptyFiles.ToArray();
			InitializeComponent();
			InitControls ();
			t1.Interval = 10;
			t1.Tick += new EventHandler(t1_Tick);
		}
		#endregion
		
		#region creation & initialization
		/// <summary>
		/// Both columns hold strings named from _header; if adding a column fails, the message is
		/// shown and the table is returned with whatever columns were already added.
		/// </summary>
		DataTable CreateNewDataTable ()
		{
			DataTable dataTab = new DataTable ("NewOrder");
			
			try
			{
				dataTab.Columns.Add (new DataColumn (_header[0], Type.GetType ("System.String")));
				dataTab.Columns.Add (new DataColumn (_header[1], Type.GetType ("System.String")));
				return dataTab;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show (ex.Message);
				return dataTab;
			}
		}

		void InitControls ()
		{
			this.Text = "Select File to Export";
			
			// Splits the grid width less 20 scaled pixels three to one, with integer division;
			// e.g. a width of 234 at factor 1 gives 214, so 160 for names and 53 for the flag.
			int width = dataGridEx1.Width - ScaleX (20);
			
			_wids[0] = width * 3/4;
			_wids[1] = width/4;
			
			dataGridEx1.CellSelected += new SelectionEvent (dataGridEx1_CellSelected);
			
			_dataTab = CreateNewDataTable();
			ParseDataFileInfo ();
			dataGridEx1.DataSource = _dataTab;
			dataGridEx1.HiRes = _hiRes;
			dataGridEx1.SetColumnStyles (_header, _wids, _dataTab);
			
			ContextMenu contMenu = new ContextMenu ();
			MenuItem selFile = new MenuItem ();
			selFile.Text = "Select";
			selFile.Click += new EventHandler (selectFile_Click);
			contMenu.MenuItems.Add (selFile);
			MenuItem deselFile = new MenuItem ();
			deselFile.Text = "Deselect"; 
			deselFile.Click += new EventHandler (deselectFile_Click);
			contMenu.MenuItems.Add (deselFile);
			if (_selectMultiple)
			{
				MenuItem selAll = new MenuItem ();
				selAll.Text = "Select All";
				selAll.Click += new EventHandler(selectAllThings_Click);
				contMenu.MenuItems.Add (selAll);
				MenuItem deselAll = new MenuItem ();
				deselAll.Text = "Deselect All"; 
				deselAll.Click += new EventHandler (deselectAllThings_Click);
				contMenu.MenuItems.Add (deselAll);
			}

			dataGridEx1.ContextMnu = contMenu;
			
			_logger.Debug ("Rows: " + _dataTab.Rows.Count.ToString());

			// Starts with the first row selected, and the info panel below is filled from
			// _fileInfo[0] to match it.
			dataGridEx1.RowSelect (0, true);
				
			_myPane = new GroupingPanel ("Data File Info (" + _name + ")", true);
			
			_myPane.Location = new Point (0, dataGridEx1.Bottom);
			_myPane.Margin = new int[]{ScaleY(5), 0, ScaleX(5), ScaleX(5)};
			
			_myPane.Ypad = ScaleY (5);
			_myPane.Xpad = ScaleX (5);
			_myPane.InitialPad = ScaleY(20);
			_myPane.InterPad = ScaleY(3);
			_myPane.CtrlHite = ScaleY (15);
			_myPane.ValueWidth = ScaleX(145);
			_myPane.Width = this.Width;
			_myPane.CtrlFont = new Font ("Tahoma", 8, FontStyle.Regular);
			
			_myPane.AddPropertyDisplayRow ("File Name:", _fileName);
			_myPane.AddPropertyDisplayRow ("Path:", _filePath);
			_myPane.AddPropertyDisplayRow ("Last Modified:", _lastMod);
			
			_fileName.Text = _fileInfo[0].Name;
			_filePath.Text = _fileInfo[0].DirectoryName;
			_lastMod.Text = _fileInfo[0].LastWriteTime.ToString ("MM/dd/yyyy HH:mm:ss");
			
			_fileName.ReadOnly = true;
			_filePath.ReadOnly = true;
			_lastMod.ReadOnly = true;
			
			_myPane.Height = ScaleY (95);
			_myPane.Visible = true;
			    
			this.Controls.Add (_myPane);
		}

		/// <summary>
		/// Sorts _fileInfo with ModTimeCompare before adding rows, so the table follows that order
		/// and every file starts as NO.
		/// </summary>
		void ParseDataFileInfo ()
		{
			Array.Sort(_fileInfo, new ModTimeCompare());
			DataRow row;

			foreach (FileInfo fInfo in _fileInfo)
			{
				row = _dataTab.NewRow ();
				row[0] = fInfo.Name;
				row[1] = NO;
				_dataTab.Rows.Add (row);
			}
		}
		#endregion

		#region event handler
		/// <summary>
		/// A click in the name column only refreshes the info panel for that row. A click in the
		/// flag column toggles it, and in single-select mode a switch to YES first clears every
		/// row, so at most one row stays YES.
		/// </summary>
		void dataGridEx1_CellSelected (object sender, SelectionEventArgs e)
		{
			int row = e.Row;
			int column = e.Column;
			string strVal = (string) e.CellValue;
			if (column == 0)
			{
				FileInfo fInfo = _fileInfo[row];
				_fileName.Text = fInfo.Name;
				_filePath.Text = fInfo.DirectoryName;
				_lastMod.Text = fInfo.LastWriteTime.ToString ("MM/dd/yyyy  HH:mm:ss");
				return;
			}

			if (strVal == NO)
			{
				if (!_selectMultiple)
				{
					for (int nn = 0; nn < _dataTab.Rows.Count; nn++)
					{
						_dataTab.Rows[nn][1] = NO;
					}
				}
				_dataTab.Rows[row][1] = YES;
			}
			else 
			{
				_dataTab.Rows[row][1] = NO;
			}
			dataGridEx1.ClearSelection();
		}
		
		void deselectFile_Click (object sender, EventArgs e)
		{
			// Clears the flag of the grid's current row only, leaving every other row as it is.
			int row = dataGridEx1.GetCurrentRowIndex();
			_dataTab.Rows[row][1] = NO;
			dataGridEx1.Refresh();
		}
		
		void selectFile_Click (object sender, EventArgs e)
		{
			// Applies the same single-select rule as the cell handler: all rows go to NO before
			// the current row is set to YES.
			if (!_selectMultiple)
			{
				for (int nn = 0; nn < _dataTab.Rows.Count; nn++)
				{
					_dataTab.Rows[nn][1] = NO;
				}
			}
			int row = dataGridEx1.GetCurrentRowIndex();
			_dataTab.Rows[row][1] = YES;
			dataGridEx1.Refresh();
		}
		
		void deselectAllThings_Click (object sender, EventArgs e)
		{
			foreach (DataRow row in _dataTab.Rows)
			{
				row[1] = NO;
			}
		}
		
		void selectAllThings_Click (object sender, EventArgs e)
		{
			foreach (DataRow row in _dataTab.Rows)
			{
				row[1] = YES;
			}
			dataGridEx1.Refresh();
		}

		void t1_Tick(object sender, EventArgs e)
		{
			dataGridEx1.ClearSelection();
			t1.Enabled = false;
		}
		#endregion
	}

}
