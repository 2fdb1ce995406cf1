using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;

namespace TAF.Readers
{
    /// <summary>
    /// ExcelFileReader reads data from *.xls file in context of central table. *xls file should contains at least one table with name defined in property TableName;
    /// </summary>
    public class ExcelFileReader: IDisposable
    {
		protected string tableName;
		public IDataReader reader;
		protected DbConnection connection;
		
        /// <summary>
        /// Loaded file is excel file or not. ExcelFileReader supports Microsoft Excel driver (*.xls)
        /// </summary>
        /// <value>
        /// A <see cref="System.Boolean"/>
        /// </value>
        public virtual bool IsLoaded
        {
            get { return (reader != null); }
        }

        /// <summary>
        /// Reader in Open state or not.
        /// </summary>
        /// <value>
        /// A <see cref="System.Boolean"/>
        /// </value>
        public bool IsOpen
        {
	        get { return (connection != null); }
        }
		
        /// <summary>
        /// Open specified not relocated excel file
        /// </summary>
        /// <returns>
        /// If Excel file is opened successfully, returns true, otherwise false.
        /// </returns>
        /// <remarks>
        /// If Sheet is already opened it will be closed then new open try will be executed.
        /// </remarks>
		public virtual bool Open(string filename)
		{
			// Closes any previous reader and connection before the fields are replaced, so a
			// reused instance does not keep the old file open.
			Unload();
			if (File.Exists(filename)){
				try
				{
                    FileInfo f = new FileInfo(filename);

                    // Doubled braces emit literal braces for the driver name; FullName passes an
                    // absolute path to the driver.
                    string connectionString = string.Format(@"Driver={{Microsoft Excel Driver (*.xls)}};DriverId=790;DBQ={0}", f.FullName);
					connection = new OdbcConnection(connectionString);
                    Log.Event("Connecting to '{0}' excel file", f.FullName);
                    connection.Open();
				}
				catch(Exception)
				{
					// Cleared so IsOpen reports false after a failed open.
					connection = null;
                    Log.Error("Application could not open an excel file '{0}'.",filename);
				}
			}
			// Also false when the file does not exist, in which case nothing is logged.
			return IsOpen;
		}
		
		/// <summary>
		/// Load data from file
		/// </summary>
		/// <returns>
		/// True - if load successful, otherwise false.
		/// </returns>
		public bool LoadFile(string filename)
		{
			// Uses the protected tableName field, not a parameter.
			return Load(filename, tableName);
		}

		/// <summary>
		/// Load table data from the specified file and main table.
		/// </summary>
		public bool Load(string filename, string tableName)
		{
			if (Open(filename))
			{
				ExecuteReader(tableName);
			}
			else
			{
				reader = null;
                Log.Error("File '{0}' does not exist or cause error when open.", filename);
			}
			
			return IsLoaded;
		}

		public bool Load(string tableName)
		{
			// Needs a prior successful Open; otherwise reader is left unchanged and false is
			// returned.
			if (IsOpen)
			{
				ExecuteReader(tableName);
				return IsLoaded;
			}
            return false;
		}

		public void Dispose()
		{
			Unload();
		}

		public IDataReader ExecuteReader(string tableName)
		{
			try
			{
				// Execute command
				Log.Event("Try to find '{0}' table", tableName);
				DbCommand command = connection.CreateCommand();
                // Square brackets let table names containing spaces be used.
                command.CommandText = string.Format("SELECT * from [{0}]", tableName);
				// CloseConnection ties the connection's lifetime to this reader, so closing the
				// reader also closes the connection.
				reader = command.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch(Exception)
			{
                // Any failure leaves reader null so IsLoaded reports false; this includes calling
                // without an open connection, where connection is null.
                reader = null;
			}
			return reader;
		}

		public void Unload()
		{
			// Reader is closed before the connection; both are nulled, so calling Unload again
			// does nothing.
			if(reader != null)
			{
				reader.Close();
				reader = null;
			}
			if(connection != null)
			{
				connection.Close();
				connection = null;
			}
		}
    }
}
