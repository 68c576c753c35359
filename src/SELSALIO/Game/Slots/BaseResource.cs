/*
 * Loads a game's text table from the xml/games/handle/handle resource, indexing each top-level
 * node by its id attribute in a static dictionary, and resolves names in the language read at
 * construction. Because the data, dictionary and language are static, the static lookups need a
 * prior constructor call and see only the most recent one.
 */
using SELSALIO.Common;
using System.IO;
using System.Collections.Generic;

namespace SELSALIO.Game.Slots
{
	public class BaseResource
	{
		protected static LGData m_data;
		protected static string m_language;
		protected static Dictionary<string, LGData>  m_dict;
		protected        string m_handle;

		public BaseResource(string handle)
		{ 
			m_handle   = handle;
			m_language = LGLocalizator.language();

			m_dict = new Dictionary<string, LGData>();

			m_data     = LGData.lgDataFromResource("xml" + Path.DirectorySeparatorChar + "games" + Path.DirectorySeparatorChar + m_handle + Path.DirectorySeparatorChar + m_handle);

			for(int i = 0; i < m_data.nodeCount(); i++)
			{
				LGData d = m_data.node(i);

				UnityEngine.Debug.Log("id=" + d.attrStr("id"));
				
				// Dictionary.Add throws on a repeated id.
				m_dict.Add(d.attrStr("id"), d);
			}
		}

		public static string resource(string name)
		{
			LGData d;

			if(name == null || !m_dict.TryGetValue(name, out d) || d == null)
			{
				return string.Empty;
			}

			return d.node(m_language).data();
		}
		
		public static string resourceSplit(string name, string param, string value)
		{
			string result = resource(name);

			if(result == string.Empty)
			{
				return value;
			}

			// For example, the text "Win {n} now" with param "n" and value "5" gives "Win 5 now";
			// without the placeholder, the value is appended to the end.
			param  = "{"+param+"}";

			string[] arr = result.Split(new string[] {param}, System.StringSplitOptions.RemoveEmptyEntries); 
			
			if(arr.Length > 1)
			{
				return arr[0] + value + arr[1];
			}

			return arr[0] + value;
		}
	}
}
