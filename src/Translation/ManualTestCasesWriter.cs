using System.Data;
using TAF.Readers;
using TAF.Utilities;

namespace TAF.Translation
{
	/// <summary>
	/// Inserts a row of a data for test case into Excel file.
	/// </summary>
	public class ManualTestCasesWriter: IManualTestCasesWriter
	{		
		#region Public	
		public IDbConnection Connection
		{
			get {return connection;}
			set {connection = value;}
		}
		/// <summary>
		/// Set Excel file and create path to it.
		/// </summary>
		public string File
		{
			set
			{
				// A path that does not exist is ignored, and the previous file and connection stay
				// as they were.
				if ( System.IO.File.Exists(value))
				{
					file = value;
					// Readonly=0 opens the workbook for writing, which the INSERT needs.
					string connectionString = string.Format(@"Driver={{Microsoft Excel Driver (*.xls)}};DriverId=790;DBQ={0};Readonly=0;", file);
					// Any open connection is closed before the new one replaces it.
					Close();
					connection = new System.Data.Odbc.OdbcConnection(connectionString);
                    connection.Open();
				}
			}
		}
		/// <summary>
		/// Close connection to the Excel sheet
		/// </summary>
		public void Close()
		{
			// Can be called repeatedly. The field is nulled only when the connection was open.
			if (connection != null && connection.State != ConnectionState.Closed)
			{
				connection.Close();
				connection = null;
			}
		}
		/// <summary>
		/// Write data about a test case to the file.
		/// </summary>
		/// <param name="testCase"></param>
		public bool Write(ManualTestCaseInfo testCase)
		{
			// Returns false without writing when no file is open or the case is null. Insert
			// errors are logged and reported as false, not thrown.
			if (connection != null && testCase != null)
			{
				try
				{
					using (IDbCommand command = connection.CreateCommand())
					{
						command.CommandText = GetInsertCommandText(testCase);
						command.ExecuteNonQuery();
					}
					return true;
				}
				catch(System.Exception e)
				{
					Log.Exception(e);
					return false;
				}				
			}
			else
			{
				// something wrong
				return false;
			}
		}
		#endregion
		
		#region Private
		private IDbConnection connection;	
		private string file;
		#endregion


		public void Dispose()
		{
			Close();
		}

		public string GetInsertCommandText(ManualTestCaseInfo testCase)
		{
			TestCaseInfoForSQL testCaseForSql = new TestCaseInfoForSQL(testCase);
			// Inserts one row into the "Test Cases" sheet. The column list order must match the
			// argument order below.
			string insertClause = "INSERT INTO [Test Cases$] (ID,[Requirement ID],Application,Screen,Description,Steps,[Expected Results],Status,Comments) VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')";
			return string.Format(insertClause, testCaseForSql.ID, testCaseForSql.RequirementID, testCaseForSql.Application, testCaseForSql.Screen, testCaseForSql.Description, testCaseForSql.Steps, testCaseForSql.ExpectedResults, testCaseForSql.Status, testCaseForSql.Comments);
		}

	}
}
