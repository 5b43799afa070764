using System.Windows.Forms;

namespace CardSetup.UI
{
    /// <summary>
    /// A page with the running step's text and a progress bar.
    /// </summary>
    internal class ProgressPage : UserControl, IWizardPage
    {
        private readonly Label stepLabel = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top };

        public ProgressPage(string title, string description)
        {
            Title = title;
            Description = description;
            Controls.Add(progressBar);
            Controls.Add(stepLabel);
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Moves the bar; a step that is null keeps the current text.
        /// </summary>
        public void ShowProgress(int percent, string step)
        {
            progressBar.Value = percent;
            if (step != null) stepLabel.Text = step;
        }
    }
}
