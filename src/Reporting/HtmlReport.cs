/*
 * Builds the test results report as an XHTML document in the report field and saves it to a file.
 * CreateReport replaces that field with a new document, and every builder method creates its nodes
 * from it. The head gets the encoding meta, the title and CSS classes for each status. The body
 * gets run info, a metrics table, a per-test-case summary table and a footer. Status names double
 * as CSS class names on metric rows and status cells, which is how results get their colours.
 * Bracketed file names in test details become links when the file exists under ReportDirectory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Text.RegularExpressions;
using TAF.Readers;
using TAF.Utilities;

namespace TAF.Reporting
{
	public class HtmlReport : ReportCreator
	{
		/// <summary>
		/// Exposes the document from the last CreateReport call.
		/// </summary>
		public XmlDocument XmlDocument
		{
			get { return this.report; }
		}
		/// <summary>
		/// Folder used by GetDetailsXml to resolve bracketed file names; if it does not exist,
		/// details get no links.
		/// </summary>
		public string ReportDirectory;
		
		/// <summary>
		/// Body sections are appended in this order: run info, metrics, summary, footer. The
		/// summary is deleted only after Save, when its data is already in the document.
		/// </summary>
		public override void CreateReport(Metrics reportMetrics, ITestResultsSummary testResultsSummary, string reportFile, IBugInfoProvider bugInfoProvider, string testName)
		{
			report = new XmlDocument();

			string title = "Test results report for " + testName;

			XmlNode html = report.AppendChild(report.CreateElement("html"));
			XmlNode head = html.AppendChild(report.CreateElement("head"));
			XmlNode body = html.AppendChild(report.CreateElement("body"));

			XmlAttribute xmlns = html.Attributes.Append(report.CreateAttribute("xmlns"));
			xmlns.Value = "http://www.w3.org/1999/xhtml";

			head.InnerXml = @"<meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" />";
			
			XmlNode reportTitle = head.AppendChild(report.CreateElement("title"));
			reportTitle.InnerText = title;

			head.AppendChild(GetStyles());
			
			body.AppendChild(GetRunInfo(testName));

			body.AppendChild(GetMetrics(reportMetrics));
			
			body.AppendChild(GetSummary(testResultsSummary, bugInfoProvider));

			body.AppendChild(PrintTAFInfo());

			report.Save(reportFile);
			
			// We don't need this file anymore
			if (testResultsSummary != null)
				testResultsSummary.Delete();
		}
		
		/// <summary>
		/// Appends a td holding the trimmed value. Setting InnerText escapes characters such as
		/// &lt; and &amp;. The escaped markup then goes through ImproveXmlVisibility, so only the
		/// inserted &lt;br /&gt; tags become real elements. The cell is returned so callers can add
		/// a class or overwrite its content.
		/// </summary>
		XmlNode CreateSummaryCell(XmlNode tr, string cellValue)
		{
			cellValue = cellValue.Trim();
			XmlNode td = tr.AppendChild(report.CreateElement("td"));
			td.InnerText = cellValue;
			td.InnerXml = ImproveXmlVisibility(td.InnerXml);
			return td;
		}

		/// <summary>
		/// Builds a two-row table with the test name and machine name. A null name is shown empty,
		/// and every '.xls' in it is dropped, so 'Login.xls' shows as 'Login'.
		/// </summary>
		public XmlNode GetRunInfo(string scenarioName)
		{
			if (scenarioName == null)
				scenarioName = "";
			
			XmlNode runInfo = report.CreateElement("div");

			XmlNode h2 = runInfo.AppendChild(report.CreateElement("h2"));
			h2.InnerText = "Test results report for:";

			XmlNode table = runInfo.AppendChild(report.CreateElement("table"));
			
			XmlAttribute tableBorder = table.Attributes.Append(report.CreateAttribute("border"));
			tableBorder.Value = "1";
			
			XmlNode tr = table.AppendChild(report.CreateElement("tr"));
			h2 = tr.AppendChild(report.CreateElement("th"));
			h2.InnerText = "Test name";
			XmlNode td = tr.AppendChild(report.CreateElement("td"));
			td.InnerText = scenarioName.Replace(".xls", "");
			tr = table.AppendChild(report.CreateElement("tr"));
			h2 = tr.AppendChild(report.CreateElement("th"));
			h2.InnerText = "Machine name";
			td = tr.AppendChild(report.CreateElement("td"));
			td.InnerText = Environment.MachineName;
			
			return runInfo;
		}

		/// <summary>
		/// Expects already escaped markup. An empty string becomes a non-breaking space entity so
		/// the cell has content. Otherwise each \n becomes a &lt;br /&gt; tag, e.g. 'a\nb' gives
		/// 'a&lt;br /&gt;b'.
		/// </summary>
		public static string ImproveXmlVisibility(string xml)
		{
			if (xml == "")
				return "&#160;";
			return ReplaceLineBreakWithBR(xml);
		}

		/// <summary>
		/// Footer in small gray text with the executing assembly's name and version and the local
		/// time to the minute.
		/// </summary>
		XmlNode PrintTAFInfo()
		{
			XmlNode footer = report.CreateElement("div");
			XmlAttribute style = report.CreateAttribute("style");
			style.Value = "color:gray; font-size:10";
			footer.Attributes.Append(style);
			
			string tafName = Assembly.GetExecutingAssembly().GetName().Name;
			
			string tafVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			tafVersion = "Created by " + tafName + " " + tafVersion;
			
			string dateTime = " at " + DateTime.Now.ToString("yyyy-MM-dd H:mm");
			
			footer.InnerText = tafVersion + "   " + dateTime;
			return footer;
		}

		/// <summary>
		/// These class names must match the ones GetMetrics and FillSummaryTable set, e.g. the
		/// status 'Not Executed' is written as class NotExecuted.
		/// </summary>
		XmlNode GetStyles()
		{
			XmlNode style = report.CreateElement("style");
			XmlAttribute type = report.CreateAttribute("type");
			type.Value = "text/css";
			style.Attributes.Append(type);
			style.InnerText =
				".Failed{ color: Red; }" +
				" .Error{ color:DarkRed; }" +
				" .NotExecuted{ color: Gray; }" +
				" .Passed{ color: Green; }" +
				" .KnownIssue{ color: DarkGoldenrod; }";
			return style;
		}

		/// <summary>
		/// Returns an empty div when the metrics are null or empty, so CreateReport can still
		/// append it. Otherwise it writes one two-cell row (key, value) per metric, in the
		/// collection's key order.
		/// </summary>
		XmlNode GetMetrics(Metrics reportMetrics)
		{
			XmlNode p = report.CreateElement("div");
			if (reportMetrics != null && reportMetrics.Count > 0)
			{
				XmlNode h2 = p.AppendChild(report.CreateElement("h2"));
				h2.InnerText = "Test results metrics:";
				
				XmlNode table = p.AppendChild(report.CreateElement("table"));
				
				XmlAttribute tableBorder = table.Attributes.Append(report.CreateAttribute("border"));
				tableBorder.Value = "1";
				
				foreach(string key in reportMetrics.Keys)
				{
					
					XmlNode tr = table.AppendChild(report.CreateElement("tr"));
					
					string clazz = null; // hardcoded: if metric is KnownIssue or NotExecuted it will be drawn in special color
					// Only the five status keys get a class; totals and percentages stay unstyled.
					switch (key) {
						case Metrics.KnownIssues: clazz = "KnownIssue"; break;
						case Metrics.NotExecuted: clazz = "NotExecuted"; break;
						case Metrics.Errors: clazz = "Error"; break;
						case Metrics.Failed: clazz = "Failed"; break;
						case Metrics.Passed: clazz = "Passed"; break;
						default: break;
					}
					if (clazz != null)
					{
						XmlAttribute classAttribute = tr.Attributes.Append(report.CreateAttribute("class"));
						classAttribute.Value = clazz;
					}
					
					XmlNode td = tr.AppendChild(report.CreateElement("td"));
					td.InnerText = key;
					td = tr.AppendChild(report.CreateElement("td"));
					td.InnerText = reportMetrics[key].ToString();
				}
			}
			return p;
		}

		/// <summary>
		/// When there is no summary, an h3 message replaces the table.
		/// </summary>
		public XmlNode GetSummary(ITestResultsSummary summary, IBugInfoProvider bugInfoProvider)
		{
			XmlNode summaryDiv = report.CreateElement("div");
			
			XmlNode h2 = summaryDiv.AppendChild(report.CreateElement("h2"));
			h2.InnerText = "Test results summary:";

			if (summary != null)
			{
				XmlNode table = summaryDiv.AppendChild(report.CreateElement("table"));
				
				XmlAttribute tableBorder = table.Attributes.Append(report.CreateAttribute("border"));
				tableBorder.Value = "1";
				
				// If there is notExecutedReason then we update details of first not executed test case
				UpdateNotExecutedDetails(summary);
				// This runs after UpdateNotExecutedDetails, so the appended reason is already in
				// Details when the details cell is written.
				FillSummaryTable(table, summary, bugInfoProvider);
			} else {
				XmlNode h3 = summaryDiv.AppendChild(report.CreateElement("h3"));
				h3.InnerText = "There is no information about executed test cases. Please, check that automation tool is creating 'TestResultsSummary.txt' after each test case execution.";
			}
			return summaryDiv;
		}
		
		/// <summary>
		/// If notExecutedReason is not empty then we update details
		/// </summary>
		/// <param name="summary"></param>
		public void UpdateNotExecutedDetails(ITestResultsSummary summary)
		{
			// A null notExecutedReason means nothing is added. Otherwise the reason is joined as a
			// new sentence to the Details of the test case returned by
			// GetFirstFromLastNotExecutedTestCase, if that call returns one.
			if (this.notExecutedReason != null)
			{
				var notExecutedTestCase = summary.GetFirstFromLastNotExecutedTestCase();
				if (notExecutedTestCase != null)
				{
					notExecutedTestCase.Details = HumanLanguage.AppendSentence(notExecutedTestCase.Details, notExecutedReason);
				}
			}
		}
		
		/// <summary>
		/// Used to attach bugs info (e.g. Known issues) to failed test cases.
		/// </summary>
		/// <param name="summaryTable"></param>
		/// <param name="summary"></param>
		/// <param name="bugInfoProvider"></param>
		public void FillSummaryTable(XmlNode summaryTable, ITestResultsSummary summary, IBugInfoProvider bugInfoProvider)
		{
			// Writes the header row, then one row per test case with cells ID, description,
			// status, comment, details and execution time. The header text comes from HeaderNames,
			// but the cell order is fixed here. Any exception stops the table where it happened
			// and is only logged.
			try {
				WriteSummaryHeader(summaryTable, summary);
				foreach(ITestCaseInfo tc in summary.TestCases)
				{
					XmlNode tr = summaryTable.AppendChild(report.CreateElement("tr"));
					CreateSummaryCell(tr, tc.ID);
					CreateSummaryCell(tr, tc.Description);
	
					XmlNode statusCell = CreateSummaryCell(tr, tc.Status);
					// Spaces are removed so the status matches a CSS class, e.g. 'Not Executed'
					// gets class NotExecuted.
					statusCell.Attributes.Append(report.CreateAttribute("class")).Value = tc.Status.Replace(" ", "");
	
					XmlNode commentCell = CreateSummaryCell(tr, tc.Comment);
	
					// Bug info is requested for every test case when a provider exists, but only
					// Failed cases use it. For those, the comment cell is rebuilt with
					// GetRelatedBugsComment's text appended as a sentence.
					BugInfo[] bugsInfo = null;
					if (bugInfoProvider != null)
						bugsInfo = bugInfoProvider.GetBugsInfo(tc.ID);
					if (bugsInfo != null && tc.Status == "Failed")
					{
						string comment = HumanLanguage.AppendSentence(tc.Comment, GetRelatedBugsComment(tc.Details, bugsInfo));
						commentCell.InnerXml = ImproveXmlVisibility(comment);
					}
	
					// The details cell first gets plain text. GetDetailsXml then replaces it with
					// linked markup. If that throws, the plain version stays and the error is
					// logged.
					XmlNode detailsCell = CreateSummaryCell(tr, tc.Details);
					
					try {
						detailsCell.InnerXml = GetDetailsXml(tc.Details);
					} catch (Exception e) {
						Log.Exception(e);
					}
					
					CreateSummaryCell(tr, tc.ExecutionTime);
				}
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}

		/// <summary>
		/// Escapes str through InnerText. For each bracketed part such as '[shot.png]' whose file
		/// exists, it replaces the escaped bracketed text with &lt;a
		/// href="shot.png"&gt;shot.png&lt;/a&gt;, dropping the brackets. The current directory is
		/// switched to ReportDirectory so File.Exists resolves relative names, and set back after
		/// the loop. File names are escaped the same way as the content, so Replace can find them.
		/// </summary>
		public string GetDetailsXml(string str)
		{
			var testContentElement = report.CreateElement("test");
			testContentElement.InnerText = str;
			
			if (Directory.Exists(ReportDirectory))
			{
				string prevDir = Directory.GetCurrentDirectory();
				Directory.SetCurrentDirectory(ReportDirectory);
				// The non-greedy pattern makes '[a] and [b]' give two matches rather than one
				// spanning 'a] and [b'.
				var matchesInsideTest = Regex.Matches(str, @"\[(.*?)\]");
				foreach (Match fileToAttach in matchesInsideTest)
				{
					var filename = fileToAttach.Groups[1].Value;
					if (File.Exists(filename))
					{
						// Replacing enclosed file with link

						var filenameElement = report.CreateElement("test");
						filenameElement.InnerText = filename;

						var linkStartTag = string.Format("<a href=\"{0}\">", filenameElement.InnerXml);
						var linkEndTag = "</a>";
						
						var enclosedFileElement = report.CreateElement("test");
						enclosedFileElement.InnerText = fileToAttach.Value;

						var extendedString = testContentElement.InnerXml.Replace(enclosedFileElement.InnerXml, linkStartTag + filenameElement.InnerXml + linkEndTag);

						testContentElement.InnerXml = extendedString;
					}
				}
				Directory.SetCurrentDirectory(prevDir);
			}
			return ImproveXmlVisibility(testContentElement.InnerXml);
		}

		/// <summary>
		/// Writes one th per header name, with surrounding whitespace trimmed.
		/// </summary>
		void WriteSummaryHeader(XmlNode summaryTable, ITestResultsSummary summary)
		{
			XmlNode tr = summaryTable.AppendChild(report.CreateElement("tr"));
			foreach (string columnName in summary.HeaderNames)
			{
				XmlNode th = tr.AppendChild(report.CreateElement("th"));
				th.InnerText = columnName.Trim();
			}
		}

		static string ReplaceLineBreakWithBR(string xml)
		{
			return xml.Replace("\n", "<br />");
		}
	}
}
