/*
 * Declares the steps for producing test results: copying folders, computing metrics from a summary
 * and bug data, writing the report, saving a numbered details log, and recording why tests were
 * not executed.
 */
using TAF.Readers;

namespace TAF.Reporting
{
    public interface ITestResultsCreator
    {
        void CopyFolders(string testResultsDirectory, string foldersDefinition);
        Metrics CreateMetrics(ITestResultsSummary testResultsSummary, IBugInfoProvider bugInfoProvider);
        void CreateReport(Metrics reportMetrics, ITestResultsSummary testResultsSummary,
           string reportFile, IBugInfoProvider bugInfoProvider, string testName);
        string SaveDetailsLog(string logFileName, string testResultsDirectory, string postfix, int sequenceNumber);

        string NotExecutedReason { set; }
    }
}
