/*
 * Declares a disposable table reader with an overload that also takes a count of failed attempts.
 */
namespace TAF.Readers
{
    using System;

    public interface ITableReaderRoot : IDisposable
    {
        string ReadTable(string tableName);
        string ReadTable(string tableName, int failedAttemptsQty);
    }
}
