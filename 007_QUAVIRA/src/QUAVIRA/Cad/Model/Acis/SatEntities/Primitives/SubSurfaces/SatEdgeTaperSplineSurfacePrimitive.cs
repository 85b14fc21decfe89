using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Abstract base class for taper primitives with an edge restriction line.
	/// </summary>
	public abstract class SatEdgeTaperSplineSurfacePrimitive : SatBaseTaperSplineSurfacePrimitive
	{
		/// <summary>
		/// The exactness is read between the base data and the direction; the overrides below are
		/// empty so the base does not read it again.
		/// </summary>
		internal override void ReadContent( SatReaderBase a )
		{
			base.ReadContent( a );
			base.ReadContentBinaryFormat( a );
			// The direction is stored only from version 3.0 gate 38; older files leave it at its
			// previous value.
			if ( a.Version >= AcisFormat.AcisVersion3_0_Gate38 )
				direction = a.ReadVector();
		}

		internal override void WriteContent( SatWriterBase a )
		{
			base.WriteContent( a );
			base.WriteFlag( a );
			if ( a.Version >= AcisFormat.AcisVersion3_0_Gate38 )
				a.WriteVector( direction );
		}

		internal override void ReadContentBinaryFormat( SatReaderBase a )
		{
			// Left empty on purpose.
		}

		internal override void WriteFlag( SatWriterBase a )
		{
			// Left empty on purpose.
		}

		/// <summary>
		/// Default constructor of SatEdgeTaperSplineSurfacePrimitive taking no arguments.
		/// </summary>
		protected SatEdgeTaperSplineSurfacePrimitive()
		{
		}
	}
}
