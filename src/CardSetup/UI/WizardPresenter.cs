/*
 * Drives the wizard by handling the form's button events and choosing the next page from the
 * current one. The main path runs welcome, card analysis, ready and progress, then a result page.
 * The dumper path runs from its drive page straight to progress. Card analysis runs on the UI
 * thread when a drive is picked and fills drive, model and revision. A BackgroundWorker then uses
 * those fields to format the card, write the boot marker and extract the archives. Its progress
 * reaches the progress page through ReportProgress, and OnWorkCompleted shows the success page or
 * an error page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CardSetup.Properties;
using Ionic.Zip;
using NLog;

namespace CardSetup.UI
{
    /// <summary>
    /// Leads the master form through the wizard's pages: analyzes the chosen card, formats it,
    /// makes it bootable and copies the add-on files; or writes the dumper files onto a card.
    /// </summary>
    internal class WizardPresenter
    {
        /// <summary>
        /// Text that MakeBootable writes into the boot sector at the offset for the file system.
        /// </summary>
        private const string BootDiskValue = "BOOTDISK";
        // Where the camera looks for BOOTDISK in the boot sector.
        private const int Fat16BootDiskOffset = 0x40;
        private const int Fat32BootDiskOffset = 0x1E0;
        /// <summary>
        /// Long, so sizes in MB convert to bytes without int overflow: 4096 * MB is 4,294,967,296,
        /// beyond int's range.
        /// </summary>
        private const long MB = 1024 * 1024;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IMasterForm form;
        private readonly IFirmwareManager firmwareManager;
        private readonly IExifTool exifTool;
        private readonly IZipExtractor zipExtractor;
        private readonly IEnumerable<IDriveInfo> drives;
        /// <summary>
        /// ReportProgress throws unless WorkerReportsProgress is true.
        /// </summary>
        private readonly BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
        /// <summary>
        /// Pages left by GoTo, newest on top, popped by Back.
        /// </summary>
        private readonly Stack<IWizardPage> previousPages = new Stack<IWizardPage>();

        private readonly TextPage welcomePage = new TextPage(Resources.WelcomePage_PageTitle,
            Resources.WelcomePage_PageDescription, Resources.WelcomePage_WelcomeText);
        private readonly DrivePage analyzeCardPage = new DrivePage(Resources.AnalyzeCardPage_PageTitle,
            Resources.AnalyzeCardPage_PageDescription);
        private readonly TextPage readyToStartPage = new TextPage(Resources.ReadyToStartPage_PageTitle,
            Resources.ReadyToStartPage_PageDescription, Resources.ReadyToStartPage_Content);
        private readonly ProgressPage applyChangesPage = new ProgressPage(Resources.ApplyChangesPage_PageTitle,
            Resources.ApplyChangesPage_PageDescription);
        private readonly DrivePage dumperWelcomePage = new DrivePage(Resources.DumperWelcomePage_PageTitle,
            Resources.DumperWelcomePage_PageDescription);

        /// <summary>
        /// Decides what Next does in OnNext.
        /// </summary>
        private IWizardPage currentPage;
        /// <summary>
        /// Set by StartWork and shown by OnWorkCompleted when the work ends without error.
        /// </summary>
        private IWizardPage pageAfterWork;
        /// <summary>
        /// Set on the UI thread by a drive choice and read by the worker code.
        /// </summary>
        private IDriveInfo drive;
        private string model;
        private string revision;

        public WizardPresenter(IMasterForm form, IFirmwareManager firmwareManager, IExifTool exifTool,
            IZipExtractor zipExtractor, IEnumerable<IDriveInfo> drives)
        {
            this.form = form;
            this.firmwareManager = firmwareManager;
            this.exifTool = exifTool;
            this.zipExtractor = zipExtractor;
            this.drives = drives;

            // The welcome page is shown without a push, so the stack starts empty and Back starts
            // disabled.
            form.Load += (sender, e) => ShowPage(welcomePage, false, true);
            form.Next += OnNext;
            form.Back += OnBack;
            // Closing is ignored while the worker runs, so a format or copy is not cut off
            // halfway.
            form.Cancel += (sender, e) => { if (!worker.IsBusy) form.Close(); };
            // Lists the supported firmwares one per line; Next is disabled there, so Back is the
            // only way on.
            form.ShowModels += (sender, e) => GoTo(new TextPage("Supported models", string.Empty,
                string.Join(Environment.NewLine, firmwareManager.Firmwares)), false);
            form.ShowLicense += (sender, e) => GoTo(new TextPage("License", string.Empty, Resources.License_Information), false);
            form.Dump += (sender, e) => GoTo(dumperWelcomePage, false);

            analyzeCardPage.DriveSelected += (sender, e) =>
            {
                // Each new choice runs a full analysis at once.
                if (analyzeCardPage.SelectedDrive != null) AnalyzeCard(analyzeCardPage.SelectedDrive);
            };
            // The dumper path skips analysis: any selected drive enables Next.
            dumperWelcomePage.DriveSelected += (sender, e) =>
            {
                drive = dumperWelcomePage.SelectedDrive;
                form.EnableNextButton(drive != null);
            };
            // Extraction raises progress on the worker thread; ReportProgress brings it to the UI
            // thread.
            zipExtractor.ExtractProgress += OnExtractProgress;
            // Runs the Action given to RunWorkerAsync; an exception it throws arrives as e.Error
            // in OnWorkCompleted.
            worker.DoWork += (sender, e) => ((Action) e.Argument)();
            worker.ProgressChanged += (sender, e) => applyChangesPage.ShowProgress(e.ProgressPercentage, (string) e.UserState);
            worker.RunWorkerCompleted += OnWorkCompleted;
        }

        private void OnNext(object sender, EventArgs e)
        {
            // Pages not matched here, such as the license, models, progress and result pages, do
            // nothing on Next.
            if (currentPage == welcomePage)
            {
                GoTo(analyzeCardPage, false);
            }
            else if (currentPage == analyzeCardPage)
            {
                // Reached only when the analysis enabled Next, since it leaves Next off unless the
                // card can proceed.
                GoTo(readyToStartPage, true);
            }
            else if (currentPage == readyToStartPage)
            {
                StartWork(SetUpCard, new TextPage(Resources.WritingDonePage_Success_PageTitle,
                    Resources.WritingDonePage_Success_PageDescription, Resources.WritingDoneSuccessControl_Content));
            }
            else if (currentPage == dumperWelcomePage)
            {
                StartWork(WriteDumperFiles, new TextPage(Resources.DumperFinishPage_PageTitle,
                    Resources.DumperFinishPage_PageDescription, string.Empty));
            }
        }

        private void OnBack(object sender, EventArgs e)
        {
            var page = previousPages.Pop();
            // Back stays enabled only while pages remain. For example, going welcome to analyze
            // then back pops the welcome page, the count drops to 0 and Back is disabled. Next is
            // always enabled again.
            ShowPage(page, previousPages.Count > 0, true);
        }

        private void GoTo(IWizardPage page, bool enableNext)
        {
            // Pushes the page being left, even when the target is an extra page such as the
            // license.
            previousPages.Push(currentPage);
            // Drive pages get a fresh list each time they are entered forward, but not when
            // reached by Back.
            if (page is DrivePage) ((DrivePage) page).ShowDrives(drives);
            ShowPage(page, true, enableNext);
        }

        private void ShowPage(IWizardPage page, bool enableBack, bool enableNext)
        {
            currentPage = page;
            form.ShowPage(page);
            // Models, License and Dump are offered only on the welcome page.
            form.ShowAdditionalButtons(page == welcomePage);
            form.EnableBackButton(enableBack);
            form.EnableNextButton(enableNext);
        }

        private void AnalyzeCard(IDriveInfo selectedDrive)
        {
            drive = selectedDrive;
            // Cleared first, so a drive with no photo or a failed scan does not keep the last
            // card's camera.
            model = string.Empty;
            revision = string.Empty;
            analyzeCardPage.ShowInfo(Resources.AnalyzeCardPage_CardAnalizationInProgress);

            string message;
            var canProceed = false;
            try
            {
                // The newest JPG by last write time, from all folders, stands for the camera that
                // uses the card.
                var photo = drive.GetFiles("*.JPG", SearchOption.AllDirectories)
                    .OrderByDescending(file => file.LastWriteTime)
                    .FirstOrDefault();
                if (photo != null)
                {
                    exifTool.Parse(photo.FullName);
                    model = exifTool.CameraModel;
                    revision = exifTool.FirmwareRevision;
                }

                // Checked in order: a read-only drive, then an unknown camera or firmware, then
                // the card size; the first one that fails sets the message.
                if (!drive.IsWritable)
                {
                    message = Resources.CardInfoControl_DriveIsNotWriteable;
                }
                else if (photo == null || !firmwareManager.IsFirmwareSupported(model, revision))
                {
                    // Empty lines are dropped, so an empty warning from GetWarning leaves two
                    // lines instead of a blank one.
                    message = string.Join(Environment.NewLine, new[]
                    {
                        Resources.CardInfoControl_CameraIsNotSupportedOrNotDetected,
                        firmwareManager.GetWarning(model, revision),
                        Resources.CardInfoControl_PromptForDumpCard
                    }.Where(line => line != string.Empty));
                }
                else
                {
                    // The bytes needed are the two archives' lengths added together, the shared
                    // one plus the one for this model and revision.
                    var bytesToCopy = Resources.PSm_common.Length + firmwareManager.ReadBundleData(model, revision).Length;
                    var sizeCheck = VolumeSizeChecker.Check(drive.TotalSize, bytesToCopy);
                    if (sizeCheck == SizeCheckResult.NotEnoughSize)
                    {
                        message = Resources.CardInfoControl_NotEnoughSizeWarning;
                    }
                    else if (sizeCheck == SizeCheckResult.ExtraLarge && !firmwareManager.SupportsLargeVolume(model, revision))
                    {
                        message = Resources.CardInfoControl_LargeDriveWarning;
                    }
                    else
                    {
                        message = Resources.CardInfoControl_CanProceed;
                        canProceed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Card analysis failed");
                // Any failure in the scan, EXIF read or checks ends here with Next left disabled.
                message = string.Format("{0}: {1}", Resources.CardAnalizationErrorCaption, ex.Message);
            }

            // Empty model or revision values show as the "no information" text.
            var cameraInformation = string.Format(Resources.Camera_information,
                model == string.Empty ? Resources.No_information : model,
                revision == string.Empty ? Resources.No_information : revision);
            analyzeCardPage.ShowInfo(cameraInformation + Environment.NewLine + Environment.NewLine + message);
            form.EnableNextButton(canProceed);
        }

        private void StartWork(Action work, IWizardPage successPage)
        {
            pageAfterWork = successPage;
            // Both buttons are off while the worker runs, so nothing can move the wizard or start
            // a second run.
            ShowPage(applyChangesPage, false, false);
            applyChangesPage.ShowProgress(0, string.Empty);
            worker.RunWorkerAsync(work);
        }

        private void SetUpCard()
        {
            // FAT16 is used up to the FAT16 size limit, or up to the large-volume limit when this
            // firmware wants FAT16 on such cards; anything larger gets FAT32. Sizes in VolumeSize
            // are multiplied by MB to compare with TotalSize in bytes.
            var useFat16 = drive.TotalSize <= VolumeSize.Fat16Volume * MB
                || (drive.TotalSize <= VolumeSize.LargeUnsupportedVolume * MB
                    && firmwareManager.UseFat16For4GbVolume(model, revision));
            var fileSystem = useFat16 ? FileSystems.FAT16 : FileSystems.FAT32;

            worker.ReportProgress(0, Resources.ApplyChangesPage_Formatting_drive);
            // Keeps the card's current volume label.
            new DriveFormatter(drive, fileSystem, drive.VolumeLabel,
                useFat16 ? ClusterSize.DefaultFAT16 : ClusterSize.DefaultFAT32).FormatDrive();

            // Formatting writes a new boot sector, so the marker can only go in after it.
            worker.ReportProgress(0, Resources.ApplyChangesPage_Making_card_as_bootable);
            MakeBootable(fileSystem);

            // Each step resets the bar to 0 with its own text; extraction then moves it up.
            worker.ReportProgress(0, Resources.ApplyChangesPage_CopyingFiles);
            zipExtractor.Extract(Resources.PSm_common, drive.RootDirectoryPath);
            zipExtractor.Extract(firmwareManager.ReadBundleData(model, revision), drive.RootDirectoryPath);

            worker.ReportProgress(100, Resources.ApplyChangesPage_Completing);
        }

        private void WriteDumperFiles()
        {
            worker.ReportProgress(0, Resources.ApplyChangesPage_CopyingFiles);
            zipExtractor.Extract(Resources.DumperFiles, drive.RootDirectoryPath);

            worker.ReportProgress(100, Resources.ApplyChangesPage_Making_card_as_bootable);
            // The card is not formatted here. Any format string other than FAT16 gets the FAT32
            // offset.
            MakeBootable(drive.DriveFormat);
        }

        private void MakeBootable(string fileSystem)
        {
            var offset = fileSystem == FileSystems.FAT16 ? Fat16BootDiskOffset : Fat32BootDiskOffset;
            new BootSectorReaderWriter(drive, offset, BootDiskValue).WriteValue();
        }

        private void OnExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // Counts only finished entries; a zero total is skipped to avoid division by zero.
            if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry && e.EntriesTotal > 0)
            {
                // Integer division: 3 of 8 entries gives 300 / 8 = 37. No text is passed, so the
                // progress page keeps the current step's text.
                worker.ReportProgress(100 * e.EntriesExtracted / e.EntriesTotal);
            }
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread once the work has ended, whether or not it failed.
            var page = pageAfterWork;
            if (e.Error != null)
            {
                logger.Error(e.Error, "Writing the card failed");
                page = new TextPage(Resources.WritingDonePage_Error_PageTitle,
                    Resources.WritingDonePage_Error_PageDescription, e.Error.Message);
            }
            // Back and Next stay off and Cancel becomes Done, so closing is the only way on.
            ShowPage(page, false, false);
            form.SetCancelButtonText(Resources.Done);
        }
    }
}
