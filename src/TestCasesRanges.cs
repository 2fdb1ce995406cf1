/*
 * Parses a range definition such as '1-3, 7' into a list of start/end test case IDs and tracks
 * which boundary IDs were never looked up. Set fills the list. Each call to IsStart or IsEnd
 * strikes the queried ID off. NotifyAboutNotRequested then logs the boundaries that never came up.
 * IDs are compared as strings, not numbers.
 */
using System;
using System.Collections.Generic;

namespace TAF
{
	public struct Range
	{
		public const char separator = '-'; 
		public string Start;
        public string End;

        public Range(string start, string end) 
        {
			Start = start;
        	End = end;
        }

        /// <summary>
        /// Empty is the default struct with both fields null. A range with an empty-string end, as
        /// from '3-', therefore still counts as not empty.
        /// </summary>
        public bool NotEmpty {
            get { return !this.Equals(Empty); }
        }
        
        public override string ToString() {
            return Start + separator + End;
        }
        
        /// <summary>
		/// Example: Parse("34-38"); // [34, 38]
		/// Example: Parse("3"); // [3, 3]
		/// Example: Parse("3-"); // [3, ""]
		/// Example: Parse("-6"); // ["", 6]
		/// Example: Parse("1-2-3"); // Empty
		/// </summary>
		/// <returns></returns>
		public static Range Parse(string orderPart)
		{
			var parts = orderPart.Split(Range.separator);
			switch (parts.Length)
        	{
                	case 1: return new Range(parts[0], parts[0]);
                	case 2: return new Range(parts[0], parts[1]);
                	default: return Range.Empty;
        	}
		}
		
		public static readonly Range Empty = new Range();
	}

    public class TestCasesRanges : List<Range>, ITestCasesRanges
	{
		/// <summary>
		/// Boundary IDs from Set that have not yet been passed to IsStart or IsEnd; each ID is held
		/// once.
		/// </summary>
		List<string> notTouchedIDs = new List<string>();
		
		public TestCasesRanges(){ }

		public TestCasesRanges(string definition)
		{
			Set(definition);
        }

		public void Set(string testCasesOrder)
		{
			Clear();
			if (testCasesOrder != "" && testCasesOrder != "-") // "-" means all range
			{
				var separators = new [] { ',' };
				// Spaces around commas and dashes are removed first, so '1 - 3, 7' becomes '1-3,7'
				// and yields ranges [1,3] and [7,7]. Parts that parse as Empty, such as '1-2-3',
				// are logged and skipped.
				testCasesOrder = testCasesOrder.Replace(", ", ",").Replace(" ,", ",").Replace(" -", "-").Replace("- ", "-").Trim();
				var splittedOrder = testCasesOrder.Split(separators);
				foreach(var orderPart in splittedOrder)
				{
					Range range = Range.Parse(orderPart);
					if (range.NotEmpty)
					{
						this.Add(range);
						AddToNotTouchedIDs(range.Start);
						AddToNotTouchedIDs(range.End);
					}
					else
						Log.TestScenarioError("Range of test cases '" + orderPart + " is incorrect in test suites file.");
				}
			}
		}

        void AddToNotTouchedIDs(string id)
        {
            if(!notTouchedIDs.Contains(id))
                notTouchedIDs.Add(id);
        }

		public bool IsStart(string tcID)
		{
			// The ID is removed before the lookup, so it counts as found even when no range starts
			// with it.
			this.notTouchedIDs.Remove(tcID);
			foreach(var range in this)
				if (range.Start == tcID)
					return true;
			return false;
		}

		public bool IsEnd(string tcID)
		{
			this.notTouchedIDs.Remove(tcID);
			foreach(var range in this)
				if (range.End == tcID)
					return true;
			return false;
		}

		public string NotRequested
		{
			get {
				return string.Join(",", notTouchedIDs.ToArray());
			}
		}

		public void NotifyAboutNotRequested()
		{
			var notRequested = NotRequested;
			if (notRequested != "")
				Log.Error("The following test cases IDs were not found: {0}. Please, correct test cases ranges", notRequested);
		}
	}
}
