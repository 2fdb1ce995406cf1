/*
 * Keeps one table reader per test data file, chosen by file extension, and answers table reads by
 * asking the readers in the order they were added. The overload with a skip count returns a later
 * non-null result, so callers can step through tables of the same name spread over several files.
 */
using System.IO;
using System.Collections.Generic;

using TAF.Yaml;

namespace TAF.Readers
{
	public class TestDataPool: List<ITableReader>, ITableReaderRoot, ITestDataPool
	{
		public const string DEFAULT_TABLE = "Default$";

		/// <summary>
		/// Only the extensions ".xls" and ".yaml" are matched, exactly as written. Any other file
		/// is logged and not added.
		/// </summary>
		public void Add(string testDataFileName)
		{
			ITableReader tableReader;

			FileInfo fileInfo = new FileInfo(testDataFileName);
			switch (fileInfo.Extension)
			{
				case ".xls":
					{ tableReader = TableLoader.Create(testDataFileName); break; }
				case ".yaml":
					{ tableReader = YamlTestDataReader.Create(testDataFileName); break; }
				default:
					{ 
						Log.Error("Test data reader for '{0}' data files is not implemented yet.", fileInfo.Extension);
						tableReader = null;
						break;
					}
			}

			if (tableReader != null)
			{
				base.Add(tableReader);
			}
		}

		public string ReadTable(string tableName)
		{
			return ReadTable(tableName, 0);
		}

		/// <summary>
		/// Example: failedAttemptsQty 1, with readers A, B and C where A and C have the table,
		/// skips A and returns C's content. The result is null when there are too few matches.
		/// </summary>
		public string ReadTable(string tableName, int failedAttemptsQty)
		{
			int currentFailedAttemptsQty = 0;
			foreach(ITableReader reader in this)
			{
				string content = reader.ReadTable(tableName);
				if (content != null)
				{
					if (currentFailedAttemptsQty >= failedAttemptsQty)
					{
						return content;
					}
					else
					{
						currentFailedAttemptsQty++;
					}
				}
			}
			return null;
		}

        public void Dispose()
        {
            foreach (ITableReader reader in this)
            {
                reader.Dispose();
            }
        }
	}
}
