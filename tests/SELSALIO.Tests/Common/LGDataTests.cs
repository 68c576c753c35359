/*
 * Checks LGData, the XML packet wrapper, and the protocol encodings in LGCommon through round
 * trips. A packet is parsed, edited through dotted paths, written back compactly and parsed again.
 * Lookups of absent attributes or nodes, and unparsable text, answer null or zero instead of
 * throwing. Error codes come from an error element or an error attribute.
 */
using SELSALIO.Common;
using Xunit;

namespace SELSALIO.Tests.Common
{
	public class LGDataTests
	{
		[Fact]
		public void ParseEditByPathAndCompactRoundTrip()
		{
			LGData pack = LGData.lgDataFromString(
				"<?xml version=\"1.0\"?>\n<pack len='00000000' seq=\"1\">\n  <msg_stc id=\"3\" path=\"/a\">\n    <user id=\"7\"/>\n  </msg_stc>\n</pack>");

			pack.attrSet("len", "00000123");                  // keeps its place
			pack.attrAdd("msg_stc.user.balance", 150L);        // last segment is the attribute
			// The title's quote, angle brackets and ampersand must be escaped, and the expected
			// output writes the Cyrillic letter as a hex reference.
			pack.nodeAdd("msg_stc.room").attrAddStr("title", "a&b<\"Ж\">");
			pack.nodeAdd(LGData.lgData("cmd"), "msg_stc");

			string s = pack.toString();
			// The XML declaration and the indentation whitespace are dropped in the compact form.
			Assert.Equal("<pack len=\"00000123\" seq=\"1\"><msg_stc id=\"3\" path=\"/a\"><user id=\"7\" balance=\"150\"/>"
				+ "<room title=\"a&amp;b&lt;&quot;&#x416;&quot;&gt;\"/><cmd/></msg_stc></pack>", s);
			Assert.Equal(s.Length, LGCommon.stringToBytes(s).Length);   // the socket framing counts bytes
			Assert.Equal("a&b<\"Ж\">", LGData.lgDataFromString(s).attrStr("msg_stc.room.title"));
			// node(0) is the first child, user, even after room and cmd were added.
			Assert.Equal(150, pack.node("msg_stc").node(0).attrInt("balance"));
			Assert.Equal("Ru", LGData.lgDataFromString("<d><ru>Ru</ru></d>").node("ru").data());
		}

		[Fact]
		public void MissingThingsAnswerNullOrZero()
		{
			LGData d = LGData.lgDataFromString("<msg_stc id=\"1\"><user id=\"x\"/></msg_stc>");

			Assert.Null(d.attrStr("user.nick"));
			Assert.Null(d.attrStr("room.id"));
			Assert.Equal(0, d.attrInt("error"));
			// A non-numeric id reads as 0, like a missing attribute.
			Assert.Equal(0, d.attrInt("user.id"));
			Assert.Null(d.node("user.place"));
			Assert.Null(d.node(1));
			Assert.False(d.isError());
			Assert.Null(LGData.lgDataFromString("pack is not xml"));

			LGData error = LGData.lgDataFromString("<error code=\"4\"/>");
			Assert.True(error.isError());
			Assert.Equal(4, error.error());
			Assert.Equal(7, LGData.lgDataFromString("<msg_ptc error=\"7\" code=\"4\"/>").error());
		}

		[Fact]
		public void ProtocolEncodings()
		{
			string text = "a b+&Ж";
			// Spaces encode as %20, but decoding also turns + into a space.
			Assert.Equal("a%20b%2B%26%D0%96", LGCommon.urlEncode(text));
			Assert.Equal(text, LGCommon.urlDecode(LGCommon.urlEncode(text)));
			Assert.Equal("a b", LGCommon.urlDecode("a+b"));

			// xor with the key's bytes in turn, two upper-case hex digits a byte
			Assert.Equal("5A5049", LGCommon.xorEncode2("150", "key"));
			Assert.Equal(150, LGCommon.balanceDecode("5A5049", "key"));
			Assert.Equal(0, LGCommon.balanceDecode(null, "key"));

			Assert.Equal(12, "12".stringToInt());
			// "1x" gives 0, not 1, because the whole string must be a number.
			Assert.Equal(0, LGCommon.stringToInt("1x"));
			Assert.Equal(0, LGCommon.stringToInt(null));
		}
	}
}
