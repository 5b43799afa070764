/*
 * Runs a bash script that prompts the way format.com does. The test checks that FormatComInvoker
 * answers both prompts and captures the exit code and the output.
 */
using System.IO;
using Xunit;

namespace CardSetup.Tests
{
    public class FormatComInvokerTests
    {
        [Theory]
        [InlineData("Proceed with Format (Y/N)?", "Y")]
        [InlineData("Formatieren durchführen (J/N)?", "J")]
        public void AnswersEnterPromptAndQuestionInItsLanguage(string question, string answer)
        {
            // Prompts as format.com does, without a newline, and prints what it reads.
            var script = Path.GetTempFileName();
            // Each read echoes its input in brackets and gives up after five seconds, so a missing
            // answer shows up as [] or a wrong letter instead of a hung test. The enter prompt
            // expects an empty line, and the question expects Y or J depending on its language.
            File.WriteAllText(script, "echo 'Insert new disk for drive X:'\n" +
                "printf 'and press ENTER when ready...'; read -r -t 5 enter; echo \"[$enter]\"\n" +
                "printf '%s ' \"$1\"; read -r -t 5 answer; echo \"[$answer]\"\n");
            try
            {
                var result = new FormatComInvoker("/bin/bash").Format(script + " '" + question + "'");

                Assert.Equal("Insert new disk for drive X:\nand press ENTER when ready...[]\n" +
                    question + " [" + answer + "]\n", result.StdOut);
                Assert.Equal(0, result.ExitCode);
            }
            finally
            {
                File.Delete(script);
            }
        }
    }
}
