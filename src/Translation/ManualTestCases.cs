/*
 * Turns a stream of test scenario rows into manual test case descriptions written to a file.
 * Create prepares the output file from a template and points the writer at it. AddRow then groups
 * rows into ManualTestCaseInfo objects and writes the previous case whenever a new TestCase row
 * arrives. Close writes the last case and closes the writer. The current application and the
 * current case carry over from row to row, so rows must arrive in scenario order.
 */
namespace TAF.Translation
{
    using System;
    using System.IO;
    
    public class ManualTestCases : IDisposable
    {
        private string directory = "";
        /// <summary>
        /// Set by Application rows and attached to every case or state created after them.
        /// </summary>
        private string currentApplication;
        private string templateFile;

        /// <summary>
        /// The case being built; it stays null until the first TestCase row, or until a step row
        /// forces a preparation case.
        /// </summary>
        private ManualTestCaseInfo testCaseInfo;
        private IManualTestCasesWriter writer;

        public ManualTestCases()
        {
            // Assigning Writer replaces this default with any other IManualTestCasesWriter.
            Writer = new ManualTestCasesWriter();
        }
        
        public string Directory
        {
            get { return directory; }
            set { directory = value; }
        }
        
        public string TemplateFile
        {
            set { templateFile = value; }
        }
        
        public ManualTestCaseInfo TestCaseInfo
        {
            get { return testCaseInfo; }
        }

        public IManualTestCasesWriter Writer
        {
            get { return writer; }
            set { writer = value; }
        }

        public void AddRow(string keyword, string name, params string[] data)
        {
            TestScenarioRow row = new TestScenarioRow(keyword, name);
            row.Data = data;
            AddRow(row);
        }

        public void AddRow(TestScenarioRow row)
        {
            switch (row.Keyword)
            {
                case "TestCase":
                    {
                        // A finished case is written only when the next one begins, so the last
                        // case is written only if Close is called.
                        if (testCaseInfo != null && Writer != null)
                        {
                            Writer.Write(testCaseInfo);
                        }
                        // The test case ID is the first data cell, or null when the row has no
                        // data.
                        string testCaseID = row.Data.Length > 0 ? row.Data[0] : null;
                        testCaseInfo = new ManualTestCaseInfo(testCaseID, currentApplication, row.Name);
                        break;
                    }
                case "Application":
                    {
                        currentApplication = row.Name; break;
                    }
                case "Verify":
                    {
                        // Step rows that come before any TestCase row are gathered into a
                        // preparation case instead of failing on a null case.
                        EnsureTestCaseStarted();
                        testCaseInfo.AddExpectedResults(row.Name, row.Data);
                        break;
                    }
                case "State":
                    {
                        EnsureTestCaseStarted();
                        testCaseInfo.AddState(row.Name, currentApplication, row.Data);
                        break;
                    }
                case "Load":
                    {
                        EnsureTestCaseStarted();
                        // Load and Assign rows need at least one data cell; with none, Data[0]
                        // throws.
                        testCaseInfo.AddLoad(row.Name, row.Data[0]);
                        break;
                    }
                case "Assign":
                    {
                        EnsureTestCaseStarted();
                        testCaseInfo.AddAssign(row.Name, row.Data[0]);
                        break;
                    }
                case "Action":
                    {
                        EnsureTestCaseStarted();
                        testCaseInfo.AddStep(row.Name, row.Data);
                        break;
                    }
            }
            // Every row's comment, whatever its keyword, goes to the current case once one exists;
            // comments that come before any case are dropped.
            if (testCaseInfo != null)
            {
                testCaseInfo.AddComment(row.Comment);
            }
        }
        
        public void Close()
        {
            if (Writer != null)
            {
                // testCaseInfo may still be null here if no rows were added; the writer receives
                // it as it is.
                Writer.Write(testCaseInfo);
                Writer.Close();
            }
        }

        public void Create(string testScenarioFile)
        {
            // For example, a scenario file "C:\tests\login.xls" gives "login(manual).xls" inside
            // Directory.
            string manualFile = GetManualTestCasesFileName(testScenarioFile);
            string manualFullFile = Path.Combine(directory, manualFile);
            
            FileManager.CreateDirectory(directory);
            
            // Any existing output is deleted first so the template copy starts fresh; File.Delete
            // does nothing when the file is absent.
            File.Delete(manualFullFile);
            CreateEmptyTestCasesFile(manualFullFile);
            // The writer is pointed at the file only after the file exists.
            Writer.File = manualFullFile;
        }

        public string GetManualTestCasesFileName(string testScenarioFile)
        {
            FileInfo info = new FileInfo(testScenarioFile);
            // LastIndexOf removes the extension from the end of the name, so "a.b.xls" gives
            // "a.b(manual).xls".
            return info.Name.Remove(info.Name.LastIndexOf(info.Extension)) +
                "(manual)" + info.Extension;
        }

        /// <summary>
        /// Closes the writer without writing the pending case, unlike Close.
        /// </summary>
        public void Dispose()
        {
            if (Writer != null)
            {
                Writer.Close();
            }
        }

        private void CreateEmptyTestCasesFile(string testCasesFullFilename)
        {
            // The template is looked up first relative to Directory and then as the path given; if
            // neither exists, the embedded Default resource bytes are written instead.
            if (templateFile != null)
            {
                string templateFullFile = Path.Combine(directory, templateFile);
                if (!File.Exists(templateFullFile))
                {
                    templateFullFile = templateFile;
                }
                if (File.Exists(templateFullFile))
                {
                    File.Copy(templateFullFile, testCasesFullFilename);
                    return;
                }
            }
            File.WriteAllBytes(testCasesFullFilename, ManualTestCasesTemplates.Default);
        }
        
        private void EnsureTestCaseStarted()
        {
            if (testCaseInfo == null)
            {
                // Cases created this way take the current application, which is null if no
                // Application row came first.
                testCaseInfo = ManualTestCaseInfo.CreatePreparation(currentApplication);
            }
        }
    }
}
