/*
 * Exposes a test case's text fields for reporting; only the execution time can be set.
 */
namespace TAF.Reporting
{
    public interface ITestCaseInfo
    {
        string Comment { get; }
        string Description { get; }
        string Details { get; }
        string ExecutionTime { get; set; }
        string ID { get; }
        string Status { get; }
    }
}
