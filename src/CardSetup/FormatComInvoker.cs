/*
 * Runs format.com as a ProcessInvoker and overrides GetInputValue so the scripted "Y" reply
 * becomes whatever the prompt offers as its first choice. The questionExpected field carries state
 * across calls. Once the base class hands out "Y", later prompts get NoInput until one matches the
 * choice pattern, and that one receives the localized answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CardSetup.Utils;
using NLog;

namespace CardSetup
{
    /// <summary>
    /// Wrapper for format.com.
    /// Handles format.com questions using regular expressions.
    /// </summary>
    public class FormatComInvoker : ProcessInvoker
    {
        private const string YesReply = "Y";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Matches a bracketed choice pair such as "(Y/N)" or "[J/N]" and captures the word before
        /// the slash, so "(Y/N)" yields "Y".
        /// </summary>
        private static readonly Regex answerChoicesRegex = new Regex(@"[\(\[](\w+)[^\/]*\/\w+[^\)\]]*[\)\]]");

        private static readonly List<string> enterChoices = new List<string>
                                                            {
                                                                "EINGABETASTE"
                                                            };

        public FormatComInvoker(string fileName)
                : base(fileName)
        {
        }

        /// <summary>
        /// Format with args passed to format.com
        /// </summary>
        /// <param name="formatArgs">Format arguments.</param>
        public ProcessResult Format(string formatArgs)
        {
            return Execute(formatArgs, YesReply);
        }

        protected override string GetInputValue(string output, Stack<string> inputLines)
        {
            var input = base.GetInputValue(output, inputLines);

            // If it's empty line, then do not enter anything
            if (output.TrimEnd().EndsWith("...")
                || enterChoices.Any(output.Contains))
            {
                return string.Empty;
            }

            if (input == YesReply)
            {
                questionExpected = true;
            }

            // Look up locale-specific answer
            if (questionExpected)
            {
                if (IsQuestion(output))
                {
                    input = GetLocalizedAnswer(output);
                    logger.Debug("QUESTION: {0} ANSWER: {1}", output, input);
                    questionExpected = false;
                }
                else
                {
                    // This output is not a question yet, so nothing is sent and questionExpected
                    // stays set for the next output line.
                    input = NoInput;
                }
            }

            return input;
        }

        private static bool IsQuestion(string output)
        {
            return !string.IsNullOrEmpty(output) && answerChoicesRegex.IsMatch(output);
        }

        /// <summary>
        /// Returns locale-specific answer.
        /// </summary>
        internal static string GetLocalizedAnswer(string output)
        {
            // When there are several choice pairs, the last one wins, and the last group is
            // capture group 1. Last throws on output with no match, and here this is only called
            // after IsQuestion succeeds.
            return answerChoicesRegex.Matches(output)
                .Cast<Match>()
                .Last()
                .Groups
                .Cast<Group>()
                .Last()
                .Value;
        }

        private bool questionExpected;
    }
}
