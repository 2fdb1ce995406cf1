/*
 * Writes each message as one line of local time, a tab and the text to one of three static
 * writers, falling back to the console when that writer is null. Each line is flushed at once.
 * CloseWriters closes whichever writers are set and nulls all three, so later messages go to the
 * console until new writers are assigned.
 */
using System;
using System.IO;

namespace TAF
{
	/// <summary>
	/// Framework logs: events, application errors and test scenario errors, a time-stamped line a message.
	/// A message whose writer is not set goes to the console.
	/// </summary>
	public class Log
	{
		public static TextWriter ApplicationErrorsWriter;
		public static TextWriter EventWriter;
		public static TextWriter TestScenarioErrorsWriter;

		public static void Event(string format, params object[] args)
		{
			Write(EventWriter, string.Format(format, args));
		}

		public static void Error(string format, params object[] args)
		{
			Write(ApplicationErrorsWriter, string.Format(format, args));
		}

		public static void Exception(Exception exception)
		{
			Write(ApplicationErrorsWriter, exception.ToString());
		}

		public static void TestScenarioError(string message)
		{
			Write(TestScenarioErrorsWriter, message);
		}

		public static void CloseWriters()
		{
			foreach (TextWriter writer in new TextWriter[] { ApplicationErrorsWriter, EventWriter, TestScenarioErrorsWriter })
			{
				if (writer != null)
				{
					writer.Close();
				}
			}
			ApplicationErrorsWriter = null;
			EventWriter = null;
			TestScenarioErrorsWriter = null;
		}

		private static void Write(TextWriter writer, string message)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + message;
			if (writer != null)
			{
				writer.WriteLine(line);
				// Flushing here pushes every line out as it is written, so a log is complete up to
				// its last message even if CloseWriters is never called.
				writer.Flush();
			}
			else
			{
				Console.WriteLine(line);
			}
		}
	}
}
