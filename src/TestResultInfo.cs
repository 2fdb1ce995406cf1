/*
 * Records one test's outcome: its name, metrics, status, report and log file names, and the test
 * cases from its summary. Compose reduces the report and log paths to bare file names before
 * building the object. Equality and hashing use only TestName and TestResultsReportFile.
 */
using System.Collections.Generic;
using System.IO;

using TAF.Reporting;
using TAF.Running;

namespace TAF {
	/// <summary>
	/// Store information about last test result.
	/// </summary>
	public class TestResultInfo {
		#region Constructors
		/// <summary>
		/// The default instance has empty name and file strings, null metrics, a NotExecuted state,
		/// and an empty test case list.
		/// </summary>
		public TestResultInfo() : this("", null, ExecutionStatus.NotExecuted, "", "", null) {
		}
		#endregion

        /// <summary>
        /// Detailed results log for current test
        /// </summary>
		public string DetailedResultsFile;
        /// <summary>
        /// Test name (<ConfigurationFile>.<TestScenario>)
        /// </summary>
		public string TestName;
        /// <summary>
        /// Report metrics (KIF, ST, TP etc.)
        /// </summary>
        public Reporting.Metrics TestMetrics;
        /// <summary>
        /// Test state (passed, not executed etc.)
        /// </summary>
        public ExecutionStatus TestState;
        /// <summary>
        /// TestResultsSummary.txt
        /// </summary>
		public string TestResultsReportFile;
        /// <summary>
        /// Test results summary file object
        /// </summary>
		public List<ITestCaseInfo> TestCases = new List<ITestCaseInfo>();

		#region Constructors
		public TestResultInfo(string testName, Metrics testMetrics, ExecutionStatus testState, string testResultsReportFile, string detailedResultsFile, ITestResultsSummary testResultsSummary)
		{
			this.TestName = testName;
            this.TestMetrics = testMetrics;
            this.TestState = testState;
            this.TestResultsReportFile = testResultsReportFile;
            this.DetailedResultsFile = detailedResultsFile;
			// Without a summary, TestCases keeps the empty list created by the field initializer.
			if (testResultsSummary != null)
			{
				TestCases = testResultsSummary.TestCases;
			}
		}
		
		public static TestResultInfo Compose(string testName, Metrics testMetrics, ExecutionStatus testStatus, string reportName, string detailedLog, ITestResultsSummary testResultsSummary)
		{
			// Only non-empty paths are shortened. For example, C:\Results\Report.html becomes
			// Report.html.
			if (reportName != null && reportName != "")
			{
				FileInfo file = new FileInfo(reportName);
				reportName = file.Name;
			}
			if (detailedLog != null && detailedLog != "")
			{
				FileInfo logFile = new FileInfo(detailedLog);
				detailedLog = logFile.Name;
			}
			
			return new TestResultInfo(testName, testMetrics, testStatus, reportName, detailedLog, testResultsSummary);
		}

		public override bool Equals (object obj) {
			TestResultInfo test = obj as TestResultInfo;
			// Two results are equal when their test names and report file names match; metrics,
			// state and test cases are ignored.
			return test != null && TestName == test.TestName && TestResultsReportFile == test.TestResultsReportFile;
		}
		
		public override int GetHashCode ()
		{
			// Hashes the same two fields that Equals compares, so equal instances get equal hash
			// codes. A null field joins as an empty string instead of throwing.
			return (TestName + "|" + TestResultsReportFile).GetHashCode();
		}
		#endregion
	}
}
