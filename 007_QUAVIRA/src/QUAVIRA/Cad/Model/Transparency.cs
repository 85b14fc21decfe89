using System;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The transparency of an entity: by layer, by block, or an alpha value. The data word holds
	/// the <see cref="TransparencyType"/> in its high byte (0 by layer, 1 by block, 2 by value)
	/// and the alpha, 0 (clear) to 255 (opaque), in its low byte, as DWG and DXF (group 440)
	/// store it.
	/// </summary>
	public struct Transparency : IEquatable<Transparency>
	{
		/// <summary>
		/// The transparency of the layer.
		/// </summary>
		public static readonly Transparency ByLayer = new Transparency( 0u );
		/// <summary>
		/// The transparency of the block reference.
		/// </summary>
		public static readonly Transparency ByBlock = new Transparency( 0x01000000u );
		/// <summary>
		/// No transparency.
		/// </summary>
		public static readonly Transparency Opaque = Create( 255 );

		private readonly uint data_;

		/// <summary>
		/// A transparency from its data word.
		/// </summary>
		public Transparency( uint data )
		{
			data_ = data;
		}

		/// <summary>
		/// A transparency by value from its alpha, 0 (clear) to 255 (opaque).
		/// </summary>
		public static Transparency Create( byte alpha )
		{
			return new Transparency( 0x02000000u | alpha );
		}

		/// <summary>
		/// The data word.
		/// </summary>
		public uint Data
		{
			get { return data_; }
		}

		/// <summary>
		/// How the transparency is given.
		/// </summary>
		public TransparencyType TransparencyType
		{
			get
			{
				switch ( data_ >> 24 )
				{
					case 0:
						return TransparencyType.ByLayer;
					case 1:
						return TransparencyType.ByBlock;
					default:
						return TransparencyType.ByValue;
				}
			}
		}

		/// <summary>
		/// The alpha, 0 (clear) to 255 (opaque), of a transparency by value.
		/// </summary>
		public byte Alpha
		{
			get { return (byte)data_; }
		}

		public static bool operator ==( Transparency a, Transparency b )
		{
			return a.data_ == b.data_;
		}

		public static bool operator !=( Transparency a, Transparency b )
		{
			return a.data_ != b.data_;
		}

		public bool Equals( Transparency other )
		{
			return data_ == other.data_;
		}

		public override bool Equals( object obj )
		{
			return obj is Transparency && Equals( (Transparency)obj );
		}

		public override int GetHashCode()
		{
			return (int)data_;
		}

		public override string ToString()
		{
			return TransparencyType == TransparencyType.ByValue ? "Alpha " + Alpha : TransparencyType.ToString();
		}
	}
}
