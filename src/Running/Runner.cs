/*
 * Starts external processes and waits for them. ExecuteCommand blocks until the command's process
 * exits. RunAutomationTool waits only as long as a Timeout allows, then kills the process or its
 * process tree, and reports whether the tool finished, was aborted or never ran. Both methods log
 * exceptions and swallow them instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace TAF.Running
{
    //runs corresponding script
    public class Runner : IRunner
    {
        public void ExecuteCommand(string command)
        {
            // Only the empty string is skipped; any other value, null included, goes to
            // Process.Start, and a failure there is logged by the catch.
            if (command == "")
            {
                return;
            }
            try
            {
                Log.Event("Start executing command '{0}' and wait for exit process.", command);
                using (Process process = Process.Start(command))
                {
                    // The wait has no limit, so a command that never exits blocks the caller
                    // indefinitely.
                    process.WaitForExit();
                }
                Log.Event("End of waiting process '{0}' for exit.", command);
            }
            catch(Exception e)
            {
                Log.Error("Could not execute command. Command: {0}. Error: {1}", command, e.Message);
            }
        }

        /// <summary>
        /// This overload is not part of IRunner and uses a default-constructed Timeout.
        /// </summary>
        public ToolExecutionStatus RunAutomationTool(string automationTool, string startParameters)
        {
            return RunAutomationTool(automationTool, startParameters,
                new Timeout());
        }

        public ToolExecutionStatus RunAutomationTool(string automationTool, 
            string startParameters, Timeout timeout)
        {
            try
            {
                Log.Event("Automation tool '{0}' has been started with parameters '{1}'",
                    automationTool, startParameters);
                using (Process process = Process.Start(automationTool, startParameters))
                {
                    // The limit comes from the Timeout in milliseconds; WaitForExit returns false
                    // when the limit passes before the process exits.
                    int executionTime = timeout.GetAcceptableExecutionMilliseconds();
                    if (!process.WaitForExit(executionTime))
                    {
                        Log.Event(timeout.MessageBeforeAbort);
                        // KillChildren chooses between ending the process together with its
                        // descendants through ProcessTerminator and killing only the process that
                        // was started.
                        if (timeout.KillChildren)
                        {
                            ProcessTerminator.KillFamily(process);
                        }
                        else
                        {
                            process.Kill();
                        }
                        // Aborted is returned from inside the using block, so the Process is still
                        // disposed.
                        return ToolExecutionStatus.Aborted;
                    }
                }
                Log.Event("Automation tool was closed");
                return ToolExecutionStatus.Finished;
            }
            catch (Exception e)
            {
                // Any failure, including a missing executable or a failing kill, yields NotRun,
                // even if the process had already started.
                Log.Error("Could not run automation tool '{0}' with parameters '{1}'. Reason: {2}",
                    automationTool, startParameters, e.Message);
                return ToolExecutionStatus.NotRun;
            }
        }
    }
}
