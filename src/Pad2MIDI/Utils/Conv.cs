namespace Pad2MIDI.Utils
{
	using System;

	/// <summary>
	/// Turns values into the bytes that Sett keeps in a setting's DataValue.
	/// </summary>
	public sealed class Conv
	{
		public static byte[] SingleData(float val){
			return BitConverter.GetBytes(val);
		}
	}
}
