/*
 * Holds the fixed names of framework logs, summaries, reports and directories, plus small static
 * helpers for file housekeeping. GetArchivedFileName builds a time-stamped path in an OldReports
 * folder that sits beside the results directory, and creates that folder;
 * ReportCreator.SaveDetailsLog moves an existing log to that path. MoveFilesWithOverwrite moves
 * the top-level files of one directory into another and then removes the source tree.
 */
using System;
using System.IO;

namespace TAF
{
	/// <summary>
	/// Names of framework files and directories, and helpers for archiving results.
	/// </summary>
	public class FileManager
	{
		public const string TAFEventsLog = "TAF-info.log";
		public const string TAFErrorsLog = "TAF-errors.log";
		public const string TAFScenarioErrorsLog = "TAF-scenario-errors.log";
		public const string TestResultsSummary = "TestResultsSummary.txt";
		public const string TestResultsSummaryOld = "TestResultsSummary.xls";
		public const string ExecutionList = "ExecutionList.txt";
		public const string TestResultXml = "TestResult.xml";
		public const string Xsl = "TestResult.xsl";
		public const string Variables = "Variables.txt";
		public const string HtmlReportPrefix = "TestResultsReport";
		public const string DefaultReportDirectory = "Test Results";
		public const string ArchiveDirectory = "OldReports";
		public const string ManualTestCasesDirectory = "Manual Test Cases";

		public static void CreateDirectory(string directory)
		{
			// Null or empty names are ignored. Directory.CreateDirectory does nothing when the
			// directory already exists.
			if (directory != null && directory != "")
			{
				Directory.CreateDirectory(directory);
			}
		}

		/// <summary>
		/// Build a name in the archive directory, stamped with the last access time of the file.
		/// </summary>
		public static string GetArchivedFileName(string originalFileName, string resultsDirectory)
		{
			// The stamp comes from the file's last access time, formatted as
			// year-month-day@hourminutesecond, so Report.html becomes Report_<stamp>.html.
			string timeStamp = File.GetLastAccessTime(originalFileName).ToString("yyyy-MM-dd@HHmmss");
			FileInfo file = new FileInfo(originalFileName);
			string archiveDirectory = PathToArchiveDirectory(resultsDirectory);
			Directory.CreateDirectory(archiveDirectory);
			return archiveDirectory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(file.Name) + "_" + timeStamp + file.Extension;
		}

		private static string PathToArchiveDirectory(string resultsDirectory)
		{
			// The archive folder is a sibling of the results directory: for C:\Work\Test Results
			// the result is C:\Work\OldReports.
			return Path.Combine(Directory.GetParent(resultsDirectory).FullName, ArchiveDirectory);
		}

		public static string GetTestResultsSummary(string workingDirectory)
		{
			// An old-format .xls summary in the working directory takes precedence. Otherwise the
			// .txt name is returned whether or not that file exists.
			string oldSummary = workingDirectory + Path.DirectorySeparatorChar + TestResultsSummaryOld;
			if (File.Exists(oldSummary))
			{
				return oldSummary;
			}
			return workingDirectory + Path.DirectorySeparatorChar + TestResultsSummary;
		}

		public static void MoveFilesWithOverwrite(string source, string destination)
		{
			Directory.CreateDirectory(destination);
			foreach (string sourceFile in Directory.GetFiles(source))
			{
				FileInfo file = new FileInfo(sourceFile);
				string target = Path.Combine(destination, file.Name);
				// File.Move throws if the target exists, so any file of the same name in the
				// destination is deleted first.
				if (File.Exists(target))
				{
					File.Delete(target);
				}
				File.Move(sourceFile, target);
			}
			// Only top-level files are moved; any subdirectories of the source are deleted along
			// with it.
			Directory.Delete(source, true);
		}

		public static string AddTestNumberToFileName(int testNumber, string fileName)
		{
			return testNumber.ToString() + "_" + fileName;
		}
	}
}
