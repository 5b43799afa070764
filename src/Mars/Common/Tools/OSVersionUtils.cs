/*
 * Tests Windows version ranges by reading the platform and version numbers from
 * Environment.OSVersion. It also asks WMI for the operating system caption. Any failure during
 * that query is turned into text instead of being thrown.
 */
namespace Mars.Common.Tools
{
    using System;

    public static class OSVersionUtils
    {
        public static bool IsWinXpOrHigher
        {
            get
            {
                OperatingSystem osInfo = Environment.OSVersion;
                // Major above 5 covers Vista onward; otherwise the XP check must pass.
                return osInfo.Platform == PlatformID.Win32NT &&
                    (osInfo.Version.Major > 5 || IsWinXp);
            }
        }

        public static bool IsWinXp
        {
            get
            {
                OperatingSystem osInfo = Environment.OSVersion;
                // No platform check here; versions 5.1 and 5.2 both pass.
                return osInfo.Version.Major == 5 && osInfo.Version.Minor >= 1;
            }
        }

        public static bool IsWinVistaOrHigher
        {
            get
            {
                OperatingSystem osInfo = Environment.OSVersion;
                return osInfo.Platform == PlatformID.Win32NT &&
                    osInfo.Version.Major >= 6;
            }
        }

        public static bool IsWin10
        {
            get
            {
                OperatingSystem osInfo = Environment.OSVersion;
                // Only an exact major version of 10 counts.
                return osInfo.Platform == PlatformID.Win32NT &&
                    osInfo.Version.Major == 10;
            }
        }

        public static string GetOsCaption()
        {
            try
            {
                // If the query returns no object, SafeGetVal receives null and returns its "[error
                // while getting: Caption]" placeholder instead of throwing.
                var wmiOsInfo = WMI.GetFirstFromWMIQuery("SELECT * FROM Win32_OperatingSystem");
                return (string)WMI.SafeGetVal(wmiOsInfo, "Caption");
            }
            catch (Exception ex)
            {
                // Query failures come back as a string in the form "<Error: message>".
                return "<Error: " + ex.Message + ">";
            }
        }
    }
}
