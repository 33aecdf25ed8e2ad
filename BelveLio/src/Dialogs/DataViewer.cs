/*
 * Shows sensor readings in a grid, built either from a delimited text file or from a list of
 * StoredRead objects. The file constructors read every line through CachedCsvReader into _arrays,
 * make one DataTable column per header entry and add each row after ConvertRow. The StoredRead
 * constructors instead name the columns after _mapping and fill each cell by reading the
 * StoredRead property of that name through reflection. Both paths overwrite the caller's width
 * array with ScaleX results, give the table to the grid and hook Activated, which closes the form
 * when the file could not be read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;

using System.Linq;
using System.Windows.Forms;
using BelveLio.utils;
using CSV_reader.Csv;

namespace BelveLio.Dialogs
{
    public class DataViewer : DialogBase
    {
        private IContainer components;
        private DataGridEx dataGridEx1;
        private Label sensorNameLab;
        private Label sensorName;
        /// <summary>
        /// Column widths; this is the caller's own array, and InitControls overwrites its entries
        /// with scaled values, so it needs at least one entry per header or mapping entry.
        /// </summary>
        private int[] _wids;
        private string[] _header;
        /// <summary>
        /// Names of StoredRead properties; each one is both a DataTable column name and the
        /// property read to fill that column.
        /// </summary>
        private string[] _mapping;
        private char _delim = ',';
        List<string[]> _arrays;
        /// <summary>
        /// Set when no encoding could read the file; DataFileViewer_Activated then closes the form.
        /// </summary>
        private bool _initFail;
        private String _fileName = "";
        /// <summary>
        /// Parses cell text that uses '.' as its decimal point, whatever the current culture is.
        /// </summary>
        private CultureInfo _engCulture = new CultureInfo("en-US");

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            dataGridEx1 = new DataGridEx();
            sensorNameLab = new Label();
            sensorName = new Label();
            SuspendLayout();
            // 
            // dataGridEx1
            // 
            dataGridEx1.Location = new Point(3, 23);
            dataGridEx1.Name = "dataGridEx1";
            dataGridEx1.Size = new Size(234, 268);
            dataGridEx1.TabIndex = 1;
            // 
            // sensorNameLab
            // 
            sensorNameLab.Location = new Point(3, 3);
            sensorNameLab.Name = "sensorNameLab";
            sensorNameLab.Size = new Size(56, 20);
            sensorNameLab.Text = "Sensor: ";
            // 
            // sensorName
            // 
            sensorName.Location = new Point(59, 3);
            sensorName.Name = "sensorName";
            sensorName.Size = new Size(178, 20);
            // 
            // DataViewer
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            ClientSize = new Size(240, 294);
            Controls.Add(sensorName);
            Controls.Add(sensorNameLab);
            Controls.Add(dataGridEx1);
            MinimizeBox = false;
            Name = "DataViewer";
            Text = "DataViewer";
            ResumeLayout(false);
        }

        public DataViewer(string filename, string name, string[] header, int[] wids):this(filename,name,header,wids,',') {}

        /// <summary>
        /// The file is read during construction, so a missing file, or an exception that does not
        /// lead to another encoding, comes out of this constructor.
        /// </summary>
        public DataViewer(string filename, string name, string[] header, int[] wids,char delim)
        {
            _delim = delim;
            _fileName = filename;
            _header = header;
            _wids = wids;

            InitializeComponent();

            InitControls();
            
            sensorNameLab.ForeColor = Color.FromArgb(255, Color.FromArgb(103375));
            sensorName.Text = name;
            sensorNameLab.Visible = true;
            sensorName.Visible = true;
        }
        /// <summary>
        /// Builds the grid from reads already in memory; no file is opened and _fileName stays
        /// empty.
        /// </summary>
        public DataViewer(List<StoredRead> myReads, string[] header, string[] mapping, int[] wids)
        {
           _header = header;
           _mapping = mapping;
           _wids = wids;
            
            InitializeComponent();
            
            InitControls(myReads);
            
            sensorNameLab.Visible = false;
            sensorName.Visible = false;
        }

        /// <summary>
        /// Runs the reads constructor above, then shows the name labels that it hid.
        /// </summary>
        public DataViewer(List<StoredRead> myReads, String name, string[] header, string[] mapping, int[] wids)
            :this(myReads,header,mapping,wids)
        {
            sensorName.Text = name;
                sensorNameLab.Visible = true;
                sensorName.Visible = true;
        }

        

        public List<string[]> Arrays
        {
            // Replaces every grid row with the given arrays, without ConvertRow. The grid's
            // DataSource must already be the DataTable from InitControls. Each array fills columns
            // in order, and an array longer than the column count makes Rows.Add throw.
            set
            {
                _arrays = value;
                DataTable table = (DataTable)dataGridEx1.DataSource;
                table.Rows.Clear();
                foreach(string[] s in _arrays)
                {
                    table.Rows.Add(s);
                }
                
            }
            get { return _arrays; }

        }

        public String LabelText
        {
            set { ((Label)sensorNameLab).Text = value; }
            get { return sensorNameLab.Text; }
        }

        public String TitleText
        {
            set { Text = value; }
            get { return Text; }
        }


        /// <summary>
        /// For each mapping name, reads the StoredRead property of that name through reflection. A
        /// name with no public property gives null from GetProperty and then a
        /// NullReferenceException, and a property that is not a string, such as RawReads, fails the
        /// cast.
        /// </summary>
        private void AddRow(StoredRead sr,DataTable dt)
        {
            DataRow row = dt.NewRow();
            foreach (string p in _mapping)
            {
                string val = (string)sr.GetType().GetProperty(p).GetValue(sr, null);
                row[p] = ConvertValue(val);
            }
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Rewrites every cell containing '.' as a number with one decimal place in the current
        /// culture; under en-US the row is returned untouched. The array is changed in place, so
        /// _arrays ends up holding the converted text. In de-DE, "12.345" parses as 12.345 and
        /// becomes "12,3"; text with a '.' that is not a number makes double.Parse throw.
        /// </summary>
        private string[] ConvertRow(string[] row)
        {
            if (CultureInfo.CurrentCulture.Name == "en-US")
            {
                return row;
            }
            
            for (int x = 0; x < row.Length; x++)
            {
                if(row[x].Contains('.'))
                {
                    double d = double.Parse(row[x], _engCulture);
                    row[x] = d.ToString("0.0");    
                }
            }
            return row;
        }

        /// <summary>
        /// The same conversion as ConvertRow, applied to a single value from AddRow.
        /// </summary>
        private string ConvertValue(string val)
        {
            
            if (CultureInfo.CurrentCulture.Name == "en-US")
            {
                return val;
            }
            if(val.Contains('.'))
            {
                
                double d = double.Parse(val, _engCulture);
                val = d.ToString("0.0");    
            }
            return val;
        }

        private void InitControls()
        {
            int col = 0;
            OSinfo OSInfo = new OSinfo();
            
            // UTF-8 is tried first. Only a MissingManifestResourceException moves on to the next
            // encoding, Unicode and then ASCII, and any other exception is rethrown to the
            // constructor's caller.
            StreamReader sr = new StreamReader(_fileName, System.Text.Encoding.UTF8);
            try
            {
                using (CachedCsvReader csv = new CachedCsvReader(sr, false, _delim))
                {
                    _arrays = csv.ToList();
                }
            }
            catch (Exception e)
            {
                if (e.GetType() == typeof(System.Resources.MissingManifestResourceException))
                {
                    try
                    {
                        sr = new StreamReader(_fileName, System.Text.Encoding.Unicode);
                        using (CachedCsvReader csv = new CachedCsvReader(sr, false, _delim))
                        {
                            _arrays = csv.ToList();
                        }
                    }
                    catch (Exception e1)
                    {
                        if (e1.GetType() == typeof(System.Resources.MissingManifestResourceException))
                        {
                            try
                            {
                                sr = new StreamReader(_fileName, System.Text.Encoding.ASCII);
                                using (CachedCsvReader csv = new CachedCsvReader(sr, false, _delim))
                                {
                                    _arrays = csv.ToList();
                                }
                            }
                            catch (Exception e2)
                            {
                                MessageBox.Show(String.Format("Could not open {0} for viewing because of exception:\n\n{1}.{2}", 
                                                              _fileName, e2.Message,"\n\nPossible file format issue."), 
                                    "View problem", MessageBoxButtons.OK, MessageBoxIcon.Warning, 
                                    MessageBoxDefaultButton.Button1);
                                // The rest of setup is skipped, so the grid gets no data
                                // source, and the viewer closes as soon as it shows.
                                _initFail = true;
                                Activated += DataFileViewer_Activated;
                                return;
                            }
                        }
                        else
                        {
                            throw e1;
                        }
                    }
                }
                else
                {
                    throw e;
                }

            }
            sr.Close();

            {
                DataTable dt = new DataTable();
                foreach (string s in _header)
                {
                    dt.Columns.Add(s);
                    // Each header entry uses the width at the same index and replaces it with the
                    // ScaleX result.
                    _wids[col] = ScaleX(_wids[col]);   
                    col++;
                }
                foreach (string[] s in _arrays)
                {
                    dt.Rows.Add(ConvertRow(s));
                }
                dataGridEx1.DataSource = dt;
                dataGridEx1.HiRes = _hiRes;
                // Column titles come from _header and widths from the scaled _wids.
                dataGridEx1.SetColumnStyles(_header, _wids, dt);

                sensorNameLab.ForeColor = Color.FromArgb(255, Color.FromArgb(103375));

                Text = "Sensor Reads";
                Activated += DataFileViewer_Activated;
                // The form's menu is disposed on every OS type except WinMob6_5 and WinMob6_5_3.
                if (OSInfo.MyOStype != OSinfo.OStype.WinMob6_5 && OSInfo.MyOStype != OSinfo.OStype.WinMob6_5_3)
                {
                    Menu.Dispose();
                }
                // Stretches the grid from its top edge to the bottom of the client area.
                dataGridEx1.Height = ClientSize.Height - dataGridEx1.Top;

            }
        }

        /// <summary>
        /// Columns are named from _mapping, while _header still supplies the titles given to
        /// SetColumnStyles; both are read by index alongside _wids.
        /// </summary>
        private void InitControls(IList<StoredRead> reads)
        {
            DataTable dt = new DataTable();
            int col = 0;
            OSinfo OSInfo = new OSinfo();
            foreach (string s in _mapping)
            {
                dt.Columns.Add(s);
                _wids[col] = ScaleX(_wids[col]);   
                col++;
            }
            foreach (StoredRead r in reads)
            {
                AddRow(r, dt); 
            }
            dataGridEx1.DataSource = dt;
            dataGridEx1.HiRes = _hiRes;
            dataGridEx1.SetColumnStyles(_header, _wids, dt);

            sensorNameLab.ForeColor = Color.FromArgb(255, Color.FromArgb(103375));

            Text = "Sensor Reads";
            Activated += DataFileViewer_Activated;
            if (OSInfo.MyOStype != OSinfo.OStype.WinMob6_5 && OSInfo.MyOStype != OSinfo.OStype.WinMob6_5_3)
            {
                Menu.Dispose();
            }
            dataGridEx1.Height = ClientSize.Height - dataGridEx1.Top;
        }

        /// <summary>
        /// Appends one read to the table the grid already shows, makes the new last row current and
        /// passes its index to RowSelect. It needs the DataTable set by InitControls.
        /// </summary>
        public void AddRow(StoredRead sr)
        {
            DataTable dt = (DataTable)dataGridEx1.DataSource;
            AddRow(sr, dt);
            dataGridEx1.CurrentRowIndex = dt.Rows.Count-1;
            dataGridEx1.RowSelect(dt.Rows.Count-1, false);
        }

        /// <summary>
        /// Runs on every activation: it restores the default cursor and, after a failed file load,
        /// closes the form.
        /// </summary>
        private void DataFileViewer_Activated(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;
            if(_initFail)
            {
                Close();
            }
        }
    }
}
