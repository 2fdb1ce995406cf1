/*
 * Declares a lookup of the bugs recorded for one test case ID.
 */
namespace TAF.Readers
{
    public interface IBugInfoProvider
    {
        BugInfo[] GetBugsInfo(string testCaseID);
    }
}
