/*
 * Stores a .NET numeric format string once and applies it to each double passed to Format.
 */
namespace JallaNix.Workspace.Conversions
{
    public class DecimalFormat
    {
        private string _myFormat =  "";

        public DecimalFormat ( string format ) {
            _myFormat = format;
        }

        public string Format (double val) {
            return val.ToString(_myFormat);
        }
    }
}
