using System;

using TAF.Utilities;

namespace TAF.Running
{
	/// <summary>
	/// Configures timeout that is declared in the TestSuite file
	/// </summary>
	public class Timeout
	{
        public const string DEFAULT = "23:59:59";
		/// <summary>
		/// Indicates if it is required to terminate subsidiary processes
		/// </summary>
		public bool KillChildren = true;
				
		/// <summary>
		/// Contains the string value of time which is set in the TestSuite as a max acceptable execution time of test cases
		/// </summary>
		public string AutomationToolTimeout = DEFAULT;

        /// <summary>
        /// Shows the configured string, not the DEFAULT fallback used by
        /// GetAcceptableExecutionMilliseconds.
        /// </summary>
        public string AbortReason { get { return string.Format("Automation tool was aborted by specified for this test timeout ({0})", AutomationToolTimeout); } }

        public string MessageBeforeAbort { get { return string.Format("Automation tool is going to be aborted, because timeout has elapsed ({0})", AutomationToolTimeout); } }

        /// <summary>
        /// A new instance is built on each access, so changing it does not affect other callers.
        /// </summary>
        public static Timeout Millisecond { get { Timeout t = new Timeout(); t.AutomationToolTimeout = "00:00:00.001"; return t; } }

		/// <summary>
		/// Default constructor
		/// </summary>
		public Timeout()
		{ }
				
		/// <summary>
		/// Initializes configurator's variables
		/// </summary>
		/// <param name="automationToolTimeout">Max acceptable time of test cases execution</param>
        /// <param name="killChildren">Indicates if it is required to terminate subsidiary processes</param>
		public Timeout(string automationToolTimeout, string killChildren) : this()
		{
            // Null means true. Any other value must read "true" or "false" or Convert.ToBoolean
            // throws a FormatException.
            KillChildren = (killChildren == null ? true : Convert.ToBoolean(killChildren));
			AutomationToolTimeout = automationToolTimeout;
		}

		public int GetAcceptableExecutionMilliseconds()
		{
			int ms = Utils.GetTimeInMilliseconds(AutomationToolTimeout);
			// A zero result, such as from an unparsable string, is replaced by the value for
			// DEFAULT.
			if(ms == 0)
			{
				ms = Utils.GetTimeInMilliseconds(DEFAULT);
			}
			return ms;
		}
	}
}
