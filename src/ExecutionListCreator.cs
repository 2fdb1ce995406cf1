/*
 * Turns scenario rows, one keyword at a time, into tab-separated lines appended to an execution
 * list file, while keeping variables, application commands and a history of rows so that blocks
 * can be replayed. CreateFile must run first, because it sets fileName and empties the file.
 * AddRow then calls ProcessRow, which dispatches on the trimmed keyword and returns a line, or
 * null when nothing is to be written. Rows are kept in ArrayRows at CurrentRow, and Repeat sends
 * the rows since the last TestCase or TestGroup back through AddRow once for each extra iteration.
 * The Write flag, switched by the test case ranges, keeps cases outside the selected ranges out of
 * the file.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TAF.Utilities;
using TAF.Readers;

namespace TAF
{
	public class ExecutionListCreator : IExecutionListCreator, IDisposable
	{
		/// <summary>
		/// Table content that counts as having no data: a table read that returns it is never
		/// stored as loaded data, and range extraction skips it.
		/// </summary>
		private const string emptySheetValue = "F1=;";
		/// <summary>
		/// IDs of the test cases written so far; DependsOn references are checked against it, and
		/// an empty list means no case has been written yet.
		/// </summary>
		public ArrayList TestCaseIDs = new ArrayList();
		/// <summary>
		/// One "name: command" entry per distinct Application row; duplicates are skipped.
		/// </summary>
		public ArrayList Applications = new ArrayList();
		/// <summary>
		/// True only while RepeatRows replays rows; it lets a TestCase after a range end still be
		/// written and adds the Description suffix to the case name.
		/// </summary>
		public bool isRepeating = false;
		/// <summary>
		/// Whether processed rows reach the file; ProcessTestCase switches it on and off according
		/// to the test case ranges.
		/// </summary>
		public bool Write = true;
		/// <summary>
		/// Set when the last TestCase ended a range, so the next TestCase turns Write off unless
		/// rows are being repeated.
		/// </summary>
		private bool writeLast = false;
		/// <summary>
		/// TestGroup lines held back until the next line that is actually written.
		/// </summary>
		private ArrayList linesBuffer = new ArrayList();
		/// <summary>
		/// Name of the last Application row with spaces removed; Action, State and Verify lines
		/// start with it, and it is inserted into function assignments.
		/// </summary>
		private string applicationName = "";
		private ITestCasesRanges testCasesRanges;
		/// <summary>
		/// Matches a row range in Repeat data such as "2-5" or "2 - 5".
		/// </summary>
		private Regex rangeRegex = new Regex(@"(\d+)( *[-] *)(\d+)", RegexOptions.IgnoreCase);
		/// <summary>
		/// Content of the last table read by LoadVariableFromTable; a Repeat with a range cuts its
		/// rows out of this.
		/// </summary>
		private string loadedData = "";

        /// <summary>
        /// File path and name of the Sequential List. 
        /// </summary>
		public string fileName;
		/// <summary>
		/// ArrayRows index of the latest TestGroup row, where a TestGroup repeat starts.
		/// </summary>
		public int CurrentTestGroupRow;
		/// <summary>
		/// ArrayRows index of the latest TestCase row, where a TestCase repeat starts.
		/// </summary>
		public int CurrentTestCaseRow;
		/// <summary>
		/// Next free index in ArrayRows; a repeat replays the rows up to, but not including, this
		/// index.
		/// </summary>
		public int CurrentRow;
		/// <summary>
		/// Row count of the last loaded variable; a Repeat whose data is neither a number nor a
		/// range uses it as the repeat count.
		/// </summary>
		public int rowCountInLoad;
		public string LastLoadName;

		public Variables Variables = new Variables();
		/// <summary>
		/// Rows stored by index for replay. Load, Repeat and TestScenario rows are never stored, so
		/// they do not run again during a repeat.
		/// </summary>
		public Dictionary<int, TestScenarioRow> ArrayRows = new Dictionary<int, TestScenarioRow>();
		public TAF.Readers.ITableReaderRoot TestDataPool;
		public int countElementsInExpressionArray;

		public ExecutionListCreator(ITestCasesRanges testCasesRanges)
		{
			ArrayRows.Clear();
			this.testCasesRanges = testCasesRanges;
		}

		public ExecutionListCreator() : this(new TestCasesRanges())
		{
		}

		public ExecutionListCreator(string testCasesRanges) : this(new TestCasesRanges(testCasesRanges))
		{
		}

		/// <summary>
		/// FileMode.Create creates the file or cuts it to zero length; every later write appends to
		/// it.
		/// </summary>
		public void CreateFile(string fileName)
		{
			this.fileName = fileName;
			FileStream fs=new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write);
			fs.Close();
			writeLast = false;
		}

		/// <summary>
		/// Writes the line built for a row, together with any TestGroup lines buffered before it. A
		/// TestGroup line is always buffered instead of written.
		/// </summary>
		public void AddRow(TestScenarioRow row)
		{
			string line = ProcessRow(row);

			//If "TestGroup" was found in Keyword column
			if (row.Keyword == "TestGroup")
			{
				linesBuffer.Add(line);
				return;
			}
			// Buffered group lines go out first, so a group header comes just before the first
			// written line of its group.
			if (line != null)
			{
				StreamWriter sw = new StreamWriter(fileName, true, Encoding.Default);
				foreach (string s in linesBuffer)
				{
					sw.WriteLine(s);
				}
				sw.WriteLine(line);
				sw.Close();
			}
			// A TestCase row clears the buffer even when it wrote nothing. Because of this, a
			// group header is dropped when the first case after it is out of range.
			if (line != null || row.Keyword == "TestCase")
			{
				linesBuffer.Clear();
			}
		}

        /// <summary>
        /// Builds "app.name" followed by the data cells. The row is stored even when Write is
        /// false, so a later repeat can replay it.
        /// </summary>
        private void ProcessAction(TestScenarioRow row, ref string line, ref string lineBeginning, ref TestScenarioRow preparedRow)
		{
			if (Write)
			{
				lineBeginning = "{0}.{1}";
				line = ComposeTextLine(row, preparedRow, lineBeginning);
			}
			ArrayRows[CurrentRow] = row;
			CurrentRow++;
		}

		/// <summary>
		/// Example: Name "My App" with Data[0] "run.exe" gives applicationName "MyApp" and the
		/// entry "MyApp: run.exe"; an empty Data[0] gives the command ''.
		/// </summary>
		public void ProcessApplication(TestScenarioRow row)
		{
			applicationName = row.Name.Replace(" ", "");
			string command;
			if (row.Data[0] != "")
			{
				command = row.Data[0];
			}
			else
			{
				command = "''";
			}
			string appString = applicationName + ": " + command;
            if (!Applications.Contains(appString))
            {
                Applications.Add(appString);
            }
			ArrayRows[CurrentRow] = row;
			CurrentRow++;
		}

        /// <summary>
        /// Data starting with "=" is a function call or an expression. Any other value is a
        /// constant: its value is substituted, stored in Variables and never written.
        /// </summary>
        private void ProcessAssign(TestScenarioRow row, ref string line, ref TestScenarioRow preparedRow)
		{
			if (row.Data[0].StartsWith("="))
			{
				TestScenarioRow substitutedRow = (TestScenarioRow)row.Clone();
				// For a function call the variable is removed, so later rows are not filled with
				// an old value, and the call is written with the application name in front.
				if(DoesContainsFunction(row.Data[0]))
				{
					Variables.Remove(preparedRow.Name);
					if(Write)
					{
						substitutedRow.Data[0] = InsertApplicationNameInFunction(substitutedRow.Data[0]);
						preparedRow = PrepareRowForWriting(substitutedRow);
						line = string.Format("{0}\t{1}\t{2}\t\t\t\t{3}", row.Keyword, preparedRow.Name, preparedRow.Data[0], preparedRow.Comment);
					}
				}
				else
				{
					// Variables are substituted first, then the text after "=" is evaluated. When
					// Calculate returns its input unchanged, the assignment is written as it
					// stands; otherwise the result is stored as the variable and nothing is
					// written.
					substitutedRow = SubstitudeVariables(substitutedRow);
					string assignValue = substitutedRow.Data[0].Substring(1);

					if (Utils.IsExpression(assignValue))
					{
						string evaluation = Utils.Calculate(assignValue);

						if (evaluation == assignValue)
						{
							//Verification expression is wrong. Just write it in the execution list.
							if (Write)
							{
								preparedRow = PrepareRowForWriting(substitutedRow);
								line = string.Format("{0}\t{1}\t{2}\t\t\t\t{3}", row.Keyword, preparedRow.Name, preparedRow.Data[0], preparedRow.Comment);
							}	
						}
						else
						{
							Variables[row.Name] = evaluation;
						}
					}
					else
					{
						Log.TestScenarioError("'" + assignValue + "' is not a valid expression. If it should not be an expression, please, delete '=' sign.");
					}
				}
			}
			else
			{
				TestScenarioRow substitutedRow = (TestScenarioRow)row.Clone();
				substitutedRow = SubstitudeVariables(substitutedRow);
				Variables[substitutedRow.Name] = substitutedRow.Data[0];
				//Constants remain in variable buffer, not in execution list
			}
			ArrayRows[CurrentRow] = row;
			CurrentRow++;//prepared for "Repeat" keyword
		}

		/// <summary>
		/// For "From table={T}", Split('=')[1] gives "{T}" and the braces are removed, so the
		/// content of the variable T is copied. Any other data is read through
		/// LoadVariableFromTable.
		/// </summary>
		private void ProcessLoad(TestScenarioRow row)
		{
			if (Write)
			{
				if(row.Data[0].Contains("From table={"))
				{
					string loadArg = row.Data[0];
					string val = loadArg.Split('=')[1].Replace("{", "").Replace("}", "");
					Variables.SetLoaded(row.Name, Variables[val]);
				} else {
					LoadVariableFromTable(row.Name, row.Data[0]);
				}
				LastLoadName = row.Name;
				// Keeps the row count so that a Repeat without a count goes over every loaded row.
				rowCountInLoad = Variables.RowCountInLoadedVariable(LastLoadName);
				//prepare for "Repeat" keyword
			}
		}
		
		/// <summary>
		/// A number extends the loaded variable by that count, a range keeps only those rows and
		/// counts them again, and any other value uses rowCountInLoad. TryParse leaves repeatCount
		/// at 0 when it fails, so a range on empty loaded data gives no replays. The rows replayed
		/// are those already processed since the block start.
		/// </summary>
		private void ProcessRepeat(TestScenarioRow row)
		{
			// Applying "Repeat" keyword
			if (Write)
			{ 
				int repeatCount;
				// Try to convert single value to integer number:
				if(Int32.TryParse(row.Data[0], out repeatCount))
				{
					Variables.ExtendLoaded(LastLoadName, repeatCount);
				}		
				else if(rangeRegex.IsMatch(row.Data[0]))
				{
					if (loadedData != null && loadedData != emptySheetValue)
					{
						// Extract only certain range of rows from the base table:
						string reducedData = Variables.ContentInRange(row.Data[0], loadedData, rangeRegex);
						Variables.SetLoaded(LastLoadName, reducedData);
						// Re-count the count of rows:
						repeatCount = Variables.RowCountInLoadedVariable(LastLoadName);
					}
				}
				else
				{
					repeatCount = rowCountInLoad;
				}
				// A Repeat row named "TestGroup" replays from the group start; any other name
				// replays from the last TestCase.
				if (row.Name == "TestGroup")
				{ 
					RepeatRows(CurrentTestGroupRow, CurrentRow, repeatCount); 
				}
				else //TestCase
				{ 
					RepeatRows(CurrentTestCaseRow, CurrentRow, repeatCount); 
				}
			}
		}

		/// <summary>
		/// The prepared row, with variables substituted and fields prepared, is built before the
		/// keyword is trimmed. The ref parameters let each handler set the line and change the
		/// prepared row. The result is null when the row produces no output.
		/// </summary>
		public string ProcessRow(TestScenarioRow row)
		{
			string line = null;
			string lineBeginning = null;
			TestScenarioRow preparedRow = PrepareRowForWriting(row);
			row.Keyword = row.Keyword.Trim();
			switch (row.Keyword)
			{
				case "Application":
					ProcessApplication(row);
					break;
				case "Assign":
					ProcessAssign(row, ref line, ref preparedRow);
					break;
				case "TestCase":
					ProcessTestCase(row, ref line, ref preparedRow);
					break;
				case "TestGroup":
					ProcessTestGroup(row, ref line, ref preparedRow);
					break;
				case "TestScenario":
					ProcessTestScenario(row, ref line, ref preparedRow);
					break;
				case "Verify":
					ProcessVerify(row, ref line, ref lineBeginning, ref preparedRow);
					break;
				case "Action":
					ProcessAction(row, ref line, ref lineBeginning, ref preparedRow);
					break;
				case "State":
					ProcessState(row, ref line, ref lineBeginning, ref preparedRow);
					break;
				case "Unique":
					ProcessUnique(row, ref preparedRow);
					break;
				case "Load":
					ProcessLoad(row);
					break;
				case "Repeat":
					ProcessRepeat(row);
					break;
				default:
					Log.TestScenarioError("Incorrect keyword '" + row.Keyword + "'");
					break;
			}
			return line;
		}

        private void ProcessState(TestScenarioRow row, ref string line, ref string lineBeginning, ref TestScenarioRow preparedRow)
		{
			if (Write)
			{
				lineBeginning = "{0}.{1}State";
				line = ComposeTextLine(row, preparedRow, lineBeginning);
			}
			ArrayRows[CurrentRow] = row;
			CurrentRow++;
		}

        /// <summary>
        /// The order of the checks matters. When ranges exist and no case has been written yet,
        /// Write turns off. After a range end it turns off unless rows are repeating. A case that
        /// starts a range turns it on again, overriding both earlier checks.
        /// </summary>
        private void ProcessTestCase(TestScenarioRow row, ref string line, ref TestScenarioRow preparedRow)
        {
            if (TestCaseIDs.Count == 0 && testCasesRanges.Count > 0)
			{
				Write = false;
			}
			if (writeLast && !isRepeating)
			{
				Write = false;
			}
			if (testCasesRanges.IsStart(row.Data[0]))
			{
				Write = true;
			}
			if (Write)
			{
				// Example: "DependsOn(TC1)" loses its first nine characters and its parentheses,
				// giving "TC1". The parent must already have been written; otherwise an error is
				// logged and the reference is cleared.
				if ((preparedRow.Data[1] != "") && (preparedRow.Data[1].Trim().ToUpper().StartsWith("DEPENDSON")))
				{//if a parent test case is referenced
					string parentID = preparedRow.Data[1].Trim().Remove(0, ("DEPENDSON").Length).Replace("(", "").Replace(")", "");
					if(TestCaseIDs.Contains(parentID))
					{
						preparedRow.Comment = "Depends on " + parentID + ". " + preparedRow.Comment;
					}
					else
					{ //if referrer test case ID is invalid
						Log.Error("Referrence to unexistent parent test case '{0}' in test case {1}", preparedRow.Data[1], preparedRow.Data[0]);
						preparedRow.Data[1] = "";
					}
				}
				TestCaseIDs.Add(preparedRow.Data[0]);
				string testNameSuffix = "";
				// While repeating, the Description field of the current loaded row is added to the
				// name, for example "Login (admin)".
				if(isRepeating && LastLoadName != null)
				{
					Dictionary<string, string> dict = Variables.GetLoadedFields(LastLoadName);
					if(dict.ContainsKey("Description"))
					{
						testNameSuffix = " (" + dict["Description"] + ")";
					}
					else
					{
						Log.Event("The column 'Description' does not exists in the loaded table. You can add this column if necessary.");
					}
				}
				line = string.Format("{0}\t{1}\t{2}\t{3}\t\t\t{4}", row.Keyword, preparedRow.Name+testNameSuffix, preparedRow.Data[0], preparedRow.Data[1], preparedRow.Comment);
			}
			// writeLast is worked out again for every TestCase, whether or not it was written.
			writeLast = false;
			if(testCasesRanges.IsEnd(row.Data[0]))
			{
				writeLast = true;
			}
			ArrayRows[CurrentRow] = row;
			CurrentTestCaseRow = CurrentRow;
			CurrentRow++;//prepared for "Repeat" keyword
		}

		/// <summary>
		/// The line is always built, whatever the value of Write; AddRow buffers it.
		/// </summary>
		private void ProcessTestGroup(TestScenarioRow row, ref string line, ref TestScenarioRow preparedRow)
		{
			line = string.Format("{0}\t{1}\t\t\t\t\t{2}", row.Keyword, preparedRow.Name, preparedRow.Comment);
			ArrayRows[CurrentRow] = row;
			CurrentTestGroupRow = CurrentRow;
			CurrentRow++;
		}

        /// <summary>
        /// Always gives a line and stores nothing, so the header is written once and is not
        /// repeated.
        /// </summary>
        private void ProcessTestScenario(TestScenarioRow row, ref string line, ref TestScenarioRow preparedRow)
        {
            line = string.Format("{0}\t{1}\t\t\t\t\t{2}", row.Keyword, preparedRow.Name, preparedRow.Comment);
        }

		/// <summary>
		/// Stores the generated value as a variable and writes nothing.
		/// </summary>
		private void ProcessUnique(TestScenarioRow row, ref TestScenarioRow preparedRow)
		{
			Variables[row.Name] = Utils.Unique(preparedRow.Data[0]);//return Unique_ID 
			ArrayRows[CurrentRow] = row;
			CurrentRow++;	
		}

		private void ProcessVerify(TestScenarioRow row, ref string line, ref string lineBeginning,
			ref TestScenarioRow preparedRow)
		{
			if (Write)
			{
				lineBeginning = "{0}.Verify{1}";
				line = ComposeTextLine(row, preparedRow, lineBeginning);
			}
			ArrayRows[CurrentRow] = row;
			CurrentRow++;
		}

		public string ProcessRow(string keyword, string name, string data1)
		{
			return ProcessRow(new TestScenarioRow(keyword, name, data1));
		}

		/// <summary>
		/// lineBeginning fills {0} with the application name and {1} with the row name as given,
		/// not substituted. The data cells and the comment come from the prepared row. Example:
		/// Verify gives "MyApp.VerifyTitle" and then the tab-separated cells.
		/// </summary>
		private string ComposeTextLine(TestScenarioRow row, 
			TestScenarioRow preparedRow, 
			string lineBeginning)
		{
			string lineTemplate = lineBeginning + "\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}";
			return string.Format(lineTemplate,
				applicationName,
				row.Name,
				preparedRow.Data[0],
				preparedRow.Data[1],
				preparedRow.Data[2],
				preparedRow.Data[3],
				preparedRow.Data[4],
				preparedRow.Comment);
		}

		/// <summary>
		/// Example: "Table=Users" reads the table "Users$". Data without "=" is logged and the
		/// default table is read. Empty data reads the default table again and again, skipping i
		/// earlier matches, until AddLoadedVariable reports it is finished or no more content is
		/// found.
		/// </summary>
		public void LoadVariableFromTable(string variableName, string definition)
		{
			string tableName = Readers.TestDataPool.DEFAULT_TABLE;
			if(definition != string.Empty)
			{
				if (definition.Contains("="))
				{
					tableName = definition.Split('=')[1] + "$";
				}
				else
				{
					Log.TestScenarioError(String.Format("Incorrect Load format '{0}' for variable '{1}'", definition, variableName));
				}
				if (TestDataPool != null)
				{
					loadedData = TestDataPool.ReadTable(tableName);
					if(loadedData != null && loadedData != emptySheetValue)
					{
						Variables.SetLoaded(variableName, loadedData); 
					}
					else
					{
						Log.Error("Cannot load data from table '{0}'", tableName);
					}
				}
			}
			else //(definition == string.Empty)
			{
				if (TestDataPool != null)
				{
					bool finished = false;
					int i = 0;
					while (!finished)
					{
						string str = TestDataPool.ReadTable(tableName, i);
						if (str != null) 
						{
							finished = Variables.AddLoadedVariable(variableName, str);
						}
						else
						{ 
							Log.Error("Cannot load data from table '{0}'", tableName);
							finished = true;
						}
						if (!finished)
						{
							i++;
						}
					}					
				}
			}
		}

		/// <summary>
		/// The loop starts at 1 because the rows have already been processed once, so a repeatCount
		/// of 3 gives two replays. UpdateLoaded runs before each replay.
		/// </summary>
		private void RepeatRows(int startRow, int endRow, int repeatCount)
		{
			isRepeating = true;
			for (int i = 1; i < repeatCount; i++)
			{
				Variables.UpdateLoaded();
				AddIterationRows(startRow, endRow);
			}
			isRepeating = false;
		}

		/// <summary>
		/// Replayed rows go through AddRow again, so they are stored once more at new indexes as
		/// CurrentRow grows. endRow is not included.
		/// </summary>
		public void AddIterationRows(int startRow, int endRow)
		{
			for (int i = startRow; i < endRow; i++)
			{
				AddRow(ArrayRows[i]);
			}
		}

		/// <summary>
		/// True when '(' is at index 2 or later and every character from index 1 up to it is a
		/// letter. Index 0, the "=", is skipped. Example: "=Now()" gives true, and "=a+b(1)" gives
		/// false.
		/// </summary>
		public bool DoesContainsFunction(string data)
		{
			int indexParentheses = data.IndexOf('(');
			if (indexParentheses>1)
			{
				for (int i = 1; i<indexParentheses; i++)
				{
					if (!char.IsLetter(data[i])) 
						return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces the first character with "=app.". Example: "=Now()" with the application MyApp
		/// gives "=MyApp.Now()".
		/// </summary>
		public string InsertApplicationNameInFunction(string value)
		{
			string newValue = "=" + applicationName + ".";
			for (int i = 1; i<value.Length; i++)
			{
				newValue = newValue + value[i];
			}
			return newValue;
		}

		/// <summary>
		/// Appends directly to the file, ignoring the group buffer and the Write flag.
		/// </summary>
		public void AddAssign(string constantName, string constantValue)
		{
			StreamWriter sw = new StreamWriter(this.fileName, true);
			string line = "Assign\t" + constantName + "\t" + constantValue + "\t";
			sw.WriteLine(line);
			sw.Close();
		}

		/// <summary>
		/// Returns a new row with variables substituted in the data cells, and with the name,
		/// comment and every data cell passed through PrepareField. The input row is not changed.
		/// </summary>
		public TestScenarioRow PrepareRowForWriting(TestScenarioRow row)
		{
			TestScenarioRow prepared = SubstitudeVariables(row);
			prepared.Name = TextFileConverter.PrepareField(prepared.Name);
			prepared.Comment = TextFileConverter.PrepareField(prepared.Comment);
			for (int i = 0; i < row.Data.Length; i++)
			{
				prepared.Data[i] = TextFileConverter.PrepareField(prepared.Data[i]);
			}
			return prepared;
		}

		/// <summary>
		/// Works on a clone; only the data cells are substituted, while the name and comment keep
		/// their text.
		/// </summary>
		public TestScenarioRow SubstitudeVariables(TestScenarioRow row)
		{
			TestScenarioRow substituted = (TestScenarioRow) row.Clone();
			for (int i = 0; i < row.Data.Length; i++)
			{
				substituted.Data[i] = this.Variables.Substitude(substituted.Data[i]);
			}
			return substituted;
		}

        public void Dispose()
        {
            if (null != TestDataPool)
                TestDataPool.Dispose();
        }
    }
}
