/*
 * Unpacks a zip archive held in memory into a destination folder, overwriting existing files
 * without asking, and re-raises each of the library's extract progress events with this extractor
 * as the sender.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace CardSetup
{
    internal class ZipExtractor : IZipExtractor
    {
        public event EventHandler<ExtractProgressEventArgs> ExtractProgress;

        public void Extract(byte[] data, string destPath)
        {
            using (var stream = new MemoryStream(data))
            using (var zip = ZipFile.Read(stream))
            {
                zip.ExtractProgress += (sender, e) => ExtractProgress?.Invoke(this, e);
                zip.ExtractAll(destPath, ExtractExistingFileAction.OverwriteSilently);
            }
        }
    }
}
