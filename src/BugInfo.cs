using System;
using System.Text.RegularExpressions;
using TAF.Utilities;

namespace TAF
{
    /// <summary>
    /// Record of a bug tied to a test case. KnownIssue becomes true whenever a non-empty
    /// AcceptableFailureReason is assigned.
    /// </summary>
    public class BugInfo
    {
        /// <summary>
        /// Only the three-argument constructor can set this to false. AcceptableFailureReason and
        /// SetKnownIssue only ever turn it on.
        /// </summary>
        public bool KnownIssue = false;

        /// <summary>
        /// Test Case ID of the Test Scenario that is associated with a bug.
        /// </summary>
        public string TestCaseID = "";

        /// <summary>
        /// Bug ID.
        /// </summary>
        public string BugID = "";

        /// <summary>
        /// Bug Status.
        /// </summary>
        public string Status = "";

        /// <summary>
        /// Comment to a bug.
        /// </summary>
        public string Comment = "";

        /// <summary>
        /// Failure reason of a bug.
        /// </summary>
        public string FailureReason = "";

        /// <summary>
        /// Is specified by user instead of failure reason
        /// </summary>
        public string AcceptableFailureReason { set { if (value != null) { if (value != "") KnownIssue = true; FailureReason = value; } } }
        
        /// <summary>
        /// Default constructor doesn't initialize any property
        /// </summary>
        public BugInfo()
        {
        }

        /// <summary>
        /// Updates corresponding properties
        /// </summary>
        /// <param name="testCaseID">ID of the test case</param>
        /// <param name="bugID">ID of the bug</param>
        /// <param name="status">Status of the bug</param>
        /// <param name="acceptableFailureReason">Because failure reason is KnownIssue</param>
        /// <param name="comment">Some comment as a part of BugInfo</param>
        public BugInfo(string testCaseID, string bugID, string status, string acceptableFailureReason, string comment)
            : this()
        {
            TestCaseID = testCaseID;
            BugID = bugID;
            Status = status;
            // A null reason leaves FailureReason as "". An empty reason keeps KnownIssue false.
            AcceptableFailureReason = acceptableFailureReason;
            Comment = comment;
        }

        /// <summary>
        /// Updates corresponding properties
        /// </summary>
        /// <param name="testCaseID">ID of the test case</param>
        /// <param name="failureReason">Because failure is considered as aacceptable</param>
        /// <param name="knownIssue">Indicator of bug issue is it is a known issue</param>
        public BugInfo(string testCaseID, string failureReason, bool knownIssue)
        {
            TestCaseID = testCaseID;
            FailureReason = failureReason;
            KnownIssue = knownIssue;
        }

        public bool Match(string failureReason)
        {
            // An empty FailureReason matches every text, because Contains("") is true. A null
            // argument throws.
            return failureReason.Contains(this.FailureReason);
        }

        /// <summary>
        /// Determines whether a value is able to be considered as an acceptable failure 
        /// </summary>
        /// <param name="value">Contains string value that will be converted to boolean</param>
        public void SetKnownIssue(string value)
        {
            // A value that is not positive leaves the current flag unchanged, so this never clears
            // it.
            if (HumanLanguage.IsPositive(value))
                KnownIssue = true;
        }


    }
}
