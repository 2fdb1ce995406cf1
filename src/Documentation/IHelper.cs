/*
 * Declares a way to write help text to a given TextWriter.
 */
namespace TAF.Documentation
{
    using System.IO;

    public interface IHelper
    {
        void ShowHelp(TextWriter writer);
    }
}
