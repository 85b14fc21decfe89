namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// The bytes of a value, highest first, as the handles of the extended data are stored.
	/// </summary>
	internal static class BigEndianBitConverter
	{
		public static byte[] GetBytes( ulong value )
		{
			byte[] bytes = new byte[8];
			for ( int i = 7; i >= 0; i-- )
			{
				bytes[i] = (byte)value;
				value >>= 8;
			}
			return bytes;
		}
	}
}
