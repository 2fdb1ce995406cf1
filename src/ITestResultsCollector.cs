/*
 * Declares a sink that receives test results one at a time.
 */
namespace TAF
{
    public interface ITestResultsCollector
    {
        void AddTestResult(TestResultInfo testResultInfo);
    }
}
