/*
 * Holds one test's settings from a suite: configuration, scenario name, commands to run before and
 * after, and the test case selection, all defaulting to empty strings. Values are set through the
 * constructors or by parameter name through Update, and ToString formats them for logging.
 */
namespace TAF
{
    public class TestInfo
    {
        public string Configuration = "";
        public string ScenarioName = "";
        public string ExecuteBefore = "";
        public string ExecuteAfter = "";
        
        public string TestCases = "";
        /// <summary>
        /// Defaults to 1; TestSuiteExecuter overwrites it with the test's position in the suite.
        /// </summary>
        public int SequenceNumber = 1;
        
        public TestInfo()
        {
        }

        public TestInfo(string configuration)
            : this()
        {
            Configuration = configuration;
        }

        public TestInfo(string configuration, string scenarioName,
            string executeBefore, string executeAfter,
            string testCases)
            : this(configuration)
        {
            ScenarioName = scenarioName;
            ExecuteBefore = executeBefore;
            ExecuteAfter = executeAfter;
            TestCases = testCases;
        }

        public override string ToString()
        {
            return string.Format("Configuration: '{0}', scenario: '{1}', test cases: '{2}', execute before: '{3}', execute after: '{4}'",
                Configuration, ScenarioName, TestCases, ExecuteBefore, ExecuteAfter);
        }

        public void Update(string name, string value)
        {
            // Parameter names match case-insensitively, so "TestCases" and "testcases" both set
            // TestCases; an unknown name is logged and changes nothing, and a null name throws.
            switch (name.ToLower())
            {
                case "configuration":
                    Configuration = value;
                    break;
                case "scenarioname":
                    ScenarioName = value;
                    break;
                case "executebefore":
                    ExecuteBefore = value;
                    break;
                case "executeafter":
                    ExecuteAfter = value;
                    break;
                case "testcases":
                    TestCases = value;
                    break;
                default:
                    Log.Error("'{0}' is unsupported parameter for test. List of supported parameters: Configuration, ScenarioName, ExecuteBefore, ExecuteAfter, TestCases",
                        name);
                    break;
            }
        }
    }
}
