/*
 * Turns each selected source CSV file into a reformatted data file, following the options chosen
 * in this dialog. The constructor records parallel source and destination path lists plus the main
 * metadata, then builds the option controls. The caller may set SingleDestination, AltMeta and
 * SensorMetas before Save is clicked. Save walks the path pairs: LoadData reads a file into
 * _arrays, and ApplyFormatting rewrites every row through FormatArray, CreateRawDateTime and
 * ReformatDateTime. SaveToDestination then writes the optional report header, the column headers
 * from CreateHeader, and the rows. The fields _arrays, _name, _prevObjectName and
 * _reportHeaderAdded carry state between these calls and from one file to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Text;
using BelveLio.utils;
using CSV_reader.Csv;

namespace BelveLio.Dialogs
{
    public partial class ExtendedFormattingDlg : DialogBase
    {
        /// <summary>
        /// Horizontal padding for the group panels; the constructor scales it once with ScaleX
        /// before InitControls reads it.
        /// </summary>
        private int _xPad = 5;
        /// <summary>
        /// Object name whose column headers were written last. In single-destination mode, headers
        /// are written again only when the next file's ObjectName differs; the starting value lets
        /// the first file get headers unless its own name equals it.
        /// </summary>
        private string _prevObjectName = "no_name";
        /// <summary>
        /// Text that menuSave_Click takes from a source file name after "Therm", used to fill the
        /// "Thermistor:" report header line. It keeps its last value for files whose names don't
        /// contain "Therm".
        /// </summary>
        private string _name = "";
        /// <summary>
        /// When checked, date and time are written as one OLE Automation date number, and both
        /// format combos are disabled.
        /// </summary>
        private CheckBox _useY1900dateAndTime = new CheckBox();
        /// <summary>
        /// Controls whether each output row starts with a name column; it is only shown and checked
        /// when the main metadata has an ObjectType.
        /// </summary>
        private CheckBox _arraysContainSensorName = new CheckBox();
        private CheckBox _columnHeaderText = new CheckBox();
        private CheckBox _addReportHeader = new CheckBox();
        /// <summary>
        /// When unchecked, data columns stop at metaData.RawReadStartCol in both rows and headers;
        /// the last source column is written either way.
        /// </summary>
        private CheckBox _arrayContainsRawReadings = new CheckBox();
        private ComboBox _dateFormatSelect = new ComboBox();
        private ComboBox _timeFormatSelect = new ComboBox();
        /// <summary>
        /// Holds the extension, ".CSV" or ".TXT", that replaces the destination file's extension;
        /// ".TXT" also switches the delimiter to a tab.
        /// </summary>
        private ComboBox _saveDataFileCsvOrText = new ComboBox();
        /// <summary>
        /// Fixed culture, so decimal values with '.' and two-digit years parse the same whatever
        /// the current culture is.
        /// </summary>
        private CultureInfo EnglishCulture = new CultureInfo("en-US");
        private bool _mixedFiles;               // can be modified by property accessor.
        /// <summary>
        /// When true, all sources append to one destination file: the report header is written
        /// once, and column headers only when the object name changes.
        /// </summary>
        private bool _singleDestination;
        /// <summary>
        /// Set after each save to the SingleDestination value, so it stays false when every file
        /// has its own destination.
        /// </summary>
        private bool _reportHeaderAdded;
        /// <summary>
        /// Optional per-file metadata, indexed like the source list; when null, the main metadata
        /// serves every file.
        /// </summary>
        private List<MetaData> _sensorMetas;
        private List<string> _sourceFiles;
        private List<string> _destFiles;
        /// <summary>
        /// Header line one built by CreateHeader; line two holds units from HeaderRow2, or spaces
        /// as wide as the line-one label.
        /// </summary>
        private List<string> _headerLn1;
        private List<string> _headerLn2;
        /// <summary>
        /// Rows of the file loaded last, each as its split fields. ApplyFormatting replaces each
        /// row in place with its formatted version before SaveToDestination writes them.
        /// </summary>
        private List<string[]> _arrays;
        /// <summary>
        /// Metadata used instead for files whose name contains "All_", once AltMeta is set.
        /// </summary>
        private MetaData _altMetaData;
        private MetaData _metaData;

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        public ExtendedFormattingDlg(List<string> source, List<string> dest,
                                     MetaData metaData)
        {
            // InitializeComponent runs first so the designer's group panels exist before
            // InitControls configures them; _xPad is scaled before InitControls uses it.
            InitializeComponent();
            _xPad = ScaleX(_xPad);
            Text = "Extended Format";
            // The lists are kept as passed; menuSave_Click pairs them by index.
            _sourceFiles = source;
            _destFiles = dest;
            _metaData = metaData;      
            InitControls();
        }     // end of constructor

        //--------------------------------------------------------------------
        // Single destination property
        //--------------------------------------------------------------------
        public bool SingleDestination
        {
            set
            {
                // Read by SaveToDestination to choose append mode and one-off headers, so it must
                // be set before Save is clicked.
                _singleDestination = value;
            }

            get
            {
                return _singleDestination;
            }
        }    // end of SingleDestination property

        //--------------------------------------------------------------------
        // Alternated metadata property
        //--------------------------------------------------------------------
        public MetaData AltMeta
        {
            set
            {
                _altMetaData = value;
                // A non-null value turns on mixed-file handling and null turns it off, so
                // menuSave_Click checks for "All_" file names only while an alternate exists.
                _mixedFiles = _altMetaData != null;
            }
            get { return _altMetaData; }
        }   // end of AltMeta property

        //--------------------------------------------------------------------
        // Meta data file property
        //--------------------------------------------------------------------
        public List<MetaData> SensorMetas
        {
            set
            {
                // When set, it needs at least as many entries as there are source/destination
                // pairs, since menuSave_Click indexes it with the pair index.
                _sensorMetas = value;
            }
            get { return _sensorMetas; }
        }   // end of SensorMetas property
        //---------------------------------------------------------------------
        // apply formatting
        //---------------------------------------------------------------------
        private void ApplyFormatting(MetaData metaData)
        {
            // Every row is formatted with the same metaData, so all rows of a file, including the
            // first, must be data in that layout. int.Parse throws on text such as a header row.
            for (int ii = 0; ii < _arrays.Count; ii++)
            {
                string[] newArray = FormatArray(_arrays[ii], metaData);
                _arrays[ii] = newArray;
            }
        }   // end of ApplyFormatting

        //---------------------------------------------------------------------
        // CreateHeader
        //---------------------------------------------------------------------
        private void CreateHeader(MetaData metaData)
        {
            // Builds both header lines in the column order FormatArray writes rows: optional name,
            // date/time labels for the selected output formats, source columns after the source
            // name and date/time fields, then the last source column.
            int numOfCols, start;
            string delimiter = metaData.Delimiter;
            // Supplies blank text matching a label's length for header line two; Substring limits
            // such labels to its 29 characters.
            string padString = "                             ";
            string label = "";
            string[] newArray = _arrays[0];   // just get one array -
                                              // all are same format

            string[] dtFormat = metaData.DateFormat.Split(',');
            // The metadata formats decide how many source columns to skip, while the selected
            // formats decide which labels to write, since input and output layouts can differ.
            string[] tmFormat = metaData.TimeFormat.Split(',');
            string[] dtSelect = _dateFormatSelect.Text.Split(',');
            string[] tmSelect = _timeFormatSelect.Text.Split(',');
            //partition header rows by delimiter given in meta data file
            string[] headerOne = metaData.HeaderRow1.Split(delimiter[0]);
            // HeaderRow2 must split into at least as many fields as HeaderRow1, because both are
            // indexed with the same column positions.
            string[] headerTwo = metaData.HeaderRow2.Split(delimiter[0]);
            _headerLn1 = new List<string>();
            _headerLn2 = new List<string>();

            //set prefix count, to know how many new columns are prefixed to the array source data
            if (metaData.DataContainsName)
                start = 1;
            else
                start = 0;

            //if sensor type is to be prepended to each formatted results array
            if (_arraysContainSensorName.Checked)
            {
                // The label is built from ObjectType: for example, "Sensor" gives "Sensor Name"
                // with eleven spaces under it.
                label = metaData.ObjectType + " Name";
                _headerLn1.Add(label);
                _headerLn2.Add(padString.Substring(0, label.Length));
            }

            //adjust start num by format source data is to have applied
            if (dtFormat.Length == 1)
                start++;
            else
                start += dtFormat.Length;

            // start becomes the index of the first source column after the name and date/time
            // fields. Example: DataContainsName with "yyyy,ddd" and "HHmm,ss" gives 1 + 2 + 2 = 5,
            // while "MM/dd/yyyy" and "HH:mm:ss" without a name give 0 + 1 + 1 = 2.
            if (tmFormat.Length == 1)
                start++;
            else
                start += tmFormat.Length;

            // One "Date and Time" column replaces all separate date and time labels, matching the
            // single number ReformatDateTime writes in that mode.
            if (_useY1900dateAndTime.Checked)
            {
                label = "Date and Time";
                _headerLn1.Add(label);
                _headerLn2.Add(padString.Substring(0, label.Length));
            }   // end if use Y1900 time
            else
            {
                // A selection without a comma, such as "MM/dd/yyyy", is labelled as one date
                // column, while "Year,Day" splits into two labels.
                if (dtSelect.Length == 1)
                {
                    _headerLn1.Add("Date");
                    _headerLn2.Add("    ");
                }
                else
                {
                    foreach (string lbl in dtSelect)
                    {
                        // Only "Year" and "Day" are matched, the two parts of the "Year,Day"
                        // option.
                        switch (lbl)
                        {
                            case "Year":
                                _headerLn1.Add("Year");
                                _headerLn2.Add("    ");
                                break;

                            case "Day":
                                _headerLn1.Add("Day");
                                _headerLn2.Add("   ");
                                break;
                        }
                    }
                }
                // "HH:mm:ss" gives one "Time" column, "HHmm,ss" gives "HourMin" and "Sec", and
                // "HH,mm,ss" gives "Hour", "Min" and "Sec". These are the same counts
                // ReformatDateTime writes.
                if (tmSelect.Length == 1)
                {
                    _headerLn1.Add("Time");
                    _headerLn2.Add("    ");
                }
                else
                {
                    foreach (string lbl in tmSelect)
                    {
                        switch (lbl)
                        {
                            case "HH":
                                _headerLn1.Add("Hour");
                                _headerLn2.Add("    ");
                                break;

                            case "HHmm":
                                _headerLn1.Add("HourMin");
                                _headerLn2.Add("       ");
                                break;

                            case "mm":
                                _headerLn1.Add("Min");
                                _headerLn2.Add("   ");
                                break;

                            case "ss":
                                _headerLn1.Add("Sec");
                                _headerLn2.Add("   ");
                                break;
                        }
                    }
                }
            }   // end of not Y1900 time

            //if each new array has raw readings add column headers, if not end header records
            numOfCols = headerOne.Length - 1;
            {
                // Without raw readings, the copied columns end before RawReadStartCol, the same
                // limit FormatArray uses; otherwise they end before the last header column.
                if (!_arrayContainsRawReadings.Checked)
                    numOfCols = metaData.RawReadStartCol;

                // Example: with start 5 and RawReadStartCol 8, header columns 5, 6 and 7 are
                // copied. An empty unit in line two becomes spaces, so both lines keep the same
                // column count.
                for (int ii = start; ii < numOfCols; ii++)
                {
                    label = headerOne[ii];
                    _headerLn1.Add(label);
                    if (headerTwo[ii] == "")
                        _headerLn2.Add(padString.Substring(0, label.Length));
                    else
                        _headerLn2.Add(headerTwo[ii]);
                }
            }
            // everyone gets the last column
            numOfCols = headerOne.Length - 1;
            // The last column is added in every case, as FormatArray always copies a row's last
            // cell; this also keeps both header lists non-empty.
            _headerLn1.Add(headerOne[numOfCols]);
            _headerLn2.Add(headerTwo[numOfCols]);

        }  // end of create header

        //---------------------------------------------------------------------
        // create raw date/time for given array. Use meta data format values,
        // not the checkbox text values to create the raw format.
        //-----------------------------------------------------------------------
        private DateTime CreateRawDateTime(string[] sourceArray, ref int arrayIdx, MetaData metaData)
        {
            // Parts are read at arrayIdx, which is passed by ref and left just past the date and
            // time fields, so FormatArray continues with the first data column.
            int year = 0, mm = 0, dd = 0;
            int hh = 0, mins = 0, ss = 0;
            DateTime dateTime;

            // create raw date/time
            dateTime = new DateTime();
            // The source layout comes from the metaData of the file's rows, as their header does.
            // A date format not listed here leaves dateTime at DateTime.MinValue, and only the
            // time is added to it.
            switch (metaData.DateFormat)
            {
                // Year and day-of-year in two fields: "2021", "74" gives 1 January 2021 plus 73
                // days, which is 15 March 2021.
                case "yyyy,ddd":
                    year = int.Parse(sourceArray[arrayIdx++]);
                    dd = int.Parse(sourceArray[arrayIdx++]);
                    dateTime = new DateTime(year, 1, 1);
                    dateTime = dateTime.AddDays(dd - 1);
                    break;

                // The three spellings share one layout, with year, month and day in separate
                // fields.
                case "yyyy,MM,dd":
                case "YYYY,MM,dd":
                case "yyyy,MM,DD":
                    year = int.Parse(sourceArray[arrayIdx++]);
                    mm = int.Parse(sourceArray[arrayIdx++]);
                    dd = int.Parse(sourceArray[arrayIdx++]);
                    dateTime = new DateTime(year, mm, dd);
                    break;

                // Year and day-of-year packed into one field: "2021074" gives year 2021 and day 74
                // from the remaining "074".
                case "yyyyddd":
                    year = int.Parse(sourceArray[arrayIdx].Substring(0, 4));
                    dd = int.Parse(sourceArray[arrayIdx++].Substring(4));
                    dateTime = new DateTime(year, 1, 1);
                    dateTime = dateTime.AddDays(dd - 1);
                    break;

                case "MM/dd/yyyy":
                case "MM-dd-yyyy":
                case "MM.dd.yyyy":
                case "MM/dd/yy":
                case "MM-dd-yy":
                case "MM.dd.yy":
                    // Fixed offsets assume two-digit month and day fields with a one-character
                    // separator. For example, "03/15/2021" gives month 3, day 15 and year 2021. A
                    // two-digit year such as "21" is taken as 2021.
                    mm = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    dd = int.Parse(sourceArray[arrayIdx].Substring(3, 2));
                    year = EnglishCulture.Calendar.ToFourDigitYear(int.Parse(sourceArray[arrayIdx++].Substring(6)));
                    dateTime = new DateTime(year, mm, dd);
                    break;

                // Same fixed offsets as the month-first group, with day and month swapped:
                // "15.03.21" gives day 15, month 3 and year 2021.
                case "dd/MM/yyyy":
                case "dd-MM-yyyy":
                case "dd.MM.yyyy":
                case "dd/MM/yy":
                case "dd-MM-yy":
                case "dd.MM.yy":
                    dd = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    mm = int.Parse(sourceArray[arrayIdx].Substring(3, 2));
                    year = EnglishCulture.Calendar.ToFourDigitYear(int.Parse(sourceArray[arrayIdx++].Substring(6)));
                    dateTime = new DateTime(year, mm, dd);
                    break;
            } // end of date format switch

            // A time format not listed here adds no time, leaving the date at midnight.
            switch (metaData.TimeFormat)
            {
                // One field holding two-digit hour and minutes: "13:05:42" gives 13, 5 and 42.
                case "HH:mm:ss":
                    hh = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    mins = int.Parse(sourceArray[arrayIdx].Substring(3, 2));
                    ss = int.Parse(sourceArray[arrayIdx++].Substring(6));
                    break;

                // Hour and minutes are packed in one field and seconds are in the next: "1305",
                // "42" gives 13:05:42, and arrayIdx moves past both fields.
                case "HHmm,ss":
                    hh = int.Parse(sourceArray[arrayIdx].Substring(0, 2));
                    mins = int.Parse(sourceArray[arrayIdx++].Substring(2, 2));
                    ss = int.Parse(sourceArray[arrayIdx++]);
                    break;

                case "HH,mm,ss":
                    hh = int.Parse(sourceArray[arrayIdx++]);
                    mins = int.Parse(sourceArray[arrayIdx++]);
                    ss = int.Parse(sourceArray[arrayIdx++]);
                    break;
            }   // end of switch time format
            // Time parts are added to the date rather than passed to a constructor, so an hour
            // value of 24 would roll into the next day.
            dateTime = dateTime.AddHours(hh);
            dateTime = dateTime.AddMinutes(mins);
            dateTime = dateTime.AddSeconds(ss);

            return dateTime;
        }   // end of CreateRawDateTime

        //---------------------------------------------------------------------
        // format array
        //---------------------------------------------------------------------
        private string[] FormatArray(string[] sourceArray, MetaData metaData)
        {
            // numOfData starts at the last index, so the loop below never touches the last cell,
            // which is copied unchanged at the end.
            int arrayIdx = 0;
            int numOfData = sourceArray.Length - 1;
            string numFormat = "0.00";
            DateTime dateTime;
            List<string> formattedList= new List<string>();

            // sensor name at start of data array.
            if (_arraysContainSensorName.Checked)
            {
                // The source row is read for the name only when metaData says rows carry one.
                if (metaData.DataContainsName)
                    formattedList.Add(sourceArray[arrayIdx++]);
                else
                    formattedList.Add(metaData.ObjectName);
            }
            // Without the name column, a name the rows carry is skipped before the date.
            else if (metaData.DataContainsName)
                arrayIdx++;

            // create raw date/time
            dateTime = CreateRawDateTime(sourceArray, ref arrayIdx, metaData);

            //add formatted date/time array items
            dateTime = ReformatDateTime(formattedList, dateTime);

            // if not only raw readings we must stop before averages
            if (!_arrayContainsRawReadings.Checked)
                numOfData = metaData.RawReadStartCol;

            // reformat items-1 ... skip array name and date/time newly added, and
            // save last item (meta data) until later.
            while (arrayIdx < numOfData)
            {
                // Each cell from after the date/time fields up to numOfData passes through
                // ReformatData.
                formattedList.Add(ReformatData(sourceArray[arrayIdx],
                                  numFormat));
                // After the first cell, every later one uses one decimal: "12.345" then "3.14159"
                // become "12.35" and "3.1". The switch happens whether or not the first cell had a
                // decimal point.
                numFormat = "0.0";
                arrayIdx++;
            }

            // copy last cell
            numOfData = sourceArray.Length - 1;
            // The last cell passes through unchanged, matching the last header column that
            // CreateHeader always adds.
            formattedList.Add(sourceArray[numOfData]);
            return formattedList.ToArray();
        }   // end of FormatArray

        //---------------------------------------------------------------------
        // format array value to given format
        //---------------------------------------------------------------------
        private string ReformatData(string value, string numFormat)
        {
            //boolean value doesn't contain decimal
            if (!value.Contains('.'))
                return value;

            //else format real number
            double dval = double.Parse(value, EnglishCulture);
            // Values with a '.' are parsed with the fixed culture and rounded. ToString gets no
            // culture, so the output uses the current culture's decimal mark.
            return dval.ToString(numFormat);
        }   // end of ReformatData

        //---------------------------------------------------------------------
        // Initialize controls
        //---------------------------------------------------------------------
        private void InitControls()
        {
            // The name option is offered only when the metadata names an object type; its label,
            // such as "Include Sensor Name", comes from that type.
            bool addHeader = _metaData.ObjectType != null;
            //---------------------- Date and Time Format group -----------
            dateTimeFormatGroup.TitleText = "Date and Time Format";
            dateTimeFormatGroup.Border = true;
            dateTimeFormatGroup.Location = new Point(0, 0);
            dateTimeFormatGroup.Margin = new int[4] { ScaleY(5), 0, _xPad, _xPad };
            dateTimeFormatGroup.Xpad = _xPad;
            dateTimeFormatGroup.Ypad = ScaleY(5);
            dateTimeFormatGroup.InitialPad = ScaleY(25);
            dateTimeFormatGroup.InterPad = ScaleY(5);
            dateTimeFormatGroup.CtrlHite = ScaleY(15);
            dateTimeFormatGroup.ValueWidth = ScaleX(90);
            dateTimeFormatGroup.Width = Width;
            dateTimeFormatGroup.CtrlFont = new System.Drawing.Font("Tahoma", 8,
                                                        System.Drawing.FontStyle.Regular);
            _useY1900dateAndTime.Text = "Use Excel (Y1900) Date/Time Format";
            dateTimeFormatGroup.Controls.Add(_useY1900dateAndTime);
            _useY1900dateAndTime.Location = new System.Drawing.Point(ScaleX(20), ScaleY(25));
            _useY1900dateAndTime.Font = new System.Drawing.Font("Tahoma", 8,
                                                        System.Drawing.FontStyle.Regular);
            dateTimeFormatGroup.PrevCtrl = _useY1900dateAndTime;

            _useY1900dateAndTime.Size = new System.Drawing.Size(ScaleX(195), ScaleY(15));
            dateTimeFormatGroup.CenterControls = true;
            dateTimeFormatGroup.AddPropertyDisplayRow("Date Format:", _dateFormatSelect);
            dateTimeFormatGroup.AddPropertyDisplayRow("Time Format:", _timeFormatSelect);
            // The group height follows the time combo's bottom plus 7 scaled pixels, so it is set
            // only after both property rows are added.
            dateTimeFormatGroup.Height = _timeFormatSelect.Bottom + ScaleY(7);
            dateTimeFormatGroup.Visible = true;
            // Ticking the Y1900 box disables both format combos, since ReformatDateTime ignores
            // their choices in that mode.
            _useY1900dateAndTime.CheckStateChanged +=
                        new EventHandler(_useY1900dateAndTime_CheckStateChanged);

            _dateFormatSelect.Items.Add("Year,Day");
            _dateFormatSelect.Items.Add("MM/dd/yyyy");
            _dateFormatSelect.Items.Add("d/MM/yyyy");
            // The default output is year and day-of-year; "d/MM/yyyy" writes the day without a
            // leading zero.
            _dateFormatSelect.Text = "Year,Day";
            // Handlers are attached after the default Text is set, so setting the defaults does
            // not raise them.
            _dateFormatSelect.TextChanged += new EventHandler(DateFormatChanged);

            _timeFormatSelect.Items.Add("HHmm,ss");
            _timeFormatSelect.Items.Add("HH:mm:ss");
            _timeFormatSelect.Items.Add("HH,mm,ss");
            // The default time output splits hour, minute and second into three columns.
            _timeFormatSelect.Text = "HH,mm,ss";
            _timeFormatSelect.TextChanged += new EventHandler(TimeFormatChanged);

            //--------------------- Array Content group -------------------
            arrayContentGroup.TitleText = "Array Content";
            arrayContentGroup.Border = true;
            // Each group sits 3 scaled pixels below the previous group's Bottom, so the groups
            // must be laid out top to bottom in this order.
            arrayContentGroup.Location = new Point(0, dateTimeFormatGroup.Bottom + ScaleY(3));
            arrayContentGroup.Margin = new int[4] { ScaleY(5), 0, _xPad, _xPad };
            arrayContentGroup.Width = Width;
            arrayContentGroup.CtrlFont = new System.Drawing.Font("Tahoma", 8,
                                                        System.Drawing.FontStyle.Regular);
            if (addHeader)
            {
                _arraysContainSensorName.Text = string.Format("Include {0} Name", _metaData.ObjectType);
                arrayContentGroup.Controls.Add(_arraysContainSensorName);
                _arraysContainSensorName.Location = new System.Drawing.Point(ScaleX(20), ScaleY(25));
                _arraysContainSensorName.Size = new System.Drawing.Size(ScaleX(165), ScaleY(15));
                _arraysContainSensorName.Font = new System.Drawing.Font("Tahoma", 8,
                                                          System.Drawing.FontStyle.Regular);
            }
            // Without an object type, the box is unchecked and never added to the panel, so
            // FormatArray writes no name column and ypos places the raw readings box at a fixed 20
            // scaled pixels.
            _arraysContainSensorName.Checked = addHeader;
            var ypos = addHeader ? _arraysContainSensorName.Bottom : ScaleY(20);

            _arrayContainsRawReadings.Text = "Include Raw Readings";
            arrayContentGroup.Controls.Add(_arrayContainsRawReadings);
            _arrayContainsRawReadings.Location = new Point(ScaleX(20),
                                                           ypos + ScaleY(5));
            _arrayContainsRawReadings.Size = new System.Drawing.Size(ScaleX(165), ScaleY(15));
            arrayContentGroup.Height = _arrayContainsRawReadings.Bottom + ScaleY(7);
            // Raw readings are included by default.
            _arrayContainsRawReadings.Checked = true;
            _arrayContainsRawReadings.Font = new System.Drawing.Font("Tahoma", 8,
                                                          System.Drawing.FontStyle.Regular);
            //---------------------- Report Content group -----------------
            reportContentGroup.TitleText = "Report Content";
            reportContentGroup.Border = true;
            reportContentGroup.Margin = new int[4] { ScaleY(5), 0, _xPad, _xPad };
            reportContentGroup.Location = new Point(0, arrayContentGroup.Bottom + ScaleY(3));
            reportContentGroup.Xpad = _xPad;
            reportContentGroup.Ypad = ScaleY(5);
            reportContentGroup.InitialPad = ScaleY(25);
            reportContentGroup.InterPad = ScaleY(5);
            reportContentGroup.CtrlHite = ScaleY(15);
            reportContentGroup.ValueWidth = ScaleX(50);
            reportContentGroup.Width = Width;
            reportContentGroup.CtrlFont = new System.Drawing.Font("Tahoma", 8,
                                                        System.Drawing.FontStyle.Regular);
            _columnHeaderText.Text = "Include Column Header Text";
            reportContentGroup.Controls.Add(_columnHeaderText);
            _columnHeaderText.Location = new System.Drawing.Point(ScaleX(20), ScaleY(25));
            _columnHeaderText.Size = new System.Drawing.Size(ScaleX(185), ScaleY(15));
            // Column headers can't be chosen when the metadata has no first header row, since
            // CreateHeader builds them from it.
            if (_metaData.HeaderRow1 == "")
                _columnHeaderText.Enabled = false;
            _columnHeaderText.Font = new System.Drawing.Font("Tahoma", 8,
                                                        System.Drawing.FontStyle.Regular);

            _addReportHeader.Text = "Include Report Header";
            reportContentGroup.Controls.Add(_addReportHeader);
            _addReportHeader.Location = new System.Drawing.Point(ScaleX(20),
                                                 _columnHeaderText.Bottom + ScaleY(5));
            _addReportHeader.Size = new System.Drawing.Size(ScaleX(185), ScaleY(15));
            // The report header can't be chosen without metadata report rows, which
            // SaveToDestination copies.
            if (_metaData.ReportMetaDataRows == null)
                _addReportHeader.Enabled = false;
            _addReportHeader.Font = new System.Drawing.Font("Tahoma", 8,
                                                        System.Drawing.FontStyle.Regular);
            reportContentGroup.PrevCtrl = _addReportHeader;
            reportContentGroup.CenterControls = true;
            reportContentGroup.AddPropertyDisplayRow("File Extension: ",
                                                      _saveDataFileCsvOrText);
            // Sized the same way as the date group, after the extension row is added.
            reportContentGroup.Height = _saveDataFileCsvOrText.Bottom + ScaleY(7);

            _saveDataFileCsvOrText.Items.Add(".TXT");
            _saveDataFileCsvOrText.Items.Add(".CSV");
            // CSV is the default; choosing ".TXT" also makes SaveToDestination switch the
            // delimiter to a tab.
            _saveDataFileCsvOrText.Text = ".CSV";
            _saveDataFileCsvOrText.TextChanged += new EventHandler(SaveDataFileCsvOrTextChanged);

        }   // end of InitControls

        //---------------------------------------------------------------------
        // Load file data
        //---------------------------------------------------------------------
        private int LoadData(string filePath)
        {
            // Each parsed record becomes one string array in _arrays, and the using block closes
            // the file before formatting starts.
            using (CsvReader reader = new CsvReader(new System.IO.StreamReader(filePath, Encoding.UTF8), false, ','))
            {
                _arrays = reader.ToList();
            }
            // A count of zero makes menuSave_Click skip the file, writing nothing to its
            // destination.
            return _arrays.Count;
       }    // end of LoadData

        //---------------------------------------------------------------------
        // Reformat date and time
        //---------------------------------------------------------------------
        private DateTime ReformatDateTime(List<string> formattedList, DateTime dt)
        {
            string dateSelect, timeSelect;

            // ToOADate counts days from 30 December 1899, with the time as a fraction, so 15 March
            // 2021 12:00 becomes "44270.5". The format keeps at least one decimal, so midnight
            // gives "44270.0".
            if (_useY1900dateAndTime.Checked)
                formattedList.Add(dt.ToOADate().ToString("#.0############"));
            else
            {
                dateSelect = _dateFormatSelect.Text;
                timeSelect = _timeFormatSelect.Text;
                switch(dateSelect)
                {
                   // Writes the year and the unpadded day of year, for example "2021" and "74".
                   case "Year,Day":
                        formattedList.Add(dt.ToString("yyyy"));
                        formattedList.Add(dt.DayOfYear.ToString());
                        break;

                    // The selection itself is the format string, and ToString writes its '/' as
                    // the current culture's date separator.
                    case "MM/dd/yyyy":
                    case "d/MM/yyyy":
                        formattedList.Add(dt.ToString(dateSelect));
                        break;
                }

               // Each time selection writes as many columns as CreateHeader labels for it. Hour,
               // Minute and Second are unpadded, so 13:05:42 under "HH,mm,ss" gives "13", "5",
               // "42".
               switch(timeSelect)
                {
                   case "HHmm,ss":
                        dt.ToString(timeSelect);
                        // Gives two columns, such as "1305" and "42".
                        formattedList.Add(dt.ToString("HHmm"));
                        formattedList.Add(dt.Second.ToString());
                        break;

                    case "HH:mm:ss":
                        formattedList.Add(dt.ToString(timeSelect));
                        break;

                    case "HH,mm,ss":
                        formattedList.Add(dt.Hour.ToString());
                        formattedList.Add(dt.Minute.ToString());
                        formattedList.Add(dt.Second.ToString());
                        break;
                }
            }
            // dt comes back unchanged; FormatArray uses only the entries added to the list.
            return dt;
        }   // end of ReformatDateTime

        //---------------------------------------------------------------------
        // Overwritten dispose dialog
        //---------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when disposing is true; the base dialog is
            // disposed in both cases.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }   // end of Dispose

        //---------------------------------------------------------------------
        // save to destination folder
        //---------------------------------------------------------------------
        private void SaveToDestination(string destFile, MetaData metaData)
        {
            int pos = destFile.LastIndexOf('.');
            string delimiter = metaData.Delimiter;
            StreamWriter outFile = null;
            StringBuilder destOneRow, destTwoRow;

            //specification of text or csv file...
            destFile = destFile.Substring(0, pos);
            // The extension after the last '.' is replaced: "\out\data.csv" with ".TXT" becomes
            // "\out\data.TXT". destFile must contain a '.', as Substring needs pos of zero or
            // more.
            destFile += _saveDataFileCsvOrText.Text;
            // pos now marks the last backslash, so the "File Name" line below gets the bare file
            // name.
            pos = destFile.LastIndexOf('\\');

            // The second argument appends in single-destination mode so every source lands in one
            // file; otherwise each destination is overwritten.
            outFile = new StreamWriter(destFile, _singleDestination, Encoding.UTF8);
            // The tab delimiter follows the chosen extension; ".TXT" is matched case-sensitively
            // anywhere in the path.
            if (destFile.Contains(".TXT"))
                delimiter = "\t";

            // The report header is written once per single-destination file, or once per file
            // otherwise.
            if (_addReportHeader.Checked && !_reportHeaderAdded)
            {
                // In single-destination mode, the main metadata's rows are used because one header
                // covers every file; otherwise the current file's metadata is used.
                MetaData tmpMeta = _singleDestination ? _metaData : metaData;
                foreach(string rec in tmpMeta.ReportMetaDataRows)
                {
                    string line = rec;
                    // The "File Name" line loses its last character and gains the output name:
                    // "File Name:," becomes "   File Name: data.CSV," for CSV output.
                    if (line.Contains("File Name"))
                    {
                        line = line.Substring(0, line.Length - 1);    //remove end comma
                        line = string.Format("   {0} {1}{2}", line, destFile.Substring(pos + 1), delimiter);
                    }
                    else if (line.Contains("Sensor Name"))
                    {
                        // Sensor name and model lines are filled only per file, with the text
                        // after the first ':' replaced by this file's value. In single-destination
                        // mode they keep the main metadata's text.
                        if (!_singleDestination)
                        {
                            line = line.Substring(0, line.IndexOf(':') + 1);
                            line = string.Format(" {0} {1}{2}", line, metaData.ObjectName, delimiter);
                        }
                    }
                    else if (line.Contains("Sensor Model"))
                    {
                        if (!_singleDestination)
                        {
                            line = line.Substring(0, line.IndexOf(':') + 1);
                            line = string.Format("{0} {1}{2}", line, metaData.ObjectModel, delimiter);
                        }
                    }
                    else if ((line.Contains("Thermistor:")) && (!_singleDestination))
                    {
                        // The thermistor line gets _name, taken from the source file name by
                        // menuSave_Click.
                        line = line.Substring(0, line.IndexOf(':') + 1);
                        line = string.Format(" {0} {1}{2}", line, _name, delimiter);
                    }
                    //remove end comma for the tab delimiter
                    if (delimiter == "\t")
                        line = line.Substring(0, line.Length - 1);
                    outFile.WriteLine(line);
                }
            }
            //add blank line and set status for single file...
            outFile.WriteLine();
            // In single-destination mode this stays true after the first file, so later files skip
            // the report header; otherwise it resets to false. The blank line above is written for
            // every file.
            _reportHeaderAdded = _singleDestination;

            if (_columnHeaderText.Checked == true)
            {
                // Headers are written for every separate file; in single-destination mode,
                // consecutive files with the same object name share one header block.
                if (!_singleDestination || _prevObjectName != metaData.ObjectName)
                {
                    CreateHeader(metaData);
                    destOneRow = new StringBuilder();
                    destTwoRow = new StringBuilder();
                    // Indexing element 0 is possible because CreateHeader always adds the last
                    // column to both lists.
                    destOneRow.Append(_headerLn1[0]);
                    destTwoRow.Append(_headerLn2[0]);
                    for (int jj = 1; jj < _headerLn1.Count; jj++)
                    {
                        destOneRow.Append(delimiter).Append(_headerLn1[jj]);
                        destTwoRow.Append(delimiter).Append(_headerLn2[jj]);
                    }   // end for each line 2 header item
                    outFile.WriteLine(destOneRow.ToString());
                    outFile.WriteLine(destTwoRow.ToString());
                    // Also recorded when not in single-destination mode, where the check above
                    // ignores it.
                    _prevObjectName = metaData.ObjectName;
                }   // end if single output file
            }   // end if export headers

            // Each formatted row is joined with the same delimiter as the headers.
            foreach (string[] strArray in _arrays)
            {
                StringBuilder destRow = new StringBuilder();
                destRow.Append(strArray[0]);

               for (int jj = 1; jj < strArray.Length; jj++)
                {
                    destRow.Append(delimiter).Append(strArray[jj]);
                }   // end for each item in string array
                outFile.WriteLine(destRow.ToString());
            }   // end for each array
            
            // Closing releases the file before the next source file opens it again in append mode.
            outFile.Flush();
            outFile.Close();
        }   // end of SaveToDestination

        //---------------------------------------------------------------------
        // Date format has been changed
        //---------------------------------------------------------------------
        private void DateFormatChanged(object sender, EventArgs e)
        {
        }   // end of DateFormatChanged

        //---------------------------------------------------------------------
        // Data file extension has been changed
        //---------------------------------------------------------------------
        private void SaveDataFileCsvOrTextChanged(object sender, EventArgs e)
        {
        }   // end of SaveDataFileCsvOrTextChanged

        //---------------------------------------------------------------------
        // Time format has been changed
        //---------------------------------------------------------------------
        private void TimeFormatChanged(object sender, EventArgs e)
        {
        }   // end of TimeFormatChanged

        //---------------------------------------------------------------------
        // Cancel menu has been clicked
        //---------------------------------------------------------------------
        private void menuCancel_Click(object sender, EventArgs e)
        {
            // Cancel closes the dialog without writing any file.
            DialogResult = DialogResult.Cancel;
            Close();
        }   // end of menuCancel_Click

        //---------------------------------------------------------------------
        // Save menu has been clicked
        //---------------------------------------------------------------------
        private void menuSave_Click(object sender, EventArgs e)
        {
            int pos;
            // Only pairs present in both lists are processed: 3 sources and 2 destinations handle
            // the first two.
            int numOfMatches = Math.Min(_sourceFiles.Count, _destFiles.Count);
            MetaData metaData;
            string srcFilename;

            // format each source file into its destination file
            for (int ii = 0; ii < numOfMatches; ii++)
            {
                // Only the name after the last backslash is kept, so the tests below look at the
                // file name alone.
                pos = _sourceFiles[ii].LastIndexOf('\\') + 1;
                srcFilename = _sourceFiles[ii].Substring(pos);
                // SensorMetas, when set, picks metadata per file, and an "All_" file overrides it
                // with the alternate while AltMeta is set.
                metaData = _sensorMetas == null ? _metaData : _sensorMetas[ii];

                if (_mixedFiles && srcFilename.Contains("All_"))
                    metaData = _altMetaData;
                // read and format csv records
                if (LoadData(_sourceFiles[ii]) > 0)
                {
                    // if thermistor file get thermistor name...
                    if (srcFilename.Contains("Therm"))
                    {
                        // Example: "Site_Therm07_2021.csv" gives "07_2021.csv", then "07"; the
                        // text after "Therm" must contain '_'.
                        _name = srcFilename.Substring(srcFilename.IndexOf("Therm") + 5);
                        _name = _name.Substring(0, _name.IndexOf("_"));
                    }
                    // Formatting must come before saving, because SaveToDestination writes _arrays
                    // as they stand.
                    ApplyFormatting(metaData);
                    SaveToDestination(_destFiles[ii], metaData);
                }
            }   // end for each source file

            // OK is set only after every pair has been processed.
            DialogResult = DialogResult.OK;
            Close();
        }   // end of menuSave_Click

        private void _useY1900dateAndTime_CheckStateChanged(object sender, EventArgs e)
        {
            // The combos are enabled exactly when the Y1900 option is off.
            _dateFormatSelect.Enabled = !_useY1900dateAndTime.Checked;
            _timeFormatSelect.Enabled = !_useY1900dateAndTime.Checked;
        } // end of checkbox change
    }  // end of class
}  // end of namespace

// eof
