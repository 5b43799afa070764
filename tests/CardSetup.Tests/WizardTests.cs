/*
 * Drives the wizard end to end without a window. TestMasterForm implements IMasterForm, records
 * what the presenter shows and raises button events on request. Start wires a WizardPresenter to
 * it with the shipped firmware list, a real ExifTool and ZipExtractor, and a single TestDrive,
 * then raises Load. Tests select the drive on the drive page, click through, and wait out the
 * progress page before checking the card image. The remaining tests call ZipExtractor,
 * VolumeSizeChecker and Program's switches directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CardSetup.Properties;
using CardSetup.UI;
using Ionic.Zip;
using Xunit;

namespace CardSetup.Tests
{
    public class WizardTests
    {
        private const long MB = 1024 * 1024;
        /// <summary>
        /// Raw Canon Model ID and firmware values that ExifToolTests shows being read as PowerShot
        /// A1400 and revision 100B.
        /// </summary>
        private const uint A1400 = 0x3450000;
        private const uint Revision100B = 0x01000200;

        [Fact]
        public void SetsUpCardOfSupportedCamera()
        {
            using (var drive = new TestDrive(64 * MB))
            using (var exifTool = new ExifTool())
            {
                // The photo goes under DCIM/100CANON on the card root, and the assertions below
                // expect it to be found once the drive is selected.
                Photo.Write(Path.Combine(drive.RootDirectoryPath, "DCIM", "100CANON", "IMG_0001.JPG"), A1400, Revision100B, "Canon PowerShot A1400");
                var form = Start(drive, exifTool);
                Assert.Equal(Resources.WelcomePage_PageTitle, form.Page.Title);
                // Next followed by Back must return to the welcome page before the real run
                // begins.
                form.ClickNext();
                form.ClickBack();
                Assert.Equal(Resources.WelcomePage_PageTitle, form.Page.Title);
                form.ClickNext();

                ((DrivePage) form.Page).SelectedDrive = drive;
                // Selecting the drive must fill the page with the camera's model and revision and
                // a can-proceed note, and must enable Next.
                Assert.Contains(string.Format(Resources.Camera_information, "PowerShot A1400", "100B"), PageText(form.Page));
                Assert.Contains(Resources.CardInfoControl_CanProceed, PageText(form.Page));
                Assert.True(form.NextEnabled);
                form.ClickNext();
                Assert.Equal(Resources.ReadyToStartPage_PageTitle, form.Page.Title);
                form.ClickNext();
                // The writing work runs while the progress page is shown, so the test waits until
                // that page is left.
                WaitForWork(form);

                Assert.Equal(Resources.WritingDonePage_Success_PageTitle, form.Page.Title);
                Assert.Equal(Resources.Done, form.CancelText);
                // The 64 MB card ends up FAT16, whose type field sits at 0x36, with BOOTDISK at
                // 0x40 and PLACEHOLDER.TXT in the root.
                Assert.Equal("FAT16   ", drive.BootSectorText(0x36, 8));
                Assert.Equal("BOOTDISK", drive.BootSectorText(0x40, 8));
                Assert.True(File.Exists(Path.Combine(drive.RootDirectoryPath, "PLACEHOLDER.TXT")));
            }
        }

        [Fact]
        public void UnsupportedCameraPromptsForDumpCard()
        {
            using (var drive = new TestDrive(64 * MB))
            using (var exifTool = new ExifTool())
            {
                // This photo has the same model id as the supported case but another revision
                // value. The page must report the camera as not supported or not detected, ask for
                // a dump card, and keep Next disabled.
                Photo.Write(Path.Combine(drive.RootDirectoryPath, "DCIM", "IMG_0001.JPG"), A1400, 0x01020300, "Canon PowerShot A1400");
                var form = Start(drive, exifTool);
                form.ClickNext();

                ((DrivePage) form.Page).SelectedDrive = drive;

                Assert.Contains(Resources.CardInfoControl_CameraIsNotSupportedOrNotDetected, PageText(form.Page));
                Assert.Contains(Resources.CardInfoControl_PromptForDumpCard, PageText(form.Page));
                Assert.False(form.NextEnabled);
            }
        }

        [Fact]
        public void DumpWritesDumperFilesAndMakesCardBootable()
        {
            using (var drive = new TestDrive())
            using (var exifTool = new ExifTool())
            {
                var form = Start(drive, exifTool);
                // Dump is chosen before any drive is selected and needs no photo. This path marks
                // the 512-byte image at 0x1E0 rather than at the 0x40 used by setup.
                form.ClickDump();
                ((DrivePage) form.Page).SelectedDrive = drive;
                form.ClickNext();
                WaitForWork(form);

                Assert.Equal(Resources.DumperFinishPage_PageTitle, form.Page.Title);
                Assert.Equal("BOOTDISK", drive.BootSectorText(0x1E0, 8));
                Assert.True(File.Exists(Path.Combine(drive.RootDirectoryPath, "PLACEHOLDER.TXT")));
            }
        }

        [Fact]
        public void ZipExtractorOverwritesEveryEntryAndReportsProgress()
        {
            var zipStream = new MemoryStream();
            using (var zip = new ZipFile())
            {
                zip.AddEntry("A.TXT", "new");
                zip.AddEntry("DIR/B.TXT", "b");
                zip.Save(zipStream);
            }
            using (var drive = new TestDrive())
            {
                // A stale A.TXT must be replaced without any prompt.
                File.WriteAllText(Path.Combine(drive.RootDirectoryPath, "A.TXT"), "old");
                var extractor = new ZipExtractor();
                var extracted = 0;
                // The library raises several event types for each entry, so only the after-extract
                // event is counted: one per entry, two here.
                extractor.ExtractProgress += (sender, e) =>
                {
                    if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry) extracted++;
                };

                extractor.Extract(zipStream.ToArray(), drive.RootDirectoryPath);

                Assert.Equal("new", File.ReadAllText(Path.Combine(drive.RootDirectoryPath, "A.TXT")));
                Assert.Equal("b", File.ReadAllText(Path.Combine(drive.RootDirectoryPath, "DIR", "B.TXT")));
                Assert.Equal(2, extracted);
            }
        }

        [Fact]
        public void VolumeSizeCheckerBounds()
        {
            // Each bound is inclusive. Up to 4095 MB is Normal and up to 32767 MB is Large, and
            // one byte more moves up a class. A size below the second argument is NotEnoughSize.
            Assert.Equal(SizeCheckResult.NotEnoughSize, VolumeSizeChecker.Check(99, 100));
            Assert.Equal(SizeCheckResult.Normal, VolumeSizeChecker.Check(4095 * MB, 100));
            Assert.Equal(SizeCheckResult.Large, VolumeSizeChecker.Check(4095 * MB + 1, 100));
            Assert.Equal(SizeCheckResult.Large, VolumeSizeChecker.Check(32767 * MB, 100));
            Assert.Equal(SizeCheckResult.ExtraLarge, VolumeSizeChecker.Check(32767 * MB + 1, 100));
        }

        [Fact]
        public void MainSwitchesIgnoreCase()
        {
            // Switches match regardless of case, and switches that are not given stay off. The
            // finally block resets them because they are shared static state.
            Program.SetSwitches(new[] {"/DEBUG", "/NoQuick"});
            try
            {
                Assert.True(Program.IsDebug);
                Assert.True(Program.NoQuickFormat);
                Assert.False(Program.NoDisconnectFormat);
            }
            finally
            {
                Program.SetSwitches(new string[0]);
            }
        }

        private static TestMasterForm Start(IDriveInfo drive, IExifTool exifTool)
        {
            var form = new TestMasterForm();
            // The presenter is not stored; it stays reachable through the handlers it subscribes
            // to the form's events. The Click methods rely on those handlers, since raising an
            // event that has no subscriber throws.
            new WizardPresenter(form, new FirmwareManager(), exifTool, new ZipExtractor(), new[] {drive});
            form.ClickLoad();
            return form;
        }

        private static string PageText(IWizardPage page)
        {
            // Controls holds only direct children, so text nested deeper inside the page is not
            // searched.
            return string.Join("\n", ((Control) page).Controls.Cast<Control>().Select(control => control.Text));
        }

        private static void WaitForWork(TestMasterForm form)
        {
            // Pumps the message loop in 10 ms steps so the presenter can move off the progress
            // page. After 60 s it simply returns and leaves the page assertions that follow to
            // fail.
            var deadline = DateTime.Now.AddSeconds(60);
            while (form.Page is ProgressPage && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private class TestMasterForm : IMasterForm
        {
            public event EventHandler Load;
            public event EventHandler Next;
            public event EventHandler Back;
            public event EventHandler Dump;
            /// <summary>
            /// Subscriptions to these three events are discarded, since no test raises them.
            /// </summary>
            public event EventHandler Cancel { add { } remove { } }
            public event EventHandler ShowModels { add { } remove { } }
            public event EventHandler ShowLicense { add { } remove { } }

            public IWizardPage Page { get; private set; }
            public bool NextEnabled { get; private set; }
            public string CancelText { get; private set; }

            /// <summary>
            /// Each event is raised without a null check, so it must already have a subscriber
            /// before a test clicks it.
            /// </summary>
            public void ClickLoad() { Load(this, EventArgs.Empty); }
            public void ClickNext() { Next(this, EventArgs.Empty); }
            public void ClickBack() { Back(this, EventArgs.Empty); }
            public void ClickDump() { Dump(this, EventArgs.Empty); }

            /// <summary>
            /// Close and the button toggles other than Next do nothing. The other members record
            /// the presenter's calls for the assertions.
            /// </summary>
            public void Close() { }
            public void EnableBackButton(bool enable) { }
            public void EnableNextButton(bool enable) { NextEnabled = enable; }
            public void ShowPage(IWizardPage page) { Page = page; }
            public void SetCancelButtonText(string text) { CancelText = text; }
            public void ShowAdditionalButtons(bool visible) { }
        }
    }
}
