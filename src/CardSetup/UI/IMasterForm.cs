/*
 * Declares the wizard host window that a controller drives. The window raises navigation and
 * extras events, and the controller answers by showing a page, enabling Back and Next, relabelling
 * Cancel and toggling the extra buttons.
 */
using System;
using System.Windows.Forms;

namespace CardSetup.UI
{
    public interface IMasterForm
    {
        // Methods, callbacks
        event EventHandler Load;
        event EventHandler Cancel;
        event EventHandler Next;
        event EventHandler Back;
        event EventHandler Dump;
        event EventHandler ShowModels; // extras button (Supported models)
        event EventHandler ShowLicense; // extras button (License information)

        void Close();

        void EnableBackButton(bool enable);
        void EnableNextButton(bool enable);
        void ShowPage(IWizardPage page);
        void SetCancelButtonText(string text);
        void ShowAdditionalButtons(bool visible);
    }
}
