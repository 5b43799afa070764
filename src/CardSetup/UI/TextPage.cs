/*
 * Shows a fixed text, such as the welcome text, license or result, in a read-only box that fills
 * the page.
 */
using System.Windows.Forms;

namespace CardSetup.UI
{
    /// <summary>
    /// A page that only shows a text.
    /// </summary>
    internal class TextPage : UserControl, IWizardPage
    {
        public TextPage(string title, string description, string text)
        {
            Title = title;
            Description = description;
            // Borderless and read-only, so it reads like a label but still scrolls and lets the
            // text be selected. With TabStop off, focus does not land in it.
            Controls.Add(new TextBox
            {
                Text = text,
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                TabStop = false,
                ScrollBars = ScrollBars.Vertical,
                BorderStyle = BorderStyle.None
            });
        }

        public string Title { get; private set; }

        public string Description { get; private set; }
    }
}
