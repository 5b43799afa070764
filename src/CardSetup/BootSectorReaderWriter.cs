/*
 * Reads and writes a fixed run of single-byte characters at a byte offset inside a drive's boot
 * sector, using the drive's own read and write calls. The constructor converts the string to bytes
 * once. IsValueExists compares those bytes in place. WriteValue patches a freshly read sector,
 * writes it back and then calls IsValueExists to confirm the bytes were stored.
 */
using System;
using System.Linq;
using NLog;

namespace CardSetup
{
    /// <summary>
    /// Small class for read and write string values in boot sector.
    /// </summary>
    internal class BootSectorReaderWriter
    {
        private readonly IDriveInfo driveInfo;
        private readonly int offset;
        private readonly string value;
        private readonly byte[] valueBytes;

        public BootSectorReaderWriter(IDriveInfo driveInfo, int offset, string value)
        {
            this.driveInfo = driveInfo;
            this.value = value;
            // Each char becomes one byte, and Convert.ToByte throws OverflowException for any char
            // above 255, so the value must fit in a single byte per character.
            this.valueBytes = value.Select(Convert.ToByte).ToArray();
            this.offset = offset;
        }

        public bool IsValueExists()
        {
            var bootSector = driveInfo.ReadBootSector();

            var checkOffset = offset;
            var valueExists = true;
            // An empty value matches trivially and returns true. A value that runs past the end of
            // the sector throws IndexOutOfRangeException.
            foreach (var valueByte in valueBytes)
            {
                if (bootSector[checkOffset] != valueByte)
                {
                    valueExists = false;
                    break;
                }
                checkOffset++;
            }
            return valueExists;
        }

        public void WriteValue()
        {
            var bootSector = driveInfo.ReadBootSector();
            for (var i = 0; i < valueBytes.Length; i++)
            {
                bootSector[offset + i] = valueBytes[i];
            }
            driveInfo.WriteBootSector(bootSector);

            // The check re-reads the sector, so a write the drive silently drops surfaces as an
            // ApplicationException before anything is logged.
            if (!IsValueExists()) throw new ApplicationException();

            logger.Info("Written \"{0}\"@0x{1:X}", value, offset);
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
