/*
 * Tests YAML support end to end and in the parser alone. The first two tests fill a throwaway
 * Workspace with a configuration, scenario workbooks and YAML input, run TAF.exe, then check its
 * exit code, report or ExecutionList.txt.
 */
using TAF.Yaml;
using Xunit;

namespace TAF.Tests
{
	public class YamlTests
	{
		[Fact]
		public void YamlSuiteRunsEveryTest()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main");
				workspace.Scenario("Good.xls", "Application\tCalc", "TestCase\tAdds\t1", "Verify\tSum\t3\t3");
				workspace.Scenario("Bad.xls", "Application\tCalc", "TestCase\tSubtracts\t1", "Verify\tDifference\t1\t2");
				workspace.Write("Suite.yaml", "-\n  Configuration: Main\n  ScenarioName: Good.xls\n-\n  Configuration: Main\n  ScenarioName: Bad.xls\n  TestCases: 1\n");

				// Bad.xls verifies 1 against 2, so one failing scenario should make the run exit
				// with 1.
				Assert.Equal(1, workspace.Run("/TestSuite:Suite.yaml"));

				string suiteReport = workspace.Read("Test Results/TestResult.xml");
				Assert.Contains("<testScenario name=\"Good\" state=\"Passed\" report=\"1_TestResultsReport_Main_Good.htm\"", suiteReport);
				// Report names carry the suite position and configuration: the second entry, Main
				// with Bad, gives 2_TestResultsReport_Main_Bad.htm.
				Assert.Contains("<testScenario name=\"Bad\" state=\"Failed\" report=\"2_TestResultsReport_Main_Bad.htm\"", suiteReport);
			}
		}

		[Fact]
		public void LoadTakesVariablesFromYamlTestData()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main", "<TestData>Data.yaml</TestData>");
				workspace.Write("Data.yaml", "# users\nUser: alice\nNote: |\n  first line\n  second line\n");
				workspace.Scenario("Login.xls", "Application\tApp", "TestCase\tLogs in\t1", "Load\tUser", "Load\tNote", "Action\tType\t{User}\t{Note}");
				workspace.Suite("Suite.xls", "Main\tLogin.xls");

				workspace.Run("/TestSuite:Suite.xls");

				// The literal block under Note comes back as one line, its lines joined by a
				// space.
				Assert.Contains("App.Type\talice\tfirst line second line\t", workspace.Read("ExecutionList.txt"));
			}
		}

		[Fact]
		public void ParserJoinsMultiLineScalarsAndKeepsSequenceItems()
		{
			string content = "# comment\nName: plain value\n\nLiteral: |\n  one\n  two\nFolded: >-\n    three\n    four\nBare:\n  five\nItems:\n  - six\n  - seven\nUrl: http://host/path\n";

			string[] entries = new YamlParser().ParseContent(content, "Data.yaml");

			// A key without a value gives "Items: ", then each sequence item is its own entry.
			Assert.Equal(new[] { "Name: plain value", "Literal: one two", "Folded: three four", "Bare: five", "Items: ", "- six", "- seven", "Url: http://host/path" }, entries);
		}
	}
}
