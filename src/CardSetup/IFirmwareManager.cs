using System;
using Mars.Common;
using System.Collections.Generic;

namespace CardSetup
{
    /// <summary>
    /// Every query is keyed by the camera model together with its firmware revision. Two revisions
    /// of one model can therefore differ in bundle, warning and volume rules. GetBundleName and
    /// ReadBundleData refer to the same bundle for a given pair. GetWarning signals that no warning
    /// applies with an empty string. UseFat16For4GbVolume concerns only volumes up to 4GB, and
    /// SupportsLargeVolume concerns volumes of 64GB and above.
    /// </summary>
    public interface IFirmwareManager
    {
        /// <summary>
        /// Gets a value indicating whether the camera supports the definite firmware
        /// </summary>
        /// <param name="model">Camera model name</param>
        /// <param name="revision">Camera firmware revision</param>
        /// <returns>Value of true if camera supports firmware; otherwise, false</returns>
        bool IsFirmwareSupported(string model, string revision);

        /// <summary>
        /// Gets bundle file name that is relevant to definite firmware
        /// </summary>
        /// <param name="model">Camera model name</param>
        /// <param name="revision">Camera firmware revision</param>
        /// <returns>Bundle file name</returns>
        string GetBundleName(string model, string revision);

        /// <summary>
        /// Gets bundle file data that is relevant to definite firmware
        /// </summary>
        /// <param name="model">Camera model name</param>
        /// <param name="revision">Camera firmware revision</param>
        /// <returns>Byte array that contains bundle data</returns>
        byte[] ReadBundleData(string model, string revision);

        /// <summary>
        /// Gets a list of Firmware objects supported by the manager
        /// </summary>
        IEnumerable<Firmware> Firmwares { get; }

        /// <summary>
        /// Gets a message about installing the firmware on non-factory settings.
        /// </summary>
        /// <param name="model">Camera model name</param>
        /// <param name="revision">Camera firmware revision</param>
        /// <returns>String that contains a message. It's empty if a warning doesn't exists.</returns>
        string GetWarning(string model, string revision);

        /// <summary>
        /// Gets a value indicating whether the camera supports 64GB+ volume
        /// </summary>
        /// <param name="model">Camera model name</param>
        /// <param name="revision">Camera firmware revision</param>
        /// <returns>Value of true if camera supports 64GB+ volume; otherwise, false</returns>
        bool SupportsLargeVolume(string model, string revision);

        /// <summary>
        /// Gets a value indicating whether the camera card format must be FAT16 only if volume &lt;= 4GB
        /// </summary>
        /// <param name="model">Camera model name</param>
        /// <param name="revision">Camera firmware revision</param>
        /// <returns>Value of true if camera card format must be FAT16 if 4GB; otherwise, false</returns>
        bool UseFat16For4GbVolume(string model, string revision);
    }
}
