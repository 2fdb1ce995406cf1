/*
 * Wraps text that starts with a dash and reads it item by item. Each item is a "-" line followed
 * by key-value lines, which become a Mapping.
 */
using System;
using System.IO;

namespace TAF.Yaml
{
	public class Sequence
	{
		private StringReader reader;

		private Sequence(string definition)
		{
			reader = new StringReader(definition);
		}

		public static bool IsSequence(string str)
		{
			return str != null
				&& (str.StartsWith("-\r") || str.StartsWith("-\n") || str.StartsWith("- "));
		}

		public static Sequence Read(string str)
		{
			if(IsSequence(str))
			{
				return new Sequence(str);
			}
			return null;
		}

		/// <summary>
		/// Expects a line of exactly "-" followed by a pair line, then gathers lines until the next
		/// one starts with '-' or the text ends. Example: "-\nname: a\nid: 1\n-" gives {name: a,
		/// id: 1}. Any other form, including "- key: value" on one line, returns null.
		/// </summary>
		public Mapping ReadMapping()
		{
			string line = reader.ReadLine();
			if(line == "-")
			{
			
				line = reader.ReadLine();
				if(line != null && Mapping.IsPair(line))
				{
					string mappingText = line + "\n";
					while(NotEndOfSequenceNode())
					{
						mappingText = mappingText + reader.ReadLine() + "\n";
					}
					return new Mapping(mappingText);
				}
			}
			return null;
		}
	
		/// <summary>
		/// Peek returns -1 at the end of the text.
		/// </summary>
		private bool NotEndOfSequenceNode()
		{
			int symbol = reader.Peek();
			return symbol != '-' 
				&& symbol != -1;
		}
	}
}
