/*
 * These xUnit tests pin how the Null helpers turn database values, XML element text and attributes
 * into typed values, and how they turn values back into DBNull. Elements come from one shared
 * XmlDocument and are never attached to it; they only carry text. The separator test changes the
 * thread culture and restores it afterwards.
 */
namespace Pad2MIDI.Tests
{
	using System;
	using System.Globalization;
	using System.Threading;
	using System.Xml;
	using Pad2MIDI.Utils;
	using Xunit;

	public class NullTests
	{
		/// <summary>
		/// Static and shared by all tests, which only call CreateElement and CreateAttribute on it.
		/// </summary>
		static XmlDocument doc = new XmlDocument();

		static XmlElement Element(string text) {
			XmlElement el = doc.CreateElement("e");
			el.InnerText = text;
			return el;
		}

		[Fact]
		public void DatabaseValuesAreRead() {
			Assert.True(Null.IsDBNull(null));
			Assert.True(Null.IsDBNull(DBNull.Value));
			// An empty string does not count as DBNull, but whitespace counts as empty for
			// IsDBNullEmpty. Zero does not count as empty.
			Assert.False(Null.IsDBNull(""));
			Assert.True(Null.IsDBNullEmpty(" "));
			Assert.False(Null.IsDBNullEmpty(0));
			Assert.Equal("", Null.StringFromDBNull(DBNull.Value));
			// The third argument decides whether whitespace-only text falls back to the default.
			// Text with content keeps its surrounding spaces untouched.
			Assert.Equal(" ", Null.StringFromDBNull(" ", "def", false));
			Assert.Equal("def", Null.StringFromDBNull(" ", "def", true));
			Assert.Equal(" a ", Null.StringFromDBNull(" a ", "def", true));
			Assert.Equal(0, Null.IntFromDBNull(DBNull.Value));
			Assert.Equal(7, Null.IntFromDBNull(null, 7));
			// A long of 5 is narrowed to an int, and the string "True" below is parsed as a bool.
			Assert.Equal(5, Null.IntFromDBNull(5L));
			Assert.False(Null.BoolFromDBNull(DBNull.Value));
			Assert.True(Null.BoolFromDBNull(null, true));
			Assert.True(Null.BoolFromDBNull("True"));
			Assert.False(Null.DBNullBool(DBNull.Value));
			Assert.True(Null.DBNullBool(1));
			Assert.Equal(0f, Null.SingleFromDBNull(null));
			// A double of 1.5 comes back as a float, and null gives 0.
			Assert.Equal(1.5f, Null.SingleFromDBNull(1.5));
			DateTime day = new DateTime(2020, 1, 2);
			Assert.Equal(day, Null.NullDateTime(DBNull.Value, day));
			Assert.Equal(day, Null.NullDateTime(day, DateTime.MinValue));
			// Only "later than day" is asserted, so the exact fallback date for null is not pinned
			// here.
			Assert.True(Null.NullDateTime(null) > day);
		}

		[Fact]
		public void DatabaseValuesAreWritten() {
			// The casts choose between the object overload and the nullable int overload.
			Assert.Equal(DBNull.Value, Null.NullDBNull((object) null));
			Assert.Equal("a", Null.NullDBNull((object) "a"));
			Assert.Equal(DBNull.Value, Null.NullDBNull((int?) null));
			Assert.Equal(3, Null.NullDBNull((int?) 3));
			Assert.Equal(DBNull.Value, Null.DBNullStringEmpty(" "));
			Assert.Equal("a", Null.DBNullStringEmpty("a"));
		}

		[Theory]
		[InlineData("en-US")]
		[InlineData("de-DE")]
		public void DoublesReadWithEitherSeparator(string culture) {
			// CurrentCulture belongs to the thread, so the finally block puts it back before other
			// tests on this thread run. The test runs under en-US, which uses "." as the decimal
			// separator, and under de-DE, which uses ",". Both texts must give 1.5 in both
			// cultures.
			CultureInfo old = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
			try{
				Assert.Equal(1.5, Null.NullDoubleFromXmlElement(Element("1,5")));
				Assert.Equal(1.5, Null.NullDoubleFromXmlElement(Element("1.5")));
				Assert.Null(Null.NullDoubleFromXmlElement(Element("")));
				Assert.Null(Null.NullDoubleFromXmlElement(Element("x")));
				Assert.Null(Null.NullDoubleFromXmlElement(null));
			}
			finally{
				Thread.CurrentThread.CurrentCulture = old;
			}
		}

		[Fact]
		public void XmlValuesAreRead() {
			Assert.Null(Null.NullIntFromXmlElement(null));
			Assert.Equal(42, Null.NullIntFromXmlElement(Element("42")));
			// "2.5" is not an integer. The nullable reader returns null, while
			// IntFromNullXmlElement falls back to 0.
			Assert.Null(Null.NullIntFromXmlElement(Element("2.5")));
			Assert.Equal(0, Null.IntFromNullXmlElement(null));
			Assert.Equal(0, Null.IntFromNullXmlElement(Element("2.5")));
			Assert.Equal(42, Null.IntFromNullXmlElement(Element("42")));
			Assert.True(Null.NullBoolFromXmlElement(Element("True")));
			// Only the "True" spelling parses. "yes" gives null.
			Assert.Null(Null.NullBoolFromXmlElement(Element("yes")));
			Assert.Null(Null.NullBoolFromXmlElement(null));
			// Empty text gives null from the nullable reader. The String-from-null readers give ""
			// or the supplied default.
			Assert.Null(Null.NullStringFromXmlElement(Element("")));
			Assert.Null(Null.NullStringFromXmlElement(null));
			Assert.Equal("a", Null.NullStringFromXmlElement(Element("a")));
			Assert.Equal("", Null.StringFromNullXmlElement(null));
			Assert.Equal("def", Null.StringFromNullXmlElement(null, "def"));
			XmlAttribute attr = doc.CreateAttribute("a");
			attr.Value = "v";
			Assert.Equal("", Null.StringFromNullXmlAttribute(null));
			Assert.Equal("v", Null.StringFromNullXmlAttribute(attr));
			// For these inputs it matches StringFromNullXmlAttribute: null gives "" and an
			// attribute gives its value.
			Assert.Equal("", Null.XmlAttributeValueFromDBNull(null));
			Assert.Equal("v", Null.XmlAttributeValueFromDBNull(attr));
		}
	}
}
