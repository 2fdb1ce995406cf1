/*
 * Builds the text of a manual test case from a sequence of calls that add steps, data loads, state
 * changes, assignments and verifications. Steps are numbered by a shared counter that
 * AddManualStep advances. Expected results are numbered with the step they follow, and consecutive
 * verifications share one number. A state added before any step only sets Screen. Assignments add
 * unnumbered lines to Steps.
 */
using System.Text.RegularExpressions;
using TAF.Utilities;

namespace TAF.Translation
{
	/// <summary>
	/// This class is adopted for Excel/SQLITE/MSSQL format. When one of these formats is changed, this class needs updating too
	/// </summary>
    public class ManualTestCaseInfo
    {
		public ManualTestCaseInfo(string id)
		{
			ID = id;
		}

		public ManualTestCaseInfo(string id, string application, string description) : this(id)
		{
			Application = application;
			Description = description;
		}

		public static ManualTestCaseInfo CreatePreparation(string application)
		{
			return new ManualTestCaseInfo("Preparation", application, "Preparation");
		}
		
		/// <summary>
		/// Leaves the step counter and the verify flag untouched, so an assignment line carries no
		/// number.
		/// </summary>
		public void AddAssign(string variable, string value)
		{
			if (Steps != null) 
			{
				Steps += "\n";
			}
			// The greedy groups split at the last "(". For example, "=GetUser(name,age)" gives
			// "User" and "name,age", and the arguments are split on commas.
			Match matches = Regex.Match(value, @"=Get(.*)[(](.*)[)]");
			if (matches.Success)
			{
				string whereClause = HumanLanguage.FunctionToPhrase(matches.Groups[1].Value);
				string whereCondition = HumanLanguage.CollectionToPhrase(matches.Groups[2].Value.Split(","[0]));
				string union = GetUnion(whereCondition);
				Steps += string.Format("{{{0}}} - {1}{2}{3}", variable, whereClause, union, whereCondition);
			}
			else 
			{
				// With no match, every leading "=" is stripped: "=5" for variable x gives "{x} -
				// 5".
				Steps += string.Format("{{{0}}} - {1}", variable, value.TrimStart("="[0]));
			}
		}

		public void AddComment(string comment)
		{
			Comments = HumanLanguage.AppendSentence(Comments, comment);
		}
		/// <summary>
		/// Add Input Data Columns and Expected Results
		/// </summary>
		/// <param name="expectation">
		/// A <see cref="System.String"/>
		/// </param>
		/// <param name="data">
		/// A <see cref="System.String[]"/>
		/// </param>
		public void AddExpectedResults(string expectation, string[] data)
		{
			// A verification before any step is numbered 1, and the next manual step then becomes
			// step 2.
			if (currentStepNumber == 0) 
			{
				currentStepNumber ++;
			}
			if (ExpectedResults != null)
			{
				ExpectedResults += "\n";
			}
			// Several Verifies can be joined, i.e. 1 Verify 1 and Verify 2 -> 2 Verify1 and Verify 2
			if (! lastStepWasVerify)
			{
				// The number prefix is written only when the previous addition was not a
				// verification. For example, after step 3, Verify A then Verify B gives "3. ...A."
				// and an unnumbered "...B." line.
				ExpectedResults += string.Format("{0}. ", currentStepNumber);
			}
			ExpectedResults = ExpectedResults + HumanLanguage.AppendPhrase(HumanLanguage.FunctionToSentence("Verify" + expectation), HumanLanguage.CollectionToPhrase(data)) + ".";
			lastStepWasVerify = true;
		}

		public void AddLoad(string variable, string from)
		{
			AddManualStep(string.Format("Get test data for {{{0}}} {1}", variable, HumanLanguage.LowerFirstLetter(from)));
		}

		public void AddState(string state, string application, string[] data)
		{
			string title = HumanLanguage.FunctionToTitle(state);
			// A state reached before any step names the starting screen instead of adding a step.
			if (currentStepNumber == 0)
			{
				Screen = title;
			}
			else 
			{
				string manualStep;
				string dataCondition = "";
				// The entries are concatenated only to test whether all of them are empty; an
				// empty array also takes the short form.
				for (int i = 0; i < data.Length; i ++)
				{
					dataCondition += data[i];
				}
				if (dataCondition == string.Empty)
				{
					manualStep = string.Format("Bring {0} to {1} state", application, title);
				}
				else
				{
					manualStep = string.Format("Bring {0} to {1} state using {2}", application, title, HumanLanguage.CollectionToPhrase(data));
				}
				AddManualStep(manualStep);
			}
		}

		public void AddStep(string step, string data1)
		{
			AddStep(step, new string[] {data1});
		}

		public void AddStep(string step, string[] data)
		{
			AddManualStep(HumanLanguage.AppendPhrase(HumanLanguage.FunctionToSentence(step), HumanLanguage.CollectionToPhrase(data)));
		}
		#region Public fields
		public string ID;
		public string RequirementID;
		public string Application;
		public string Screen;
		public string Description;
		public string Steps;
		public string ExpectedResults;
		public string Comments;
		/// <summary>
		/// Every case starts with this status.
		/// </summary>
		public string Status = "not executed";
		#endregion
		#region Private fields
		private int currentStepNumber = 0;
		private bool lastStepWasVerify = false;
		#endregion

		private void AddManualStep(string manualStep)
		{
			// Advances the shared counter and clears the verify flag, so the next verification
			// gets this step's number.
			currentStepNumber ++;
			if (Steps != null) 
			{
				Steps += "\n";
			}
			Steps += string.Format("{0}. {1}.", currentStepNumber, manualStep);
			lastStepWasVerify = false;
		}

		/// <summary>
		/// Picks the joining text for AddAssign: " where " when the phrase contains a comma, a
		/// single space for any other non-empty phrase, and nothing when it is empty.
		/// </summary>
		private static string GetUnion(string parameters)
		{
			if (parameters.Contains(","))
			{
				return " where ";
			}
			else if (parameters.Length > 0)
			{
				return " ";
			}
			else
			{
				return "";
			}
		}

	}
}
