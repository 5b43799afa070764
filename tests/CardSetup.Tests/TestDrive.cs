/*
 * Provides test doubles. TestDrive implements IDriveInfo over a temporary folder that holds a disk
 * image file and a root directory. Boot sector reads and writes go to the start of the image,
 * while file queries and paths resolve under the root folder. Photo writes minimal JPEGs that hold
 * only a Canon make, a model name and Canon maker notes. Disposing a TestDrive deletes the whole
 * folder, image included.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Program's switches and the thread's culture are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CardSetup.Tests
{
    /// <summary>
    /// A card: Name is the path of a disk image whose first sector is the boot sector, and the
    /// root is a folder beside it.
    /// </summary>
    internal class TestDrive : IDriveInfo, IDisposable
    {
        /// <summary>
        /// A GUID-named folder per instance keeps different drives' files apart. Dispose deletes it
        /// with everything inside.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TestDrive(long imageSize = 512)
        {
            RootDirectoryPath = Directory.CreateDirectory(Path.Combine(folder, "root")).FullName;
            Name = Path.Combine(folder, "card.img");
            // SetLength on a new file fills it with zeros. The default 512 bytes is therefore
            // exactly one blank sector, and callers pass larger sizes where a format needs them.
            using (var image = File.Create(Name)) image.SetLength(imageSize);
            TotalSize = imageSize;
            VolumeLabel = "CARD";
            DriveFormat = FileSystems.FAT32;
            IsWritable = true;
        }

        public string Name { get; set; }
        public long TotalSize { get; set; }
        /// <summary>
        /// Free space always equals the total, as if the card were empty.
        /// </summary>
        public long TotalFreeSpace { get { return TotalSize; } }
        public string VolumeLabel { get; set; }
        public string RootDirectoryPath { get; private set; }
        public string DriveFormat { get; set; }
        public bool IsReady { get { return true; } }
        public bool IsWritable { get; set; }
        public int SectorSize { get { return 512; } }
        public bool IsRemovable { get { return true; } }
        public bool DropsWrites { get; set; }

        public byte[] ReadBootSector()
        {
            // Reads the whole image file and keeps its first 512 bytes.
            return File.ReadAllBytes(Name).Take(SectorSize).ToArray();
        }

        public void WriteBootSector(byte[] bytes)
        {
            // Discards the write silently, so tests can check that a write which never lands is
            // detected.
            if (DropsWrites) return;
            // OpenWrite does not truncate the file, so only the first bytes.Length bytes change
            // and the rest of the image survives.
            using (var image = File.OpenWrite(Name)) image.Write(bytes, 0, bytes.Length);
        }

        public FileInfo[] GetFiles(string mask, SearchOption searchOption)
        {
            return new DirectoryInfo(RootDirectoryPath).GetFiles(mask, searchOption);
        }

        public string GetPathOnDrive(params string[] names)
        {
            // Folds each name onto the root: ("DCIM", "100CANON") gives root/DCIM/100CANON, and no
            // names at all gives the root itself.
            return names.Aggregate(RootDirectoryPath, Path.Combine);
        }

        public DirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption)
        {
            return new DirectoryInfo(RootDirectoryPath).GetDirectories(searchPattern, searchOption);
        }

        public string BootSectorText(int offset, int length)
        {
            // Decodes as ASCII so tests can compare fixed-width boot sector fields, padding
            // included.
            return Encoding.ASCII.GetString(ReadBootSector(), offset, length);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }

    internal static class Photo
    {
        /// <summary>
        /// Writes a JPEG holding only EXIF: Make "Canon", the model name, and Canon maker notes
        /// with the Canon Model ID (tag 0x10) and the firmware revision (tag 0x1E). Without an id,
        /// that entry goes under tag 0xFFFF, which Canon maker notes don't define.
        /// </summary>
        public static void Write(string path, uint? canonModelId, uint firmwareRevision, string modelName)
        {
            var make = Encoding.ASCII.GetBytes("Canon\0");
            var model = Encoding.ASCII.GetBytes(modelName + "\0");
            // Offsets count from the TIFF header. The 8 header bytes plus IFD0's count, three
            // 12-byte entries and next-IFD link put Make at 50. With "Canon PowerShot A1400", 22
            // bytes with its terminator, the model runs from 56 to 78. The one-entry Exif IFD
            // starts at 78, and the maker notes follow at 96.
            var makeOffset = 8 + 2 + 3 * 12 + 4;
            var modelOffset = makeOffset + make.Length;
            var exifOffset = modelOffset + model.Length;
            var makerNoteOffset = exifOffset + 2 + 12 + 4;

            var tiff = new MemoryStream();
            var writer = new BinaryWriter(tiff);
            // "II" declares little-endian order, which matches BinaryWriter, and the int 8 points
            // at IFD0 right after the header.
            writer.Write(Encoding.ASCII.GetBytes("II*\0"));
            writer.Write(8);
            writer.Write((short) 3);
            WriteEntry(writer, 0x10F, 2, make.Length, (uint) makeOffset);
            WriteEntry(writer, 0x110, 2, model.Length, (uint) modelOffset);
            WriteEntry(writer, 0x8769, 4, 1, (uint) exifOffset);
            writer.Write(0);
            writer.Write(make);
            writer.Write(model);
            writer.Write((short) 1);
            // The maker note's byte count is the size of its own IFD: a 2-byte count, two 12-byte
            // entries and a 4-byte link, 30 bytes in all.
            WriteEntry(writer, 0x927C, 7, 2 + 2 * 12 + 4, (uint) makerNoteOffset);
            writer.Write(0);
            writer.Write((short) 2);
            // Both maker-note values are single LONGs stored inline in their entries, so they need
            // no separate data area.
            WriteEntry(writer, (ushort) (canonModelId.HasValue ? 0x10 : 0xFFFF), 4, 1, canonModelId ?? 0);
            WriteEntry(writer, 0x1E, 4, 1, firmwareRevision);
            writer.Write(0);

            var exif = Encoding.ASCII.GetBytes("Exif\0\0").Concat(tiff.ToArray()).ToArray();
            // The APP1 length counts its own two bytes but not the marker, and it is written
            // big-endian. In the example above, 126 TIFF bytes become 132 with the Exif prefix, so
            // the length is 134.
            var length = exif.Length + 2;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Wraps the single segment between the JPEG start and end markers, with no image data
            // at all.
            File.WriteAllBytes(path, new byte[] {0xFF, 0xD8, 0xFF, 0xE1, (byte) (length >> 8), (byte) length}
                .Concat(exif).Concat(new byte[] {0xFF, 0xD9}).ToArray());
        }

        private static void WriteEntry(BinaryWriter writer, ushort tag, ushort type, int count, uint value)
        {
            writer.Write(tag);
            writer.Write(type);
            writer.Write(count);
            writer.Write(value);
        }
    }
}
