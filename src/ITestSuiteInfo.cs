/*
 * Exposes a suite's name, execution time, metrics, settable status and list of test results, as
 * read by suite report creators.
 */
namespace TAF
{
    using System;
    using System.Collections.Generic;
    using TAF.Reporting;
    using TAF.Running;

    public interface ITestSuiteInfo
    {
        TimeSpan ExecutionTime { get; }
        Metrics Metrics { get; }
        string Name { get; }
        ExecutionStatus Status { get; set; }
        List<TestResultInfo> Tests { get; }
    }
}
