using System.IO;

namespace TAF.Yaml
{
	public class YamlReader
	{
		string content;
		string filename;

		private YamlReader()
		{
		}
		
		public YamlReader(string filename) : this()
		{
			this.filename = filename;
			// If the file is missing, content stays null and no exception is raised here.
			if (File.Exists(filename))
				content = File.ReadAllText(filename);
		}
		
		public static YamlReader Create(string yaml)
		{
			// Here filename stays null, and Content() passes that null on to the parser.
			var yr = new YamlReader();
			yr.content = yaml;
			return yr;
		}

		public Mapping ReadMapping()
		{
			return Mapping.Read(this.content);
		}

		public Sequence ReadSequence()
		{
			return Sequence.Read(this.content);
		}

		/// <summary>
		/// it allows parsing and gives an opportunity to distinguish 
		/// sequence-items from multi-line-scalars. 
		/// It is much slower than ReadMapping() or ReadSequence()
		/// </summary>
		/// <returns></returns>
		public string[] Content()
		{
			var parser = new YamlParser();
			return parser.ParseContent(this.content, this.filename);
		}
	}
}
