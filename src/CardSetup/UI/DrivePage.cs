/*
 * Shows the drives in a drop-down list, above a text area for what the presenter reports about the
 * chosen drive. A change of choice is passed on as DriveSelected. ShowDrives refills the list and
 * clears the text, and ShowInfo replaces the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CardSetup.Properties;

namespace CardSetup.UI
{
    /// <summary>
    /// A page to choose a drive from a list, with a text about the chosen one.
    /// </summary>
    internal class DrivePage : UserControl, IWizardPage
    {
        private readonly Label driveListLabel = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly ComboBox driveList = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label infoLabel = new Label { Dock = DockStyle.Fill, Padding = new Padding(0, 12, 0, 0) };

        public DrivePage(string title, string description)
        {
            Title = title;
            Description = description;
            // WinForms docks controls in reverse order of adding. The caption is therefore placed
            // at the top, the list below it, and the info label, added first, fills what is left.
            Controls.Add(infoLabel);
            Controls.Add(driveList);
            Controls.Add(driveListLabel);
            // Raised with this page as sender on every index change, including to no selection;
            // listeners check SelectedDrive for null.
            driveList.SelectedIndexChanged += (sender, e) => DriveSelected?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DriveSelected;

        public string Title { get; private set; }

        public string Description { get; private set; }

        public IDriveInfo SelectedDrive
        {
            // Null when nothing is selected. The cast holds because ShowDrives is the only place
            // items are added.
            get { return (IDriveInfo) driveList.SelectedItem; }
            set { driveList.SelectedItem = value; }
        }

        public void ShowDrives(IEnumerable<IDriveInfo> drives)
        {
            driveList.Items.Clear();
            // AddRange takes an object array, so the drives are cast up first; an empty sequence
            // gives an empty list and the not-found caption.
            driveList.Items.AddRange(drives.Cast<object>().ToArray());
            driveListLabel.Text = driveList.Items.Count > 0
                ? Resources.SelectDiskControl_CardFoundText
                : Resources.SelectDiskControl_CardNotFoundText;
            // Clears text left over from a drive analyzed earlier.
            ShowInfo(string.Empty);
        }

        public void ShowInfo(string text)
        {
            infoLabel.Text = text;
            // Repaints at once. The presenter shows an "in progress" text here and then scans the
            // card on the UI thread, so without this the text would not appear until the scan had
            // finished.
            infoLabel.Refresh();
        }
    }
}
