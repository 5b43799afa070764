/*
 * Provides the wizard window: a header showing the current page's title and description, a panel
 * holding the page itself, and a bar of buttons. Button clicks are raised as the form's own events
 * with the form as sender, so the presenter never touches the buttons. The presenter drives the
 * window back through ShowPage and the Enable/Show/Set methods.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CardSetup.Properties;

namespace CardSetup.UI
{
    /// <summary>
    /// The wizard's window: a header with the page's title and description, the page, and the
    /// buttons.
    /// </summary>
    public class MasterForm : Form, IMasterForm
    {
        private readonly Label titleLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly Label descriptionLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(12, 4, 0, 0) };
        private readonly Panel pagePanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };
        private readonly Button backButton = new Button { Text = "< Back", AutoSize = true };
        private readonly Button nextButton = new Button { Text = "Next >", AutoSize = true };
        private readonly Button cancelButton = new Button { Text = "Cancel", AutoSize = true };
        private readonly FlowLayoutPanel additionalButtons = new FlowLayoutPanel { Dock = DockStyle.Left, AutoSize = true };

        public MasterForm()
        {
            Text = Resources.MasterForm_Title;
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterScreen;

            // Header docking runs in reverse order of adding: the logo takes the right edge first,
            // then the title goes at the top with the description under it.
            var header = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.White, Padding = new Padding(12, 8, 12, 8) };
            header.Controls.Add(descriptionLabel);
            header.Controls.Add(titleLabel);
            header.Controls.Add(new PictureBox { Image = Resources.Logo, Dock = DockStyle.Right, SizeMode = PictureBoxSizeMode.Zoom });

            // Right-to-left flow puts the first added control at the right edge, so the row reads
            // "< Back", "Next >", "Cancel" from left to right.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] {cancelButton, nextButton, backButton});
            // Extra actions sit at the left of the bar; the presenter shows them only on the
            // welcome page.
            additionalButtons.Controls.AddRange(new Control[]
            {
                CreateButton("Supported models", (sender, e) => ShowModels?.Invoke(this, e)),
                CreateButton("License", (sender, e) => ShowLicense?.Invoke(this, e)),
                CreateButton("Dump", (sender, e) => Dump?.Invoke(this, e))
            });
            var buttonBar = new Panel { Dock = DockStyle.Bottom, Height = 40, Padding = new Padding(6) };
            buttonBar.Controls.Add(buttons);
            // Added last, so the extra buttons dock left first and the main row fills the rest.
            buttonBar.Controls.Add(additionalButtons);

            // The page panel is added first so it fills the space left between the header and the
            // button bar.
            Controls.Add(pagePanel);
            Controls.Add(buttonBar);
            Controls.Add(header);

            // The form, not the button, is passed as sender.
            backButton.Click += (sender, e) => Back?.Invoke(this, e);
            nextButton.Click += (sender, e) => Next?.Invoke(this, e);
            cancelButton.Click += (sender, e) => Cancel?.Invoke(this, e);
        }

        public event EventHandler Cancel;
        public event EventHandler Next;
        public event EventHandler Back;
        public event EventHandler Dump;
        public event EventHandler ShowModels;
        public event EventHandler ShowLicense;

        public void EnableBackButton(bool enable)
        {
            backButton.Enabled = enable;
        }

        public void EnableNextButton(bool enable)
        {
            nextButton.Enabled = enable;
        }

        public void ShowPage(IWizardPage page)
        {
            // Every page must also be a Control, or this cast throws; the pages in use all derive
            // from UserControl.
            var control = (Control) page;
            control.Dock = DockStyle.Fill;
            // Clear does not dispose the old page, so the presenter can show the same page again
            // on Back.
            pagePanel.Controls.Clear();
            pagePanel.Controls.Add(control);
            titleLabel.Text = page.Title;
            descriptionLabel.Text = page.Description;
        }

        /// <summary>
        /// The presenter sets this to the "Done" text once the work has finished, when Cancel only
        /// closes the window.
        /// </summary>
        public void SetCancelButtonText(string text)
        {
            cancelButton.Text = text;
        }

        public void ShowAdditionalButtons(bool visible)
        {
            additionalButtons.Visible = visible;
        }

        private static Button CreateButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }
    }
}
