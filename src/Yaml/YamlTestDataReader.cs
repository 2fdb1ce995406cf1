using System;
using System.IO;
using TAF.Readers;

namespace TAF.Yaml
{
    //YAML file reader with the same functionality, as TestDataReader
    public class YamlTestDataReader : ITableReader
    {
        private string TestDataFileName;

        public YamlTestDataReader(string testDataFileName)
        {
            TestDataFileName = testDataFileName;
        }

        //return YamlTestDataReader if the file exists.
        public static YamlTestDataReader Create(string testDataFileName)
        {
            // Gives null when the file is missing, so callers must check before use.
            return File.Exists(testDataFileName) ? new YamlTestDataReader(testDataFileName) : null;
        }

        //Read the YAML file
        public string ReadTable(string tableName)
        {
            // The whole file is read again on every call.
            YamlReader yamlReader = new YamlReader(TestDataFileName);
            return ProcessFileContent(yamlReader.Content());
        }

        //Process each line of YAML file into compatible with Variables model
        public string ProcessFileContent(string[] fileContent)
        {
            string ymlFileContent = "";
            foreach (string line in fileContent)
            {
                ymlFileContent += ProcessLine(line);
            }
            if (ymlFileContent != "")
            {
                // Drops the separator ProcessLine put after the last pair and ends the text with
                // ';'. A file with no key lines gives an empty string.
                ymlFileContent = ymlFileContent.Remove(ymlFileContent.LastIndexOf(Variables.VARIABLES_SEPARATOR)) + ";";
            }
            return ymlFileContent;
        }

        //if line contains ':', split it and replace parts withrequired values.
        public String ProcessLine(String line)
        {
            if (line.Contains(":") && line.Length > 1)
            {
                // Splits at the first colon only, so a value holding colons stays whole. A line
                // with an empty key gives nothing.
                String[] splitedString = line.Split(new char[] { ':' }, 2);
                return splitedString[0].Trim() != "" ? string.Format("{0}={1}", splitedString[0].Trim(), splitedString[1].Trim()) + Variables.VARIABLES_SEPARATOR : "";
            }
            return "";
        }

        public void Dispose()
        {
        }
    }
}
