/*
 * Runs one configured test from start to finish. It loads a configuration's parameters, derives
 * the result and working file names, and builds an execution list (plus manual test cases if
 * configured) from a test scenario. It then launches the external automation tool, reads the
 * tool's results summary and turns it into metrics, a report and a status. Execute drives the
 * sequence, and SetConfiguration must succeed first because every later step reads Parameters and
 * the file names it sets. The public fields carry state between these steps, so an instance holds
 * the values of its last run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Specialized;
using TAF.Reporting;
using TAF.Readers;
using TAF.Translation;
using TAF.Utilities;

namespace TAF.Running
{
    // Executes a test
    public class TestExecuter
    {
        /// <summary>
        /// Shared with each ExecutionListCreator built in CreateExecutionList, so the requested
        /// ranges set in Execute decide which scenario rows are taken.
        /// </summary>
        public ITestCasesRanges TestCasesRanges = new TestCasesRanges();    

        public Configuration Configuration;
        /// <summary>
        /// Replaced by the collection read in SetConfiguration; until then it is empty, and every
        /// parameter lookup returns null.
        /// </summary>
        public NameValueCollection Parameters = new NameValueCollection();
        public IRunner Runner = new Runner();
        public ITestResultsCreator Report = new ReportCreator();

        public ManualTestCases ManualTestCases = new ManualTestCases();               

        public string TestName;
        public string TestResultsDirectory;
        public string WorkingDirectory;
        public ITestResultsSummary TestResultsSummary;        
        public string DetailsLogFileName;
        public string ReportFileName;
        public string PathToTestScenario;
        public string ExecutionListFileName;
        private string ConfigurationsDirectory;
        public string ScenarioFileName;

        /// <summary>
        /// An empty results directory is later swapped for FileManager.DefaultReportDirectory in
        /// DefineFileNames.
        /// </summary>
        public TestExecuter()
            : this("")
        {
        }
        public TestExecuter(string testResultsDirectory)
        {
            TestResultsDirectory = testResultsDirectory;
            // Fixed at construction from the current directory, so later changes of the current
            // directory (as in RunAutomationTool) do not move it.
            ConfigurationsDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Configurations");           
        }   

        // Sets configuration according to the test info
        public bool SetConfiguration(TestInfo testInfo)
        {
            // Starts as the configuration name and is replaced by the scenario file's name without
            // extension when a scenario is given.
            TestName = testInfo.Configuration;

            // A new Configuration is assigned even when the method then fails, so a failed call
            // still replaces the previous one.
            Configuration = new Configuration();
            if (!Directory.Exists(ConfigurationsDirectory))
            {
                Log.Error("Configurations directory was not found.");
                return false;
            }

            // Readings configuration file - fills parameters
            string configurationFile = ConfigurationsDirectory + Path.DirectorySeparatorChar + testInfo.Configuration + ".config";
            this.Parameters = Configuration.Read(configurationFile); 
            if (this.Parameters == null)
            {
                Log.Error("Configuration file '{0}' is corrupted.", configurationFile);
                return false;
            }         

            // AutomationTool is the only required parameter, because RunAutomationTool cannot
            // start anything without it.
            if (Parameters["AutomationTool"] != null && Parameters["AutomationTool"] != "")
            {
                if (testInfo.ScenarioName != "")
                {
                    FileInfo file = new FileInfo(testInfo.ScenarioName);
                    TestName = Path.GetFileNameWithoutExtension(file.Name);
                }
                // File names are derived only after Parameters is loaded, since DefineFileNames
                // reads WorkingDirectory from it.
                DefineFileNames(CreatePostfix(testInfo), testInfo.SequenceNumber);
                return true;
            }

            Log.Error("Parameter AutomationTool is missed in configuration {0} ", testInfo.Configuration);
            return false;
        }

        /// <summary>
        /// Also sets ScenarioFileName as a side effect. Example: configuration "Prod" and scenario
        /// "dir/Login.xls" give "_Prod_Login"; a null testInfo gives "".
        /// </summary>
        public string CreatePostfix(TestInfo testInfo)
        {
            string postfix = "";
            if (testInfo != null)
            {
                if (testInfo.Configuration != "")
                {
                    postfix += "_" + testInfo.Configuration;
                }
                if (testInfo.ScenarioName != null && testInfo.ScenarioName != "")
                {
                    FileInfo file = new FileInfo(testInfo.ScenarioName);
                    if (file.Extension != "")
                    {
                        // Strips the extension by replacing its text in the name with nothing.
                        ScenarioFileName = file.Name.Replace(file.Extension, ""); 
                    }
                    else
                    {
                        ScenarioFileName = file.Name;
                    }
                    postfix += "_" + ScenarioFileName;
                }
            }
            return postfix;
        }

        // Main method - executes test
        public ExecutionStatus Execute(TestInfo testInfo)
        {
            TestSuite testSuite = null;
            return Execute(testInfo, ref testSuite);
        }

        /// <summary>
        /// A testSuite that stays null means no collector receives the result in SaveAllResults.
        /// </summary>
        public ExecutionStatus Execute(TestInfo testInfo, ref TestSuite testSuite)
        {
            Log.Event("Test execution started ({0})", testInfo);
            ExecutionStatus status = ExecutionStatus.NotExecuted;

            // Ranges are set before the execution list is built, because CreateExecutionList
            // filters rows through them.
            TestCasesRanges.Set(testInfo.TestCases);

            if (!SetConfiguration(testInfo))
            {
                // On a configuration failure neither the before nor the after command runs, and
                // the status stays NotExecuted.
                return status;
            }            

            // The start time is taken before ExecuteBefore, so that command counts toward
            // ExecutionTime, while ExecuteAfter runs after the time is recorded and does not.
            DateTime startTime = DateTime.Now;
            Runner.ExecuteCommand(testInfo.ExecuteBefore);

            // Automated test execution = creates Execution List + Manual Execution List + Runs Automation Tools 
            if (testInfo.ScenarioName != "")
            {
                PathToTestScenario = testInfo.ScenarioName;                 
                if (Parameters["TestScenariosDirectory"] != null && Parameters["TestScenariosDirectory"] != "")
                {
                    // A relative scenario name is resolved against TestScenariosDirectory;
                    // Path.Combine keeps the name unchanged if it is already rooted.
                    PathToTestScenario = Path.Combine(Parameters["TestScenariosDirectory"], PathToTestScenario);
                }
                CreateExecutionList(PathToTestScenario, ExecutionListFileName);
            }
            // Runs even without a scenario, in which case no execution list is written here.
            RunAutomationTool();                       

            // The summary is read from the working directory that DefineFileNames set, where the
            // tool is expected to have written it.
            string testResultsSummaryFile = FileManager.GetTestResultsSummary(WorkingDirectory);
            this.TestResultsSummary 
                = TAF.Reporting.TestResultsSummary.Read(testResultsSummaryFile);
         
            BugList bugList = new BugList();             
            bugList.Open(Parameters["BugList"]);
            Metrics metrics = Report.CreateMetrics(TestResultsSummary, bugList);

            DateTime stopTime = DateTime.Now;
            TimeSpan executionTime = stopTime - startTime;
            // Stored as text in the metrics so it appears in the report and the suite totals.
            metrics["ExecutionTime"] = Utils.ShortFormat(executionTime);

            status = MetricsCalculator.TestCaseStatus(metrics); 

            // Results are saved before ExecuteAfter, so that command can act on the finished
            // result files.
            SaveAllResults(testInfo, status, testSuite, bugList, metrics);
            Runner.ExecuteCommand(testInfo.ExecuteAfter);

            return status;
        }
        
        public void RunAutomationTool()
        {
            // Built from text parameters; either may be null if the configuration omits it.
            Timeout timeout = new Timeout(Parameters["AutomationToolTimeout"], Parameters["KillChildProcessesAfterTimeout"]);
            string pathToCurrentDirectory = Directory.GetCurrentDirectory();
            string workingDirectory = Parameters["WorkingDirectory"];
            if (workingDirectory != null && workingDirectory != string.Empty)
            {
                // The process-wide current directory is switched so the tool starts in the
                // configured working directory, and it is restored right after the tool returns.
                Directory.SetCurrentDirectory(workingDirectory);
            }
            ToolExecutionStatus toolStatus;
            // Execute the automation tool
            toolStatus = Runner.RunAutomationTool(
                Parameters["AutomationTool"], Parameters["AutomationToolParameters"], timeout);
            Directory.SetCurrentDirectory(pathToCurrentDirectory);
            if (toolStatus == ToolExecutionStatus.Aborted)
            {
                // Only an aborted run records a reason, which the report then uses for the
                // not-executed explanation.
                Report.NotExecutedReason = timeout.AbortReason;
            }                       
        }

        // Saves results of the automated test execution: 
        // details log, copied folders, report and test result info for the collector
        public void SaveAllResults(TestInfo testInfo, ExecutionStatus status, ITestResultsCollector testResultsCollector, IBugInfoProvider bugList, Metrics metrics)
        {
            // Zero is used as the sequence number when no test info is given.
            int SequenceNumber = testInfo != null ? testInfo.SequenceNumber : 0;

            if (TestResultsSummary != null)
            {
                // Bug data is merged into the test cases before the report is built, so the report
                // shows it.
                TestResultsSummary.UpdateTestCasesWithBugInfo(bugList);
            }
            
            if (Report != null)
            {
                // GetFullPathToDetailedLog reads the configured log name before this line
                // overwrites the parameter with the saved log's path. TestResultInfo.Compose below
                // therefore receives the saved path.
                Parameters["DetailsLogFileName"] = Report.SaveDetailsLog(GetFullPathToDetailedLog(), TestResultsDirectory, CreatePostfix(testInfo), SequenceNumber);
                Report.CopyFolders(TestResultsDirectory, Parameters["FoldersToCopy"]);
                Report.CreateReport(metrics, TestResultsSummary, ReportFileName, bugList, TestName);
            }

            if (testResultsCollector != null)
            {
                // Only the basic metrics go to the collector, which adds them to the suite totals.
                Metrics basicMetrics = metrics.GetBasicMetrics();
                TestResultInfo testResultInfo = TestResultInfo.Compose(TestName, basicMetrics, status, ReportFileName, Parameters["DetailsLogFileName"], TestResultsSummary);
                testResultsCollector.AddTestResult(testResultInfo);
            }

            Log.Event("Test Results have been created");
        }

        /// <summary>
        /// Joins the WorkingDirectory parameter with the configured log name; if either is null the
        /// log name is returned unchanged, possibly null.
        /// </summary>
        private string GetFullPathToDetailedLog()
        {
            string detailedLogFile = Parameters["DetailsLogFileName"];
            if (detailedLogFile != null)
            {
                string workingDirectory = Parameters["WorkingDirectory"];
                if (workingDirectory != null)
                {
                    return Path.Combine(workingDirectory, detailedLogFile);
                }
            }  
            return detailedLogFile;
        }

        // Uses configuration file to define all necessary file names
        public void DefineFileNames(string postfix, int SequenceNumber)
        {                        
            WorkingDirectory=Directory.GetCurrentDirectory();
            if (Parameters != null)
            {
                if (Parameters["WorkingDirectory"]!="" && Parameters["WorkingDirectory"]!=null)
                {
                    WorkingDirectory=Parameters["WorkingDirectory"];                    
                }
                // The working directory is created up front so the execution list and variables
                // files can be written into it.
                Directory.CreateDirectory(WorkingDirectory);
            }

            if (TestResultsDirectory=="")
            {
                TestResultsDirectory=FileManager.DefaultReportDirectory;
            }
            // After the first call TestResultsDirectory is absolute, so repeated calls keep it,
            // because Path.Combine returns a rooted second argument unchanged.
            TestResultsDirectory = Path.Combine(Directory.GetCurrentDirectory(), TestResultsDirectory);
            Directory.CreateDirectory(TestResultsDirectory);  

            ReportFileName = TestResultsDirectory + Path.DirectorySeparatorChar + 
                FileManager.AddTestNumberToFileName(SequenceNumber, FileManager.HtmlReportPrefix) + postfix +  ".htm";          
            // The execution list always sits in the working directory, where the automation tool
            // runs.
            ExecutionListFileName = WorkingDirectory + Path.DirectorySeparatorChar + FileManager.ExecutionList;
        }

        public void CreateExecutionList(string testScenarioFileName, string executionListFile)
        {
            Log.Event("Execution List creation has been started");

            // The data pool must be set before CreateFile. The file then starts with the constants
            // as assignments, then the TestScenario line, then the scenario rows.
            ExecutionListCreator creator = new ExecutionListCreator(TestCasesRanges);            
            creator.TestDataPool = CreateDataPool(testScenarioFileName);
            creator.CreateFile(executionListFile);     
            AddConstantsAsAssigns(creator);
            AddTestScenarioLine(testScenarioFileName, creator);

            // The variables file sits beside the execution list; its name is made by swapping the
            // list's file name for FileManager.Variables.
            string variablesFile = executionListFile.Replace(FileManager.ExecutionList, FileManager.Variables);                          
            // Variables are loaded before the rows are added and saved after, so their values
            // carry over between runs.
            creator.Variables.LoadFromFile(variablesFile);

            TestScenarioReader reader = TestScenarioReader.Create(testScenarioFileName);
            string manualTestsDirectory = Parameters["ManualTestCasesDirectory"];
            // if Manual Test Cases defined - run this stage       
            if (manualTestsDirectory != null)
            {
                Log.Event("Manual Test Cases creation has been started");
                ManualTestCases.Directory = manualTestsDirectory;
                ManualTestCases.TemplateFile = Parameters["ManualTestCasesTemplate"];

                // Must precede filling, which adds rows to the open manual test cases; Close comes
                // after.
                ManualTestCases.Create(testScenarioFileName);

                FillExecutionListAndManualTestCases(reader, creator, ManualTestCases);

                ManualTestCases.Close();

                Log.Event("Manual Test Cases have been created");
            }
            else
            {
                FillExecutionList(reader, creator);
            }

            // Called only after every scenario row has gone through the ranges, so it can tell
            // which requested cases never appeared.
            TestCasesRanges.NotifyAboutNotRequested();

            creator.Variables.SaveToFile(variablesFile);

            Log.Event("Execution List has been created");
        } 

        // Creates Execution List and Manual Test Cases using available data
       
        public static void FillExecutionListAndManualTestCases(TestScenarioReader reader, IExecutionListCreator creator, ManualTestCases manualCreator)
        {           
            // Reads rows until ReadRow returns null, sending each to the execution list and, when
            // given, to the manual test cases in the same order.
            if (reader != null)
            {                  
                for (TestScenarioRow row = reader.ReadRow(); row != null; row = reader.ReadRow())
                {
                    creator.AddRow(row);  
                    if (manualCreator != null)
                    {
                        manualCreator.AddRow(row);
                    }                    
                }                
                reader.Dispose();
            }
            // The creator is disposed even when the reader is null, so nothing may add rows to it
            // after this call; the manual test cases are left open for the caller to close.
            creator.Dispose();
        }

        public static void FillExecutionList(TestScenarioReader reader, IExecutionListCreator creator)
        {
             FillExecutionListAndManualTestCases(reader, creator, null);
        }

        private static void AddTestScenarioLine(string testScenarioFileName, ExecutionListCreator creator)
        {
            TestScenarioRow line = new TestScenarioRow();
            // Marks where the scenario's own rows begin; its name is the scenario file name
            // without extension.
            line.Keyword = "TestScenario";

            FileInfo fileInfo = new FileInfo(testScenarioFileName);                      
            line.Name = Path.GetFileNameWithoutExtension(fileInfo.Name);
            
            line.Comment = "Read new test scenario file";
            creator.AddRow(line);                       
        }

        private void AddConstantsAsAssigns(ExecutionListCreator creator)
        {
            if (creator != null)
            {
                // Each constant becomes an assignment in the execution list, in the dictionary's
                // enumeration order.
                Dictionary<string, string> constants = GetConstants(Parameters["Constants"]);
                if (constants != null)
                {
                    foreach(string constant in constants.Keys)
                    {
                        creator.AddAssign(constant, constants[constant]);
                    }
                }
            }
        }
    
        public TestDataPool CreateDataPool(string testScenarioFileName)
        {
            TestDataPool testDataPool = new TestDataPool();
            FillDataPool(testDataPool, testScenarioFileName);            
            return testDataPool;
        }
        /// <summary>
        /// The scenario file itself is always added first, then each workbook listed in the
        /// TestData parameter as split by Utils.Split.
        /// </summary>
        public void FillDataPool(ITestDataPool testDataPool, string testScenarioFileName)
        {
            testDataPool.Add(testScenarioFileName);
            string testData = Parameters["TestData"];

            if (testData != null)
            {
                string[] includedWorkbookNames = Utils.Split(testData);
                foreach (string includedWorkbookName in includedWorkbookNames)
                {
                    testDataPool.Add(includedWorkbookName);
                }
            }            
        }

        /// <summary>
        /// Parses space-separated name=value pairs, with values in double quotes able to hold
        /// spaces. Example: A=1 B="x y" gives A→"1" and B→"x y". Null input yields an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> GetConstants(string constantsString)
        {
            Dictionary<string, string> constants = new Dictionary<string, string>();
            string leftConstants = constantsString;
            if (leftConstants != null)
            {
                int equals = leftConstants.IndexOf('=');
                // Parsing stops when no '=' remains or when the text starts with '=' (an empty
                // name).
                while (equals > 0)
                {
                    string name = leftConstants.Substring(0, equals);
                    leftConstants = leftConstants.Substring(equals + 1);
                    string value; 
                    if (leftConstants.StartsWith("\""))
                    {
                        int closingQuote = leftConstants.IndexOf('\"', 1);
                        if (closingQuote > 0)
                        {
                            value = leftConstants.Substring(1, closingQuote - 1);                        
                            leftConstants = leftConstants.Substring(closingQuote + 1);
                        }
                        else
                        {
                            // Without a closing quote the rest of the text, opening quote
                            // included, becomes the value.
                            value = leftConstants;
                            leftConstants = "";
                        }
                    }
                    else
                    {
                        int spaceInd = leftConstants.IndexOf(' ');
                        if (spaceInd >= 0)
                        {
                            value = leftConstants.Substring(0, spaceInd);                        
                            leftConstants = leftConstants.Substring(spaceInd + 1);
                        }
                        else 
                        {
                            value = leftConstants;
                            leftConstants = "";
                        }
                    }
                    // A repeated name makes Dictionary.Add throw.
                    constants.Add(name, value);
                    leftConstants = leftConstants.Trim();
                    equals = leftConstants.IndexOf('=');
                }             
            }
            return constants;
        }             
	} 
}
