/*
 * Lists the outcomes of running an automation tool process.
 */
namespace TAF.Running
{
    public enum ToolExecutionStatus
    {
        NotRun,
        Finished,
        Aborted
    }
}
