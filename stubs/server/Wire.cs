// Plain stand-in for the game server: the wire format (compact XML, socket packs, error elements, encodings).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>Error codes the server answers with (the client's LGMError values must match).</summary>
    public static class Errors
    {
        /// <summary>Unknown command, missing data, no session.</summary>
        public const int Unknown = 1;
        /// <summary>Logon refused: wrong login or password, login taken, unknown session (LGMError.errorSessionUserLogon, text errors.error11002).</summary>
        public const int UserLogon = 11002;
        /// <summary>Profile not saved: the new login or nick is taken (text errors.error11007).</summary>
        public const int ProfileSave = 11007;
    }

    /// <summary>A command the server refuses; the dispatcher turns it into an error reply.</summary>
    public sealed class Refused : Exception
    {
        public readonly int m_code;

        public Refused(int code) : base("refused " + code)
        {
            m_code = code;
        }
    }

    public static class Wire
    {
        const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>Compact XML as the client's LGData writes it: no declaration, no whitespace,
        /// attributes in insertion order, double quotes, empty elements as &lt;a/&gt;.</summary>
        public static string text(XElement e)
        {
            StringBuilder sb = new StringBuilder();
            write(sb, e);
            return sb.ToString();
        }

        static void write(StringBuilder sb, XElement e)
        {
            string name = e.Name.LocalName;
            sb.Append('<').Append(name);
            foreach (XAttribute a in e.Attributes())
            {
                sb.Append(' ').Append(a.Name.LocalName).Append("=\"").Append(escape(a.Value)).Append('"');
            }
            if (e.IsEmpty)
            {
                sb.Append("/>");
                return;
            }
            sb.Append('>');
            foreach (XNode n in e.Nodes())
            {
                if (n is XElement c)
                {
                    write(sb, c);
                }
                else if (n is XText t)
                {
                    sb.Append(escape(t.Value));
                }
            }
            sb.Append("</").Append(name).Append('>');
        }

        static string escape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\n': sb.Append("&#10;"); break;
                    case '\r': sb.Append("&#13;"); break;
                    case '\t': sb.Append("&#9;"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>The element of a text, or null when it is not XML.</summary>
        public static XElement parse(string text)
        {
            try
            {
                return XElement.Parse(text);
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>An attribute by dotted path ("user.id": attribute id of the first child user), null when absent.</summary>
        public static string attr(XElement e, string path)
        {
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1 && e != null; i++)
            {
                e = e.Element(parts[i]);
            }
            return e?.Attribute(parts[parts.Length - 1])?.Value;
        }

        public static int toInt(XElement e, string path)
        {
            return int.TryParse(attr(e, path), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        }

        /// <summary>An element with attributes in the order given: el("user", "id", 5, "nick", "x").</summary>
        public static XElement el(string name, params object[] attrs)
        {
            XElement e = new XElement(name);
            for (int i = 0; i + 1 < attrs.Length; i += 2)
            {
                e.Add(new XAttribute((string)attrs[i], Convert.ToString(attrs[i + 1], CultureInfo.InvariantCulture) ?? string.Empty));
            }
            return e;
        }

        /// <summary>The failure reply of the proxy and of the direct HTTP scripts.</summary>
        public static XElement error(int code)
        {
            return el("error", "code", code, "error", code);
        }

        /// <summary>One socket pack: &lt;pack len seq hsh sgn&gt;…&lt;/pack&gt; plus the 0x00 separator;
        /// len is the byte length of the pack (all header fields have fixed widths).</summary>
        public static byte[] frame(int seq, string hsh, IEnumerable<XElement> nodes)
        {
            StringBuilder inner = new StringBuilder();
            foreach (XElement n in nodes)
            {
                write(inner, n);
            }
            string tail = string.Format(CultureInfo.InvariantCulture, " seq=\"{0:00000000}\" hsh=\"{1}\" sgn=\"0000000000000000\">{2}</pack>", seq, hsh, inner);
            int len = Encoding.UTF8.GetByteCount("<pack len=\"00000000\"" + tail);
            byte[] pack = Encoding.UTF8.GetBytes("<pack len=\"" + len.ToString("00000000", CultureInfo.InvariantCulture) + "\"" + tail);
            Array.Resize(ref pack, pack.Length + 1);
            return pack;
        }

        /// <summary>The balance (in hundredths) as the client's LGCommon.balanceDecode(value, key) reads it,
        /// in the form of LGCommon.xorEncode2: UTF-8 bytes xor the session key, two hex digits a byte.</summary>
        public static string balanceEncode(long cents, string key)
        {
            byte[] v = Encoding.UTF8.GetBytes(cents.ToString(CultureInfo.InvariantCulture));
            byte[] k = Encoding.UTF8.GetBytes(key ?? string.Empty);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < v.Length; i++)
                sb.Append((k.Length > 0 ? v[i] ^ k[i % k.Length] : v[i]).ToString("X2"));
            return sb.ToString();
        }

        /// <summary>Strings the client URL-encodes into attributes (login, password, nick, city names).</summary>
        public static string urlEncode(string s)
        {
            return Uri.EscapeDataString(s ?? string.Empty);
        }

        public static string urlDecode(string s)
        {
            return s == null ? null : WebUtility.UrlDecode(s);
        }

        public static string randomWord(int length)
        {
            return RandomNumberGenerator.GetString(Letters, length);
        }
    }
}
