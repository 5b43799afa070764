/*
 * Checks FirmwareManager against a small inline model list and against the list it loads by
 * itself. The inline XML covers several cases. Camera A has restrictive volume flags and a
 * disabled revision, and B relies on default attributes. C is disabled as a whole, and D is marked
 * unsupported and carries a warning.
 */
using System;
using System.Linq;
using CardSetup.Properties;
using Xunit;

namespace CardSetup.Tests
{
    public class FirmwareManagerTests
    {
        private const string Models = @"<Models>
  <Camera model=""A"" supportsLargeVolumes=""false"" useFat16For4GbVolume=""true"">
    <Revision number=""100A"" bundleName=""A_100A""/>
    <Revision number=""100B"" bundleName=""A_100B"" enabled=""false""/>
  </Camera>
  <Camera model=""B""><Revision number=""100A"" bundleName=""B_100A""/></Camera>
  <Camera model=""C"" enabled=""false""><Revision number=""100A"" bundleName=""C_100A""/></Camera>
  <Camera model=""D"" supported=""false"" warning=""Factory firmware only""><Revision number=""100A"" bundleName=""D_100A""/></Camera>
</Models>";

        [Fact]
        public void LoadsEnabledSupportedFirmwaresWithTheirVolumeRules()
        {
            var manager = new FirmwareManager(Models);

            // Only A 100A and B 100A are listed. The disabled revision, the disabled camera and
            // the unsupported camera are left out, yet D's warning can still be read below. B has
            // no volume attributes, so large volumes are allowed and FAT16 is not forced.
            Assert.Equal(new[] {"Canon A Revision 100A", "Canon B Revision 100A"}, manager.Firmwares.Select(f => f.ToString()));
            Assert.Equal("B_100A", manager.GetBundleName("B", "100A"));
            Assert.False(manager.SupportsLargeVolume("A", "100A"));
            Assert.True(manager.UseFat16For4GbVolume("A", "100A"));
            Assert.True(manager.SupportsLargeVolume("B", "100A"));
            Assert.False(manager.UseFat16For4GbVolume("B", "100A"));
            Assert.Equal("Factory firmware only", manager.GetWarning("D", "100A"));
            Assert.Equal(string.Empty, manager.GetWarning("B", "100A"));
        }

        [Fact]
        public void UnknownFirmwareHasNoBundle()
        {
            var manager = new FirmwareManager(Models);

            // A disabled revision gives an empty bundle name rather than an error. Reading an
            // unsupported camera's bundle throws with its model and revision in the message, and
            // querying a disabled camera also throws.
            Assert.Equal(string.Empty, manager.GetBundleName("A", "100B"));
            var error = Assert.Throws<ApplicationException>(() => manager.ReadBundleData("D", "100A"));
            Assert.Equal(string.Format(Resources.Exceptions_FirmwareIsUnsupported, "D", "100A"), error.Message);
            Assert.Throws<ApplicationException>(() => manager.SupportsLargeVolume("C", "100A"));
        }

        [Fact]
        public void ShippedListHasBundleForEveryFirmware()
        {
            var manager = new FirmwareManager();

            // The count pins the size of the shipped list, so adding or removing a firmware there
            // means updating it here.
            Assert.Equal(51, manager.Firmwares.Count());
            Assert.All(manager.Firmwares, firmware => Assert.NotEmpty(manager.ReadBundleData(firmware.Model, firmware.Revision)));
        }
    }
}
