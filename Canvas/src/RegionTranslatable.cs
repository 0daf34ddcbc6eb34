using System;
using System.Collections.Generic;
using TalviMex.Manager;

namespace TalviMex.Control
{
	/// <summary>
	/// Region that keeps one value per interface language and shows the current language's.
	/// </summary>
	public abstract class RegionTranslatable : RegionBase
	{
		private Dictionary<string, object> translations = new Dictionary<string, object>();

		protected RegionTranslatable()
		{
		}

		protected RegionTranslatable(RegionTranslatable value)
			: base(value)
		{
			this.translations = new Dictionary<string, object>(value.translations);
		}

		protected string CurrentLanguage
		{
			get { return GlobalParams.CurLang3Letter.ToUpper(); }
		}

		public bool ContainsTranslationValue(string language)
		{
			return translations.ContainsKey(language.ToUpper());
		}

		/// <summary>
		/// The value of the language, else of the current language, else of any.
		/// </summary>
		protected object GetTranslationValue(string language)
		{
			object value;
			if (language != null && translations.TryGetValue(language.ToUpper(), out value))
				return value;
			if (translations.TryGetValue(CurrentLanguage, out value))
				return value;
			foreach (object any in translations.Values)
				return any;
			return string.Empty;
		}

		protected void SetTranslationValue(string value)
		{
			SetTranslationValue(value, CurrentLanguage);
		}

		protected void SetTranslationValue(string value, string language)
		{
			translations[language.ToUpper()] = value;
		}

		protected abstract void LanguageChange(object value);

		/// <summary>
		/// Shows the value of the current interface language.
		/// </summary>
		public void SetCurrentValue()
		{
			LanguageChange(GetTranslationValue(CurrentLanguage));
		}
	}
}
