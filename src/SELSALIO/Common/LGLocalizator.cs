using System.Globalization;

namespace SELSALIO.Common
{
	/// <summary>
	/// Interface language and texts. The language is the two-letter code of the system's language:
	/// "ru" for Russian, "en" for any other (the game texts come in these two). A text is looked up
	/// by its "section.key", the dotted path of an attribute in the language's table, the resource
	/// "xml/lang/" + language (e.g. &lt;ru&gt;&lt;bank titleBank="..."/&gt;&lt;/ru&gt;); a key
	/// without a text, or no table, gives the default.
	/// </summary>
	public class LGLocalizator : LGObject
	{
		protected static LGData m_texts = null;

		public LGLocalizator()
		{
			m_uniqueName = "localizator";
		}

		protected override bool onCreate()
		{
			m_texts = LGData.lgDataFromResource("xml/lang/" + language());
			logMsg("language " + language() + ((m_texts != null) ? string.Empty : ", no text table"));
			return true;
		}

		protected override void onDestroy()
		{
			m_texts = null;
		}

		public static string language()
		{
			return (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru") ? "ru" : "en";
		}

		public static bool isLanguage(string lang)
		{
			return language() == lang;
		}

		/// <summary>
		/// The text of key in the interface language, or def.
		/// </summary>
		public static string text(string key, string def)
		{
			string value = (m_texts != null && key != null) ? m_texts.attrStr(key) : null;
			return (value != null) ? value : def;
		}
	}
}
