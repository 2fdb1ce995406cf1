/*
 * Parses YAML-style "key: value" lines into a dictionary. A key with nothing after its colon takes
 * the rest of the text, read as a Sequence.
 */
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TAF.Yaml
{
	public class Mapping:Dictionary<string, object>
	{
		/// <summary>
		/// Needs whitespace after the colon. The greedy first group makes "a: b: c" give the key
		/// "a: b" and the value "c".
		/// </summary>
		private const string keyValueRegexp = @"\s*(.*):\s\s*(.*)";
        private const string foldedRegexp = @"\s*(.*):\s*$";

		public Mapping(string definition)
		{
			StringReader sr = new StringReader(definition);
			string line = sr.ReadLine();
			while(line != null)
			{
				Match match = Regex.Match(line, Mapping.keyValueRegexp);
				if(match.Success)
				{
					string mapKey = match.Groups[1].Value;
					string mapValue = match.Groups[2].Value;
					this[mapKey] = mapValue;
				}
				else
				{
                    match = Regex.Match(line, foldedRegexp);
                    if (match.Success)
                    {
                        string mapKey = match.Groups[1].Value;
                        // ReadToEnd uses up the rest of the text, so parsing stops here. The value
                        // is null when that text does not start as a sequence.
                        this[mapKey] = Sequence.Read(sr.ReadToEnd());    
                    }
				}
				line = sr.ReadLine();
			}
		}

		/// <summary>
		/// A line that starts a sequence is never a pair, even when it contains "key: value".
		/// </summary>
		public static bool IsPair(string line)
		{
			return line != null 
				&& !Sequence.IsSequence(line)
				&& Regex.IsMatch(line, Mapping.keyValueRegexp);				
		}

		public static Mapping Read(string content)
		{
			if(IsPair(content))
			{
				return new Mapping(content);
			}
			return null;
		}
	}
}
