/*
 * Holds a finished process's exit code and everything it wrote to standard output.
 */
namespace CardSetup.Utils
{
    public class ProcessResult
    {
        public ProcessResult(int exitCode, string stdOut)
        {
            ExitCode = exitCode;
            StdOut = stdOut;
        }

        public int ExitCode { get; private set; }

        public string StdOut { get; private set; }
    }
}
