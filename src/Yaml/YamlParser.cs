using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace TAF.Yaml
{
	/// <summary>
	/// Turns the content of a YAML data file into one string a "key: value" entry.
	/// The indented lines of a multi-line scalar (after "key: |", "key: >" or a bare "key:")
	/// join their key's value, separated by single spaces; a "- item" line stays a string of its own;
	/// blank lines and comments are dropped.
	/// </summary>
	public class YamlParser
	{
		/// <summary>
		/// The key may not contain a colon. "|" or "&gt;" may carry a "+" or "-" chomping sign.
		/// </summary>
		const string multiLineScalarRegexp = @"^\s*([^:]+):\s*([|>][-+]?)?\s*$";

		public string[] ParseContent(string content, string filename)
		{
			List<string> entries = new List<string>();
			// Null content is logged and gives an empty array.
			if (content == null)
			{
				Log.Error("YAML file '{0}' could not be read.", filename);
				return entries.ToArray();
			}
			// -1 means no multi-line scalar is open.
			int scalarIndentation = -1;
			StringReader reader = new StringReader(content);
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				string trimmed = line.Trim();
				if (trimmed == "" || trimmed.StartsWith("#"))
					continue;
				// Tabs count as one column each.
				int indentation = line.Length - line.TrimStart().Length;
				bool isSequenceItem = trimmed == "-" || trimmed.StartsWith("- ");
				// A continuation must be indented deeper than its key. The first one follows ": "
				// directly: "text: |", "  a", "  b" gives "text: a b".
				if (scalarIndentation >= 0 && indentation > scalarIndentation && !isSequenceItem)
				{
					string scalar = entries[entries.Count - 1];
					entries[entries.Count - 1] = scalar.EndsWith(": ") ? scalar + trimmed : scalar + " " + trimmed;
					continue;
				}
				Match multiLineScalar = Regex.Match(line, multiLineScalarRegexp);
				if (multiLineScalar.Success && !isSequenceItem)
				{
					scalarIndentation = indentation;
					entries.Add(multiLineScalar.Groups[1].Value.Trim() + ": ");
				}
				else
				{
					// A bare "parent:" also opens a scalar, so an indented "child: 1" under it
					// gives "parent: child: 1".
					scalarIndentation = -1;
					entries.Add(trimmed);
				}
			}
			return entries.ToArray();
		}
	}
}
