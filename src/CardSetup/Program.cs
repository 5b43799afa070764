/*
 * Starts the card setup wizard. It reads the command-line switches, sets the UI language from the
 * current culture, then builds the main form and its presenter and runs the message loop until the
 * form closes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CardSetup.UI;
using Mars.Common.Tools;

namespace CardSetup
{
    public static class Program
    {
        /// <summary>
        /// Set by /debug: a format error carries format.com's output.
        /// </summary>
        public static bool IsDebug { get; private set; }

        /// <summary>
        /// Set by /noquick: format.com runs without /Q.
        /// </summary>
        public static bool NoQuickFormat { get; private set; }

        /// <summary>
        /// Set by /nodisconnect: format.com runs without /X.
        /// </summary>
        public static bool NoDisconnectFormat { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            // Switches are set before anything else runs, so every later step sees them.
            SetSwitches(args);
            Languages.LoadList();
            // Takes the culture's two-letter code, such as "de" for a German UI culture, and only
            // after the list is loaded.
            Languages.SelectedId = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            Application.EnableVisualStyles();
            // WinForms requires this call before the first window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            using (var form = new MasterForm())
            using (var exifTool = new ExifTool())
            {
                // The presenter is not stored; the form's events keep it reachable. The ExifTool
                // is disposed only after Run returns, when the form has closed.
                new WizardPresenter(form, new FirmwareManager(), exifTool, new ZipExtractor(), DriveInfoAdapter.GetDrives());
                Application.Run(form);
            }
        }

        internal static void SetSwitches(string[] args)
        {
            // An argument must equal the switch exactly, ignoring case: "/DEBUG" counts, but
            // "-debug" and "/debug:1" do not.
            Func<string, bool> has = name => args.Any(arg => string.Equals(arg, name, StringComparison.OrdinalIgnoreCase));
            IsDebug = has("/debug");
            NoQuickFormat = has("/noquick");
            NoDisconnectFormat = has("/nodisconnect");
        }
    }
}
