// Stand-in for the Windows exiftool.exe that CardSetup embeds and runs: it hands its arguments on
// to Debian's exiftool (package libimage-exiftool-perl), which writes straight to this program's
// output, and returns its exit code.
using System.Diagnostics;
using System.Linq;

namespace ExifToolStub
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Mono splits the argument string by the shell's rules, so each argument is quoted.
            var arguments = string.Join(" ", args.Select(arg => "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
            using (var process = Process.Start(new ProcessStartInfo("/usr/bin/exiftool", arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
