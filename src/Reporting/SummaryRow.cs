/*
 * Holds one row's details text and status string as plain public fields.
 */
namespace TAF.Reporting
{
    public class SummaryRow
    {
        public string Details;
        public string Status;

    }

}
