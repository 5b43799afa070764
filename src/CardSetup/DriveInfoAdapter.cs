/*
 * Exposes a System.IO.DriveInfo through IDriveInfo and passes most members straight through. It
 * adds a writability probe that creates a file, root-relative path building, boot sector access
 * through DriveInfo extension methods, and rounded size strings for display. Because the
 * constructor is internal, callers get instances through GetDrives. ToString joins the readiness,
 * size and label members into one line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CardSetup.Utils;

namespace CardSetup
{
    /// <summary>
    /// Adapter for .NET DriveInfo class.
    /// </summary>
    public class DriveInfoAdapter : IDriveInfo
    {
        private readonly DriveInfo driveInfo;
        /// <summary>
        /// 2^30 is 1,073,741,824, which still fits in an int.
        /// </summary>
        private const int GB = 1024 * 1024 * 1024;

        internal DriveInfoAdapter(DriveInfo driveInfo)
        {
            this.driveInfo = driveInfo;
        }

        public static IEnumerable<IDriveInfo> GetDrives(bool removableOnly = true)
        {
            // The query is deferred, so the drives are enumerated and IsReady is checked each time
            // the result is iterated, not when GetDrives returns.
            return DriveInfo.GetDrives()
                .Where(driveInfo => !removableOnly || driveInfo.DriveType == DriveType.Removable)
                .Where(driveInfo => driveInfo.IsReady)
                .Select(driveInfo => new DriveInfoAdapter(driveInfo));
        }

        /// <summary>
        /// Gets drive name, e.g. "E:".
        /// </summary>
        public string Name
        {
            get { return driveInfo.GetDriveLetter(); }
        }

        /// <summary>
        /// Gets total drive size in bytes.
        /// </summary>
        public long TotalSize
        {
            get { return driveInfo.TotalSize; }
        }

        /// <summary>
        /// Gets amount of free space in bytes.
        /// </summary>
        public long TotalFreeSpace
        {
            get { return driveInfo.TotalFreeSpace; }
        }

        /// <summary>
        /// Gets volume label.
        /// </summary>
        public string VolumeLabel
        {
            get { return driveInfo.VolumeLabel; }
        }

        /// <summary>
        /// Gets drive root directory.
        /// </summary>
        public string RootDirectoryPath
        {
            get { return driveInfo.RootDirectory.FullName; }
        }

        /// <summary>
        /// Gets whether drive is ready or not.
        /// </summary>
        public bool IsReady
        {
            get { return driveInfo.IsReady; }
        }

        /// <summary>
        /// Gets file system name.
        /// </summary>
        public string DriveFormat
        {
            get { return driveInfo.DriveFormat; }
        }

        /// <summary>
        /// Gets whether this drive is writable or not.
        /// </summary>
        public bool IsWritable
        {
            // Each read creates a file on the drive and waits half a second, so this property is
            // slow and has side effects.
            get { return GetIsWritable(); }
        }

        /// <summary>
        /// Gets drive sector size in bytes.
        /// </summary>
        public int SectorSize
        {
            get { return (int) driveInfo.GetSectorSize(); }
        }

        /// <summary>
        /// Gets whether this drive is removable or not.
        /// </summary>
        public bool IsRemovable
        {
            get { return driveInfo.DriveType == DriveType.Removable; }
        }

        private bool GetIsWritable()
        {
            var tempFilePath = GetPathOnDrive("writetest");

            try
            {
                // The using blocks dispose in reverse order, so the File.Create stream closes
                // before the TemporaryFile is disposed.
                using (new TemporaryFile(tempFilePath))
                using (File.Create(tempFilePath))
                {
                    Thread.Sleep(500);
                    return File.Exists(tempFilePath);
                }
            }
            catch (IOException)
            {
                // Only an IOException counts as not writable. Other exceptions, such as
                // UnauthorizedAccessException, propagate to the caller.
                return false;
            }
        }

        public DirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption)
        {
            return driveInfo.RootDirectory.GetDirectories(searchPattern, searchOption);
        }

        public FileInfo[] GetFiles(string mask, SearchOption searchOption)
        {
            return driveInfo.RootDirectory.GetFiles(mask, searchOption);
        }

        public string GetPathOnDrive(params string[] names)
        {
            // Folds Path.Combine over the names starting from the root, so ("a", "b") on E: yields
            // "E:\a\b" and no names yields the root itself.
            return names.Aggregate(driveInfo.RootDirectory.FullName, Path.Combine);
        }

        public byte[] ReadBootSector()
        {
            return driveInfo.ReadBootSector();
        }

        public void WriteBootSector(byte[] bytes)
        {
            driveInfo.WriteBootSector(bytes);
        }

        internal static string GetTotalSizeString(long size)
        {
            // Rounds to the nearest power of two on a log2 scale. For 7.5 GB, log2 is about 2.91,
            // which rounds to 3 and gives "8 GB". For 0.3 GB, log2 is about -1.74, which rounds to
            // -2 and gives 0.25, shown as "<1 GB". A size of 0 gives negative infinity, and 2 to
            // that power is 0, also "<1".
            var log = Math.Log(size/(double) GB, 2);
            var roundedGB = Math.Pow(2, Math.Round(log));
            var str = roundedGB < 1 ? "<1" : roundedGB.ToString(CultureInfo.InvariantCulture);
            return string.Format("{0} GB", str);
        }

        internal static string GetFreeSpaceString(long size)
        {
            // Plain rounding of the gigabyte count using Math.Round's default round-half-to-even:
            // 0.5 GB rounds to 0 and shows "<1 GB", while 1.4 GB shows "1 GB".
            var roundedGB = Math.Round(size/(double) GB);
            var str = roundedGB < 1 ? "<1" : roundedGB.ToString(CultureInfo.InvariantCulture);
            return string.Format("{0} GB", str);
        }

        public override string ToString()
        {
            var sb = new StringBuilder(Name);
            Action<string> append = s => sb.AppendFormat(", {0}", s);
            // Size and label are read only for a ready drive. Output looks like "E:, Ready, 8 GB
            // (3 GB free), [no label]" or just "E:, [--]".
            append(IsReady ? "Ready" : "[--]");
            if (IsReady)
            {
                var totalSizeStr = GetTotalSizeString(TotalSize);
                var freeSpaceStr = GetFreeSpaceString(TotalFreeSpace);

                var sizeStr = string.Format("{0} ({1} free)", totalSizeStr, freeSpaceStr);
                append(sizeStr);

                var label = string.IsNullOrWhiteSpace(VolumeLabel) ? "[no label]" : VolumeLabel;
                append(label);
            }
            return sb.ToString();
        }
    }
}
