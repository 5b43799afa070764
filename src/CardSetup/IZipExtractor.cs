/*
 * Declares extraction of in-memory zip data into a destination path, with progress reported
 * through an event.
 */
using System;
using Ionic.Zip;

namespace CardSetup
{
    internal interface IZipExtractor
    {
        void Extract(byte[] data, string destPath);
        event EventHandler<ExtractProgressEventArgs> ExtractProgress;
    }
}
