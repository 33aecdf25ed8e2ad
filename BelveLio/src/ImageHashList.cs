/*
 * A static dictionary that maps string keys to integer image indexes, shared within the assembly.
 */
using System.Collections.Generic;
using System.Windows.Forms;

class ImageHashList
{
    internal static Dictionary<string, int> ImageIndexes;
}
