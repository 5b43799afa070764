/*
 * Pins small value behaviours: size strings, binary round-trips of DateTime and Version,
 * identity-based equality, and the language fallback. The last test changes the thread's UI
 * culture and the selected language. That shared state is one reason the assembly runs its tests
 * one at a time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Mars.Common.Tools;
using Xunit;

namespace CardSetup.Tests
{
    public class ValueTests
    {
        private const long GB = 1024 * 1024 * 1024;

        [Fact]
        public void SizeStringsRoundByTheirRules()
        {
            // 7,500,000,000 bytes is about 6.98 GiB yet reads "8 GB", while free space of 2.5 GiB
            // reads "2 GB" and 2.6 GiB reads "3 GB". Total and free sizes therefore round by
            // different rules, and sizes under one unit read "<1 GB".
            Assert.Equal("8 GB", DriveInfoAdapter.GetTotalSizeString(7500000000));
            Assert.Equal("<1 GB", DriveInfoAdapter.GetTotalSizeString(0));
            Assert.Equal("3 GB", DriveInfoAdapter.GetFreeSpaceString((long) (2.6 * GB)));
            Assert.Equal("2 GB", DriveInfoAdapter.GetFreeSpaceString((long) (2.5 * GB)));
            Assert.Equal("<1 GB", DriveInfoAdapter.GetFreeSpaceString((long) (0.4 * GB)));
        }

        [Fact]
        public void SerializationRoundTripsDateTimeAndVersion()
        {
            var dateTime = new DateTime(2026, 12, 14, 10, 30, 0, DateTimeKind.Local);
            var version = new Version(1, 2, 3, 4);
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(dateTime);
            writer.Write(version);
            stream.Position = 0;
            var reader = new BinaryReader(stream);

            // The Kind is checked separately because DateTime equality compares only the ticks.
            var readDateTime = reader.ReadDateTime();
            Assert.Equal(dateTime, readDateTime);
            Assert.Equal(DateTimeKind.Local, readDateTime.Kind);
            Assert.Equal(version, reader.ReadVersion());
        }

        [Fact]
        public void EqualityGoesByIdentity()
        {
            Assert.Equal(new CardId("1"), new CardId("1"));
            Assert.NotEqual(new CardId("1"), new CardId("2"));
            Assert.Equal(new CardId(null), new CardId(null));
            var firmware = new Firmware("A", "100A", "A_100A", true, false);
            // Firmware identity rests on model and revision alone. Different remaining arguments
            // still compare equal and give the same hash code, while a different revision does
            // not.
            var sameFirmware = new Firmware("A", "100A", "other", false, true);
            Assert.Equal(firmware, sameFirmware);
            Assert.Equal(firmware.GetHashCode(), sameFirmware.GetHashCode());
            Assert.NotEqual(firmware, new Firmware("A", "100B", "A_100A", true, false));
        }

        [Fact]
        public void UnknownLanguageFallsBackToEnglish()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
            Languages.LoadList();

            // An id that is not in the loaded list falls back to English and switches the thread's
            // UI culture along with it.
            Languages.SelectedId = "xx";

            Assert.Equal("en", Languages.SelectedId);
            Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
