using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CardSetup.Utils;

namespace CardSetup
{
    /// <summary>
    /// EXIF metatags reader class.
    /// </summary>
    public class ExifTool : IExifTool, IDisposable
    {
        private const string CanonModelIdTag = "Canon Model ID";
        private const string FirmwareRevisionTag = "Firmware Revision";
        private const string CameraModelNameTag = "Camera Model Name";

        private readonly TemporaryFile tempFile;

        /// <summary>
        /// Creates new instance of ExifTool.
        /// </summary>
        public ExifTool()
        {
            // The executable is extracted once per instance and lives until Dispose.
            tempFile = ResourceUtils.ExtractResource("exiftool.exe");
        }

        /// <summary>
        /// Gets path of extracted exiftool.exe.
        /// </summary>
        public string ExeFilePath
        {
            get { return tempFile.FilePath; }
        }

        /// <summary>
        /// Gets camera model parsed from image file.
        /// </summary>
        public string CameraModel { get; private set; }

        /// <summary>
        /// Gets firmware revision parsed from image file.
        /// </summary>
        public string FirmwareRevision { get; private set; }

        /// <summary>
        /// Parse exif metatags from specified image file.
        /// </summary>
        /// <param name="fileName"></param>
        public void Parse(string fileName)
        {
            EnsureFileExists(fileName);

            // The file name is quoted so a path with spaces stays one argument.
            var args = string.Format("\"{0}\" -MakerNotes:CanonModelID -MakerNotes:FirmwareRevision -Model",
                fileName);
            var output = ProcessInvoker.ExecuteWith(tempFile.FilePath, args, new string[0]);
            var lines = output.StdOut.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);

            ReadCameraModel(lines);
            ReadFirmwareRevision(lines);
        }

        private void ReadCameraModel(IEnumerable<string> lines)
        {
            CameraModel = ReadTagValue(lines, CanonModelIdTag);

            // Workaround, because some models lack this tag
            // or its value is "Unknown Camera Something" string
            if (IsCameraModelUnknown())
            {
                CameraModel = ReadTagValue(lines, CameraModelNameTag);
            }

            // Removes "Canon" anywhere in the value, so "Canon EOS 5D" becomes "EOS 5D".
            CameraModel = CameraModel.Replace("Canon", "").Trim();
        }

        private bool IsCameraModelUnknown()
        {
            // An empty string (the tag is missing) or the word anywhere in it, in any case.
            return CameraModel.Length == 0 || CameraModel.ToLower().Contains("unknown");
        }

        private void ReadFirmwareRevision(IEnumerable<string> lines)
        {
            var revision = ReadTagValue(lines, FirmwareRevisionTag);
            FirmwareRevision = ConvertRevision(revision);
        }

        /// <summary>
        /// Takes the first line that starts with the tag name and keeps the text after its last
        /// colon, so a value containing ':' keeps only its final piece. A missing tag yields an
        /// empty string.
        /// </summary>
        private static string ReadTagValue(IEnumerable<string> lines, string tagName)
        {
            var tagLine = lines.FirstOrDefault(s => s.StartsWith(tagName));
            if (string.IsNullOrEmpty(tagLine))
            {
                return string.Empty;
            }
            var tagValue = tagLine.Split(new[] {':'}, StringSplitOptions.RemoveEmptyEntries).Last();
            return tagValue.Trim();
        }

        /// <summary>
        /// Expects "&lt;version&gt; rev &lt;number&gt;". "1.1.3 rev 2.00" gives "113" plus 'B' (1
        /// maps to A, 2 to B), so "113B". Without " rev ", parts[1] throws
        /// IndexOutOfRangeException, and any fraction of the number is dropped.
        /// </summary>
        private static string ConvertRevision(string revision)
        {
            if (string.IsNullOrEmpty(revision))
            {
                return string.Empty;
            }
            var parts = revision.Split(new[] {" rev "}, StringSplitOptions.RemoveEmptyEntries);
            var revisionNumber = parts[0].Replace(".", "");
            var revisionValue = (int) double.Parse(parts[1],
                NumberStyles.Number, NumberFormatInfo.InvariantInfo);
            var revisionLetter = (char) ('A' + revisionValue - 1);
            return string.Format("{0}{1}", revisionNumber, revisionLetter);
        }

        private static void EnsureFileExists(string fileName)
        {
            var fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists)
            {
                throw Exceptions.FileNotFound(fileName);
            }
        }

        #region Dispose

        ~ExifTool()
        {
            Dispose();
            GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            tempFile.Dispose();
        }

        #endregion
    }
}
