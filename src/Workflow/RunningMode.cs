/*
 * Lists the modes the program can start in: console run, help, or interactive UI.
 */
namespace TAF.Workflow
{
    public enum RunningMode
    {
        Console,
        Help,
        UI
    }
}
