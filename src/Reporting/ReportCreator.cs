using System;
using System.IO;
using System.Xml;
using TAF.Readers;
using TAF.Reporting;
using TAF.Utilities;

namespace TAF.Reporting
{
	public class ReportCreator : ITestResultsCreator
	{
		/// <summary>
		/// Read from settings once per instance. The template is a format string whose {0} receives
		/// the bug id.
		/// </summary>
		public string BugLinkTemplate = Workflow.Program.Settings.BugLinkTemplate;
		// Try to get values from the Report object if possible 
		protected XmlDocument report = new XmlDocument();
		protected string notExecutedReason;

		public string NotExecutedReason
		{
			set { notExecutedReason = value; }
		}
		
		#region Public Methods
		/// <summary>
		/// Create and save report in directory that contain current test
		/// </summary>
		/// <param name="reportMetrics"></param>
		/// <param name="testResultsSummary"></param>
		/// <param name="reportFile"></param>
		/// <param name="bugInfoProvider"></param>
		/// <param name="testName"></param>
		public virtual void CreateReport(Metrics reportMetrics, ITestResultsSummary testResultsSummary, string reportFile, IBugInfoProvider bugInfoProvider, string testName)
		{
			// A fresh HtmlReport is built per call. Its directory is set only when reportFile is
			// given.
			HtmlReport htmlReport = new HtmlReport();
			if (reportFile != null) 
			{
				htmlReport.ReportDirectory = new FileInfo(reportFile).DirectoryName;
			}
			htmlReport.NotExecutedReason = notExecutedReason;
			htmlReport.CreateReport(reportMetrics, testResultsSummary, reportFile, bugInfoProvider, testName);
		}

		/// <summary>
		/// foldersDefinition is a comma-separated list of names, which are trimmed, with empty ones
		/// skipped. The first exception is logged and ends processing of the remaining folders.
		/// </summary>
		public void CopyFolders(string testResultsDirectory, string foldersDefinition)
		{
			try
			{
                Directory.CreateDirectory(testResultsDirectory);

				if (foldersDefinition != null)
				{
					foreach (string folder in foldersDefinition.Split(','))
					{
						if (folder != null)
						{
							string folderName = folder.Trim();
							if (folderName != "")
							{
								CopyFolder(testResultsDirectory, folderName);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				Log.Exception(e);
			}
		}

        /// <summary>
        /// Existing contents at the destination are moved to the archive subfolder first, so that
        /// the new folder can take their place. The source folder name is resolved against the
        /// current directory.
        /// </summary>
        private static void CopyFolder(string testResultsDirectory, string folder)
        {
            string destination = Path.Combine(testResultsDirectory, folder);
            if (Directory.Exists(destination))
            {
                string oldReports = Path.Combine(testResultsDirectory, FileManager.ArchiveDirectory);
                Directory.CreateDirectory(oldReports);
                string oldReport = Path.Combine(oldReports, folder);
                TAF.FileManager.MoveFilesWithOverwrite(destination, oldReport);
            }

            if (Directory.Exists(folder))
            {
                Directory.Move(folder, destination);
            }
        }

        /// <summary>
        /// Converts the array in place and returns the same instance.
        /// </summary>
        public string[] PrepareSummaryRow(string[] row)
		{
			for (int i = 0; i < row.Length; i ++)
			{
				row[i] = TextFileConverter.ReadField(row[i]);
			}
			return row;
		}

		/// <summary>
		/// Calculate metrics
		/// </summary>
		/// <param name="testResultsSummary">
		/// A <see cref="TestResultsSummary"/>
		/// </param>
		/// <param name="bugInfoProvider">
		/// A <see cref="IBugInfoProvider"/>
		/// </param>
		/// <returns>
		/// A <see cref="Metrics"/>
		/// </returns>
		public Metrics CreateMetrics(ITestResultsSummary testResultsSummary, IBugInfoProvider bugInfoProvider)
		{
			if (testResultsSummary != null)
			{
				MetricsCalculator calculator = new MetricsCalculator(testResultsSummary);
				return calculator.ComputeMetrics(bugInfoProvider);
			}
			return new Metrics();
		}

		/// <summary>
		/// Get comment for cell "Details" in case bug information is known
		/// </summary>
		/// <param name="bugInfo">
		/// A <see cref="BugInfo"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.String"/>
		/// </returns>
		public string GetBugComment(string prefix, BugInfo bugInfo)
		{
			// Example: with prefix "There is a related bug with ", id 12, status "Open" and
			// comment "Retest", the result is that prefix + "id <a…>12</a> and status \"Open\".
			// Retest". Status and comment appear only when non-empty. Without an id, only the
			// comment is returned, and the prefix is omitted.
			string comment = "";
			if (bugInfo.BugID != "")
			{
				comment += prefix + "id " + CreateLink(bugInfo.BugID, BugLinkTemplate);
				if (bugInfo.Status != "") {
					comment += " and status \"" + bugInfo.Status + "\"";
				}
				if (bugInfo.Comment != "") {
					comment += ". " + bugInfo.Comment;
				}
			}
			else if (bugInfo.Comment != "")		// Bug ID is empty, bug comment is not empty
			{
				comment += bugInfo.Comment;
			}

			return comment;
		}

        /// <summary>
        /// Get comment for cell "Details" in case bug information is known
        /// </summary>
        public string GetBugComment(BugInfo bugInfo)
        {
            return GetBugComment("", bugInfo);
        }

		/// <summary>
		/// Get comment for cell "Details" in case bug information is know
		/// </summary>
		/// <param name="failureReason">
		/// A <see cref="System.String"/>
		/// </param>
		/// <param name="bugsInfo">
		/// A <see cref="BugInfo[]"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.String"/>
		/// </returns>
		public string GetRelatedBugsComment(string failureReason, BugInfo[] bugsInfo)
		{
			string comment = "";
			if (bugsInfo != null)
			{
				foreach (BugInfo bugInfo in bugsInfo)
				{
					// Unlike MetricsCalculator.IsKnownIssue, this matches every bug regardless of
					// its KnownIssue flag.
					if (bugInfo.Match(failureReason)) 
					{
						comment = HumanLanguage.AppendSentence(comment, GetBugComment("There is a related bug with ", bugInfo));
					}
				}
			}
			return comment;
		}

		/// <summary>
		/// Create link in xml report file
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public string CreateLink(string text, string linkTemplate)
		{
			// Assigning InnerText and reading back InnerXml escapes &, < and > in the formatted
			// URL so that it can sit inside markup.
			XmlDocument document = new XmlDocument();
			XmlNode element = document.CreateElement("test");
			// string.Format throws if the template contains malformed placeholders or is null.
			element.InnerText = string.Format(linkTemplate, text);
			return "<a href=\"" + element.InnerXml + "\">" + text + "</a>";
		}
        
        /// <summary>
		/// Save detailed test log log in folder with Test Result Reports
		/// </summary>
		/// <param name="logFileName">Name of detailed test log file</param>
		/// <param name="testResultDir">Directory, where Test Result Reports are storing</param>
		/// <param name="postfix">By default "_Details"</param>
		/// <param name="sequenceNumber">The number of the test, to folder navigation</param>
		public string SaveDetailsLog(string logFileName, string testResultDir, string postfix, int sequenceNumber)
		{

			// Returns logFileName unchanged when the file does not exist. Otherwise the file gets
			// the test number, then postfix before its extension, is moved into testResultDir, and
			// the new path is returned.
			if (File.Exists(logFileName))
			{
				FileInfo f = new FileInfo(logFileName);
				string newLogFileName = logFileName.Replace(f.Name, "");
				newLogFileName += FileManager.AddTestNumberToFileName(sequenceNumber, f.Name);
				newLogFileName = newLogFileName.Replace(f.Extension, "");
				newLogFileName = newLogFileName + postfix + f.Extension;
				f = new FileInfo(newLogFileName);
				newLogFileName = Path.Combine(testResultDir, f.Name);
				// File.Move throws when the target exists, so an older log with the same name is
				// archived first.
				if (File.Exists(newLogFileName))
				{
					string archivedLog = FileManager.GetArchivedFileName(newLogFileName, testResultDir);
					File.Move(newLogFileName, archivedLog);
				}
				File.Move(logFileName, newLogFileName);
				logFileName = newLogFileName;
			}
			return logFileName;
		}
        #endregion
    }
}
