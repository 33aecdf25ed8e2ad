/*
 * Pairs each separator kind with a lower-case name in _names and a string in types, both listed in
 * the same order as the enum members.
 */
using System;

namespace JallaNix.Workspace.Models
{
    public static class DateSeparator
    {
        public enum Type
        {
            SLASH, DASH, DOT, INVALID
        }

        static string[] _names = new string[] { "slash", "dash", "dot", "INVALID" };

        public static string[] types = new string[] { "/", "-", ".", "9" };

        public static Type fromString(String value)
        {
            return Type.INVALID;
        }
    }
}
