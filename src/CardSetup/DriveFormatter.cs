/*
 * Formats a drive by building a format.com command line from the file system, label and cluster
 * size given at construction. It runs that command through FormatComInvoker and turns a nonzero
 * exit code into an exception. Global Program switches decide the quick and dismount flags and
 * which exception is thrown.
 */
using System;
using System.Text;
using CardSetup.Utils;
using NLog;

namespace CardSetup
{
    /// <summary>
    /// Formats drive using format.com.
    /// </summary>
    public class DriveFormatter
    {
        private readonly IDriveInfo driveInfo;
        private readonly string formatFileSystem;
        private readonly string volumeLabel;
        private readonly string clusterSize;

        /// <summary>
        /// Creates new instance of DriveFormatter.
        /// </summary>
        /// <param name="driveInfo">Drive to format.</param>
        /// <param name="formatFileSystem">File system to format as (FAT32 or FAT).</param>
        /// <param name="volumeLabel">Volume label.</param>
        /// <param name="clusterSize">Cluster size.</param>
        public DriveFormatter(IDriveInfo driveInfo, string formatFileSystem, string volumeLabel, string clusterSize)
        {
            Guard.ArgumentNotNull(driveInfo, "driveInfo");
            Guard.NotEmpty(formatFileSystem, "formatFileSystem");

            this.driveInfo = driveInfo;
            this.formatFileSystem = formatFileSystem;
            this.volumeLabel = volumeLabel;
            this.clusterSize = clusterSize;

            // volumeLabel is not guarded, so a null label throws NullReferenceException here. A
            // label containing any space is dropped entirely, which leaves an empty /V: value.
            if (volumeLabel.Contains(" "))
                this.volumeLabel = "";
        }

        /// <summary>
        /// Formats drive.
        /// </summary>
        public void FormatDrive()
        {
            logger.Info("Formatting drive {0}", driveInfo.Name);

            var formatArgs = BuildFormatArgs();

            var invoker = new FormatComInvoker("format.com");
            var processResult = invoker.Format(formatArgs);

            // Only the exit code decides failure. Stdout goes into the log and, in debug mode,
            // into the exception message.
            if (processResult.ExitCode != 0)
            {
                var error = string.Format("Drive format error: {0}", processResult.StdOut);
                logger.Error(error);

                if (Program.IsDebug) throw new Exception(error);

                throw Exceptions.FormatDriveError(driveInfo.Name);
            }
        }

        private string BuildFormatArgs()
        {
            var format = new StringBuilder();
            // Example: drive "E:", FAT32, label "CARD" and cluster "32K", with both Program
            // switches off, gives "E: /FS:FAT32 /V:CARD /A:32K /Q /X".
            format.AppendFormat("{0} /FS:{1} /V:{2}", driveInfo.Name, formatFileSystem, volumeLabel);

            // A null, empty or blank cluster size omits /A:, which leaves the choice to
            // format.com.
            if (!string.IsNullOrWhiteSpace(clusterSize))
            {
                format.AppendFormat(" /A:{0}", clusterSize);
            }

            if (!Program.NoQuickFormat)
            {
                format.Append(" /Q");
            }

            if (!Program.NoDisconnectFormat)
            {
                format.Append(" /X");
            }

            return format.ToString();
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
