/*
 * Holds one test case result for reporting. ID, description and comment are fixed at construction,
 * while status, details and execution time can be set later. The default constructor leaves every
 * field as an empty string.
 */
using System;

namespace TAF.Reporting
{
    public class TestCase : ITestCaseInfo
    {

        #region Variables

        /// <summary>
        /// Comment
        /// </summary>
		private string comment = "";
		
        /// <summary>
        /// Description
        /// </summary>
		private string description = "";

        /// <summary>
        /// Result Details (Additional Action Results)
        /// </summary>
		private string details = "";

        /// <summary>
        /// Execution Time
        /// </summary>
        private string executionTime = "";

        /// <summary>
        /// Test ID
        /// </summary>
		private string id = "";

        /// <summary>
        /// Result (Fail, Pass, Waring)
        /// </summary>
		private string status = "";

        #endregion

        #region Properties

		/// <summary>
		/// Read-only; only the constructors set it.
		/// </summary>
		public string Comment
		{
			get{ return comment;}
		}

		public string Description
		{
			get{ return description;}
		}

        /// <summary>
        /// Settable after construction, unlike ID, Description and Comment.
        /// </summary>
        public string Details
        {
            get { return details; }
            set { details = value; }
        }

        public string ExecutionTime
        {
            get { return executionTime; }
            set { executionTime = value; }
        }

		/// <summary>
		/// Read-only; only the constructors set it.
		/// </summary>
		public string ID
		{
			get{ return id;}
		}

        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        #endregion

        public TestCase(){}

        /// <summary>
        /// Stores each argument as given, so null arguments are kept as null.
        /// </summary>
        public TestCase(string id, string description, string status, string comment, string details, string executionTime)
        {
            this.comment = comment;
            this.description = description;
            this.details = details;
            this.id = id;
            this.status = status;
            this.executionTime = executionTime;
        }

        /// <summary>
        /// Same as the full constructor with an empty execution time.
        /// </summary>
        public TestCase(string id, string description, string status, string comment, string details) : this(id, description, status, comment, details, "")
        {
        }
    }
}
