namespace TAF.Readers
{
	/// <summary>
	/// Reads the rows of a test scenario workbook's sheet TestScenario$:
	/// Keyword, Name, Data1 to Data5, Comment.
	/// </summary>
	public class TestScenarioReader: ExcelFileReader
	{
		/// <summary>
		/// Returns null when the file cannot be loaded, disposing the reader first.
		/// </summary>
		public static TestScenarioReader Create(string testScenarioFileName)
		{
			TestScenarioReader reader = new TestScenarioReader();
			if (reader.LoadFile(testScenarioFileName))
			{
				return reader;
			}
			reader.Dispose();
			return null;
		}

		public TestScenarioReader()
		{
			this.tableName = "TestScenario$";
		}

		public TestScenarioRow ReadRow()
		{
			if (IsLoaded && reader.Read())
			{
				// Columns are fixed by position: 0 keyword, 1 name, data from 2, and 7 comment.
				TestScenarioRow row = new TestScenarioRow(ReadCell(0), ReadCell(1));
				for (int i = 0; i < row.Data.Length; i++)
				{
					row.Data[i] = ReadCell(i + 2);
				}
				row.Comment = ReadCell(7);
				return row;
			}
			return null;
		}

		private string ReadCell(int column)
		{
			// Missing columns read as "", so sheets with fewer columns still work.
			return column < reader.FieldCount ? reader.GetValue(column).ToString() : "";
		}
	}
}
