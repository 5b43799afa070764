/*
 * Exercises boot-sector writing and drive formatting against TestDrive disk images. Each test
 * builds its own image and disposes it. The debug-output test changes Program's shared switches
 * and restores them in a finally block, so later tests see none set.
 */
using System;
using CardSetup.Properties;
using Xunit;

namespace CardSetup.Tests
{
    public class DriveTests
    {
        private const long MB = 1024 * 1024;

        [Fact]
        public void BootSectorValueIsWrittenAtItsOffset()
        {
            using (var drive = new TestDrive())
            {
                // A fresh image is all zeros, so the value starts absent; after WriteValue the
                // eight ASCII bytes must sit at offset 0x40.
                var bootDisk = new BootSectorReaderWriter(drive, 0x40, "BOOTDISK");
                Assert.False(bootDisk.IsValueExists());

                bootDisk.WriteValue();

                Assert.True(bootDisk.IsValueExists());
                Assert.Equal("BOOTDISK", drive.BootSectorText(0x40, 8));
            }
        }

        [Fact]
        public void WriteThatDoesNotTakeThrows()
        {
            // DropsWrites turns WriteBootSector into a no-op, so the sector never changes and
            // WriteValue is expected to throw rather than return quietly.
            using (var drive = new TestDrive { DropsWrites = true })
            {
                Assert.Throws<ApplicationException>(() => new BootSectorReaderWriter(drive, 0x1E0, "BOOTDISK").WriteValue());
            }
        }

        [Fact]
        public void FormatComFormatsImageAsFat32WithLabel()
        {
            using (var drive = new TestDrive(64 * MB))
            {
                new DriveFormatter(drive, FileSystems.FAT32, "MYCARD", ClusterSize.DefaultFAT32).FormatDrive();

                // These offsets are FAT32 boot sector fields: file-system type at 0x52, an 11-byte
                // space-padded volume label at 0x47, and sectors per cluster at 0x0D. Here 64
                // sectors of 512 bytes make 32 KB clusters.
                Assert.Equal("FAT32   ", drive.BootSectorText(0x52, 8));
                Assert.Equal("MYCARD     ", drive.BootSectorText(0x47, 11));
                Assert.Equal(64, drive.ReadBootSector()[0x0D]);
            }
        }

        [Fact]
        public void FormatErrorCarriesFormatComOutputOnlyInDebug()
        {
            using (var drive = new TestDrive())
            {
                // Pointing Name at a path that does not exist makes the format fail.
                drive.Name = drive.Name + ".missing";
                var formatter = new DriveFormatter(drive, FileSystems.FAT32, "CARD", ClusterSize.DefaultFAT32);

                var error = Assert.Throws<ApplicationException>(() => formatter.FormatDrive());
                Assert.Equal(string.Format(Resources.Exceptions_FormatDriveError, drive.Name), error.Message);

                Program.SetSwitches(new[] {"/debug"});
                try
                {
                    // Assert.Throws matches the exact type, so in debug mode the error must be a
                    // plain Exception carrying format.com's own prompt text, not the localized
                    // ApplicationException.
                    var debugError = Assert.Throws<Exception>(() => formatter.FormatDrive());
                    Assert.Contains("Insert new disk for drive " + drive.Name, debugError.Message);
                }
                finally
                {
                    Program.SetSwitches(new string[0]);
                }
            }
        }
    }
}
