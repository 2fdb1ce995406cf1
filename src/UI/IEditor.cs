using System.Windows.Forms;

namespace TAF.UI
{
	/// <summary>
	/// Settings editors.
	/// </summary>
	internal interface IEditor
	{
		/// <summary>
		/// Receives the setting key and its current value; returns a string.
		/// </summary>
		string EditSetting(string key, string currentValue);
	}
}
