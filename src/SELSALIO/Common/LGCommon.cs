using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SELSALIO.Common {
	/// <summary>
	/// Shared helpers: time, text and number conversions, the encodings of the protocol,
	/// formatting, random words, the country/language/gender tables and the log buffer.
	/// </summary>
	public static class LGCommon {
		static readonly Random s_rnd = new Random();

		#region time
		/// <summary>Milliseconds since the Unix epoch (never 0).</summary>
		public static long now() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>Local time now, "yyyy-MM-dd HH:mm:ss".</summary>
		public static string nowDateTime() {
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>A server (UTC) date and time in local time, "yyyy-MM-dd HH:mm:ss"; text that is not a date is given back as it is.</summary>
		public static string localDateTime(string s) {
			DateTime t;
			if(!DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out t)) {
				return s;
			}
			return t.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
		#endregion

		#region dates ("yyyy-MM-dd", as the profile's birthday)
		public static string getDate(string y, string m, string d) {
			return stringToInt(y).ToString("0000") + "-" + stringToInt(m).ToString("00") + "-" + stringToInt(d).ToString("00");
		}

		public static string getYearFromDate(string date) {
			return datePart(date, 0);
		}

		public static string getMonthFromDate(string date) {
			return datePart(date, 1);
		}

		public static string getDayFromDate(string date) {
			return datePart(date, 2);
		}

		// the i-th number of "yyyy-MM-dd" without leading zeros ("3" for "03"), or empty
		static string datePart(string date, int i) {
			string[] parts = (date != null) ? date.Split('-') : new string[0];
			return (i < parts.Length) ? stringToInt(parts[i]).ToString() : string.Empty;
		}

		static readonly string[] s_months = {
			"January", "February", "March", "April", "May", "June",
			"July", "August", "September", "October", "November", "December"
		};

		/// <summary>The month's name for "1".."12", else empty.</summary>
		public static string MonthById(string id) {
			int m = stringToInt(id);
			return (m >= 1 && m <= 12) ? s_months[m - 1] : string.Empty;
		}
		#endregion

		#region conversions
		/// <summary>The number in s, 0 for null or a text that is not a number.</summary>
		public static int stringToInt(this string s) {
			int v;
			return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		public static long stringToLong(string s) {
			long v;
			return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		/// <summary>"1.99" is 1.99 (a point, whatever the culture); 0 when not a number.</summary>
		public static double stringToDouble(string s) {
			double v;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		/// <summary>UTF-8 bytes (none for null).</summary>
		public static byte[] stringToBytes(string s) {
			return (s != null) ? Encoding.UTF8.GetBytes(s) : new byte[0];
		}

		/// <summary>UTF-8 text of the bytes (empty for null).</summary>
		public static string bytesToString(byte[] bytes) {
			return (bytes != null) ? Encoding.UTF8.GetString(bytes) : string.Empty;
		}

		/// <summary>UTF-8 text of the first length bytes.</summary>
		public static string bytesToString(byte[] bytes, int length) {
			return (bytes != null) ? Encoding.UTF8.GetString(bytes, 0, Math.Min(length, bytes.Length)) : string.Empty;
		}

		/// <summary>
		/// URL encoding of the protocol: the UTF-8 bytes of s, every byte other than A-Z a-z 0-9
		/// - _ . ~ written as %XX (upper-case hex); a space is %20. Null stays null.
		/// </summary>
		public static string urlEncode(string s) {
			return (s != null) ? Uri.EscapeDataString(s) : null;
		}

		/// <summary>Reverse of urlEncode: %XX are UTF-8 bytes, and "+" is a space as well. Null stays null.</summary>
		public static string urlDecode(string s) {
			return (s != null) ? Uri.UnescapeDataString(s.Replace('+', ' ')) : null;
		}
		#endregion

		#region protocol encodings
		/// <summary>
		/// The hash of the game-center logon: the UTF-8 bytes of s, byte i XOR-ed with byte
		/// (i mod key length) of the UTF-8 key (no XOR when the key is null or empty), each
		/// written as two upper-case hex digits. xorEncode2("AB", "k") is "2A29". Null s gives "".
		/// </summary>
		public static string xorEncode2(string s, string key) {
			byte[] b = xor(stringToBytes(s), key);
			StringBuilder sb = new StringBuilder(b.Length * 2);
			foreach(byte x in b) {
				sb.Append(x.ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The balance sent by the server in "user.balance": the decimal number encoded with the
		/// session key as xorEncode2(number, key) (two hex digits a byte, either case). 0 when
		/// the text is missing or not in that form.
		/// </summary>
		public static long balanceDecode(string s, string key) {
			if(s == null || s.Length % 2 != 0) {
				return 0;
			}
			byte[] b = new byte[s.Length / 2];
			for(int i = 0; i < b.Length; i++) {
				if(!byte.TryParse(s.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b[i])) {
					return 0;
				}
			}
			return stringToLong(bytesToString(xor(b, key)));
		}

		static byte[] xor(byte[] b, string key) {
			byte[] k = stringToBytes(key);
			for(int i = 0; k.Length > 0 && i < b.Length; i++) {
				b[i] ^= k[i % k.Length];
			}
			return b;
		}
		#endregion

		#region formatting and random
		/// <summary>Seconds as "m:ss" (90 is "1:30").</summary>
		public static string timeFormatted(int seconds) {
			return (seconds / 60).ToString() + ":" + (seconds % 60).ToString("00");
		}

		/// <summary>Thousands separated by spaces (1500000 is "1 500 000").</summary>
		public static string moneyFormatted(long money) {
			NumberFormatInfo f = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			f.NumberGroupSeparator = " ";
			return money.ToString("#,0", f);
		}

		/// <summary>A random word of length lower-case letters and digits.</summary>
		public static string getRndWord(int length) {
			const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
			StringBuilder sb = new StringBuilder(length);
			lock(s_rnd) {
				for(int i = 0; i < length; i++) {
					sb.Append(chars[s_rnd.Next(chars.Length)]);
				}
			}
			return sb.ToString();
		}

		/// <summary>A random number from min up to max - 1.</summary>
		public static int getRnd(int min, int max) {
			lock(s_rnd) {
				return s_rnd.Next(min, max);
			}
		}

		public static bool checkEmail(string email) {
			return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}
		#endregion

		#region tables (id -> name)
		public static Dictionary<string, string> countries = new Dictionary<string, string> {
			{"0", "Unknown"}, {"1", "Russia"}, {"2", "Ukraine"}, {"3", "Belarus"}, {"4", "Kazakhstan"},
			{"5", "Azerbaijan"}, {"6", "Armenia"}, {"7", "Georgia"}, {"8", "Moldova"}, {"9", "Uzbekistan"},
			{"10", "Kyrgyzstan"}, {"11", "Tajikistan"}, {"12", "Turkmenistan"}, {"13", "Latvia"},
			{"14", "Lithuania"}, {"15", "Estonia"}, {"16", "Israel"}, {"17", "Germany"}, {"18", "USA"},
			{"19", "Other"}
		};

		public static Dictionary<string, string> genders = new Dictionary<string, string> {
			{"1", "Male"}, {"2", "Female"}
		};

		public static Dictionary<string, string> gendersWithUnknown = new Dictionary<string, string> {
			{"0", "Unknown"}, {"1", "Male"}, {"2", "Female"}
		};

		public static Dictionary<string, string> languages = new Dictionary<string, string> {
			{"1", "Russian"}, {"2", "English"}
		};

		public static string countryById(string id) {
			return byId(countries, id);
		}

		public static string genderById(string id) {
			return byId(genders, id);
		}

		public static string genderWithUnknownById(string id) {
			return byId(gendersWithUnknown, id);
		}

		public static string languageById(string id) {
			return byId(languages, id);
		}

		// the name of an id, empty when unknown
		static string byId(Dictionary<string, string> table, string id) {
			string name;
			return (id != null && table.TryGetValue(id, out name)) ? name : string.Empty;
		}
		#endregion

		#region log
		/// <summary>The last lines logged, shown on screen by the root object when m_logScreen is set.</summary>
		public static string m_log = string.Empty;
		public static bool m_logScreen = false;

		static readonly ConcurrentQueue<string> s_logQueue = new ConcurrentQueue<string>();

		/// <summary>Queues a line from any thread; logFlush writes it on the main thread.</summary>
		public static void logMsg(string msg) {
			s_logQueue.Enqueue(msg);
		}

		/// <summary>Writes the queued lines to the engine's log and keeps the last 2000 characters in m_log (called every frame).</summary>
		public static void logFlush() {
			string msg;
			while(s_logQueue.TryDequeue(out msg)) {
				UnityEngine.Debug.Log(msg);
				m_log += msg + "\n";
			}
			if(m_log.Length > 2000) {
				m_log = m_log.Substring(m_log.Length - 2000);
			}
		}
		#endregion
	}
}
