/*
 * Runs the framework as a console program and returns the final execution status as the exit code.
 * Main parses the command line into the static RunningMode and TestSuite fields, makes sure a
 * config file exists, loads settings and opens the three log writers, in that order. Help mode
 * only prints help. Otherwise a named suite runs, or, when none is set, a single test built from
 * the default configuration runs and is written as a suite report. Settings, Test and Helper are
 * static and shared with other classes; ReportCreator, for example, reads
 * Settings.BugLinkTemplate.
 */
using System;
using System.IO;
using TAF.Documentation;
using TAF.Readers;
using TAF.Reporting;
using TAF.Running;

namespace TAF.Workflow
{
    public class Program
    {
        #region Public
        /// <summary>
        /// Holds Console until ProcessArguments replaces it with the command-line value.
        /// </summary>
        public static RunningMode RunningMode = RunningMode.Console;
        public static TestExecuter Test;
        public static TAFSettings Settings = TAFSettings.Default;
        public static string TestSuite;
        public static IHelper Helper
        {
            get
            {
                return helper;
            }
            set
            {
                helper = value;
            }
        }

        public static int Main(string[] args)
        {
            ProcessArguments(args);
            // The config check comes before the settings object is built, so a copied sample
            // config is already in place.
            CheckTafExeConfig();
            Settings = new TAFSettings();
            CreateLogs();

            ExecutionStatus testStatus = ExecutionStatus.NotExecuted;
            // Help mode returns false: no test runs, the log writers are not closed here, and the
            // exit code is NotExecuted.
            if (ProcessRunningMode(RunningMode))
            {
                try
                {
                    Log.Event("=================== TAF started ===================");
                    // Null means the command line gave no suite, so the setting is used. An empty
                    // setting then falls through to the default configuration.
                    if (TestSuite == null)
                    {
                        TestSuite = Settings.TestSuite;
                    }
                    if (TestSuite != "")
                    {
                        TestSuite currentTestSuite = new TestSuite(TestSuite);
                        testStatus = currentTestSuite.Execute(Settings.TestResultsDirectory);
                    }
                    else
                        if (Settings.DefaultConfiguration != "")
                        {
                            Test = new TestExecuter(Settings.TestResultsDirectory);

                            TestSuite suite = new TestSuite("");							// Create test suite with a "test" type
                            // The test case range is built as "Begin-End", so IDs 1 and 10 give
                            // "1-10".
                            TestInfo testInfo = new TestInfo(Settings.DefaultConfiguration, Settings.TestScenarios, "", "", Settings.BeginTestCaseID + "-" + Settings.EndTestCaseID);
                            // The suite is passed by reference, and the report is built from
                            // whatever suite the call leaves in the variable.
                            testStatus = Test.Execute(testInfo, ref suite);			// Run the test
                            XmlReport report = new XmlReport();
                            report.CreateTestSuiteReport(suite, Settings.TestResultsDirectory);
                        }
                        else
                        {
                            Log.Error("Please, specify 'TestSuite' or 'DefaultConfiguration' parameter in TAF.exe.config. ");
                        }
                }
                catch (Exception e)
                {
                    // An exception is logged rather than rethrown, so the exit code is the last
                    // status assigned before it.
                    Log.Exception(e);
                }
                finally
                {
                    Log.Event("TAF exited");
                    Log.CloseWriters();
                }
            }
            // The exit code is the numeric value of the ExecutionStatus.
            return (int)testStatus;
        }
        #endregion

        #region Internal
        static void CreateLogs()
        {
            // The error and event logs are appended to, while the scenario error log is
            // overwritten on each run. All three names are relative to the current directory.
            Log.ApplicationErrorsWriter = new StreamWriter(FileManager.TAFErrorsLog, true);
            Log.EventWriter = new StreamWriter(FileManager.TAFEventsLog, true);
            Log.TestScenarioErrorsWriter = new StreamWriter(FileManager.TAFScenarioErrorsLog);
        }

        public static void CheckTafExeConfig()
        {
            if (!File.Exists("TAF.exe.config"))
            {
                // An existing TAF.exe.config is never overwritten; the sample is copied only when
                // the real file is absent.
                if (File.Exists("TAF.exe-sample.config"))
                {
                    File.Copy("TAF.exe-sample.config", "TAF.exe.config");
                }
                else
                {
                    Log.Error("TAF.exe.config and TAF.exe-sample.config are absent. Please, copy TAF.exe-sample.config to TAF.exe.config from TAF Core installation");
                }
            }
        }

        public static void ProcessArguments(params string[] args)
        {
            CommandLineParser commandLine = new CommandLineParser(args);
            RunningMode = commandLine.RunningMode;
            TestSuite = commandLine.TestSuite;
        }

        public static bool ProcessRunningMode(RunningMode runningMode)
        {
            switch (runningMode)
            {
                // UI mode starts the UI manager and then still runs the tests that follow.
                case RunningMode.UI:
                    TAF.UI.UIManager.Start();
                    return true;
                case RunningMode.Help:
                    Helper.ShowHelp(Console.Out);
                    return false;
                default:
                    return true;
            }
        }
        #endregion
        /// <summary>
        /// The default help provider can be replaced through Helper before Help mode uses it.
        /// </summary>
        static IHelper helper = new TAF.Documentation.Helper(); 

	}
}
