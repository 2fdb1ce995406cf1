/*
 * Declares a disposable reader that returns a named table's content as a string.
 */
using System;

namespace TAF.Readers
{
    public interface ITableReader : IDisposable
    {
        string ReadTable(string tableName);
    }
}
