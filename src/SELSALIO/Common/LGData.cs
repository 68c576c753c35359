using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using SELSALIO.Common.Events;

namespace SELSALIO.Common {
	/// <summary>
	/// One XML element: name, attributes in insertion order, child elements and text. Every
	/// request, reply, resource and saved file goes through it.
	/// </summary>
	/// <remarks>
	/// Paths are dotted: every segment names a child element (the first of that name), and for
	/// attribute methods the last segment names the attribute ("user.balance" is the attribute
	/// balance of the child user). Reads of what is missing answer null, 0 or false; adds create
	/// the missing elements of the path.
	/// </remarks>
	public class LGData {
		protected string m_name;
		protected List<string> m_attrNames = new List<string>();
		protected List<string> m_attrValues = new List<string>();
		protected List<LGData> m_nodes = new List<LGData>();
		protected string m_data = string.Empty;

		public LGData() : this("data") {}

		/// <summary>Any string is taken as the name; it is not checked.</summary>
		public LGData(string name) {
			m_name = name;
		}

		public static LGData lgData() {
			return new LGData();
		}

		public static LGData lgData(string name) {
			return new LGData(name);
		}

		/// <summary>The tree of an XML text, or null when the text is not XML.</summary>
		public static LGData lgDataFromString(string s) {
			LGData data = new LGData();
			return data.fromString(s) ? data : null;
		}

		/// <summary>The tree of a text asset of the engine's Resources (path without extension), or null.</summary>
		public static LGData lgDataFromResource(string path) {
			UnityEngine.TextAsset asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
			return (asset != null) ? lgDataFromString(asset.text) : null;
		}

		#region parse
		/// <summary>Replaces this element by the root of an XML text; false (and unchanged) when it is not XML.</summary>
		public bool fromString(string s) {
			if(s == null) {
				return false;
			}
			XmlDocument doc = new XmlDocument();
			try {
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Ignore;
				settings.XmlResolver = null;
				using(XmlReader reader = XmlReader.Create(new StringReader(s), settings)) {
					doc.Load(reader);
				}
			} catch(XmlException) {
				return false;
			}
			fromXml(doc.DocumentElement);
			return true;
		}

		protected void fromXml(XmlElement e) {
			m_name = e.Name;
			m_attrNames.Clear();
			m_attrValues.Clear();
			m_nodes.Clear();
			m_data = string.Empty;
			foreach(XmlAttribute a in e.Attributes) {
				m_attrNames.Add(a.Name);
				m_attrValues.Add(a.Value);
			}
			foreach(XmlNode n in e.ChildNodes) {
				if(n is XmlElement) {
					LGData child = new LGData();
					child.fromXml((XmlElement)n);
					m_nodes.Add(child);
				} else if(n is XmlText || n is XmlCDataSection) {
					m_data += n.Value;
				}
			}
		}

		/// <summary>
		/// Loads the resource "path" (its extension dropped) from the engine's Resources into this
		/// element, then calls cb with an event whose data is this element (error 1, and the
		/// element left as it was, when the resource is missing or not XML).
		/// </summary>
		public void fromWebResource(string path, Action<LGEvent> cb) {
			string ext = Path.GetExtension(path);
			string res = (ext.Length > 0) ? path.Substring(0, path.Length - ext.Length) : path;
			UnityEngine.TextAsset asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(res);
			long error = (asset != null && fromString(asset.text)) ? 0 : 1;
			if(cb != null) {
				cb(LGEvent.lgEvent(path, error, this, this));
			}
		}
		#endregion

		#region name and text
		public string name() {
			return m_name;
		}

		public void nameSet(string name) {
			m_name = name;
		}

		public bool isName(string name) {
			return m_name == name;
		}

		/// <summary>The element's text (empty when it has none).</summary>
		public string data() {
			return m_data;
		}
		#endregion

		#region nodes
		public int nodeCount() {
			return m_nodes.Count;
		}

		public LGData node(int i) {
			return (i >= 0 && i < m_nodes.Count) ? m_nodes[i] : null;
		}

		/// <summary>The element at a dotted path, or null.</summary>
		public LGData node(string path) {
			if(path == null) {
				return null;
			}
			LGData d = this;
			foreach(string name in path.Split('.')) {
				d = d.child(name);
				if(d == null) {
					return null;
				}
			}
			return d;
		}

		public bool isNode(string path) {
			return node(path) != null;
		}

		/// <summary>Adds a new element named by the last segment under the element of the rest of the path.</summary>
		public LGData nodeAdd(string path) {
			int i = path.LastIndexOf('.');
			LGData parent = (i < 0) ? this : nodeMake(path.Substring(0, i));
			return parent.nodeAdd(new LGData(path.Substring(i + 1)));
		}

		/// <summary>Adds an element as the last child. It is attached, not copied, and stays a child of its other parents.</summary>
		public LGData nodeAdd(LGData node) {
			if(node != null) {
				m_nodes.Add(node);
			}
			return node;
		}

		/// <summary>Adds an element as the last child of the element at path.</summary>
		public LGData nodeAdd(LGData node, string path) {
			return nodeMake(path).nodeAdd(node);
		}

		protected LGData child(string name) {
			for(int i = 0; i < m_nodes.Count; i++) {
				if(m_nodes[i].m_name == name) {
					return m_nodes[i];
				}
			}
			return null;
		}

		// the element at path, with the missing ones created
		protected LGData nodeMake(string path) {
			LGData d = this;
			foreach(string name in path.Split('.')) {
				LGData c = d.child(name);
				d = (c != null) ? c : d.nodeAdd(new LGData(name));
			}
			return d;
		}
		#endregion

		#region attributes
		public int attrCount() {
			return m_attrNames.Count;
		}

		/// <summary>The name of the i-th attribute, or null.</summary>
		public string attr(int i) {
			return (i >= 0 && i < m_attrNames.Count) ? m_attrNames[i] : null;
		}

		/// <summary>The value of the attribute at path, or null.</summary>
		public string attr(string path) {
			return attrStr(path);
		}

		public bool isAttr(string path) {
			return attrStr(path) != null;
		}

		/// <summary>The value of the attribute at path, or null.</summary>
		public string attrStr(string path) {
			if(path == null) {
				return null;
			}
			int i = path.LastIndexOf('.');
			LGData d = (i < 0) ? this : node(path.Substring(0, i));
			if(d == null) {
				return null;
			}
			int k = d.m_attrNames.IndexOf(path.Substring(i + 1));
			return (k < 0) ? null : d.m_attrValues[k];
		}

		/// <summary>The attribute as a number; 0 when missing or not a number.</summary>
		public int attrInt(string path) {
			return LGCommon.stringToInt(attrStr(path));
		}

		public long attrLong(string path) {
			return LGCommon.stringToLong(attrStr(path));
		}

		/// <summary>True for "1", "true" and "yes" (any case).</summary>
		public bool attrBool(string path) {
			string v = attrStr(path);
			return v != null && (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase) || v.Equals("yes", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Sets the attribute at path to the value's text (invariant culture, null as empty),
		/// creating missing elements. A new attribute goes last; an existing one keeps its place.
		/// </summary>
		public void attrAdd(string path, object value) {
			int i = path.LastIndexOf('.');
			LGData d = (i < 0) ? this : nodeMake(path.Substring(0, i));
			string name = path.Substring(i + 1);
			string v = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
			int k = d.m_attrNames.IndexOf(name);
			if(k < 0) {
				d.m_attrNames.Add(name);
				d.m_attrValues.Add(v);
			} else {
				d.m_attrValues[k] = v;
			}
		}

		public void attrAddStr(string path, string value) {
			attrAdd(path, value);
		}

		public void attrAddInt(string path, int value) {
			attrAdd(path, value);
		}

		public void attrAddLong(string path, long value) {
			attrAdd(path, value);
		}

		/// <summary>Replaces the attribute's value in place (adds it when missing).</summary>
		public void attrSet(string path, object value) {
			attrAdd(path, value);
		}
		#endregion

		#region errors
		/// <summary>An element named "error", or one with a non-zero "error" attribute.</summary>
		public bool isError() {
			return isName("error") || attrInt("error") != 0;
		}

		/// <summary>The "error" attribute when present; else "code" of an element named "error"; else 0.</summary>
		public int error() {
			if(m_attrNames.Contains("error")) {
				return attrInt("error");
			}
			return isName("error") ? attrInt("code") : 0;
		}
		#endregion

		#region text
		/// <summary>
		/// Compact XML: no declaration, no whitespace, attributes in insertion order with double
		/// quotes. Characters outside ASCII are written as character references, so the length
		/// of the text equals its length in bytes (the socket framing relies on it).
		/// </summary>
		public string toString() {
			StringBuilder sb = new StringBuilder();
			write(sb, null, 0);
			return sb.ToString();
		}

		/// <summary>The same XML indented, one element a line (for logs).</summary>
		public string toPrettyString() {
			StringBuilder sb = new StringBuilder();
			write(sb, "  ", 0);
			return sb.ToString();
		}

		public override string ToString() {
			return toString();
		}

		protected void write(StringBuilder sb, string indent, int depth) {
			if(indent != null) {
				for(int i = 0; i < depth; i++) {
					sb.Append(indent);
				}
			}
			sb.Append('<').Append(m_name);
			for(int i = 0; i < m_attrNames.Count; i++) {
				sb.Append(' ').Append(m_attrNames[i]).Append("=\"");
				escape(sb, m_attrValues[i], true);
				sb.Append('"');
			}
			if(m_nodes.Count == 0 && m_data.Length == 0) {
				sb.Append("/>");
			} else {
				sb.Append('>');
				escape(sb, m_data, false);
				for(int i = 0; i < m_nodes.Count; i++) {
					if(indent != null) {
						sb.Append('\n');
					}
					m_nodes[i].write(sb, indent, depth + 1);
				}
				if(indent != null && m_nodes.Count > 0) {
					sb.Append('\n');
					for(int i = 0; i < depth; i++) {
						sb.Append(indent);
					}
				}
				sb.Append("</").Append(m_name).Append('>');
			}
		}

		protected static void escape(StringBuilder sb, string s, bool attribute) {
			for(int i = 0; i < s.Length; i++) {
				char c = s[i];
				if(c == '&') {
					sb.Append("&amp;");
				} else if(c == '<') {
					sb.Append("&lt;");
				} else if(c == '>') {
					sb.Append("&gt;");
				} else if(c == '"' && attribute) {
					sb.Append("&quot;");
				} else if(c > 0x7E || (c < 0x20 && (attribute || (c != '\n' && c != '\t')))) {
					int code = c;
					if(char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1])) {
						code = char.ConvertToUtf32(c, s[++i]);
					}
					sb.Append("&#x").Append(code.ToString("X")).Append(';');
				} else {
					sb.Append(c);
				}
			}
		}
		#endregion
	}
}
