/*
 * Declares a disposable sink that accepts test scenario rows one at a time.
 */
namespace TAF
{
    using System;

    public interface IExecutionListCreator : IDisposable
    {
        void AddRow(TestScenarioRow row);
    }
}
