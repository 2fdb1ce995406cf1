/*
 * Reads bug records from an Excel sheet through the ODBC connection inherited from ExcelFileReader
 * and returns those that match one test case ID. GetBugsInfo scans every row of the sheet on each
 * call and uses ReadBugInfo to map each row's columns, by name, onto a BugInfo. ReadBugInfo reads
 * from the shared reader field, so it gives a meaningful result only while GetBugsInfo has that
 * reader positioned on a row.
 */
namespace TAF.Readers
{
    using System.Collections.Generic;
    using System.Data.Odbc;

    public class BugList : ExcelFileReader, IBugInfoProvider
    {
        public BugList()
        {
            // Worksheet name in the Excel ODBC form, where the trailing dollar sign marks a
            // worksheet; the query wraps it in square brackets.
            this.tableName = "Bugs$";
        }

        public BugInfo[] GetBugsInfo(string testCaseID)
        {
            List<BugInfo> bugInfoList = new List<BugInfo>();

            // When the connection isn't open, no query runs and the method returns null.
            if (IsOpen)
            {
                try
                {
                    System.Data.Common.DbCommand command = connection.CreateCommand();
                    // The whole sheet is read and filtered by test case ID in memory, so every
                    // call costs a full scan of the sheet.
                    command.CommandText = string.Format("SELECT * from [{0}]",tableName);
                    reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult);
                    while (reader.Read())
                    {
                        BugInfo bugInfo = ReadBugInfo();
                        if (bugInfo.TestCaseID == testCaseID)
                        {
                            bugInfoList.Add(bugInfo);
                        }
                    }
                    reader.Close();
                    command.Dispose();
                    // Null, not an empty array, signals that no bug matched, so callers must check
                    // for null.
                    return bugInfoList.Count == 0 ? null : bugInfoList.ToArray();
                }
                catch (OdbcException exception)
                {
                    // On an ODBC failure the reader field is cleared, the error is logged and the
                    // method falls through to return null.
                    reader = null;
                    Log.Exception(exception);
                }
            }
            return null;
        }

        public BugInfo ReadBugInfo()
        {
            BugInfo bugInfo = new BugInfo();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Every cell is turned into text, so numeric IDs are compared by their string form
                // in GetBugsInfo.
                string value = reader.GetValue(i).ToString();
                string columnName = reader.GetName(i);
                // Column names match exactly and case-sensitively; an unknown column is logged and
                // skipped while the rest of the row is still read.
                switch (columnName)
                {
                    case "TestCaseID":
                        bugInfo.TestCaseID = value;
                        break;
                    case "BugID":
                        bugInfo.BugID = value;
                        break;
                    case "FailureReason":
                        bugInfo.FailureReason = value;
                        break;
                    case "KnownIssue":
                        bugInfo.SetKnownIssue(value);
                        break;
                    case "Comment":
                        bugInfo.Comment = value;
                        break;
                    case "Status":
                        bugInfo.Status = value;
                        break;
                    // [deprecated]
                    case "AcceptableFailureReason":
                        bugInfo.AcceptableFailureReason = value;
                        Log.Error("Column 'AcceptableFailureReason' is deprecated in bug list. Please, use 'FailureReason' and 'KnownIssue' instead");
                        break;
                    default:
                        Log.Error("'{0}' is unsupported column value for bug list. List of supported columns: TestCaseID, BugID, FailureReason, KnownIssue, Comment", reader.GetName(i));
                        break;
                }
            }
            return bugInfo;
        }
    }
}
