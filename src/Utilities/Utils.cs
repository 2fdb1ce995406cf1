/*
 * Static helpers for the runner: building file lists, formatting times and percentages, splitting
 * comma lists with quoted items, evaluating arithmetic strings, and producing randomized values
 * from templates. Unique and GenerateRandomLetter share one Random instance, which Unique creates
 * on first use.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace TAF.Utilities
{
	public static class Utils
	{
		const int DEFAULT_MAX_UNIQUE_VALUE = 99999999;
		const string SEPARATOR_MARKER = "<COMMA>";
		
		#region PUBLIC METHODS

		static Random random;

		/// <summary>
		/// Returns null when both arguments are empty. An empty files string returns every file in
		/// the folder. Otherwise each comma-separated name is prefixed with the folder and a
		/// backslash, so ('Suites', 'a.xls,b.xls') gives Suites\a.xls and Suites\b.xls. Names are
		/// not trimmed.
		/// </summary>
		public static string[] GetFilesArray(string folder, string files)
		{
			if (folder == "" && files == "")
				return null;

			string[] filesArray;
			if (files == "")
				filesArray = Directory.GetFiles(folder);
			else
			{
				if (folder != "")
					folder += "\\";

				filesArray = files.Split(',');
				for (int i = 0; i < filesArray.Length; i++)
					filesArray[i] = folder + files.Split(',')[i];
			}
			return filesArray;
		}

		/// <summary>
		/// Drops one leading zero and any fraction, e.g. 00:01:05.1234567 becomes 0:01:05.
		/// </summary>
		public static string ShortFormat(TimeSpan timeSpan)
		{
			string simpleTimeSpan = timeSpan.ToString();
			if (simpleTimeSpan.StartsWith("0"))
				simpleTimeSpan = simpleTimeSpan.Remove(0, 1);
			
			// we remove everything after "." because we don't want to store more precise execution time
			if (simpleTimeSpan.Contains("."))
				return simpleTimeSpan.Substring(0, simpleTimeSpan.LastIndexOf('.'));
			else
				return simpleTimeSpan;
		}

		/// <summary>
		/// Splits comma separated lists of strings, including quoted strings
		/// </summary>
		public static string[] Split(string input)
		{
			string[] result;

			if (input != null)
			{
				// Takes the first quoted segment, replaces its commas with the marker and drops
				// its quotes, then recurses until no quotes remain. Example: 'a, "b,c", d' becomes
				// 'a, b<COMMA>c, d', which splits into a, b<COMMA>c, d. The final loop turns the
				// marker back into commas, giving a, b,c, d. Empty entries are dropped, and null
				// gives an empty array.
				Match match = Regex.Match(input, @"""([^""]*)""");
				if (match.Success) 
				{
					var replaceThis = match.Value;
					var replaceThisStartIndex = input.IndexOf(replaceThis);
					var replaceThisEndIndex = replaceThisStartIndex + replaceThis.Length;
					result = Split(input.Substring(0, replaceThisStartIndex) +
					               match.Groups[1].Value.Replace(",", SEPARATOR_MARKER) + input.Substring(replaceThisEndIndex));
				} else {
					result = input.Trim().Split(new [] {","}, StringSplitOptions.RemoveEmptyEntries );
					for (int i=0; i < result.Length; i++) { result[i] = result[i].Trim(); }
				}
			} else {
				result = new string[0];
			}
			
			for (int j=0; j < result.Length; j++) 
				result[j] = result[j].Trim().Replace(SEPARATOR_MARKER, ",");
			
			return result;
		}

		/// <summary>
		/// Uses en-US format with pattern 1 ('n%', no space) and two decimals, so 0.5 gives
		/// '50.00%'.
		/// </summary>
		public static string ToPercent(double percentValue)
		{
			System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.CultureInfo("en-US").NumberFormat;
			numberFormat.PercentPositivePattern = 1;
			return String.Format(numberFormat, "{0:P}", percentValue);
		}

		/// <summary>
		/// Evaluates arithmetic through a DataTable expression column typed as string, e.g. '2+3*4'
		/// gives '14'. If the column rejects the expression, the input is returned unchanged.
		/// </summary>
		public static string Calculate(string expression)
		{
			
			DataTable table = new DataTable();
			try
			{
				table.Columns.Add("expression", string.Empty.GetType(), expression);
			}
			catch (Exception)
			{
				return expression;
			}
			
			DataRow row = table.NewRow();
			table.Rows.Add(row);
			return Double.Parse((string)row["expression"]).ToString();
		}

		/// <summary>
		/// Strings containing ':' are never treated as expressions. Otherwise any +, -, / or *
		/// makes the result true.
		/// </summary>
		public static bool IsExpression(string expression)
		{
			if (expression.Contains(":"))
				return false;

			return expression.Contains("+") || expression.Contains("-") || expression.Contains("/") || expression.Contains("*");
		}

		/// <summary>
		/// Adds some unique information to string (number or some letters) that is located at the end or empty  
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string Unique(string str)
		{
			StringBuilder result = new StringBuilder(str);

			if (random == null)
				random = new Random();

			Match match = Regex.Match(result.ToString(), @"#([1-9][0-9]*)");
			if (match.Success)
			{
				int length = int.Parse(match.Groups[1].Value);
				result.Remove(0, result.Length);
				result.Append(random.Next(1, 10)); // first digit is non-zero
				for (int i=1; i < length; i++)
				{
					result.Append(random.Next(0, 10));
				}
				return result.ToString();
			}

			match = Regex.Match(result.ToString(), @"\$([1-9][0-9]*)");
			if (match.Success)
			{
				int length = int.Parse(match.Groups[1].Value);
				result.Remove(0, result.Length);
				for (int i=0; i < length; i++)
				{
					result.Append(GenerateRandomLetter());
				}
				return result.ToString();
			}

			bool sharpAlreadyProcessed = ReplaceSharpsWithDigits(result);
			bool dollarAlreadyProcessed = ReplaceDollarsWithUniqueLetters(result);
			
			if (!sharpAlreadyProcessed && !dollarAlreadyProcessed)
				result.Append(random.Next(DEFAULT_MAX_UNIQUE_VALUE));
			return result.ToString();
		}

		private static bool ReplaceSharpsWithDigits(StringBuilder sb)
		{
			bool symbolAlreadyProcessed = false;
			// Each pass replaces the first remaining '#'. The first digit inserted is 1-9 and
			// later ones 0-9, so 'A##' gives 'A' followed by e.g. '70'. The return value tells
			// Unique whether any '#' was replaced.
			for (int index = sb.ToString().IndexOf('#'); index >= 0; index = sb.ToString().IndexOf('#'))
			{
				sb.Remove(index, 1);
				sb.Insert(index, random.Next(symbolAlreadyProcessed ? 0 : 1, 10));
				symbolAlreadyProcessed = true;
			}
			return symbolAlreadyProcessed;
		}

		private static bool ReplaceDollarsWithUniqueLetters(StringBuilder sb)
		{
			bool symbolAlreadyProcessed = false;
			for (int index = sb.ToString().IndexOf('$'); index >= 0; index = sb.ToString().IndexOf('$'))
			{
				sb.Remove(index, 1);
				sb.Insert(index, GenerateRandomLetter());
				symbolAlreadyProcessed = true;
			}
			return symbolAlreadyProcessed;
		}

		/// <summary>
		/// Generates random letter in lower register
		/// </summary>
		/// <returns>random letter</returns>
		public static char GenerateRandomLetter()
		{
			// 97 is the character code of 'a', so the result is a random letter from 'a' to 'z'.
			int asciiCodeFirstLetter = 97;
			int asciiCodeLetter = asciiCodeFirstLetter + random.Next(26);
			return (char)asciiCodeLetter;
		}
		
		public static int GetTimeInMilliseconds(string time)
		{
			TimeSpan timeSpan;
			// If parsing fails, timeSpan stays zero and 0 is returned. '00:01:30' gives 90000.
			TimeSpan.TryParse(time, out timeSpan);
			return (int)timeSpan.TotalMilliseconds;
		}

		#endregion
	}
}
