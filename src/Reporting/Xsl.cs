/*
 * Writes the text in Data.Xsl to the named file only when that file does not exist. Write closes
 * the writer it receives.
 */
using System.IO;

namespace TAF.Reporting
{
	
    public class Xsl : ICreator
    {
		public void Create(string filename)
		{
            if (!File.Exists(filename))
            {
                Write(File.CreateText(filename));
			}
        }
        public void Write(TextWriter writer)
        {
            writer.WriteLine(Data.Xsl);
            writer.Close();
        }
    }
}
