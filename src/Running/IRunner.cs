/*
 * Declares running a shell command and running an automation tool under a timeout.
 */
namespace TAF.Running
{
    public interface IRunner
    {
        void ExecuteCommand(string command);
        ToolExecutionStatus RunAutomationTool(string pathToAutomationTool, 
            string automationToolParameters, Timeout timeout);
    }
}
