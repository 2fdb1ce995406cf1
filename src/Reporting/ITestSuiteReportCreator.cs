/*
 * Declares archiving of earlier results and writing a report for one suite.
 */
namespace TAF.Reporting
{
    public interface ITestSuiteReportCreator
    {
        void ArchivatePreviousResults(string testName, string resultsDirectory);
        void CreateTestSuiteReport(ITestSuiteInfo testSuiteInfo, string reportDirectory);
    }
}
