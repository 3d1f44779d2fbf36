/*
 * Static helpers that turn values which may be missing into usable ones. Null or DBNull from data
 * rows becomes a default, and a missing XML attribute or element becomes an empty string or null.
 * Element text can also be parsed into a nullable bool, double or int. Most readers go through
 * IsDBNull or StringFromNullXmlElement, so both null and DBNull.Value count as missing, and a null
 * element reads as empty text.
 */
namespace Pad2MIDI.Utils
{
	using System;
	using System.Drawing;
	using System.Xml;
	
	public sealed class Null
	{
		public static string XmlAttributeValueFromDBNull( XmlAttribute xAttr){
			if ( xAttr == null ) 
				return "";
			else
				return xAttr.Value;
		}
		
		/// <summary>
		/// Turns a CLR null into DBNull.Value so it can be stored in a DataRow; any other value is
		/// returned unchanged.
		/// </summary>
		public static object NullDBNull(object val){
			if ( val == null ) 
				return DBNull.Value;
			else
				return val;
		}

		public static Point PointFromEmpty(Point val){
			if ( val == Point.Empty ) 
				return new Point(0,0);
			else
				return val;
		}

		public static DateTime NullDateTime(object val){
			return Null.NullDateTime(val, DateTime.Now);

		}
		/// <summary>
		/// Null and DBNull give def, and a DateTime is returned unboxed. Anything else goes to
		/// Convert.ToDateTime, where only an ArgumentException falls back to def; other exceptions
		/// from the conversion reach the caller.
		/// </summary>
		public static DateTime NullDateTime(object val, DateTime def){
			if ( IsDBNull(val))
				return def;
			if ( val is DateTime ) 
				return (DateTime) val;
			try{
				return Convert.ToDateTime(val);
			}
			catch(ArgumentException){
				return def;
			}
		}
		/// <summary>
		/// A missing element and text that bool.TryParse rejects both give null, so callers can
		/// tell absent or unreadable from false; TryParse accepts True or False in any case.
		/// </summary>
		public static bool? NullBoolFromXmlElement(XmlElement el){
			if ( el != null ){
				bool res;
				if ( bool.TryParse(el.InnerText, out res) ){
					return res;
				}
			}
			return null;
		}
		/// <summary>
		/// A missing element and one with empty InnerText both give null; whitespace-only text is
		/// returned as it is.
		/// </summary>
		public static string NullStringFromXmlElement(XmlElement el){
			if ( el == null ){
				return null;
			}
			else{
				string val = StringFromNullXmlElement(el);
				if ( val.Length > 0 ){
					return val;
				}
				else
					return null;
			}
		}

		public static double? NullDoubleFromXmlElement(XmlElement el){
			if ( el == null ){
				return null;
			}
			else{
				string val = StringFromNullXmlElement(el);
				// Rewrites either decimal mark to the current culture's mark before parsing. Under
				// a culture using "," the text "2.5" becomes "2,5", and under one using "." the
				// text "2,5" becomes "2.5", so both parse to 2.5. Group separators are rewritten
				// the same way, so "1,000" under a "." culture parses as 1.
				if ( System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ){
					val = val.Replace( ".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator );
				}
				else{
					val = val.Replace( ",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator );
				}
				if ( val.Length == 0 ){
					return null;
				}
				else{
					double nVal;
					if ( double.TryParse(val, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out nVal) ){
						return nVal;
					}
					else{
						return null;
					}
				}
			}
		
		}
		/// <summary>
		/// NumberStyles.Integer accepts only an optional sign and surrounding whitespace, so "7"
		/// gives 7 while "7.5" gives null. Convert.ToInt32 throws OverflowException beyond the int
		/// range.
		/// </summary>
		public static int? NullIntFromXmlElement(XmlElement el){
			if ( el == null ){
				return null;
			}
			else{
				string val = StringFromNullXmlElement(el);
				if ( System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ){
					val = val.Replace( ".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator );
				}
				else{
					val = val.Replace( ",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator );
				}
				if ( val.Length == 0 ){
					return null;
				}
				else{
					double nVal;
					if ( double.TryParse(el.InnerText, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out nVal) ){
						return Convert.ToInt32(nVal);
					}
					else{
						return null;
					}
				}
			}
		}
		/// <summary>
		/// Unlike NullIntFromXmlElement, this accepts a null element, which reads as empty text and
		/// gives 0. Unparsable text also gives 0, so a stored 0 cannot be told apart from a missing
		/// value.
		/// </summary>
		public static int IntFromNullXmlElement(XmlElement el){
			
			string val = StringFromNullXmlElement(el);
			if ( System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ){
				val = val.Replace( ".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator );
			}
			else{
				val = val.Replace( ",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator );
			}
			if ( val.Length == 0 ){
				return 0;
			}
			else{
				double nVal;
				if ( double.TryParse(el.InnerText, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out nVal) ){
					return Convert.ToInt32(nVal);
				}
				else{
					return 0;
				}
			}
		}

		public static string StringFromNullXmlAttribute(XmlAttribute at){
			if ( at == null ){
				return "";
			}
			return at.Value;
		}

		public static string StringFromNullXmlElement(XmlElement el){
			return StringFromNullXmlElement(el, "");
		}

		public static string StringFromNullXmlElement(XmlElement el, string defaultValue){
			if( el == null ){
				return defaultValue;
			}
			return el.InnerText;
		}
		public static string StringFromDBNull(object val){
			return Null.StringFromDBNull(val, "", false);
		}
		/// <summary>
		/// With defaultIfEmpty set, whitespace-only content also yields defaultValue; any other
		/// content is returned untrimmed, so " a " stays " a ".
		/// </summary>
		public static string StringFromDBNull(object val, string defaultValue, bool defaultIfEmpty){
			if( IsDBNull(val) )
				return defaultValue;
			else{
				if ( defaultIfEmpty )
					if ( val.ToString().Trim().Length == 0 )
						return defaultValue;
				return Convert.ToString(val);
			}
		}
		public static bool BoolFromDBNull(object val){
			return Null.BoolFromDBNull(val, false);
		}
		/// <summary>
		/// Convert.ToBoolean accepts bools, numbers (where nonzero is true) and the strings True or
		/// False in any case; other strings throw FormatException.
		/// </summary>
		public static bool BoolFromDBNull(object val, bool defaultValue){
			if( IsDBNull(val) )
				return defaultValue;
			else
				return Convert.ToBoolean(val);
		}
		/// <summary>
		/// An empty nullable becomes DBNull.Value; a present value is returned boxed as an int.
		/// </summary>
		public static object NullDBNull(int? val){
			if ( ! val.HasValue )
				return DBNull.Value;
			else
				return val;
		}
		
		public static int IntFromDBNull(object val){
			if( IsDBNull(val) )
				return 0;
			else
				return Convert.ToInt32(val);
		}
		public static int IntFromDBNull( object val, int defaultValue ){
			if( IsDBNull(val) )
				return defaultValue;
			else
				return Convert.ToInt32(val);
		}
		public static float SingleFromDBNull(object val){
			if( IsDBNull(val) )
				return 0;
			else
				return Convert.ToSingle(val);
		}	
		/// <summary>
		/// Both a CLR null and the DBNull.Value singleton count as missing; the other DBNull-aware
		/// helpers here pick their default from this test.
		/// </summary>
		public static bool IsDBNull(object val){
			if ( val == null ){
				return true;
			}
			if ( val == DBNull.Value ){
				return true;
			}
			else 
				return false;
		}
		/// <summary>
		/// Also counts a string that is empty after trimming as missing; values of other types are
		/// missing only when they are null or DBNull.
		/// </summary>
		public static bool IsDBNullEmpty(object val){
			if ( IsDBNull(val) ){
				return true;
			}
			else{
				if ( val is string ){
					if ( ((string)val).Trim().Length == 0 ){
						return true;
					}
				}
				return false;
			}
		}
		public static bool DBNullBool(object val){
			if ( val == null ){
				return false;
			}
			if ( val == DBNull.Value ){
				return false;
			}
			else{
				return Convert.ToBoolean(val);
			}

		}
		/// <summary>
		/// val must not be null, because Trim is called on it; blank text maps to DBNull.Value.
		/// </summary>
		public static object DBNullStringEmpty(string val){
			if ( val.Trim().Length == 0 )
				return DBNull.Value;
			else
				return val;
		}
	}
}
