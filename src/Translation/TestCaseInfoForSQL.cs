/*
 * Wraps a ManualTestCaseInfo so that each text field can be placed inside a single-quoted SQL
 * string literal. Every property returns the underlying value with each single quote doubled, and
 * a null or empty value becomes a single space.
 */
using System;

namespace TAF.Translation
{
    public class TestCaseInfoForSQL
    {
        public string ID
        {
            get
            {
                return Prepare(info.ID);
            }
        }

        public string RequirementID
        {
            get
            {
                return Prepare(info.RequirementID);
            }
        }

        public string Application
        {
            get
            {
                return Prepare(info.Application);
            }
        }

        public string Screen
        {
            get
            {
                return Prepare(info.Screen);
            }
        }

        public string Description
        {
            get
            {
                return Prepare(info.Description);
            }
        }

        public string Steps
        {
            get
            {
                return Prepare(info.Steps);
            }
        }

        public string ExpectedResults
        {
            get
            {
                return Prepare(info.ExpectedResults);
            }
        }

        public string Status
        {
            get
            {
                return Prepare(info.Status);
            }
        }

        public string Comments
        {
            get
            {
                return Prepare(info.Comments);
            }
        }

        private ManualTestCaseInfo info; 
        
        public TestCaseInfoForSQL(ManualTestCaseInfo testCaseInfo)
        {
            info = testCaseInfo;
        }

        /// <summary>
        /// For example, "it's" becomes "it''s"; only single quotes are changed.
        /// </summary>
        public string Prepare(string input)
        {
            if(input != null && input != "")
            {
                return input.Replace("'", "''");
            }
            else
            {
                // Null and empty both map to one space, so callers never receive null or an empty
                // string.
                return " ";
            }
        }
    }
}
