/*
 * Parses version text such as "V1.1.0 USB" into a major number, a minor number and an IOType, and
 * formats them back as "V{major}.{minor}.{type}". The first digit of the third dotted number picks
 * the IOType, with USB = 0, RS232 = 1 and RADIO = 2.
 */
using System;

namespace BelveLio.utils
{
    public class SoftwareVersion
    {
        public enum IOType { USB, RS232, RADIO };
        private SoftwareVersion.IOType _ioType;
        /// <summary>
        /// -99 marks a number that was not parsed.
        /// </summary>
        private Int32 _majorRevision = -99;
        private Int32 _minorRevision = -99;
        
        /// <summary>
        /// V1.1.0 USB
        /// </summary>
        /// <param name="version"></param>
        public SoftwareVersion(string version)
        {
            // With null or empty text both numbers stay at -99 and IoType keeps its default, USB,
            // so ToString gives "V-99.-99.0".
            if (String.IsNullOrEmpty(version)) return;
            string[] parts = version.Split(' ');
            // Only the text before the first space is parsed, without its "V"; the trailing word
            // is ignored.
            string[] verParts = parts[0].TrimStart('V', 'v').Split('.');
            // When the text has fewer than three dotted parts, the IO type stays at value 1,
            // RS232.
            _ioType = parseIOType("1");
            // For "V1.1.0 USB" this gives major 1, minor 1 and USB from "0". A part that is not a
            // number stops the loop and leaves later fields unchanged: "V2.x.1" gives major 2,
            // minor -99 and RS232. Parts after the third are ignored.
            for (int i = 0; i < verParts.Length; i++)
            {
                try
                {
                    switch (i)
                    {
                        case 0:
                            _majorRevision = Int32.Parse(verParts[i]);
                            break;
                        case 1:
                            _minorRevision = Int32.Parse(verParts[i]);
                            break;
                        case 2:
                            _ioType = parseIOType(verParts[i]);
                            break;
                    }
                }
                catch (FormatException)
                {
                    break;
                }
            }
        }
        public Int32 MajorRevision
        {
            get { return _majorRevision; }
        }
        public Int32 MinorRevision
        {
            get { return _minorRevision; }
        }
        public SoftwareVersion.IOType IoType
        {
            get { return _ioType; }
        }

        public SoftwareVersion.IOType parseIOType(string type)
        {
            // Only the first character is read, so "12" gives 1. An empty part makes Substring
            // throw ArgumentOutOfRangeException, which the constructor does not catch.
            int typeNum = Int32.Parse(type.Substring(0,1));
            return (IOType)typeNum;
        }       

        public override string ToString()
        {
            return String.Format("V{0}.{1}.{2}", _majorRevision, _minorRevision, (int)_ioType);
        }
    }
}
