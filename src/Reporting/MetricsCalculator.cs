/*
 * Counts test case results from a results summary into a Metrics collection and derives one
 * overall status from such a collection. The summary comes from a constructor (object or raw
 * content) or from LoadSummary. With no summary, ComputeMetrics returns empty metrics and
 * TestCases is null. Failed cases count as known issues when a bug flagged as a known issue
 * matches their details; otherwise they count as failures.
 */
using System;
using System.Text.RegularExpressions;
using TAF.Readers;
using TAF.Running;
using TAF.Utilities;
using System.Collections.Generic;

namespace TAF.Reporting
{
	public class MetricsCalculator
    {
        private ITestResultsSummary summary;

		public MetricsCalculator(ITestResultsSummary summary)
		{
			this.summary = summary;	
		}

        public MetricsCalculator() { }

		public MetricsCalculator(string testResultsSummaryContent)
			: this(TestResultsSummary.ReadFromString(testResultsSummaryContent))
		{ }


		public List<ITestCaseInfo> TestCases
		{
			get {
				if (summary != null)
					return summary.TestCases;
				else
					return null;
			}
		}

		/// <summary>
		/// Returns Metrics containing count of passed, failed, not executed, error, total test cases and
		/// (Passed + KnownIssue)/Executed ratio.
		/// </summary>
	    public Metrics ComputeMetrics(IBugInfoProvider bugInfoProvider)
	    {
	    	if (summary == null)
	    		return new Metrics();
	    	
			int passedCount = 0;
			int failedCount = 0;
			int notExecutedCount = 0;
			int errorCount = 0;
			int knownIssueCount = 0;
			
			// Only the four listed statuses are counted. Any other status string is skipped and
			// stays out of the total.
			foreach(TestCase testCase in summary.TestCases)
			{
				switch (testCase.Status)
				{
					case "Passed": passedCount++;
						break;
					case "Failed":
						// The provider is used only in this branch, so it may be null only when no
						// case has status Failed.
						var bugsInfo = bugInfoProvider.GetBugsInfo(testCase.ID);
						if (bugsInfo != null && IsKnownIssue(testCase.Details, bugsInfo))
							knownIssueCount ++;
						else
							failedCount++;
						break;
					case "Not Executed":
						notExecutedCount++;
						break;
					case "Error":
						errorCount++;
						break;
					default : break;
				}
			}
		
			// Example: 6 passed, 2 failed, 1 known issue, 1 not executed, 0 errors gives total 10
			// and 9 executed. Success is (6+1)/9, shown as 77.78%; executed is 9/10, shown as
			// 90.00%. Not executed and error cases are left out of the success denominator. Each
			// ratio is 0 when its denominator would be 0.
			int totalTestCasesCount = passedCount + failedCount + notExecutedCount + knownIssueCount + errorCount;
			double successPercentage, executed;
			if (totalTestCasesCount != notExecutedCount + errorCount)
				successPercentage = (passedCount + knownIssueCount) * 1.0 / (totalTestCasesCount - notExecutedCount - errorCount);
			else
				successPercentage = 0;
			if (totalTestCasesCount != 0)
				executed = (totalTestCasesCount - notExecutedCount - errorCount) * 1.0 / totalTestCasesCount;
			else
				executed = 0;
		
            Metrics reportMetrics = new Metrics(); 
            reportMetrics[Metrics.Passed] = passedCount;
            reportMetrics[Metrics.Failed] = failedCount;
            reportMetrics[Metrics.Errors] = errorCount;
            reportMetrics[Metrics.KnownIssues] = knownIssueCount;
            reportMetrics[Metrics.NotExecuted] = notExecutedCount;
            reportMetrics[Metrics.TotalTestCases] = totalTestCasesCount;
            reportMetrics["(Passed+Known Issues)/Executed percent"] = TAF.Utilities.Utils.ToPercent(successPercentage);
            reportMetrics["Executed/Total percent"] = TAF.Utilities.Utils.ToPercent(executed);
            return reportMetrics;
        }

		/// <summary>
		/// Returns true as soon as one bug is flagged KnownIssue and its Match accepts the failure
		/// reason; a null array gives false.
		/// </summary>
		public static bool IsKnownIssue(string failureReason, BugInfo[] bugsInfo)
		{
			if (bugsInfo != null)
				for (int i = 0; i < bugsInfo.Length; i++)
				{
					if (bugsInfo[i].KnownIssue && bugsInfo[i].Match(failureReason))
						return true;
				}
			return false;
		}

		public void LoadSummary(string summaryFile)
		{
	        summary = TestResultsSummary.Read(summaryFile);
		}

		/// <summary>
		/// Priority is NotExecuted, then Failed, then Error, then Passed, and metrics without a
		/// total count as not executed. Each count is read in its own try block. If reading or
		/// unboxing it to int throws, the error is logged and only that check is skipped.
		/// </summary>
		public static ExecutionStatus TestCaseStatus(Metrics metrics)
		{
			if (!metrics.ContainsKey(Metrics.TotalTestCases))
				return ExecutionStatus.NotExecuted;
			try {
				int notExecuted = (int)metrics[Metrics.NotExecuted];
				if (notExecuted > 0)
					return ExecutionStatus.NotExecuted;
			} catch (Exception e) {
				Log.Exception(e);
			}
			try {
				int failed = (int)metrics[Metrics.Failed];
				if (failed > 0)
					return ExecutionStatus.Failed;
			} catch (Exception e) {
				Log.Exception(e);
			}
			try {
				int error = (int)metrics[Metrics.Errors];
				if (error > 0)
					return ExecutionStatus.Error;
			} catch (Exception e) {
				Log.Exception(e);
			}
			return ExecutionStatus.Passed;
		}
	}
}
