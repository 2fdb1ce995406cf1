/*
 * Lists the possible outcomes of running a test or a suite.
 */
namespace TAF.Running
{
    public enum ExecutionStatus
    {
        Passed,
        Failed,
        Error,
        NotExecuted
    }
}
