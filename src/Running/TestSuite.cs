/*
 * Collects the test infos of one suite file and the results its tests report. It keeps a running
 * suite status and summed metrics as each result arrives through AddTestResult. ReadTestsInfo
 * fills the test list and timeout from a suite reader. Execute hands the suite to
 * TestSuiteExecuter, which runs the tests and feeds results back through the ITestResultsCollector
 * interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TAF.Readers;
using TAF.Reporting;

namespace TAF.Running
{   // Test Suite class. Represents a set of the test cases   
    public class TestSuite : ITestResultsCollector, ITestSuiteInfo
    {   
        protected TimeSpan executionTime;
        protected string filename;
        protected string name;
        public TimeSpan Timeout;

        protected ExecutionStatus status = ExecutionStatus.NotExecuted;
        protected Metrics suiteMetrics = new Metrics();
        protected List<TestInfo> testInfoList = new List<TestInfo>();
        protected List<TestResultInfo> tests = new List<TestResultInfo>();

        public TestSuite()
        {
        }

        public TestSuite(string filename)
        {
            this.filename = filename;
            // The name is the file name with its extension but without the directory; an empty
            // file name leaves the name empty.
            if (filename != "")
            {
                FileInfo file = new FileInfo(filename);
                name = file.Name;
            }
            else
            {
                name = filename;
            }
            status = ExecutionStatus.NotExecuted;
        }

        public static TestSuite Load(string filename)
        {
            return new TestSuite(filename);
        }

        public TimeSpan ExecutionTime
        {
            get
            {
                return executionTime;
            }
            set
            {
                executionTime = value;
            }
        }
        public string Filename
        {
            get
            {
                return filename;
            }
        }
        public Metrics Metrics
        {
            get
            {
                return suiteMetrics;
            }
            set
            {
                suiteMetrics = value;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
        public ExecutionStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }
        public List<TestInfo> TestInfoList
        {
            get
            {
                return testInfoList;
            }
        }
        public List<TestResultInfo> Tests
        {
            get
            {
                return tests;
            }
        }

        /// <summary>
        /// Results with an empty test name are ignored. Otherwise the status is recalculated over
        /// all results, and the metrics are added to the suite totals with Metrics' + operator.
        /// </summary>
        public void AddTestResult(TestResultInfo testResultInfo)
        {
            if (testResultInfo.TestName != "")
            {
                tests.Add(testResultInfo);
                UpdateSuiteStatus();
                suiteMetrics += testResultInfo.TestMetrics;
            }
        }

        // Executes test suite
        public virtual ExecutionStatus Execute(string testResultsDirectory)
        {
            TestSuiteExecuter executer = new TestSuiteExecuter(this, testResultsDirectory);
            return executer.Execute();
        }

        /// <summary>
        /// An empty list or any NotExecuted gives NotExecuted; otherwise any Failed gives Failed;
        /// otherwise Passed. Example: [Passed, Failed] gives Failed. The result is also stored in
        /// Status.
        /// </summary>
        public ExecutionStatus CalculateExecutionStatus(List<ExecutionStatus> testsExecutionStatus)
        {
            if (testsExecutionStatus.Count < 1 ||
                testsExecutionStatus.Contains(ExecutionStatus.NotExecuted))
            {
                Status = ExecutionStatus.NotExecuted;
            }
            else if (testsExecutionStatus.Contains(ExecutionStatus.Failed))
            {
                Status = ExecutionStatus.Failed;
            }
            else
            {
                Status = ExecutionStatus.Passed;
            }
            return Status;
        }

        public void ReadTestsInfo()
        {
            // The list is cleared here but not in the overload below, so calling that overload
            // directly appends to existing entries.
            TestInfoList.Clear();
            using (ITestSuiteReader reader = TestSuitesReader.Create(Filename))
            {
                ReadTestsInfo(reader);
            }
        }

        public void ReadTestsInfo(ITestSuiteReader suiteReader)
        {
            if (suiteReader != null)
            {
                // The suite timeout comes from the reader before any rows are read.
                Timeout = suiteReader.Timeout;
                for (TestInfo testInfo = suiteReader.ReadRow(); testInfo != null; testInfo = suiteReader.ReadRow())
                {
                    testInfoList.Add(testInfo);
                }				
                Log.Event("Information about tests has been read from test suite. Number of tests: {0}", testInfoList.Count);
            }
            else
            {
                Log.Error("Cannot read '{0}' test suite.", Filename);
            }
        }

        private void UpdateSuiteStatus()
        {
            // The first result lifts the status from NotExecuted to Passed. The loop then keeps
            // the greatest TestState by ExecutionStatus ordering, so a state that compares greater
            // than the current status replaces it.
            if (Tests.Count == 1)
            {
                status = ExecutionStatus.Passed;
            }
            foreach (TestResultInfo test in Tests)
            {
                if (test.TestState > Status)
                {
                    status = test.TestState;
                }
            }
        }
    }
}
