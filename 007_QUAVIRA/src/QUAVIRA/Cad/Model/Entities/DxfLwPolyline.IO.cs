using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfLwPolyline
	{
		/// <summary>
		/// Bits of the DWG record's flag word: which optional values follow.
		/// </summary>
		const short HasNormal = 1, HasThickness = 2, HasConstantWidth = 4, HasElevation = 8, HasBulges = 16, HasWidths = 32;

		/// <summary>
		/// Writes the polyline's own DWG data (after the entity header): a flag word telling
		/// which values follow (the polyline flags shifted above the value bits), the values,
		/// the vertex count, the points, then the bulges and widths where any is set.
		/// </summary>
		internal void Write( DwgBitWriter writer )
		{
			bool hasBulges = false, hasWidths = false;
			foreach ( Vertex vertex in vertices_ )
			{
				hasBulges |= vertex.Bulge != 0;
				hasWidths |= vertex.StartWidth != 0 || vertex.EndWidth != 0;
			}
			short flags = (short)( ( zAxis_ != Vector3D.ZAxis ? HasNormal : 0 ) | ( thickness_ != 0 ? HasThickness : 0 ) |
				( constantWidth_ != 0 ? HasConstantWidth : 0 ) | ( elevation_ != 0 ? HasElevation : 0 ) |
				( hasBulges ? HasBulges : 0 ) | ( hasWidths ? HasWidths : 0 ) | ( (int)rawFlags_ << 8 ) );
			writer.WriteBitShort( flags );
			if ( constantWidth_ != 0 )
				writer.WriteBitDouble( constantWidth_ );
			if ( elevation_ != 0 )
				writer.WriteBitDouble( elevation_ );
			if ( thickness_ != 0 )
				writer.WriteBitDouble( thickness_ );
			if ( zAxis_ != Vector3D.ZAxis )
				writer.WriteVector3D( zAxis_ );
			writer.WriteBitLong( vertices_.Count );
			foreach ( Vertex vertex in vertices_ )
				writer.WriteRawPoint2D( vertex.Position );
			if ( hasBulges )
				foreach ( Vertex vertex in vertices_ )
					writer.WriteBitDouble( vertex.Bulge );
			if ( hasWidths )
				foreach ( Vertex vertex in vertices_ )
				{
					writer.WriteBitDouble( vertex.StartWidth );
					writer.WriteBitDouble( vertex.EndWidth );
				}
		}

		/// <summary>
		/// Reads the polyline's own DWG data, as <see cref="Write"/> writes it.
		/// </summary>
		internal override void ReadDwgData( DwgEntityReader reader, HandledObjectBuilder builder )
		{
			base.ReadDwgData( reader, builder );
			DwgBitReader stream = reader.CurrentStream;
			short flags = stream.ReadBitShort();
			rawFlags_ = (PolylineFlags)( ( flags >> 8 ) & 0xff );
			if ( ( flags & HasConstantWidth ) != 0 )
				constantWidth_ = stream.ReadBitDouble();
			if ( ( flags & HasElevation ) != 0 )
				elevation_ = stream.ReadBitDouble();
			if ( ( flags & HasThickness ) != 0 )
				thickness_ = stream.ReadBitDouble();
			if ( ( flags & HasNormal ) != 0 )
				zAxis_ = stream.ReadVector3D();
			int count = stream.ReadBitLong();
			for ( int i = 0; i < count; ++i )
				vertices_.Add( new Vertex( stream.ReadRawPoint2D() ) );
			if ( ( flags & HasBulges ) != 0 )
				foreach ( Vertex vertex in vertices_ )
					vertex.Bulge = stream.ReadBitDouble();
			if ( ( flags & HasWidths ) != 0 )
				foreach ( Vertex vertex in vertices_ )
				{
					vertex.StartWidth = stream.ReadBitDouble();
					vertex.EndWidth = stream.ReadBitDouble();
				}
		}

		public partial class Vertex
		{
			/// <summary>
			/// Constructor taking the position's coordinates.
			/// </summary>
			public Vertex( double x, double y )
				: this( new Point2D( x, y ) )
			{
			}

			/// <summary>
			/// The position's X coordinate.
			/// </summary>
			public double X
			{
				get => position_.X;
				set => position_ = new Point2D( value, position_.Y );
			}

			/// <summary>
			/// The position's Y coordinate.
			/// </summary>
			public double Y
			{
				get => position_.Y;
				set => position_ = new Point2D( position_.X, value );
			}
		}
	}
}
