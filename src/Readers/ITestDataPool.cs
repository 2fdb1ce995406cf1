/*
 * Declares a collection that accepts test data file names one by one.
 */
namespace TAF.Readers
{
    public interface ITestDataPool
    {
        void Add(string testDataFile);
    }
}
