/*
 * Declares a writer that targets a file, writes manual test cases and closes.
 */
namespace TAF.Translation
{
    public interface IManualTestCasesWriter
    {
        string File { set; }

        void Close();

        bool Write(ManualTestCaseInfo testCaseInfo);
    }
}
