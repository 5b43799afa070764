using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace CardSetup.Utils
{
    /// <summary>
    /// Runs a program with redirected input and output and answers what it prints.
    /// </summary>
    public class ProcessInvoker
    {
        /// <summary>
        /// An answer that sends nothing; string.Empty sends an empty line (ENTER).
        /// </summary>
        protected const string NoInput = null;

        private readonly string fileName;

        public ProcessInvoker(string fileName)
        {
            this.fileName = fileName;
        }

        public static ProcessResult ExecuteWith(string fileName, string args, string[] input)
        {
            return new ProcessInvoker(fileName).Execute(args, input);
        }

        /// <summary>
        /// Runs the program and waits for its exit. Each line it prints, and a prompt that it
        /// leaves unfinished while it waits, goes to GetInputValue; every answer other than
        /// NoInput is written to the program as a line.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        /// <param name="input">Scripted input lines, in order.</param>
        public ProcessResult Execute(string args, params string[] input)
        {
            var inputLines = new Stack<string>(input.Reverse());
            var startInfo = new ProcessStartInfo(fileName, args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            using (var process = Process.Start(startInfo))
            {
                var stdOut = new StringBuilder();
                var line = new StringBuilder();
                // A prompt already answered is not answered again when its line ends.
                string answeredPrompt = null;
                var buffer = new char[4096];
                int count;
                while ((count = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stdOut.Append(buffer, 0, count);
                    for (var i = 0; i < count; i++)
                    {
                        if (buffer[i] != '\n')
                        {
                            line.Append(buffer[i]);
                            continue;
                        }
                        var text = line.ToString().TrimEnd('\r');
                        if (text != answeredPrompt) Answer(process, text, inputLines);
                        line.Clear();
                        answeredPrompt = null;
                    }

                    // The read returned all there was, so an unfinished line is a prompt that
                    // waits for input.
                    if (line.Length > 0 && line.ToString() != answeredPrompt)
                    {
                        answeredPrompt = line.ToString();
                        Answer(process, answeredPrompt, inputLines);
                    }
                }

                process.WaitForExit();
                return new ProcessResult(process.ExitCode, stdOut.ToString());
            }
        }

        /// <summary>
        /// Gives the answer to a line of output: the next scripted line, or NoInput when none is
        /// left.
        /// </summary>
        protected virtual string GetInputValue(string output, Stack<string> inputLines)
        {
            return inputLines.Count > 0 ? inputLines.Pop() : NoInput;
        }

        private void Answer(Process process, string output, Stack<string> inputLines)
        {
            var input = GetInputValue(output, inputLines);
            if (input != NoInput)
            {
                process.StandardInput.WriteLine(input);
            }
        }
    }
}
