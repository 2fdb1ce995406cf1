/*
 * Runs every test of a suite in order and keeps track of their statuses. Execute archives old
 * results, reads the suite's tests, runs each one through a TestExecuter, derives the suite status
 * from the collected statuses and writes the suite report. The report is rewritten after each test
 * as well as at the end, so partial results exist while a suite runs. The status list is instance
 * state that is cleared at the start of each Execute.
 */
namespace TAF.Running
{
    using System;
    using System.Collections.Generic;
    using Reporting;

    public class TestSuiteExecuter
    {
        public TestSuite testSuite;
        public string TestResultsDirectory;
        /// <summary>
        /// Holds statuses in execution order; they are passed to CalculateExecutionStatus once all
        /// tests have run.
        /// </summary>
        private List<ExecutionStatus> testsExecutionStatus = new List<ExecutionStatus>();

        /// <summary>
        /// Setting this to null turns off both archiving and report writing.
        /// </summary>
        public ITestSuiteReportCreator suiteReport = new XmlReport();

        public TestSuiteExecuter(TestSuite testSuite, string testResultsDirectory)
        {
            this.testSuite = testSuite;
            TestResultsDirectory = testResultsDirectory;
        }

        public ExecutionStatus Execute(string suiteFilename)
        {
            // Replaces any suite that was passed to the constructor.
            testSuite = new TestSuite(suiteFilename);
            return Execute();
        }

        public ExecutionStatus Execute()
        {
            if (suiteReport != null)
            {
                suiteReport.ArchivatePreviousResults(testSuite.Name, TestResultsDirectory);
            }

            DateTime suiteStartTime = DateTime.Now;
            Log.Event("Test suite '{0}' execution started", testSuite.Filename);
            // The status is reset before the try so that, if reading the tests fails, the suite
            // reports NotExecuted.
            testSuite.Status = ExecutionStatus.NotExecuted;
            testsExecutionStatus.Clear();

            try
            {
                testSuite.ReadTestsInfo();
                ExecuteAllTests();
                testSuite.CalculateExecutionStatus(testsExecutionStatus);
            }
            catch (Exception exception)
            {
                // Exceptions are logged, not rethrown; execution time and the report are still
                // produced afterwards.
                Log.Exception(exception);
            }

            testSuite.ExecutionTime = DateTime.Now - suiteStartTime;
            if (suiteReport != null)
            {
                suiteReport.CreateTestSuiteReport(testSuite, TestResultsDirectory);
            }
            
            return testSuite.Status;
        }

        public void ExecuteTest(TestInfo testInfo)
        {
            TestExecuter executer = new TestExecuter(TestResultsDirectory);
            // testSuite is passed by ref, so the executer can replace the suite object this
            // instance holds.
            ExecutionStatus status = executer.Execute(testInfo, ref testSuite);
            
            testsExecutionStatus.Add(status);
            
            if (suiteReport != null)
            {
                suiteReport.CreateTestSuiteReport(testSuite, TestResultsDirectory);
            }
        }

        private void ExecuteAllTests()
        {
            // Sequence numbers start at 1 and follow list order, so the third test gets 3.
            int sequenceNumber = 1;
            foreach (TestInfo testInfo in testSuite.TestInfoList)
            {
                testInfo.SequenceNumber = sequenceNumber;
                ExecuteTest(testInfo);
                sequenceNumber++;
            }
        }
    }
}
