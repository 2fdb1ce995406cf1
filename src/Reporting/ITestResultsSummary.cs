/*
 * Exposes parsed test results as header names and test cases, with lookup of not-executed cases,
 * annotation with bug data, and deletion.
 */
using System.Collections.Generic;
using TAF.Readers;

namespace TAF.Reporting
{
    public interface ITestResultsSummary
    {
        string[] HeaderNames { get; }
        List<ITestCaseInfo> TestCases { get; }
        void Delete();
        TestCase GetFirstFromLastNotExecutedTestCase();
        void UpdateTestCasesWithBugInfo(IBugInfoProvider bugsInfo);
    }
}
