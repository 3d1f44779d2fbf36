namespace Pad2MIDI.Utils
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Turns property values into the text or data Sett stores and back, the same in every
	/// culture.
	/// </summary>
	public sealed class Misc
	{
		public static string GetStringFromValue(object val){
			return TypeDescriptor.GetConverter(val).ConvertToInvariantString(val);
		}

		/// <summary>
		/// Text that does not convert, or a type not listed, gives null. current is not needed here.
		/// </summary>
		public static object GetObjectFromString(string text, Type type, object current){
			switch (type.Name){
				case "Point":
				case "Size":
				case "FormWindowState":
				case "Boolean":
				case "String":
				case "Int32":
				case "Int64":
					try{
						return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
					}
					catch( Exception ){
						return null;
					}
			}
			return null;
		}

		/// <summary>
		/// Only Single values are stored as data, as Conv.SingleData writes them.
		/// </summary>
		public static object GetObjectFromData(byte[] data, Type type, object current){
			if ( type == typeof(float) )
				return BitConverter.ToSingle(data, 0);
			return null;
		}
	}
}
