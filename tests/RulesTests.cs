/*
 * Tests execution list rules, status ranking, summary parsing and configuration checks, and only
 * the last test uses a workspace and a full run. CreateExecutionList feeds rows to an
 * ExecutionListCreator writing a temporary file, returns the file's text and deletes the file. Row
 * builds a scenario row with its data cells filled from the first one. Tests that capture Log
 * output assign StringWriters to Log's static writers and call CloseWriters in finally, which sets
 * the writers back to null for other tests.
 */
using System.Collections.Generic;
using System.IO;
using TAF.Reporting;
using TAF.Running;
using Xunit;

namespace TAF.Tests
{
	public class RulesTests
	{
		static string CreateExecutionList(ITestCasesRanges ranges, params TestScenarioRow[] rows)
		{
			string file = Path.GetTempFileName();
			try
			{
				ExecutionListCreator creator = new ExecutionListCreator(ranges);
				creator.CreateFile(file);
				foreach (TestScenarioRow row in rows)
					creator.AddRow(row);
				return File.ReadAllText(file);
			}
			finally
			{
				File.Delete(file);
			}
		}

		static TestScenarioRow Row(string keyword, string name, params string[] data)
		{
			TestScenarioRow row = new TestScenarioRow(keyword, name);
			// Data longer than row.Data makes CopyTo throw; shorter data leaves the remaining
			// cells as the constructor set them.
			data.CopyTo(row.Data, 0);
			return row;
		}

		[Fact]
		public void ScenarioMistakesAreLoggedAndLeftOutOfTheExecutionList()
		{
			StringWriter errors = new StringWriter();
			StringWriter scenarioErrors = new StringWriter();
			Log.ApplicationErrorsWriter = errors;
			Log.TestScenarioErrorsWriter = scenarioErrors;
			string executionList;
			try
			{
				// '1-2-3' is a malformed range, '1-2' requests cases 1 and 2, and 5 names a case
				// the rows never define.
				TestCasesRanges ranges = new TestCasesRanges("1-2-3, 1-2, 5");
				executionList = CreateExecutionList(ranges,
					Row("Application", "App"),
					Row("TestCase", "One", "1"),
					Row("TestCase", "Two", "2", "DependsOn(7)"),
					Row("Assign", "Word", "=abc"),
					Row("Assign", "Broken", "=1+"));
				// This is called after all rows are in, so the IDs it reports as missing are
				// final; here that is 5.
				ranges.NotifyAboutNotRequested();
			}
			finally
			{
				Log.CloseWriters();
			}

			// Each line is the keyword, the name and five data cells joined by tabs. Application
			// rows leave no line, and the case with an unknown parent is still listed. The Assign
			// with '=abc' is dropped, while the one with '=1+' is kept as written.
			Assert.Equal("TestCase\tOne\t1\t\t\t\t\nTestCase\tTwo\t2\t\t\t\t\nAssign\tBroken\t=1+\t\t\t\t\n", executionList);
			Assert.Contains("Referrence to unexistent parent test case 'DependsOn(7)' in test case 2", errors.ToString());
			Assert.Contains("The following test cases IDs were not found: 5.", errors.ToString());
			Assert.Contains("Range of test cases '1-2-3 is incorrect in test suites file.", scenarioErrors.ToString());
			Assert.Contains("'abc' is not a valid expression.", scenarioErrors.ToString());
		}

		[Fact]
		public void RepeatCyclesThroughLoadedRowsUpToItsCount()
		{
			// Users holds two rows separated by ';'. Repeat with 3 runs the case three times and
			// takes the rows in turn, starting over at the end, so the logins are alice, bob,
			// alice.
			string executionList = CreateExecutionList(new TestCasesRanges(),
				Row("Application", "App"),
				Row("Assign", "Users", "Name=alice;Name=bob;"),
				Row("TestCase", "Logs in", "1"),
				Row("Load", "Row", "From table={Users}"),
				Row("Action", "Login", "{Row.Name}"),
				Row("Repeat", "TestCase", "3"));

			string testCase = "TestCase\tLogs in\t1\t\t\t\t\n";
			Assert.Equal(testCase + "App.Login\talice\t\t\t\t\t\n" + testCase + "App.Login\tbob\t\t\t\t\t\n" + testCase + "App.Login\talice\t\t\t\t\t\n",
				executionList);

			// A plain value loads as one row that is reused on each repeat. A Load whose table is
			// not found still lets its case repeat with no data, so logsOut appears twice.
			executionList = CreateExecutionList(new TestCasesRanges(),
				Row("Application", "App"),
				Row("Assign", "User", "alice"),
				Row("TestCase", "Logs in", "1"),
				Row("Load", "Row", "From table={User}"),
				Row("Action", "Login", "{Row}"),
				Row("Repeat", "TestCase", "2"),
				Row("TestCase", "Logs out", "2"),
				Row("Load", "Missing", "Table=Nowhere"),
				Row("Action", "Logout"),
				Row("Repeat", "TestCase", "2"));

			string logsOut = "TestCase\tLogs out\t2\t\t\t\t\nApp.Logout\t\t\t\t\t\t\n";
			Assert.Equal(testCase + "App.Login\talice\t\t\t\t\t\n" + testCase + "App.Login\talice\t\t\t\t\t\n" + logsOut + logsOut, executionList);
		}

		[Fact]
		public void StatusesRankNotExecutedBeforeFailedBeforeError()
		{
			// Empty Metrics count as Not Executed.
			Assert.Equal(ExecutionStatus.NotExecuted, MetricsCalculator.TestCaseStatus(new Metrics()));
			Assert.Equal(ExecutionStatus.NotExecuted, MetricsCalculator.TestCaseStatus(Metrics.Create(1, 1, 1, 0, 1)));
			Assert.Equal(ExecutionStatus.Failed, MetricsCalculator.TestCaseStatus(Metrics.Create(1, 1, 1, 0, 0)));
			Assert.Equal(ExecutionStatus.Error, MetricsCalculator.TestCaseStatus(Metrics.Create(1, 0, 1, 0, 0)));
			Assert.Equal(ExecutionStatus.Passed, MetricsCalculator.TestCaseStatus(Metrics.Create(1, 0, 0, 1, 0)));

			TestSuite suite = new TestSuite("");
			// For a suite, an empty list is Not Executed, any Not Executed entry outweighs a
			// failure, and one failure among passes makes the suite Failed.
			Assert.Equal(ExecutionStatus.NotExecuted, suite.CalculateExecutionStatus(new List<ExecutionStatus>()));
			Assert.Equal(ExecutionStatus.NotExecuted, suite.CalculateExecutionStatus(new List<ExecutionStatus> { ExecutionStatus.Failed, ExecutionStatus.NotExecuted }));
			Assert.Equal(ExecutionStatus.Failed, suite.CalculateExecutionStatus(new List<ExecutionStatus> { ExecutionStatus.Passed, ExecutionStatus.Failed }));
			Assert.Equal(ExecutionStatus.Passed, suite.CalculateExecutionStatus(new List<ExecutionStatus> { ExecutionStatus.Passed }));
		}

		[Fact]
		public void SummaryFieldsGetTheirLineBreaksBackAndABrokenRowIsReported()
		{
			// The Details field of the first row holds $CRLF and $CR markers, which reading turns
			// back into CRLF and LF; the second row is a Not Executed case at the end.
			TestResultsSummary summary = TestResultsSummary.ReadFromString(TestResultsSummary.HEADER +
				"\r\n1\tMulti\tFailed\t\tone$CRLFtwo$CRthree\t0:00:01\r\n2\tLater\tNot Executed\t\t\t\r\n");

			Assert.Equal("one\r\ntwo\nthree", summary.TestCases[0].Details);
			Assert.Equal("0:00:01", summary.TestCases[0].ExecutionTime);
			// Case 2 is returned because it is the Not Executed case at the end of the summary.
			Assert.Equal("2", summary.GetFirstFromLastNotExecutedTestCase().ID);

			StringWriter errors = new StringWriter();
			Log.ApplicationErrorsWriter = errors;
			try
			{
				// A row with two fields, fewer than the header has, gives no test cases and logs a
				// format error instead of throwing.
				Assert.Empty(TestResultsSummary.ReadFromString(TestResultsSummary.HEADER + "\r\n1\tShort\r\n").TestCases);
			}
			finally
			{
				Log.CloseWriters();
			}
			Assert.Contains("Incorrect Test Results Summary format", errors.ToString());
		}

		[Fact]
		public void TestsWithoutAUsableConfigurationAreNotExecuted()
		{
			using (Workspace workspace = new Workspace())
			{
				// Corrupt.config is unterminated XML and NoTool.config is valid but has no
				// AutomationTool; Missing.config is never written.
				workspace.Write("Configurations/Corrupt.config", "<configuration><AutomationTool>");
				workspace.Write("Configurations/NoTool.config", "<configuration><WorkingDirectory>.</WorkingDirectory></configuration>");
				workspace.Suite("Suite.xls", "Missing", "Corrupt", "NoTool");

				// No configuration is usable, so no test runs: the exit code is 3 and the report
				// has no testScenario element.
				Assert.Equal(3, workspace.Run("/TestSuite:Suite.xls"));

				string errors = workspace.Read("TAF-errors.log");
				// A missing file is reported with the same 'corrupted' message as broken XML.
				Assert.Contains("Configuration file '" + workspace.PathTo("Configurations/Missing.config") + "' is corrupted.", errors);
				Assert.Contains("System.Xml.XmlException", errors);
				Assert.Contains("Configuration file '" + workspace.PathTo("Configurations/Corrupt.config") + "' is corrupted.", errors);
				Assert.Contains("Parameter AutomationTool is missed in configuration NoTool", errors);
				Assert.DoesNotContain("<testScenario", workspace.Read("Test Results/TestResult.xml"));
			}
		}
	}
}
