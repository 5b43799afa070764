/*
 * Builds three small Canon JPEGs in a temporary folder. One ExifTool instance parses them in turn
 * and must report the model and firmware revision of each. The folder is deleted even when an
 * assertion fails.
 */
using System;
using System.IO;
using Xunit;

namespace CardSetup.Tests
{
    public class ExifToolTests
    {
        [Fact]
        public void ReadsModelAndRevisionFromCanonMakerNotes()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var known = Path.Combine(folder, "known photo.JPG");
            var unknown = Path.Combine(folder, "unknown.JPG");
            var noModelId = Path.Combine(folder, "no model id.JPG");
            // Photo.Write creates the folder. The assertions below expect these raw id and
            // revision values to read as PowerShot A1400 and 101C.
            Photo.Write(known, 0x3450000, 0x01010300, "Canon PowerShot A1400");
            Photo.Write(unknown, 0x7770000, 0x01000200, "Canon IXUS 190");
            Photo.Write(noModelId, null, 0x01000200, "Canon IXUS 185");
            try
            {
                using (var exifTool = new ExifTool())
                {
                    exifTool.Parse(known);
                    Assert.Equal("PowerShot A1400", exifTool.CameraModel);
                    Assert.Equal("101C", exifTool.FirmwareRevision);

                    // An id that exiftool doesn't know falls back to the Camera Model Name.
                    exifTool.Parse(unknown);
                    Assert.Equal("IXUS 190", exifTool.CameraModel);
                    Assert.Equal("100B", exifTool.FirmwareRevision);

                    // So does a photo that lacks the Canon Model ID tag.
                    exifTool.Parse(noModelId);
                    Assert.Equal("IXUS 185", exifTool.CameraModel);

                    // A path that does not exist must raise FileNotFoundException.
                    Assert.Throws<FileNotFoundException>(() => exifTool.Parse(Path.Combine(folder, "missing.JPG")));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
