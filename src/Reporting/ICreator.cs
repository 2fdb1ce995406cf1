/*
 * Declares a creator that produces its output for a given file name.
 */
using TAF.Readers;

namespace TAF.Reporting
{
    public interface ICreator
    {
        void Create(string filename);
    }
}
