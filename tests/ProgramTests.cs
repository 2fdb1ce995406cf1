/*
 * Runs Program.Main inside a temporary workspace and checks exit codes, logs and reports for help,
 * first start, config file settings, variable deletion and the interactive settings window. MainIn
 * points the process's current directory at the workspace for the call and restores it afterwards,
 * even on an exception. SetSettings builds TAF.exe.config from the sample by replacing the value
 * of each named setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TAF.UI;
using TAF.Workflow;
using Xunit;

namespace TAF.Tests
{
	public class ProgramTests
	{
		static int MainIn(Workspace workspace, params string[] args)
		{
			string previous = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(workspace.Folder);
			try
			{
				return Program.Main(args);
			}
			finally
			{
				// Log's writers are static, so without this they would stay open into later tests
				// and keep their log files open.
				Log.CloseWriters();
				Directory.SetCurrentDirectory(previous);
			}
		}

		[Fact]
		public void HelpPrintsUsageAndRunsNothing()
		{
			using (Workspace workspace = new Workspace())
			{
				// Console output is captured so the usage text can be checked, and the original
				// writer is put back even if Main throws.
				TextWriter console = Console.Out;
				StringWriter help = new StringWriter();
				Console.SetOut(help);
				try
				{
					// Help exits with 3, the same code the first-start test expects when no suite
					// is configured.
					Assert.Equal(3, MainIn(workspace, "/?"));
				}
				finally
				{
					Console.SetOut(console);
				}
				Assert.Contains("Runs tests", help.ToString());
				Assert.Contains("TAF [/?] [/TestSuite:FILENAME]", help.ToString());
				Assert.Contains("/TestSuite:FILENAME", help.ToString());
				Assert.Contains("Please, use settings in TAF.exe.config for other options.", help.ToString());
			}
		}

		[Fact]
		public void FirstStartMakesTheConfigFromTheSample()
		{
			using (Workspace workspace = new Workspace())
			{
				// With no TAF.exe.config, the run copies the sample into place and then stops,
				// because neither TestSuite nor DefaultConfiguration is set.
				Assert.Equal(3, workspace.Run());

				Assert.Equal(workspace.Read("TAF.exe-sample.config"), workspace.Read("TAF.exe.config"));
				Assert.Contains("TAF started", workspace.Read("TAF-info.log"));
				Assert.Contains("Please, specify 'TestSuite' or 'DefaultConfiguration' parameter in TAF.exe.config", workspace.Read("TAF-errors.log"));
			}
		}

		static void SetSettings(Workspace workspace, params string[] nameValues)
		{
			string config = workspace.Read("TAF.exe-sample.config");
			for (int i = 0; i < nameValues.Length; i += 2)
			{
				string setting = "<setting name=\"" + nameValues[i] + "\" serializeAs=\"String\">";
				// nameValues holds name, value pairs. The search for <value> starts at the
				// setting's own tag, so it finds that setting's value element and not an earlier
				// one.
				int start = config.IndexOf("<value>", config.IndexOf(setting));
				// Removes the text from the opening tag up to the closing tag, then inserts the
				// opening tag and the new value, leaving the closing tag in place; TestSuite with
				// Nightly.xls gives <value>Nightly.xls</value>.
				config = config.Remove(start, config.IndexOf("</value>", start) - start).Insert(start, "<value>" + nameValues[i + 1]);
			}
			workspace.Write("TAF.exe.config", config);
		}

		[Fact]
		public void TestSuiteSettingRunsThatSuite()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main");
				workspace.Scenario("Good.xls", "Application\tCalc", "TestCase\tAdds\t1", "Verify\tSum\t3\t3");
				workspace.Suite("Nightly.xls", "Main\tGood.xls");
				// The results directory has a space in its name, and the reports are looked for
				// there.
				SetSettings(workspace, "TestSuite", "Nightly.xls", "TestResultsDirectory", workspace.PathTo("Nightly Results"));

				Assert.Equal(0, workspace.Run());

				Assert.Contains("<testSuite name=\"Nightly.xls\" status=\"Passed\"", workspace.Read("Nightly Results/TestResult.xml"));
				Assert.True(File.Exists(workspace.PathTo("Nightly Results/1_TestResultsReport_Main_Good.htm")));
			}
		}

		[Fact]
		public void DefaultConfigurationRunsOneTestFromBeginToEnd()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main");
				workspace.Scenario("Cases.xls", "Application\tCalc",
					"TestCase\tFirst\t1", "Verify\tOne\t1\t1",
					"TestCase\tSecond\t2", "Verify\tTwo\t2\t2",
					"TestCase\tThird\t3", "Verify\tThree\t3\t3",
					"TestCase\tFourth\t4", "Verify\tFour\t4\t0");
				// IDs 2 and 3 limit the run to the middle cases, so the fourth case, whose Verify
				// of 4 against 0 would fail, is left out and the run exits with 0.
				SetSettings(workspace, "DefaultConfiguration", "Main", "TestScenarios", "Cases.xls", "BeginTestCaseID", "2", "EndTestCaseID", "3");

				Assert.Equal(0, workspace.Run());

				string executionList = workspace.Read("ExecutionList.txt");
				Assert.DoesNotContain("TestCase\tFirst", executionList);
				Assert.Contains("TestCase\tSecond\t2", executionList);
				Assert.Contains("TestCase\tThird\t3", executionList);
				Assert.DoesNotContain("TestCase\tFourth", executionList);
				Assert.Contains("<testScenario name=\"Cases\" state=\"Passed\" report=\"1_TestResultsReport_Main_Cases.htm\"", workspace.Read("Test Results/TestResult.xml"));
			}
		}

		[Fact]
		public void DeleteVariablesForgetsTheVariablesOfTheLastRun()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main");
				workspace.Scenario("Keep.xls", "Application\tApp", "Assign\tKept\tremembered", "TestCase\tUses\t1", "Action\tType\t{Kept}");
				workspace.Scenario("Use.xls", "Application\tApp", "TestCase\tUses\t1", "Action\tType\t{Kept}");
				workspace.Suite("KeepSuite.xls", "Main\tKeep.xls");
				workspace.Suite("UseSuite.xls", "Main\tUse.xls");

				// Without the option, Kept, assigned by the first suite, is still known when the
				// second suite runs and is substituted.
				workspace.Run("/TestSuite:KeepSuite.xls");
				workspace.Run("/TestSuite:UseSuite.xls");
				Assert.Contains("App.Type\tremembered", workspace.Read("ExecutionList.txt"));

				workspace.Run("/TestSuite:KeepSuite.xls");
				// With --DELETEVARIABLES, the earlier variables are forgotten and the placeholder
				// is left as written.
				workspace.Run("--DELETEVARIABLES /TestSuite:UseSuite.xls");
				Assert.Contains("App.Type\t{Kept}", workspace.Read("ExecutionList.txt"));
			}
		}

		[Fact]
		public void SettingsWindowChangesTheSettingsOfTheRun()
		{
			using (Workspace workspace = new Workspace())
			{
				MainForm window = null;
				EventHandler setTestSuite = null;
				// The handler is declared before it is assigned so it can unhook itself; it runs
				// on the first idle moment of the window's message loop and fires only once.
				setTestSuite = delegate
				{
					Application.Idle -= setTestSuite;
					window = Application.OpenForms.OfType<MainForm>().Single();
					GridItem item = window.SettingsGrid.SelectedGridItem;
					// SelectedGridItem can be any item, so the code climbs to the root before
					// searching every property below it.
					while (item.Parent != null)
						item = item.Parent;
					GridItem testSuite = Descendants(item).Single(gridItem => gridItem.Label == "TestSuite");
					// Setting the value through the property descriptor changes the object the
					// grid shows, just as an edit in the grid would.
					testSuite.PropertyDescriptor.SetValue(window.SettingsGrid.SelectedObject, "Chosen.xls");
					window.RunButton.PerformClick();
				};
				Application.Idle += setTestSuite;

				Assert.Equal(3, MainIn(workspace, "/i"));

				// The window edits Program.Settings itself, so the run uses Chosen.xls, fails to
				// read it and exits with 3.
				Assert.Same(Program.Settings, window.SettingsGrid.SelectedObject);
				Assert.Equal("Chosen.xls", Program.Settings.TestSuite);
				Assert.Contains("Cannot read 'Chosen.xls' test suite.", workspace.Read("TAF-errors.log"));
			}
		}

		static IEnumerable<GridItem> Descendants(GridItem item)
		{
			// Walks the grid depth first, yielding each child before that child's own children.
			return item.GridItems.Cast<GridItem>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
		}
	}
}
