/*
 * Prints the runner's usage text to the given writer: a one-line description, the syntax line, the
 * two switches, then a pointer to the config file.
 */
using System.IO;

namespace TAF.Documentation
{
 	public class Helper : IHelper
 	{
		const string CommandLineExample = "TAF [/?] [/TestSuite:FILENAME]";
	    const string Description = "Runs tests";
	    const string Details = "Please, use settings in TAF.exe.config for other options.";

	    /// <summary>
	    /// The call order fixes the layout. The description and syntax blocks each end with a blank
	    /// line, and the details block starts with one, so the sections come out separated.
	    /// </summary>
	    public void ShowHelp(TextWriter writer)
	    {
			ShowDescription(writer);
			ShowCommandLineExample(writer);
			ShowParametersDescription(writer);
			ShowDetails(writer);
		}

		static void ShowDetails(TextWriter writer)
		{
			writer.WriteLine();
			writer.WriteLine(Details);
		}

		static void ShowParametersDescription(TextWriter writer)
		{
			writer.WriteLine("  /?\tShows this help");
			writer.WriteLine("  /TestSuite:FILENAME");
			writer.WriteLine("  \tSpecify test suite to run. FILENAME - full or absolute path to test suite");
		}

		static void ShowCommandLineExample(TextWriter writer)
		{
			writer.WriteLine(CommandLineExample);
			writer.WriteLine();
		}

		static void ShowDescription(TextWriter writer)
		{
			writer.WriteLine(Description);
			writer.WriteLine();
		}
	}
}
