using System;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The colour of an entity: by layer, by block, an index into the indexed colour table or a
	/// red, green and blue value. Unlike <see cref="Color"/> it carries no colour book name; an
	/// entity keeps a named colour in its <see cref="DxfEntity.DxfColor"/>. The data word holds
	/// the <see cref="ColorType"/> in its high byte and the index or RGB value below.
	/// </summary>
	public partial struct EntityColor : IEquatable<EntityColor>
	{
		/// <summary>
		/// The colour of the layer.
		/// </summary>
		public static readonly EntityColor ByLayer = new EntityColor( (uint)ColorType.ByLayer << 24 );
		/// <summary>
		/// The colour of the block reference.
		/// </summary>
		public static readonly EntityColor ByBlock = new EntityColor( (uint)ColorType.ByBlock << 24 );
		/// <summary>
		/// No colour.
		/// </summary>
		public static readonly EntityColor None = new EntityColor( (uint)ColorType.None << 24 );

		private readonly uint data_;

		private EntityColor( uint data )
		{
			data_ = data;
		}

		/// <summary>
		/// A colour from the indexed colour table (1 to 255); 0 gives by block and 256 by layer.
		/// </summary>
		public static EntityColor CreateFromColorIndex( short colorIndex )
		{
			return new EntityColor( Color.CreateFromColorIndex( colorIndex ).Data );
		}

		/// <summary>
		/// A colour from its red, green and blue bytes, 0xRRGGBB.
		/// </summary>
		public static EntityColor CreateFromRgb( int rgb )
		{
			return new EntityColor( Color.CreateFromRgb( rgb ).Data );
		}

		/// <summary>
		/// A colour from its data word.
		/// </summary>
		public static EntityColor CreateFromData( uint data )
		{
			return new EntityColor( data );
		}

		/// <summary>
		/// The entity colour of a colour; its book and name are dropped.
		/// </summary>
		public static EntityColor CreateFrom( Color color )
		{
			return new EntityColor( color.Data );
		}

		/// <summary>
		/// The RGB entity colour of a screen colour; its alpha is dropped.
		/// </summary>
		public static EntityColor CreateFrom( System.Drawing.Color color )
		{
			return CreateFromRgb( color.ToArgb() & 0xFFFFFF );
		}

		/// <summary>
		/// The data word: the colour type in the high byte, the index or RGB value below.
		/// </summary>
		public uint Data
		{
			get { return data_; }
		}

		/// <summary>
		/// How the colour is given.
		/// </summary>
		public ColorType ColorType
		{
			get { return (ColorType)( data_ >> 24 ); }
		}

		/// <summary>
		/// The index in the indexed colour table: 0 for by block, 256 for by layer, 257 for none.
		/// </summary>
		public short ColorIndex
		{
			get { return Color.CreateFromData( data_ ).ColorIndex; }
		}

		/// <summary>
		/// The red, green and blue value, 0xRRGGBB, of an RGB colour.
		/// </summary>
		public int Rgb
		{
			get { return (int)( data_ & 0xFFFFFF ); }
		}

		public static bool operator ==( EntityColor a, EntityColor b )
		{
			return a.data_ == b.data_;
		}

		public static bool operator !=( EntityColor a, EntityColor b )
		{
			return a.data_ != b.data_;
		}

		public bool Equals( EntityColor other )
		{
			return data_ == other.data_;
		}

		public override bool Equals( object obj )
		{
			return obj is EntityColor && Equals( (EntityColor)obj );
		}

		public override int GetHashCode()
		{
			return (int)data_;
		}

		public override string ToString()
		{
			return Color.CreateFromData( data_ ).ToString();
		}
	}
}
