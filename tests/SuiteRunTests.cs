/*
 * Runs whole suites in a workspace and checks what each run leaves behind: per-test HTML reports,
 * the suite XML with its stylesheet, the execution list, bug list lookups, timeouts, hooks around
 * a test, copied folders and archived reports. Each test builds configurations and workbooks
 * through Workspace, runs with /TestSuite and reads the files back. The exit codes expected here
 * are 0 when every test passes, 1 when one fails, and 3 after a timeout.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using TAF.Workflow;
using Xunit;

namespace TAF.Tests
{
	public class SuiteRunTests
	{
		[Fact]
		public void WorkbookSuiteRunsEveryTestAndReportsThem()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main");
				workspace.Scenario("Good.xls", "Application\tCalc", "TestCase\tAdds\t1", "Verify\tSum\t3\t3");
				workspace.Scenario("Bad.xls", "Application\tCalc", "TestCase\tSubtracts\t1", "Verify\tDifference\t1\t2");
				// The null entry leaves an empty suite row, and the Good.xls after it gets no
				// report, as the check for 3_TestResultsReport shows.
				workspace.Suite("Suite.xls", "Main\tGood.xls", "Main\tBad.xls", null, "Main\tGood.xls");

				Assert.Equal(1, workspace.Run("/TestSuite:Suite.xls"));

				// A report name is the test's position in the suite, then TestResultsReport, then
				// the configuration and scenario names.
				string goodReport = workspace.Read("Test Results/1_TestResultsReport_Main_Good.htm");
				Assert.Contains("Test results metrics:", goodReport);
				Assert.Contains("<td class=\"Passed\">Passed</td>", goodReport);
				string badReport = workspace.Read("Test Results/2_TestResultsReport_Main_Bad.htm");
				Assert.Contains("Calc.VerifyDifference failed: '1' differs from '2'.", badReport);
				string suiteReport = workspace.Read("Test Results/TestResult.xml");
				Assert.Contains("<?xml-stylesheet type=\"text/xsl\" href=\"TestResult.xsl\"?>", suiteReport);
				Assert.Contains("<testSuite name=\"Suite.xls\" status=\"Failed\"", suiteReport);
				Assert.Contains("<testScenario name=\"Good\" state=\"Passed\" report=\"1_TestResultsReport_Main_Good.htm\"", suiteReport);
				Assert.Contains("<testScenario name=\"Bad\" state=\"Failed\" report=\"2_TestResultsReport_Main_Bad.htm\"", suiteReport);
				Assert.DoesNotContain("3_TestResultsReport", suiteReport);
				Assert.True(File.Exists(workspace.PathTo("Test Results/TestResult.xsl")));
				// The path after /TestSuite: keeps its own colon and backslashes.
				Assert.Equal(@"C:\Suites\Suite.xls", new CommandLineParser(@"/TestSuite:C:\Suites\Suite.xls").TestSuite);
			}
		}

		[Fact]
		public void ExecutionListHoldsTheLinesOfTheRequestedTestCases()
		{
			using (Workspace workspace = new Workspace())
			{
				// Constants become Assign rows at the head of the list, and a quoted value keeps
				// its space but loses the quotes.
				workspace.Configuration("Main", "<Constants>Greeting=Hello Who=\"big world\"</Constants>");
				workspace.Scenario("Orders.xls",
					"Application\tShop\tshop.exe",
					"TestCase\tCreates\t1",
					"Action\tOpen\tmain",
					"TestGroup\tEditing",
					"Assign\tName\tAlice",
					"TestCase\tEdits\t2",
					"Assign\tSum\t=1+2",
					"Assign\tPrice\t=GetPrice(book)",
					"Unique\tCode\t#4",
					"Action\tType\t{Name}\t{Sum}\t{Code}\t\t\tfirst\r\nsecond",
					"State\tCart",
					"Verify\tTotal\t{Sum}\t3",
					"TestCase\tPays\t3\tDependsOn(2)",
					"Load\tUsers\tTable=Users",
					"Action\tLogin\t{Users.Name}",
					"Repeat\tTestCase",
					"TestCase\tCancels\t4",
					"Action\tCancel",
					"Bogus\tRow");
				workspace.Workbook("Orders.xls", "Users$", "Name", "alice", "bob");
				// The fifth suite column, '2-3', limits the run to cases 2 and 3, so case 1 and
				// its Open action are left out.
				workspace.Suite("Suite.xls", "Main\tOrders.xls\t\t\t2-3");

				workspace.Run("/TestSuite:Suite.xls");

				string executionList = workspace.Read("ExecutionList.txt");
				Assert.Contains("Assign\tGreeting\tHello\t\nAssign\tWho\tbig world\t\nTestScenario\tOrders\t\t\t\t\tRead new test scenario file\n", executionList);
				Assert.DoesNotContain("Creates", executionList);
				Assert.DoesNotContain("Shop.Open", executionList);
				// An Assign that calls a function gets the application name prefixed, giving
				// =Shop.GetPrice(book), while the Assign rows for Name and Sum leave no line
				// between these.
				Assert.Contains("TestGroup\tEditing\t\t\t\t\t\nTestCase\tEdits\t2\t\t\t\t\nAssign\tPrice\t=Shop.GetPrice(book)\t\t\t\t\n", executionList);
				// Variables are substituted, and Unique with #4 is checked as a four-digit number
				// that does not start with 0. The CRLF inside the last cell is written as $CRLF,
				// and State and Verify rows become Shop.CartState and Shop.VerifyTotal.
				Assert.Matches("\nShop.Type\tAlice\t3\t[1-9][0-9]{3}\t\t\tfirst\\$CRLFsecond\nShop.CartState\t\t\t\t\t\t\nShop.VerifyTotal\t3\t3\t\t\t\t\n", executionList);
				string pays = "TestCase\tPays\t3\tDependsOn(2)\t\t\tDepends on 2. \n";
				// Repeat with no count runs case 3 once for each row of the Users sheet, alice
				// then bob. Its DependsOn cell adds the comment 'Depends on 2. ', and case 4 lies
				// outside the range, so the list ends here.
				Assert.EndsWith(pays + "Shop.Login\talice\t\t\t\t\t\n" + pays + "Shop.Login\tbob\t\t\t\t\t\n", executionList);
				// The Bogus row is reported even though its case lies outside the requested range.
				Assert.Contains("Incorrect keyword 'Bogus'", workspace.Read("TAF-scenario-errors.log"));
			}
		}

		[Fact]
		public void KnownIssuesAndRelatedBugsComeFromTheBugList()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main", "<BugList>Bugs.xls</BugList>");
				// Case 1's failure reason equals its test's failure text and is marked Yes. Case 2
				// is marked No, so it stays Failed and its report names the related bug, its
				// status and its comment.
				workspace.Workbook("Bugs.xls", "Bugs$", "TestCaseID, BugID, FailureReason, KnownIssue, Comment, Status",
					"1\tBUG-1\t'a' differs from 'b'\tYes\t\t", "2\tBUG-2\t'c' differs\tNo\tSeen twice\tOpen");
				workspace.Scenario("Checks.xls", "Application\tApp",
					"TestCase\tKnown\t1", "Verify\tX\ta\tb",
					"TestCase\tRelated\t2", "Verify\tY\tc\td");
				workspace.Suite("Suite.xls", "Main\tChecks.xls");
				// This replaces every '<value>{0}</value>' in the sample, which is expected to be
				// the BugLinkTemplate setting alone, so the bug id appears inside a link.
				workspace.Write("TAF.exe.config", workspace.Read("TAF.exe-sample.config").Replace("<value>{0}</value>", "<value>https://bugs.example/{0}</value>"));

				Assert.Equal(1, workspace.Run("/TestSuite:Suite.xls"));

				string report = workspace.Read("Test Results/1_TestResultsReport_Main_Checks.htm");
				Assert.Contains("<td class=\"KnownIssue\">Known Issue</td>", report);
				Assert.Contains("<tr class=\"KnownIssue\">\n          <td>Known Issues</td>\n          <td>1</td>", report);
				Assert.Contains("<td class=\"Failed\">Failed</td>", report);
				Assert.Contains("There is a related bug with id <a href=\"https://bugs.example/BUG-2\">BUG-2</a> and status \"Open\". Seen twice", report);
			}
		}

		[Fact]
		public void TimeoutStopsTheAutomationTool()
		{
			using (Workspace workspace = new Workspace())
			{
				// The two-second timeout is far shorter than the Wait action of 20.
				workspace.Configuration("Slow", "<AutomationToolTimeout>00:00:02</AutomationToolTimeout>");
				workspace.Scenario("Slow.xls", "Application\tApp", "TestCase\tWaits\t1", "Action\tWait\t20", "TestCase\tNever\t2");
				workspace.Suite("Suite.xls", "Slow\tSlow.xls");
				Stopwatch watch = Stopwatch.StartNew();

				Assert.Equal(3, workspace.Run("/TestSuite:Suite.xls"));

				// The run must end well within 15 seconds, with exit code 3 and the abort noted in
				// both the info log and the report.
				Assert.True(watch.Elapsed.TotalSeconds < 15);
				Assert.Contains("Automation tool is going to be aborted, because timeout has elapsed (00:00:02)", workspace.Read("TAF-info.log"));
				Assert.Contains("<td>Automation tool was aborted by specified for this test timeout (00:00:02)</td>",
					workspace.Read("Test Results/1_TestResultsReport_Slow_Slow.htm"));
			}
		}

		[Fact]
		public void ExecuteBeforeAndAfterRunAroundTheTest()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main");
				workspace.Scenario("Good.xls", "Application\tCalc", "TestCase\tAdds\t1", "Verify\tSum\t3\t3");
				// before.sh writes only while ExecutionList.txt is absent, showing it runs before
				// the list exists; after.sh lists Test Results, showing the report already exists
				// when it runs.
				workspace.Write("before.sh", "#!/bin/sh\ntest -e ExecutionList.txt || echo before >> hooks.txt\n");
				workspace.Write("after.sh", "#!/bin/sh\nls 'Test Results' >> hooks.txt\n");
				// The scripts need the execute bit to be started directly.
				Process.Start("chmod", "+x " + workspace.PathTo("before.sh") + " " + workspace.PathTo("after.sh")).WaitForExit();
				// The suite columns after the scenario name the command to run before the test and
				// the one to run after it.
				workspace.Suite("Suite.xls", "Main\tGood.xls\t" + workspace.PathTo("before.sh") + "\t" + workspace.PathTo("after.sh"));

				Assert.Equal(0, workspace.Run("/TestSuite:Suite.xls"));

				Assert.Equal("before\n1_TestResultsReport_Main_Good.htm\n", workspace.Read("hooks.txt"));
			}
		}

		[Fact]
		public void ResultsKeepTheDetailsLogAndCopiedFoldersAndArchiveTheLastReport()
		{
			using (Workspace workspace = new Workspace())
			{
				// The tool gets run.log as its parameter, and the same name is the details log
				// that the results keep as 1_run_Main_Good.log. Screenshots is moved into the
				// results directory.
				workspace.Configuration("Main", "<AutomationToolParameters>run.log</AutomationToolParameters><DetailsLogFileName>run.log</DetailsLogFileName><FoldersToCopy>Screenshots</FoldersToCopy>");
				workspace.Scenario("Good.xls", "Application\tCalc", "TestCase\tAdds\t1", "Verify\tSum\t3\t3", "Verify\tShots\t[Screenshots/shot.png]\t[Screenshots/other.png]");
				workspace.Suite("Suite.xls", "Main\tGood.xls");
				Directory.CreateDirectory(workspace.PathTo("Screenshots"));
				workspace.Write("Screenshots/shot.png", "image");
				workspace.Write("Screenshots/other.png", "image");

				workspace.Run("/TestSuite:Suite.xls");

				Assert.Contains("Calc.VerifySum\t3\t3", workspace.Read("Test Results/1_run_Main_Good.log"));
				Assert.Contains("detailsLog=\"1_run_Main_Good.log\"", workspace.Read("Test Results/TestResult.xml"));
				Assert.Equal("image", workspace.Read("Test Results/Screenshots/shot.png"));
				Assert.False(Directory.Exists(workspace.PathTo("Screenshots")));
				// After the first run there is no earlier report, so nothing is archived.
				Assert.False(Directory.Exists(workspace.PathTo("OldReports")));
				// Values in square brackets are shown in the report as links to those files.
				Assert.Contains("'<a href=\"Screenshots/shot.png\">Screenshots/shot.png</a>' differs from '<a href=\"Screenshots/other.png\">Screenshots/other.png</a>'",
					workspace.Read("Test Results/1_TestResultsReport_Main_Good.htm"));

				workspace.Run("/TestSuite:Suite.xls");

				// The second run moves the first TestResult.xml into OldReports under a
				// time-stamped name, so exactly one file matches.
				string archived = Assert.Single(Directory.GetFiles(workspace.PathTo("OldReports"), "TestResult_*.xml"));
				Assert.Matches(@"TestResult_\d{4}-\d\d-\d\d@\d{6}\.xml$", archived);
			}
		}
	}
}
