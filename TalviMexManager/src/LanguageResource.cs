using TalviMex.Manager;

namespace TalviMex.Localization
{
	/// <summary>
	/// Keys of the language-dependent texts.
	/// </summary>
	public enum LanguageKeys
	{
		/// <summary>The symbol that is read as a number in every language.</summary>
		LanguageDependent
	}

	/// <summary>
	/// Language-dependent texts of the expression reader.
	/// </summary>
	public static class LanguageResource
	{
		public static string GetString(LanguageKeys key)
		{
			return Symbols.Infinity;
		}
	}
}
