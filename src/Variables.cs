/*
 * Stores named string variables and replaces "{name}" placeholders in text with their values. Some
 * variables are marked as loaded: their value is a list of rows separated by ';', each row usually
 * a comma-separated list of field=value pairs. For a loaded variable the indexer returns only the
 * first row, UpdateLoaded drops that row to move to the next, and Substitude also fills
 * "{name.field}" from the current row. Save and Load use one name=value line per variable, with
 * carriage returns encoded as a marker so that values survive the round trip.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TAF
{
    public class Variables : Dictionary<string, string>
    {
        /// <summary>
        /// Names of loaded variables; SetLoaded adds to this list and Remove takes names out of it.
        /// </summary>
        public List<string> LoadedVariables = new List<string>();

        private const string RETURN = "<RETURN>";
        public const string VARIABLES_SEPARATOR = "[separator]"; //separator for variables 

        public new string this[string variableName]
        {
            get
            {
                // A missing name throws KeyNotFoundException from the base dictionary.
                string variableValue = base[variableName];
                // For example, a loaded value "a=1,b=2;a=3,b=4;" reads as "a=1,b=2"; ordinary
                // variables come back whole.
                return IsLoaded(variableName) && variableValue != null ?
                    variableValue.Split(';')[0] :
                    variableValue;
            }
            set
            {
                base[variableName] = value;
            }
        }

        public string Substitude(string input)
        {
            string output = input;
            // Placeholders are replaced in the dictionary's key order, so whether a value that
            // itself contains a placeholder gets expanded depends on that order.
            foreach (string name in this.Keys)
            {
                output = output.Replace("{" + name + "}", this[name]);
                if (!IsLoaded(name))
                {
                    continue;
                }
                // Field placeholders use the current (first) row, so with the value above
                // "{name.a}" becomes "1".
                Variables fields = GetLoadedFields(name);
                foreach (string fieldName in fields.Keys)
                {
                    output = output.Replace("{" + name + "." + fieldName + "}", fields[fieldName]);
                }
            }
            return output;
        }

        public Variables GetLoadedFields(string variableName)
        {
            Variables result = new Variables();
            // Goes through the indexer, so only the first row of a loaded variable is parsed.
            string variableValue = ContainsKey(variableName) ? this[variableName] : null;
            if (variableValue != null)
            {
                // returns ALL fields
                string definitions = variableValue.Replace(";", "");
                // Pairs without '=' are skipped; for "k=v=w" only "v" is kept, because anything
                // after a second '=' is ignored.
                string[] variables = definitions.Split(',');
                foreach (string keyValue in variables)
                {
                    string[] parts = keyValue.Split('=');
                    if (parts.Length > 1)
                    {
                        result[parts[0]] = parts[1];
                    }
                }
            }
            return result;
        }

        public override string ToString()
        {
            StringWriter writer = new StringWriter();
            // Produces the same text that Save writes, one name=value line per variable.
            Save(writer); 
            return writer.ToString();
        }
        
        public void UpdateLoaded()
        {
            // Keys are copied first because assigning through the indexer while enumerating Keys
            // can invalidate the enumerator.
            string[] keys = new string[this.Count];
            this.Keys.CopyTo(keys, 0);
            foreach (string key in keys)
            {
                // Empty loaded values are left as they are, so advancing past the last row stops
                // at "".
                if (IsLoaded(key) && base[key] != "")
                {
                    this[key] = GetNextLoadValue(base[key]);
                }
            }
        }

        public string GetNextLoadValue(string loadValue)
        {
            // Removes everything up to and including the first ';', so "r1;r2;" becomes "r2;" and
            // "r2;" becomes ""; with no ';' IndexOf gives -1, the index becomes 0 and the value is
            // unchanged.
            int index = loadValue.IndexOf(';') + 1;
            loadValue = loadValue.Remove(0, index);
            return loadValue;
        }

        public bool IsLoaded(string variableName)
        {
            return LoadedVariables.Contains(variableName);
        }

        public void SetLoaded(string loadedVariableName, string values)
        {
            // Calling this twice with the same name adds the name to LoadedVariables twice, and
            // Remove takes out only one entry.
            LoadedVariables.Add(loadedVariableName);
            this[loadedVariableName] = values;
        }

        public bool AddLoadedVariable(string variableName, string content)
        {
            if (content != string.Empty && variableName != string.Empty)
            {
                // One trailing ';' is trimmed before splitting, so "x=1[separator]y=2;" gives the
                // parts "x=1" and "y=2".
                if (content.LastIndexOf(';') == content.Length-1)
                {
                    content = content.Remove(content.Length - 1);
                }
                string[] variablesSeparator = new string[] { Variables.VARIABLES_SEPARATOR };
                string[] parameters = content.Split(variablesSeparator, System.StringSplitOptions.None);
                foreach (string parameter in parameters)
                {
                    if (parameter.StartsWith(variableName + "="))
                    {
                        // The first part starting with "name=" replaces the variable with the
                        // trimmed text between its first and second '='. Remove also clears any
                        // loaded mark, so the result is a plain variable.
                        this.Remove(variableName);
                        this.Add(variableName, parameter.Split('=')[1].Trim());
                        return true;
                    }
                }
            }
            
            return false;
        }

       /// <summary>
       /// Keeps the rows of a ';'-separated value that fall inside a range parsed from row by
       /// rangeRegex, which must capture the start in group 1 and the end in group 3; a row that
       /// doesn't match makes int.Parse fail.
       /// </summary>
       public string ContentInRange(string row, string loadedData, System.Text.RegularExpressions.Regex rangeRegex)
        {
            System.Collections.ArrayList selectedRows = new System.Collections.ArrayList();
            selectedRows.AddRange(loadedData.Split(';'));
            // ArrayList.Remove drops only the first empty entry, which is the trailing one when
            // the value has no other empty rows.
            selectedRows.Remove("");
            
            System.Text.RegularExpressions.Match m = rangeRegex.Match(row);
            int from = int.Parse(m.Groups[1].ToString());
            int to = int.Parse(m.Groups[3].ToString());
            if (to > selectedRows.Count)
            {
                to = selectedRows.Count;
            }
            selectedRows.RemoveRange(to, selectedRows.Count - to);
            // The end keeps the first 'to' rows and the start drops from-2 rows, so from 3 to 4
            // over "a;b;c;d;" gives "b;c;d;".
            from -= 2;
            if (from < 0)
            {
                from = 0;
            }
            selectedRows.RemoveRange(0, System.Math.Min(from, selectedRows.Count));
            string inRange = "";
            foreach (string s in selectedRows)
            {
                inRange += s + ";";
            }
            return inRange;
        }

        public void SaveToFile(string path)
        {
            // The file is opened in append mode, so repeated saves to one path add lines, and a
            // later Load keeps the last value for each name.
            StreamWriter sw = new StreamWriter(path, true, Encoding.Default);
            this.Save(sw);
            sw.Close();
        }

        public void Save(TextWriter writer)
        {
            foreach (string name in this.Keys)
            {
                // Carriage returns become the marker so each variable stays on one line; the
                // indexer is used, so a loaded variable is saved as its current row only.
                writer.WriteLine(name + "=" + this[name].Replace("\r", RETURN));
            }
        }

        public void LoadFromFile(string path)
        {
            if (File.Exists(path))
            {
                string[] fileContent = File.ReadAllLines(path, Encoding.Default);
                this.Load(fileContent);
                // The file is deleted after reading, so its content can be loaded only once.
                File.Delete(path);
            }
        }

        public void Load(string[] definitions)
        {
            foreach (string keyValue in definitions)
            {
                // Splits at the first '=', so values may contain '='; lines without '=', or
                // starting with it, are skipped.
                int index = keyValue.IndexOf('=');
                if (index > 0)
                {
                    string variable = keyValue.Substring(0, index);
                    string variableValue = keyValue.Substring(index + 1).Replace(RETURN, "\r");
                    // Loaded marks are not restored, so every variable comes back as a plain one.
                    this[variable] = variableValue;
                }
            }
        }

        public int RowCountInLoadedVariable(string loadedVariableName)
        {
            if (IsLoaded(loadedVariableName))
            {
                string loadedVariable = base[loadedVariableName];
                
                if (loadedVariable != null)
                {
                    // Counts ';' separators, so "r1;r2;" gives 2 rows, while a value without a
                    // trailing ';' counts one row short.
                    return loadedVariable.Split(';').Length - 1;
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }

        public new bool Remove(string variable)
        {
            if (IsLoaded(variable))
            {
                LoadedVariables.Remove(variable);
            }
            
            return base.Remove(variable);
        }

        public void ExtendLoaded(string loadedVariableName, int minRowCount)
        {
            // Pads a loaded variable by repeating its rows from the start until it has minRowCount
            // rows, so "a;b;" extended to 5 gives "a;b;a;b;a;". A variable not marked loaded has a
            // row count of 0, so its whole value is repeated minRowCount times.
            if (loadedVariableName == null || !ContainsKey(loadedVariableName))
            {
                return;
            }
            if (minRowCount > RowCountInLoadedVariable(loadedVariableName))
            {
                string[] loadedVariable = base[loadedVariableName].Split(';');
                // base.Remove is used so that the loaded mark stays in place.
                base.Remove(loadedVariableName);

                int rowsCount = 0;
                int fillCount = 0;
                string value = "";
                while (rowsCount < minRowCount)
                {
                    value += loadedVariable[fillCount] + ";";
                    rowsCount++;
                    fillCount++;
                    if (fillCount >= loadedVariable.Length - 1)
                    {
                        fillCount = 0;
                    }
                }
                base[loadedVariableName] = value;
            }
        }
        
        public void UpdateLoaded(int times)
        {
            // Advances by the given number of rows; a count of zero or less does nothing.
            for (int i=0; i<times; i++)
            {
                UpdateLoaded();
            }
        }
    }
}
