using System.IO;

namespace JallaNix.ImporterExporter
{
    /// <summary>
    /// File work around configuration elements.
    /// </summary>
    public class ImportExport
    {
        /// <summary>
        /// Removes the folder an element left at the path, with all it holds.
        /// </summary>
        public static void CleanUp(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
