/*
 * Holds a tab-separated results summary as raw text rows and as a parsed list of test cases built
 * from those rows. The first row is the header. Rows come from a file, from a CRLF-delimited
 * string or from an array of SummaryRow values, and each source then calls FillTestCases to build
 * the list. GetRowData and GetValue return cells converted by TextFileConverter.ReadField.
 * SetValue edits only the raw row, so TestCases does not see later edits.
 * UpdateTestCasesWithBugInfo relabels failed cases as known issues using bug data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TAF.Readers;
using TAF.Utilities;

namespace TAF.Reporting
{
	/// <summary>
	/// Load contents of a Test Ressults Summary file into an internal representation
	/// </summary>
	public class TestResultsSummary : ITestResultsSummary
	{
		public string[] Rows;
		public readonly char[] separator = new char[] { '\t' };
		List<ITestCaseInfo> testCases = new List<ITestCaseInfo>();
		private string filename = null;
		public const string HEADER = "Test Case ID\tDescription\tStatus\tComment\tDetails\tExecution Time";

		public TestResultsSummary()
		{
		}

		/// <summary>
		/// Each SummaryRow becomes six cells, with status at index 2 and details at index 4 to
		/// match HEADER. The ID, description, comment and execution time cells are left empty.
		/// </summary>
		public TestResultsSummary(SummaryRow[] rows)
		{
			Rows = new string[rows.Length + 1];
			Rows[0] = HEADER;
			for (int i = 0; i < rows.Length; i ++) {
				Rows[i + 1] = string.Format("\t\t{0}\t\t{1}\t", rows[i].Status, rows[i].Details);
			}
			FillTestCases();
		}
		
        public static TestResultsSummary Read(string filename)
        {
            if (System.IO.File.Exists(filename))
            {
                TestResultsSummary newSummary = new TestResultsSummary();
                newSummary.Rows = TextFile.ReadAllLines(filename);
                newSummary.filename = filename;
                newSummary.FillTestCases();
                return newSummary;
            }
            else
            {
                Log.Error("'{0}' was not found. Possible reasons: automation tool was run with errors, or 'AutomationTool', 'AutomationToolParameters' settings specified incorrectly.", filename);
                return null;
            }
        }
		public static TestResultsSummary ReadFromString(string content)
		{
			TestResultsSummary data = new TestResultsSummary();
			// Only CRLF splits lines. LF-only content stays a single header row and produces no
			// test cases.
			data.Rows = content.Split(new string[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
			data.FillTestCases();
			return data;
		}

		public string File
		{
			get
			{
				// This value also names the file in FillTestCases' error message, where it is
				// empty for summaries not read from disk.
				if (filename != null) 
				{
					return filename;
				}
				else
				{
					return "";
				}
			}
		}

		/// <value>
		/// Column names contained in first row
		/// </value>
		public string[] HeaderNames
		{
			get
			{
				if (Rows != null)
				{
					string headers = Rows[0];
					return headers.Split(separator);
				}
				else
				{
					return new string[0];
				}
			}
		}

		/// <value>
		/// All TestCaseInfo basic fields from Test Results Summary
		/// </value>
		public List<ITestCaseInfo> TestCases
		{
			get
			{
				return testCases;
			}
			set
			{
				testCases = value;
			}
		}
		
		/// <summary>
		/// Delete test summary file
		/// </summary>
        public void Delete()
        {
			if (filename != null)
			{
            	System.IO.File.Delete(filename);
			}
        }

		/// <summary>
		/// Gives first test case with status "Not Executed"
		/// </summary>
		public TestCase GetFirstFromLastNotExecutedTestCase()
		{
			// Each entry is cast to TestCase, so any other ITestCaseInfo implementation in the
			// list throws InvalidCastException here.
			foreach (TestCase testCase in TestCases)
			{
				if (testCase.Status == "Not Executed") {
					return testCase;
				}
			}
			return null; // All executed
		}

		/// <summary>
		/// Create a list of test cases from "Test Results Summary" table
		/// </summary>
		public bool FillTestCases()
		{
			// Test cases are appended without clearing the list, so a second call adds duplicates.
			bool head = true;
			if (Rows == null) return false;
			for (int i = 0; i < Rows.Length; i ++) 
			{
				if (head) 
				{
					head = false;
					continue;
				}
				try
				{
					// A row with fewer than five cells throws here. The catch logs it and returns
					// false, and the rows parsed before it stay in the list.
					string[] test = GetRowData(i);
					ITestCaseInfo testCase = new TestCase(test[0], test[1], test[2], test[3], test[4]);
					// The sixth cell, execution time, is optional.
					if (test.Length > 5) {
						testCase.ExecutionTime = test[5];
					}
					TestCases.Add(testCase);
				}
				catch(Exception)
				{
					Log.Error("Incorrect Test Results Summary format in file '{0}'", File);
					return false;
				}
			}
			return true;
		}

		public string[] GetRowData(int row)
		{
            // Row 0 returns the header names without the ReadField conversion that data rows get.
            if (row == 0)
            {
                return HeaderNames;
            }
            string summaryRow = Rows[row];
			string[] cells = summaryRow.Split(separator);
			cells = PrepareSummaryRow(cells);
			return cells;
		}

		public string GetValue(int row, int column)
		{
			return GetRowData(row)[column];
		}

		/// <summary>
		/// Replace $CR and $CRLF in Test Results Summary
		/// </summary>
		/// <param name="row">
		/// A <see cref="System.String[]"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.String[]"/>
		/// </returns>
		public string[] PrepareSummaryRow(string[] row)
		{
			for (int i = 0; i < row.Length; i ++)
			{
				row[i] = TextFileConverter.ReadField(row[i]);
			}
			return row;
		}

		/// <summary>
		/// Splits the raw row, replaces one cell, and rejoins the cells with a tab after each. For
		/// example, "a\tb\tc" with column 1 set to "x" becomes "a\tx\tc\t" before the trim below.
		/// The new value is stored as given, and a column past the last cell throws.
		/// </summary>
		public void SetValue(int row, int column, string value)
		{
			string summaryRow = Rows[row];
			string[] cells = summaryRow.Split(separator);
			cells[column] = value;
			summaryRow = "";
			foreach (string cell in cells)
			{
				summaryRow += cell + '\t';
			}
			// Drops the trailing tab that the loop adds after the last cell.
			summaryRow = summaryRow.Remove(summaryRow.Length - 1);
			Rows[row] = summaryRow;
		}

		public void UpdateTestCasesWithBugInfo(IBugInfoProvider bugsInfo)
		{
			if (bugsInfo == null)
			{
				return;
			}
			foreach (TestCase testCase in TestCases)
			{
				// Only cases with status "Failed" are checked; all other statuses are left as they
				// are.
				if (testCase.Status == "Failed") 
				{
					BugInfo[] bugInfos = bugsInfo.GetBugsInfo(testCase.ID);
					if (MetricsCalculator.IsKnownIssue(testCase.Details, bugInfos)) 
					{
						testCase.Status = "Known Issue";
					} 
				}
			}
		}
	}
}
