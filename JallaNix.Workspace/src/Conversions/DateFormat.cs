/*
 * Wraps a DateTime parsed from a date string whose layout is named by a format string such as
 * "julian" or "gregorian", optionally adding a time of day, and renders it as an OLE Automation
 * number, a day of year or a custom pattern. The names in _dateFormatTypes line up by index with
 * the Type enum and with _codes, which lets fromString and the private constructor turn a name
 * into an enum value or a code. Only the julian and gregorian layouts are parsed; any other name
 * leaves the current time in _dt.
 */
using System;
using System.Linq;

namespace JallaNix.Workspace.Conversions
{
    /**
     *  Represents a Date Format
     */
    public class DateFormat
    {
        private string code;

        private System.DateTime _dt;

        /// <summary>
        /// Position is the Type value; "julian" occurs at both 0 and 8, and lookups take the first
        /// match, so it always resolves to F0.
        /// </summary>
        public static string[] _dateFormatTypes = {
            "julian",       // index 0
            "month,day",    // 1
            "day,month",    // 2
            "year-month-day", // 3
            "ordinal",      // 4
            "MM/DD/yyyy",
            "yyyy,month,day",
            "gregorian",    // 7
            "julian",
	        "INVALID"};

        public enum Type {
          F0,
          F1,
          EURO,
          ISO,
          ORDINAL,
          MM_DD_YYYY,
          F1_EXPORT,
          GREGORIAN,
          VDV,
          INVALID
        }

        public static int  FULL = 0;
        public static int   LONG = 1;
        public static int   MEDIUM = 2;
        public static int  SHORT = 3;
        public static int  DEFAULT = MEDIUM;

        /// <summary>
        /// One code for each Type member; INVALID has "9", as in TimeFormat.
        /// </summary>
        private static string[] _codes = {
          "0",
          "1",
          "2",
          "3",
          "4",
          "5",
          "6",
          "7",
          "8",
          "9"};

        private string _type = "";

        /// <summary>
        /// Finds the index of dateType; if no entry matches, the loop ends at 10, which is replaced
        /// by INVALID, so the code becomes "9", while "gregorian" gives "7".
        /// </summary>
        private DateFormat (string dateType) {
          int j=0;
          _type = dateType;
          foreach(string str in _dateFormatTypes){
            if ( str == dateType ) {
              break;
            }
            j++;
          }

          if ( j >= _dateFormatTypes.Length) {
            j = (int)Type.INVALID;
          }
          code = j.ToString();
        }

        public DateFormat(String type, String date) {
            _type = type;
            _dt = ConvertDate(date);
        }

        public DateFormat(String type, String date, String time) {
            _type = type;
            _dt = ConvertDate(date);
            AddTime(time);
        }

        /// <summary>
        /// Julian input is four year digits then a day number, so a day part of "032" adds 31 days
        /// to January 1 and lands on February 1; gregorian input is yyyyMMdd and any other type
        /// returns DateTime.Now.
        /// </summary>
        private System.DateTime ConvertDate (String date) {
            string syear="";
            string smonth="";
            string sday="";
            DateTime convertedDate = DateTime.Now;

            switch (_type) {
              case "julian" :
                  try {
                      syear = date.Substring(0, 4);
                      sday = date.Substring(4);
                      convertedDate = new DateTime(int.Parse(syear), 1, 1);
                      convertedDate = convertedDate.AddDays(int.Parse(sday) -1);
                  }
                  catch (ParseException) {
                  }
                  break;
              case "gregorian":
                  syear = date.Substring(0, 4);
                  smonth = date.Substring(4, 2);
                  sday = date.Substring(6);
                  convertedDate = new DateTime(int.Parse(syear), int.Parse(smonth), int.Parse(sday));
                  break;
              default:
                  break;
            }

            return convertedDate;
        }

        /// <summary>
        /// Only julian dates take a time, added on top of the midnight from ConvertDate. The colon
        /// form is hh:mm or hh:mm:ss; otherwise "0930" gives 9 h 30 min and "093015" also adds 15
        /// s. Any failure is swallowed, keeping whatever hours or minutes were already added.
        /// </summary>
        private void AddTime(String time) {
            String hour = "";
            String minute = "";
            String second = "0";
          time = time.Trim();


          switch (_type) {
              case "julian":
            try {
                if (time.Contains(':')) {
                    string[] hhmm = time.Split(':');
                    hour = hhmm[0];
                    minute = hhmm[1];
                    if (hhmm.Length > 2) {
                        second = hhmm[2];
                    }
                }
                else {
                    hour = time.Substring(0, 2);
                    minute = time.Substring(2);
                    if (minute.Length > 2) {
                        minute = time.Substring(2, 2);
                        second = time.Substring(4, 2);
                    }
                }
                _dt = _dt.AddHours(double.Parse(hour));
                _dt = _dt.AddMinutes(double.Parse(minute));
                _dt = _dt.AddSeconds(double.Parse(second));
            }
            catch (ParseException) {
            }
            catch (Exception) {

            }
                  break;
              default:
                  break;
          }
        }

        /// <summary>
        /// OLE Automation value: whole days plus a fraction of a day, so 06:00 adds .25; the
        /// pattern keeps at least one decimal digit.
        /// </summary>
        public String ConvertToOrdinal() {
            return _dt.ToOADate().ToString("#.0############");
        }

        public String getCode() {
            return code;
        }

        public static String getCode(Type thisType) {
            return _codes[(int) thisType];
        }

  public String Format ( String formatString) {
    return _dt.ToString (formatString);
  }

  public String GetDayOfYear() {
      // Pads to three digits, so day 5 becomes "005".
      return _dt.DayOfYear.ToString("00#");
  }

  /// <summary>
  /// Returns the first matching index cast to Type, or INVALID when nothing matches.
  /// </summary>
  public static DateFormat.Type fromString(string value)
  {
          Type result = Type.INVALID;

      int j=0;
      foreach( String str in _dateFormatTypes){
        if ( str.Equals(value) ){
          result = (Type)j;
          break;
        }
        j++;
      }

      return result;
    }


  public string toString() {
    return _type;
  }
}
}
