/*
 * Declares ExecutionList in the TAF namespace as a public class with no members.
 */
namespace TAF
{
	public class ExecutionList
	{
	}
}
