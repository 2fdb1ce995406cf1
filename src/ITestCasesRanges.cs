/*
 * Declares a list of ranges, set from a definition string, that checks test case IDs against range
 * bounds.
 */
namespace TAF
{
    using System.Collections.Generic;

    public interface ITestCasesRanges : IList<Range>
    {
        bool IsEnd(string testCaseID);
        bool IsStart(string testCaseID);
        void Set(string definition);
        void NotifyAboutNotRequested();
    }
}
