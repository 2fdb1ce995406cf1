/*
 * Reads a text file in the system default encoding and splits it on CRLF, dropping empty lines; a
 * missing file yields null rather than an exception.
 */
namespace TAF.Utilities
{
    using System;
    using System.IO;
    using System.Text;

    public class TextFile
    {
        public static string[] ReadAllLines(string filename)
        {
            if (!File.Exists(filename))
            {
                return null;
            }
            string content = File.ReadAllText(filename, Encoding.Default);
            return content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
