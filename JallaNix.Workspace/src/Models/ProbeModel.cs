/*
 * Maps probe type names to ProbeType values by their index in _typeNames.
 */
using System;

namespace JallaNix.Workspace.Models
{
    public class ProbeModel
    {
        private static String[] _typeNames = { "Analog", "Digital", "Compass", "Tiltmeter", "Digital Tiltmeter", "IPI String", "Manual", "Data Logger", "Pressure", "Invalid" };
        private ProbeType _type = ProbeType.INVALID;

        private ProbeModel(ProbeType type)
        {
            _type = type;
        }

        public static String[] TypeNames
        {
            get { return _typeNames; }
        }

        public static ProbeType GetType(String typeName)
        {
            // The match is exact and case-sensitive. The last entry is never compared, so
            // "Invalid" and any unknown name both give ProbeType.INVALID.
            for (int i = 0; i < _typeNames.Length - 1; i++)
            {
                if (_typeNames[i] == typeName) return (ProbeType)i;
            }
            return ProbeType.INVALID;
        }
    }
}
