/*
 * Holds one sensor reading for display: a timestamp in DateTime ticks, optional raw values and
 * text fields that DataViewer reads by property name through reflection. The constructors chain so
 * that each one sets only its own fields. The level constructor leaves the time at zero and the
 * text readings empty, and the other constructors leave the level and A/B values at "0".
 */
using System;

namespace BelveLio.utils
{
    public class StoredRead
    {
        /// <summary>
        /// DateTime ticks, passed unchanged to new DateTime; zero gives 01/01/0001 00:00:00.
        /// </summary>
        private long _dateTime;

        private double[] _rawReads;
        private string _level = "0";
        private string _aPlus = "0";
        private string _aMinus = "0";
        private string _bPlus = "0";
        private string _bMinus = "0";
        private string _sensorName = "";
        private string _thermOut = "";
        private string _vibOut = "";

        public StoredRead(long dateTime, string vwOut, string thermOut)
        {
            _dateTime = dateTime;
            _vibOut = vwOut;
            _thermOut = thermOut;
        }
        public StoredRead(long dateTime, string vwOut, string thermOut, string sensorName) : this(dateTime, vwOut, thermOut)
        {
            _sensorName = sensorName;
        }

        /// <summary>
        /// Goes through the raw-reads constructor, which sets VibOut to empty text, and then
        /// overwrites it with vwOut.
        /// </summary>
        public StoredRead(long dateTime, double[] rawReads, string vwOut, string thermOut, string sensorName)
            : this(dateTime, rawReads, thermOut)
        {
            _vibOut = vwOut;
            _sensorName = sensorName;
        }
        
        public StoredRead(long dateTime, double[] rawReads, string thermOut) : this(dateTime, "", thermOut)
        {
            _rawReads = rawReads;   
        }
        
        
        /// <summary>
        /// Sets only the level and the A/B values; the time stays 0 and RawReads stays null.
        /// </summary>
        public StoredRead(string level, string aPlus, string aMinus, string bPlus, string bMinus)
        {
            _level = level;
            _aPlus = aPlus;
            _aMinus = aMinus;
            _bPlus = bPlus;
            _bMinus = bMinus;
        }

        /// <summary>
        /// Month-first text with a 24-hour clock; the '/' and ':' separators follow the current
        /// culture's date settings.
        /// </summary>
        public string DateStored
        {
            get
            {
                DateTime dateTime = new DateTime(_dateTime);
                return dateTime.ToString("MM/dd/yyyy HH:mm:ss");
            }
        }

        public string VibOut
        {
            get
            {
                return _vibOut;
            }
        }

        public string ThermOut
        {
            get
            {
                return _thermOut;
            }
        }

        public DateTime DateAndTime
        {
            get{return new DateTime(_dateTime);}
        }

        public double[] RawReads
        {
            get { return _rawReads; }
        }

        public string SensorName
        {
            get { return _sensorName; }
        }

        public string Level
        {
            get { return _level; }
        }

        public string Aminus
        {
            get { return _aMinus; }
        }

        public string Aplus
        {
            get { return _aPlus; }
        }

        public string Bminus
        {
            get { return _bMinus; }
        }

        public string Bplus
        {
            get { return _bPlus; }
        }
    }
}
