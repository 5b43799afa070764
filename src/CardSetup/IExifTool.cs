namespace CardSetup
{
    /// <summary>
    /// CameraModel and FirmwareRevision describe the file most recently passed to Parse, so read
    /// them only after Parse.
    /// </summary>
    public interface IExifTool
    {
        /// <summary>
        /// Gets the camera model read from the parsed file.
        /// </summary>
        string CameraModel { get; }

        /// <summary>
        /// Gets the camera firmware revision read from the parsed file.
        /// </summary>
        string FirmwareRevision { get; }

        /// <summary>
        /// Reads camera information from the specified file.
        /// </summary>
        /// <param name="fileName">Path to the file.</param>
        void Parse(string fileName);
    }
}
