using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TAF.Tests
{
	/// <summary>
	/// A folder of a test's own holding TAF.exe, TAF.exe-sample.config and Configurations/,
	/// with workbooks made through the Excel ODBC driver stand-in and the automation tool stand-in as AutomationTool.
	/// </summary>
	public class Workspace : IDisposable
	{
		public const string ScenarioColumns = "Keyword, Name, Data1, Data2, Data3, Data4, Data5, Comment";
		public const string SuiteColumns = "Configuration, ScenarioName, ExecuteBefore, ExecuteAfter, TestCases";
		/// <summary>
		/// Searched upward from the test assembly folder; if none is found the type fails to
		/// initialize and every test using it fails.
		/// </summary>
		public static readonly string AutomationTool = FindAutomationTool();
		/// <summary>
		/// A fresh folder per instance, so tests do not share files.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "taf-" + Guid.NewGuid().ToString("N"));

		public Workspace()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "Configurations"));
			foreach (string file in new[] { "TAF.exe", "TAF.exe-sample.config" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), PathTo(file));
		}

		public string PathTo(string file)
		{
			return Path.Combine(Folder, file);
		}

		public string Read(string file)
		{
			return File.ReadAllText(PathTo(file));
		}

		public void Write(string file, string content)
		{
			File.WriteAllText(PathTo(file), content);
		}

		/// <summary>A sheet of a workbook; a row is its cells separated by tabs, missing cells are empty, null is no value.</summary>
		public void Workbook(string file, string sheet, string columns, params string[] rows)
		{
			using (OdbcConnection connection = new OdbcConnection(@"Driver={Microsoft Excel Driver (*.xls)};DriverId=790;DBQ=" + PathTo(file)))
			{
				connection.Open();
				Execute(connection, string.Format("CREATE TABLE [{0}] ({1})", sheet, columns));
				// Counts columns by commas, so column names must hold no comma.
				int columnCount = columns.Split(',').Length;
				foreach (string row in rows)
				{
					string[] cells = row == null ? new string[0] : row.Split('\t');
					string values = string.Join(", ", Enumerable.Range(0, columnCount).Select(i =>
						row == null ? "NULL" : "'" + (i < cells.Length ? cells[i] : "").Replace("'", "''") + "'"));
					Execute(connection, string.Format("INSERT INTO [{0}] VALUES ({1})", sheet, values));
				}
			}
		}

		public void Scenario(string file, params string[] rows)
		{
			Workbook(file, "TestScenario$", ScenarioColumns, rows);
		}

		public void Suite(string file, params string[] rows)
		{
			Workbook(file, "TestSuite$", SuiteColumns, rows);
		}

		/// <summary>Configurations/NAME.config with the automation tool stand-in and the given parameters.</summary>
		public void Configuration(string name, string parameters = "")
		{
			Write(Path.Combine("Configurations", name + ".config"),
				"<configuration><AutomationTool>" + AutomationTool + "</AutomationTool>" + parameters + "</configuration>");
		}

		/// <summary>Runs TAF.exe under Mono in this folder, as a user does; gives its exit code.</summary>
		public int Run(string arguments = "")
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "TAF.exe " + arguments);
			start.WorkingDirectory = Folder;
			start.UseShellExecute = false;
			using (Process taf = Process.Start(start))
			{
				// Waits up to 120000 ms, two minutes, and fails the test if TAF is still running.
				Assert.True(taf.WaitForExit(120000), "TAF did not exit");
				return taf.ExitCode;
			}
		}

		public void Dispose()
		{
			Directory.Delete(Folder, true);
		}

		static string FindAutomationTool()
		{
			for (DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); folder != null; folder = folder.Parent)
			{
				string tool = Path.Combine(folder.FullName, "stubs", "automation-tool.sh");
				if (File.Exists(tool))
					return tool;
			}
			throw new FileNotFoundException("stubs/automation-tool.sh");
		}

		static void Execute(OdbcConnection connection, string sql)
		{
			using (OdbcCommand command = new OdbcCommand(sql, connection))
				command.ExecuteNonQuery();
		}
	}
}
