/*
 * Gives raw access to the first sector of a volume. The drive letter is opened as a \\.\X: device
 * path through kernel32 CreateFile, and the handle is wrapped in a FileStream. GetSectorSize uses
 * GetDiskFreeSpace to learn the sector length, and both ReadBootSector and WriteBootSector use
 * that length to size the transfer. Each call opens and closes its own handle.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace CardSetup.Utils
{
    /// <summary>
    /// Raw volume access through kernel32; Windows only.
    /// </summary>
    internal static class DriveInfoExtensions
    {
        /// <summary>
        /// Access, share and creation flags passed to CreateFile.
        /// </summary>
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        private const uint FileShareRead = 1;
        private const uint FileShareWrite = 2;
        private const uint OpenExisting = 3;

        /// <summary>
        /// "E:\" gives "E:".
        /// </summary>
        public static string GetDriveLetter(this DriveInfo driveInfo)
        {
            // Only trailing backslashes are cut, so a name without one comes back unchanged.
            return driveInfo.Name.TrimEnd('\\');
        }

        public static uint GetSectorSize(this DriveInfo driveInfo)
        {
            uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
            if (!GetDiskFreeSpace(driveInfo.RootDirectory.FullName, out sectorsPerCluster, out bytesPerSector,
                out freeClusters, out totalClusters))
            {
                // With SetLastError set on the import, this picks up the Win32 error code of the
                // failed call.
                throw new Win32Exception();
            }
            return bytesPerSector;
        }

        /// <summary>
        /// Reads the first sector of the volume.
        /// </summary>
        public static byte[] ReadBootSector(this DriveInfo driveInfo)
        {
            // The buffer is exactly one sector long, for example 512 bytes.
            var bytes = new byte[driveInfo.GetSectorSize()];
            using (var stream = OpenVolume(driveInfo, FileAccess.Read))
            {
                var read = 0;
                while (read < bytes.Length)
                {
                    // Read may return fewer bytes than asked, so the loop keeps reading; 0 means
                    // the volume ended early.
                    var count = stream.Read(bytes, read, bytes.Length - read);
                    if (count == 0) throw new EndOfStreamException();
                    read += count;
                }
            }
            return bytes;
        }

        /// <summary>
        /// Writes one sector at the start of the volume.
        /// </summary>
        public static void WriteBootSector(this DriveInfo driveInfo, byte[] bytes)
        {
            // A null buffer or one of any other length than a sector is refused before the volume
            // is opened.
            if (bytes == null || bytes.Length != driveInfo.GetSectorSize())
            {
                throw Exceptions.BufferLengthIsOutOfRange();
            }
            using (var stream = OpenVolume(driveInfo, FileAccess.ReadWrite))
            {
                // The stream starts at position 0, so this overwrites sector 0.
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static FileStream OpenVolume(DriveInfo driveInfo, FileAccess access)
        {
            var drive = driveInfo.GetDriveLetter();
            // Reading asks only for read access; any other access asks for both.
            var desiredAccess = access == FileAccess.Read ? GenericRead : GenericRead | GenericWrite;
            // Shared read and write, so the open succeeds while other handles to the volume are
            // open.
            var handle = CreateFile(@"\\.\" + drive, desiredAccess, FileShareRead | FileShareWrite,
                IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);
            if (handle.IsInvalid)
            {
                throw Exceptions.CantOpenDrive(drive);
            }
            // The FileStream takes the handle and closes it when disposed.
            return new FileStream(handle, access);
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode,
            IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool GetDiskFreeSpace(string rootPathName, out uint sectorsPerCluster,
            out uint bytesPerSector, out uint numberOfFreeClusters, out uint totalNumberOfClusters);
    }
}
