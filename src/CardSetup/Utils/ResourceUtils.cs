using System;
using System.IO;
using CardSetup.Properties;

namespace CardSetup.Utils
{
    internal static class ResourceUtils
    {
        /// <summary>
        /// Writes the binary resource to a file of the same name in a new folder under the temp
        /// folder, so every call gets a file of its own.
        /// </summary>
        public static TemporaryFile ExtractResource(string name)
        {
            var data = Resources.ResourceManager.GetObject(name) as byte[];
            if (data == null) throw Exceptions.CantGetBinaryResource(name);

            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var tempFile = new TemporaryFile(Path.Combine(folder.FullName, name));
            File.WriteAllBytes(tempFile.FilePath, data);
            return tempFile;
        }
    }
}
