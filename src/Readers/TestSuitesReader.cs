/*
 * Reads test suite rows from the sheet "TestSuite$" through the inherited data reader and turns
 * each row into a TestInfo. For ".yaml" names, Create returns a YAML reader instead. Create
 * returns null when the sheet fails to load.
 */
using System;
using System.Data;
using System.Data.OleDb;
using TAF;
using TAF.Yaml;

namespace TAF.Readers
{
	public class TestSuitesReader: ExcelFileReader, ITestSuiteReader
	{
		/// <summary>
		/// GetOrdinal throws for an unknown column, and any exception is taken to mean the column
		/// is absent.
		/// </summary>
		private bool ColumnIsExist(string columnName)
		{
			try
			{
				this.reader.GetOrdinal(columnName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static ITestSuiteReader Create(string testSuiteFileName)
		{
            if(testSuiteFileName.EndsWith(".yaml"))
            {
                return new YamlTestSuiteReader(testSuiteFileName);
            }

            TestSuitesReader reader = new TestSuitesReader();
            if(reader.Load(testSuiteFileName, reader.tableName))
            {
                return reader;
            }
            else
            {
                reader.Dispose();
                return null;
            }
		}

		public TestSuitesReader()
			: base()
		{
			this.tableName = "TestSuite$";
		}

		public override bool IsLoaded
		{
			get { return this.reader != null; }
		}
	
		/// <summary>
		/// Returns null at the end of the data, when the Configuration column is missing (this is
		/// logged), or when that cell is DBNull. So a row with an empty Configuration also yields
		/// null.
		/// </summary>
		public TestInfo ReadRow()
		{
            if (IsLoaded)
            {
                if (reader.Read())
                {
                    if (ColumnIsExist("Configuration"))
                    {
                        if (this.reader["Configuration"].GetType() != DBNull.Value.GetType())
                        {
                            return ReadTestInfo();
                        }
                    }
                    else
                    {
                        Log.Error("The Test Suite file doesn't contain Configuration.");
                    }
                }
            }
			return null;
		}

		/// <summary>
		/// Every column is passed to Update by its header name. A DBNull cell becomes an empty
		/// string through ToString.
		/// </summary>
		private TestInfo ReadTestInfo()
		{
			TestInfo info = new TestInfo();
			for (int i = 0; i < this.reader.FieldCount; i++)
			{
				string name = this.reader.GetName(i);
				string value = this.reader.GetValue(i).ToString();
				info.Update(name, value);
			}
			return info;
		}

		/// <summary>
		/// Always parses Timeout.DEFAULT, giving 23 hours, 59 minutes and 59 seconds.
		/// </summary>
		public TimeSpan Timeout
		{
			get { return TimeSpan.Parse(Running.Timeout.DEFAULT); }
		}
	}
}
