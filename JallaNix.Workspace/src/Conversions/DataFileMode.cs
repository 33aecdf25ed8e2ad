/*
 * Pairs each data-file writing mode with a display label kept in a parallel array.
 */
using System;

namespace JallaNix.Workspace.Conversions
{
    public static class DataFileMode
    {
       public enum Type
        {
            APPEND,
            WRITE_NEW,
            WRITE_NEW_THEN_APPEND,
            Periodic
        }

       /// <summary>
       /// Order matches Type, so Names[(int)mode] gives that mode's label.
       /// </summary>
       private static String[] _names = { "Append to file", "Write to new file", "Write to new file, then append", "Write a new file each period" };
       public static String[] Names { get { return _names; } }
    }
}
