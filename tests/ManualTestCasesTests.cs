/*
 * Checks that a configuration naming a ManualTestCasesDirectory makes a run write a manual test
 * cases workbook for the scenario. The workbook has a Preparation row and then one row for each
 * test case, with steps and expected results as numbered sentences. The second run adds a template
 * and expects the template's row to come first, followed by the same generated rows. ReadRows
 * reads the sheet back through the Excel ODBC driver and joins the chosen columns with '|'.
 */
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using Xunit;

namespace TAF.Tests
{
	public class ManualTestCasesTests
	{
		[Fact]
		public void ManualWorkbookGetsARowATestCase()
		{
			using (Workspace workspace = new Workspace())
			{
				workspace.Configuration("Main", "<ManualTestCasesDirectory>Manual</ManualTestCasesDirectory>");
				workspace.Scenario("Shop.xls",
					"Application\tShop",
					"State\tLoggedIn",
					"Action\tOpenStore\tmain",
					"TestCase\tBuys a book\t1\t\t\t\t\tFirst case",
					"Action\tSearch\tbook",
					"State\tCart",
					"Verify\tTitle\tBook",
					"Load\tUsers\tTable=Users",
					"Assign\tTotal\t=1+2",
					"TestCase\tPays\t2",
					"Verify\tTotal\t3");
				workspace.Suite("Suite.xls", "Main\tShop.xls");

				workspace.Run("/TestSuite:Suite.xls");

				// Rows before the first TestCase form the Preparation row, and its State goes into
				// the Screen column. Inside a case, Action, State, Load and Assign rows become
				// steps and Verify rows become expected results; an empty cell shows as a single
				// space.
				string[] rows =
				{
					"Preparation|Shop|Logged In|Preparation|1. Open store main.| |not executed| ",
					"1|Shop| |Buys a book|1. Search book.\n2. Bring Shop to Cart state.\n3. Get test data for {Users} table=Users.\n{Total} - 1+2|2. Verify title book.|not executed|First case",
					"2|Shop| |Pays| |1. Verify total 3.|not executed| ",
				};
				Assert.Equal(rows, ReadRows(workspace));

				// The template workbook has the header and one data row, which the generated file
				// is expected to start from.
				workspace.Workbook("Template.xls", "Test Cases$", "ID, [Requirement ID], Application, Screen, Description, Steps, [Expected Results], Status, Comments", "From template");
				workspace.Configuration("Main", "<ManualTestCasesDirectory>Manual</ManualTestCasesDirectory><ManualTestCasesTemplate>Template.xls</ManualTestCasesTemplate>");

				workspace.Run("/TestSuite:Suite.xls");

				Assert.Equal(new[] { "From template|||||||" }.Concat(rows), ReadRows(workspace));
			}
		}

		static List<string> ReadRows(Workspace workspace)
		{
			List<string> rows = new List<string>();
			// The output file takes the scenario's name with '(manual)' appended and sits inside
			// the configured directory.
			using (OdbcConnection connection = new OdbcConnection(@"Driver={Microsoft Excel Driver (*.xls)};DriverId=790;DBQ=" + workspace.PathTo("Manual/Shop(manual).xls")))
			{
				connection.Open();
				OdbcDataReader reader = new OdbcCommand("SELECT * FROM [Test Cases$]", connection).ExecuteReader();
				while (reader.Read())
					rows.Add(string.Join("|", reader["ID"], reader["Application"], reader["Screen"], reader["Description"],
						reader["Steps"], reader["Expected Results"], reader["Status"], reader["Comments"]));
			}
			return rows;
		}
	}
}
