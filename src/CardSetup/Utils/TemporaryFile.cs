/*
 * Holds a path and deletes that file on Dispose; ExtractResource returns one for each resource it
 * writes.
 */
using System;
using System.IO;

namespace CardSetup.Utils
{
    /// <summary>
    /// A file that is deleted on Dispose.
    /// </summary>
    public class TemporaryFile : IDisposable
    {
        public TemporaryFile(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        public void Dispose()
        {
            // A missing file is skipped, so further Dispose calls do nothing.
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
    }
}
