/*
 * Writes a suite's results as an XML document that carries a stylesheet instruction, then saves
 * the stylesheet file beside it. ArchivatePreviousResults moves an existing report aside under a
 * name from FileManager. Both public methods turn a null or empty directory into
 * FileManager.DefaultReportDirectory through GetDirectory. The document holds one testSuite
 * element with its metrics and one testScenario element, with its own metrics, for each test.
 */
using System.IO;
using System.Xml;
using TAF.Utilities;

namespace TAF.Reporting
{
	/// <summary>
	/// Test suite report: TestResult.xml in the results directory, shown in a browser through TestResult.xsl beside it.
	/// </summary>
	public class XmlReport : ITestSuiteReportCreator
	{
		public void ArchivatePreviousResults(string testName, string resultsDirectory)
		{
			string directory = GetDirectory(resultsDirectory);
			string previousReport = Path.Combine(directory, FileManager.TestResultXml);
			if (File.Exists(previousReport))
			{
				string archivedReport = FileManager.GetArchivedFileName(previousReport, directory);
				// Any file already at the archive name is deleted first, because File.Move throws
				// when its destination exists.
				File.Delete(archivedReport);
				File.Move(previousReport, archivedReport);
			}
		}

		public void CreateTestSuiteReport(ITestSuiteInfo testSuiteInfo, string reportDirectory)
		{
			string directory = GetDirectory(reportDirectory);
			Directory.CreateDirectory(directory);

			XmlDocument report = new XmlDocument();
			report.AppendChild(report.CreateXmlDeclaration("1.0", "utf-8", null));
			// The href is FileManager.Xsl, the same name the stylesheet is saved under at the end
			// of this method, so a browser opening the XML finds it in the same directory.
			report.AppendChild(report.CreateProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + FileManager.Xsl + "\""));
			XmlElement suite = AppendElement(report, "testSuite");
			suite.SetAttribute("name", testSuiteInfo.Name);
			suite.SetAttribute("status", testSuiteInfo.Status.ToString());
			suite.SetAttribute("executionTime", Utils.ShortFormat(testSuiteInfo.ExecutionTime));
			AppendMetrics(suite, testSuiteInfo.Metrics);
			foreach (TestResultInfo test in testSuiteInfo.Tests)
			{
				XmlElement scenario = AppendElement(suite, "testScenario");
				scenario.SetAttribute("name", test.TestName);
				scenario.SetAttribute("state", test.TestState.ToString());
				scenario.SetAttribute("report", test.TestResultsReportFile);
				scenario.SetAttribute("detailsLog", test.DetailedResultsFile);
				AppendMetrics(scenario, test.TestMetrics);
			}
			report.Save(Path.Combine(directory, FileManager.TestResultXml));

			new Xsl().Create(Path.Combine(directory, FileManager.Xsl));
		}

		private static string GetDirectory(string resultsDirectory)
		{
			return resultsDirectory == null || resultsDirectory == "" ? FileManager.DefaultReportDirectory : resultsDirectory;
		}

		private static XmlElement AppendElement(XmlNode parent, string name)
		{
			// An XmlDocument's own OwnerDocument is null, so the document itself is used when the
			// parent is the root.
			XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument;
			return (XmlElement)parent.AppendChild(document.CreateElement(name));
		}

		private static void AppendMetrics(XmlElement parent, Metrics metrics)
		{
			// Each metric becomes a testStep element under myVariables, named by its key, with the
			// value's string form as its result.
			XmlElement variables = AppendElement(parent, "myVariables");
			foreach (string name in metrics.Keys)
			{
				XmlElement step = AppendElement(variables, "testStep");
				step.SetAttribute("name", name);
				step.SetAttribute("result", metrics[name].ToString());
			}
		}
	}
}
