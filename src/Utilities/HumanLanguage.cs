/*
 * String helpers that turn identifiers, lists and settings into readable English for messages.
 * Method names are split into words at upper-case characters and rejoined as a title, a lower-case
 * phrase or a sentence. For 'Name=Value' items, the name side is lower-cased word by word unless
 * the value is a yes/no flag. Sentences are joined with a period.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace TAF.Utilities
{
	/// <summary>
	/// Extension of string methods for easier and gramaticaly correct writing of error messages.
	/// </summary>
	public class HumanLanguage
	{
		/// <summary>
		/// Joins with a single space; a null or empty phrase leaves the text as it was.
		/// </summary>
		public static string AppendPhrase(string text, string phrase)
		{
			if (phrase != null && phrase != "")
				return text + " " + phrase;
			else
				return text;
		}

		/// <summary>
		/// Trims the text and adds a separator only when both parts are non-empty: ('Failed', 'See
		/// bug') gives 'Failed. See bug', and ('Done.', 'Next') gives 'Done. Next'. A null or blank
		/// text returns the additional sentence alone. The additional sentence itself is not
		/// trimmed.
		/// </summary>
		public static string AppendSentence(string text, string additionalSentence)
		{
			var result = "";
			
			result += text;
			result = result.Trim();
			if (additionalSentence != null && additionalSentence != "" && result != "")
				if (result.EndsWith("."))
					result += " ";
				else
					result += ". ";
			
			result += additionalSentence;
			return result;
		}

		/// <summary>
		/// Makes first letter upper.
		/// </summary>
		/// <example>"apple".Capitalize() == "Apple"</example>
		/// <param name="str">String to capitalize.</param>
		/// <returns>Capitalized string.</returns>
		public static string Capitalize(string str)
		{
			if (str != null && str != "")
			{
				var firstUpperLetter = str[0].ToString().ToUpper();
				return ReplaceAtPosition(str, 0, firstUpperLetter);
			}
			else
			{
				return str;
			}
		}

		/// <summary>
		/// Makes first letter lower.
		/// </summary>
		/// <example>"APPLE".LowerFirstLetter() == "aPPLE"</example>
		/// <param name="str">String to capitalize.</param>
		/// <returns>Lower first letter string.</returns>
		public static string LowerFirstLetter(string str)
		{
			if (str != null && str != "")
			{
				var firstUpperLetter = str[0].ToString().ToLower();
				return ReplaceAtPosition(str, 0, firstUpperLetter);
			}
			else
			{
				return str;
			}
		}

		/// <summary>
		/// The first item is always included, even if empty; later empty items are skipped. Each
		/// item goes through RemoveCapitalizeInExpression, so ['Login Page', '', 'URL=Home'] gives
		/// 'login page, URL=Home'. A null or empty array gives an empty string.
		/// </summary>
		public static string CollectionToPhrase(string[] collection)
		{
			string result = null;
			if (collection != null && collection.Length > 0)
			{
				result = RemoveCapitalizeInExpression(collection[0]);
				for (int i = 1; i < collection.Length; i++)
				{
					if (collection[i] != "")
						result = result + ", " + RemoveCapitalizeInExpression(collection[i]);
				}
			} else {
				result = "";	
			}
			return result;
		}

		/// <summary>
		/// Capitalizes only the first word and leaves the others as split, so 'openMainWindow'
		/// gives 'Open Main Window'.
		/// </summary>
		public static string FunctionToTitle(string function)
		{
			StringCollection functionWords = FunctionToWords(function);
			StringBuilder title = new StringBuilder();
			title.Append(HumanLanguage.Capitalize(functionWords[0]));
			for (int i = 1; i < functionWords.Count; i++)
				title.Append(" ").Append(functionWords[i]);
			return title.ToString();
		}

		public static string FunctionToPhrase(string function)
		{
			StringCollection functionWords = FunctionToWords(function);
			return WordsToPhrase(functionWords);
		}

		public static string FunctionToSentence(string function)
		{
			StringCollection functionWords = FunctionToWords(function);
			return WordsToSentence(functionWords);
		}

		/// <summary>
		/// Each character for which IsUpperCase holds starts a new word, so 'OpenMainWindow' gives
		/// Open, Main, Window. Characters without case, such as digits, also count as upper-case
		/// and start a word. An empty input yields one empty word.
		/// </summary>
		public static StringCollection FunctionToWords(string function)
		{
			StringCollection result = null;
			StringBuilder word = new StringBuilder();
			foreach (char letter in function.ToCharArray())
			{
				if (IsUpperCase(letter))
				{
					if (result == null)
						result = new StringCollection();
					if (word.Length > 0)
						result.Add(word.ToString());
					word = new StringBuilder();
				}
				word.Append(letter);
			}
			if (result == null)
				result = new StringCollection();
			result.Add(word.ToString());
			return result;
		}
    
		/// <summary>
		/// Case-insensitive check for 'no' or 'false'.
		/// </summary>
		public static bool IsNegative(string value) {
			return value.ToUpper() == "NO" || value.ToUpper() == "FALSE";
		}

		public static bool IsPositive(string value) {
			return value.ToUpper() == "YES" || value.ToUpper() == "TRUE";
		}

		/// <summary>
		/// A yes/no or true/false value returns the expression unchanged. Without '=', RightPart is
		/// the whole expression, so 'Yes' alone is also returned as is. Otherwise each
		/// space-separated word left of '=' is lowered, so 'User Name=John' gives 'user name=John'.
		/// </summary>
		public static string RemoveCapitalizeInExpression(string expression)
		{
			var right = RightPart(expression);
			if (HumanLanguage.IsPositive(right) || HumanLanguage.IsNegative(right))
				return expression;

			string left = LeftPart(expression);

			var words = left.Split(' ');
			left = "";
			foreach (var word in words)
				left += RemoveCapitalizeInWord(word) + " ";
			left = left.Trim();

			if (expression.Contains("="))
				return left + "=" + right;
			else
				return left;
		}

		/// <summary>
		/// Words starting with two upper-case characters, like 'URL', are kept as acronyms; others
		/// get a lower first letter.
		/// </summary>
		public static string RemoveCapitalizeInWord(string word)
		{
			if (word.Length >= 2 && IsUpperCase(word[0]) && IsUpperCase(word[1]))
				return word;
			else {
				return LowerFirstLetter(word);
			}
		}

		/// <summary>
		/// Splits at the first '='; without one, both LeftPart and RightPart return the whole
		/// expression.
		/// </summary>
		public static string LeftPart(string expression) {
			if (expression.Contains("="))
				return expression.Substring(0, expression.IndexOf('='));
			else
				return expression;
		}

		public static string RightPart(string expression) {
			if (expression.Contains("="))
				return expression.Substring(expression.IndexOf('=') + 1);
			else
				return expression;
		}

		/// <summary>
		/// Lower-cases every word and joins them with spaces; null or no words give an empty
		/// string.
		/// </summary>
		public static string WordsToPhrase(StringCollection words)
		{
			StringBuilder result = new StringBuilder();
			if (words != null && words.Count > 0)
			{
				result.Append(words[0].ToLower());
				for (int i = 1; i < words.Count; i++)
					result.Append(" ").Append(words[i].ToLower());
			}
			return result.ToString();
		}

		/// <summary>
		/// Same as WordsToPhrase except the first word is capitalized, so Open, Main, Window gives
		/// 'Open main window'.
		/// </summary>
		public static string WordsToSentence(StringCollection words)
		{
			StringBuilder result = new StringBuilder();
			if (words != null && words.Count > 0)
			{
				result.Append(Capitalize(words[0]));
				for (int i = 1; i < words.Count; i++)
					result.Append(" ").Append(words[i].ToLower());
			}
			return result.ToString();
		}

		/// <summary>
		/// True when upper-casing leaves the character unchanged, which also holds for digits,
		/// spaces and punctuation.
		/// </summary>
		private static bool IsUpperCase(char ch)
		{
			string str = ch.ToString();
			return str.ToUpper() == str;
		}

		/// <summary>
		/// Swaps the single character at position for the replacement string.
		/// </summary>
		private static string ReplaceAtPosition(string str, int position, string replacement)
		{
			var result = str.Remove(position, 1);
			result = result.Insert(position, replacement);
			return result;
		}
	}
}
