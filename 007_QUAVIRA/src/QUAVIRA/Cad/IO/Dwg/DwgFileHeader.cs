/*
 * Holds the values of a DWG file header as plain settable properties, with defaults from the
 * constructor: format revision 2, secondary revision 3, signature, marker and key name from
 * StringLookup, a description built around the key name, and three 16-byte key buffers. The
 * getters return the stored arrays themselves, so changes made through a returned buffer alter the
 * header.
 */
namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Data of a DWG file header.
	/// </summary>
	internal class DwgFileHeader
	{
		private uint formatRevision;
		private string signature;
		private uint secondaryRevision;
		private byte[] keyBufferOne;
		private string keyName;
		private byte[] keyBufferTwo;
		private string marker;
		private byte[] keyBufferThree;
		private string description;

		public DwgFileHeader()
		{
			formatRevision = 2u;
			signature = StringLookup.GetString(81707);
			secondaryRevision = 3u;
			marker = StringLookup.GetString(81691);
			keyName = StringLookup.GetString(78017);
			// The key name is inserted twice, so it must be assigned before this line; setting
			// KeyName later does not rebuild Description.
			description = StringLookup.GetString(78004) + keyName + StringLookup.GetString(77953) + keyName + StringLookup.GetString(77948);
			keyBufferOne = new byte[16];
			keyBufferTwo = new byte[16];
			keyBufferThree = new byte[16];
		}

		public uint FormatRevision
		{
			get { return formatRevision; }
			set { formatRevision = value; }
		}

		public string Signature
		{
			get { return signature; }
			set { signature = value; }
		}

		public uint SecondaryRevision
		{
			get { return secondaryRevision; }
			set { secondaryRevision = value; }
		}

		public byte[] KeyBufferOne
		{
			get { return keyBufferOne; }
			set { keyBufferOne = value; }
		}

		public string KeyName
		{
			get { return keyName; }
			set { keyName = value; }
		}

		public byte[] KeyBufferTwo
		{
			get { return keyBufferTwo; }
			set { keyBufferTwo = value; }
		}

		public string Marker
		{
			get { return marker; }
			set { marker = value; }
		}

		public byte[] KeyBufferThree
		{
			get { return keyBufferThree; }
			set { keyBufferThree = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
	}
}
