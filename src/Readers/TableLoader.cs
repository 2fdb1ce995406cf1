using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.Odbc;

namespace TAF.Readers
{
	/// <summary>
	/// Read associated table from Excel, not as one central table.
	/// </summary>
	public class TableLoader: ExcelFileReader, ITableReader
	{
		/// <summary>
		/// This is for factory
		/// </summary>
		private TableLoader(){}
		
		/// <summary>
		/// Returns null if the file cannot be opened; on success only the connection is open and no
		/// table has been read yet.
		/// </summary>
		public static TableLoader Create( string testScenario )
		{
			TableLoader loader = new TableLoader();
			if (loader.Open(testScenario))
			{
				return loader;
			}
			else return null;
		}
		
		/// <summary>
		/// Wraps an existing reader with no connection, so IsOpen is false and Load(tableName)
		/// returns false.
		/// </summary>
		public TableLoader(IDataReader reader)
		{
			this.reader = reader;
		}
		/// <summary>
		/// To get the truth about loading test set into memory use this function instead of IsLoaded
		/// There is no header and we test for IDataReader instance
		/// </summary>
		/// <value>
		/// A <see cref="System.Boolean"/>
		/// </value>
		public override bool IsLoaded
		{
			get { return (reader != null); }
		}
		/// <summary>
		/// Read table values and convert this to string with default format.
		/// </summary>
		public string ReadTable()
        {
	        string oldRow = ReadTableRow();
			string table = oldRow;
		    // Appending the final null leaves the string unchanged; e.g. rows "A=1,B=2;" and
		    // "A=3,B=4;" give "A=1,B=2;A=3,B=4;". Returns null when there are no rows.
		    while(oldRow != null)
		    {
				oldRow = ReadTableRow();
				table += oldRow;
		    }
		    return table;
		}
		public string ReadTable(string tableName)
		{
			if (Load(tableName))
			{
				return ReadTable();
			}
			return null;
		}
		/// <summary>
		/// Read current table row values and convert this to string with default format.
		/// </summary>
		public string ReadTableRow()
		{
			// Read one row
			if (IsLoaded)
			{
				// Advances the shared reader; returns null at end of data or when nothing is
				// loaded.
				if(reader.Read())
				{
					// The first column must be converted correctly. It is prefixed by the colon that separates variables.
					string row =  reader.GetName(0) + "=" + reader[0];
					// All output variables separated by comma.
					for(int i = 1; i < reader.FieldCount; i ++)
					{
						row += "," + reader.GetName(i) + "=" + reader[i].ToString();
					}
					return row + ";";
				}
			}
			return null;
		}
	}
}
