namespace TAF.Utilities
{
    /// <summary>
    /// A field of a tab-separated file (ExecutionList.txt, TestResultsSummary.txt) is one line:
    /// a line break inside it stands as $CRLF or $CR.
    /// </summary>
    public class TextFileConverter
    {
        public static string PrepareField(string field)
        {
            // "\r\n" is replaced first so it becomes one marker, not two.
            return field.Replace("\r\n", "$CRLF").Replace("\r", "$CR").Replace("\n", "$CR");
        }

        public static string ReadField(string field)
        {
            // "$CRLF" goes first because "$CR" is its prefix. A lone "\r" reads back as "\n".
            return field.Replace("$CRLF", "\r\n").Replace("$CR", "\n");
        }
    }
}
