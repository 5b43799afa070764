using System;
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.Linq;

namespace CardSetup
{
    /// <summary>
    /// Drive abstraction for card checks. Name, sizes, label, root, format and readiness follow the
    /// meaning of System.IO.DriveInfo, with sizes in bytes. Write protection, sector size,
    /// removability and raw boot-sector access go beyond that. WriteBootSector replaces the sector
    /// the device boots from. GetPathOnDrive joins its parts in the order given, normally starting
    /// with RootDirectoryPath.
    /// </summary>
    public interface IDriveInfo
    {
        /// <summary>
        /// Gets the drive name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the total size of storage space on a drive, in bytes.
        /// </summary>
        long TotalSize { get; }

        /// <summary>
        /// Gets the total amount of free space available on a drive, in bytes.
        /// </summary>
        long TotalFreeSpace { get; }

        /// <summary>
        /// Gets a drive's volume label.
        /// </summary>
        string VolumeLabel { get; }

        /// <summary>
        /// Gets the root directory of a drive.
        /// </summary>
        string RootDirectoryPath { get; }

        /// <summary>
        /// Gets the file format name of a drive, such as NTFS or FAT32.
        /// </summary>
        string DriveFormat { get; }

        /// <summary>
        /// Gets a value that indicates whether a drive is ready.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Gets a value that determines whether this drive is write protected.
        /// </summary>
        bool IsWritable { get; }

        /// <summary>
        /// Gets sector size on this drive (in bytes).
        /// </summary>
        int SectorSize { get; }

        /// <summary>
        /// Gets a value that determines whether this drive is removable.
        /// </summary>
        bool IsRemovable { get; }

        /// <summary>
        /// Reads bootsector from device.
        /// </summary>
        /// <returns>Byte array containing bootsector data.</returns>
        byte[] ReadBootSector();

        /// <summary>
        /// Overwrites bootsector on device.
        /// </summary>
        /// <param name="bytes">Byte array containing data to write.</param>
        void WriteBootSector(byte[] bytes);

        /// <summary>
        /// Searches for specified files located on this drive.
        /// </summary>
        /// <param name="mask">Search pattern.</param>
        /// <param name="searchOption">On or more values, enumeration options.</param>
        ///
        FileInfo[] GetFiles(string mask, SearchOption searchOption);

        /// <summary>
        /// Gets path to file or directory located on this drive. 
        /// Usage: string pathToMlDir = driveInfo.GetPathOnDrive(RootDirectoryPath, "ML");
        /// </summary>
        /// <param name="names">One or several strings creating proper path to file/dir (eg. root dir path, directory name, subdirectory name, filename)</param>
        /// <returns>Full path to file/dir.</returns>
        string GetPathOnDrive(params string[] names);

        /// <summary>
        /// Searches for directories located on this drive.
        /// </summary>
        /// <param name="searchPattern">Search pattern.</param>
        /// <param name="searchOption">On or more values, enumeration options.</param>
        DirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption);
    }
}
