/*
 * Declares a disposable reader that yields tests one row at a time and exposes a timeout.
 */
namespace TAF.Readers
{
    using System;

    public interface ITestSuiteReader : IDisposable
    {
        TestInfo ReadRow();

        TimeSpan Timeout { get; }
    }
}
