/*
 * Reads command-line arguments to choose the running mode and the test suite file. Arguments are
 * scanned left to right: "/?" selects Help and a UI switch selects UI, and either one stops the
 * scan. Otherwise the mode stays at its default, Console.
 */
namespace TAF.Workflow
{
    using System.Text.RegularExpressions;
    using System.IO;

    public class CommandLineParser
    {
        private const string TestSuiteParameterName = "TestSuite";
        private const string DeleteVariablesParameterName = "--DELETEVARIABLES";

        private RunningMode runningMode;

        private string testSuite;
        
        public RunningMode RunningMode
        {
            get { return runningMode; }
        }
        
        public string TestSuite
        {
            get { return testSuite; }
        }

        public CommandLineParser(params string[] args)
        {
            foreach (string argument in args)
            {
                if (argument == "/?")
                {
                    runningMode = RunningMode.Help;
                    // Arguments after a help or UI switch are never examined, so a later
                    // /TestSuite: option is ignored.
                    break;
                }
                // These are prefix matches: any argument starting with /i, /gui or -i counts as
                // the UI switch.
                if (argument.StartsWith("/i") || argument.StartsWith("/gui") || argument.StartsWith("-i"))
                {
                    runningMode = RunningMode.UI;
                    break;
                }

                // Matched case-insensitively; the variables file is deleted right away, during
                // parsing, before later arguments are read.
                if (argument.ToUpper() == DeleteVariablesParameterName)
                {
                    File.Delete(FileManager.Variables);
                }

                TryToParseTestSuite(argument);
            }
        }

        

        private void TryToParseTestSuite(string argument)
        {
            // "/TestSuite:C:\s.xls" gives the name "TestSuite" and the value "C:\s.xls", because
            // the lazy group stops at the first ':'; the name must match exactly, and a repeated
            // option keeps the last value.
            Match match = Regex.Match(argument, "/(.+?):(.+)");
            if (match.Success)
            {
                string name = match.Groups[1].Value;
                string value = match.Groups[2].Value;
                if (name == TestSuiteParameterName)
                {
                    testSuite = value;
                }
            }
        }
    }
}
