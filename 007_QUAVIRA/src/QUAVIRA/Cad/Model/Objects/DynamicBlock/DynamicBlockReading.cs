using System;
using System.Globalization;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	public partial class DxfEvalGraph
	{
		public partial class GraphNodeId
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			public GraphNodeId()
			{
			}

			/// <summary>
			/// Constructor taking the node's id.
			/// </summary>
			public GraphNodeId( int id )
			{
				id_ = id;
			}
		}
	}

	public partial class DxfBlockParametersValueSet
	{
		/// <summary>
		/// Writes the value set to a DWG record, as the DWG reader reads it: the flags, the
		/// bounds, the increment and the list of values.
		/// </summary>
		internal void Write( DwgBitWriter writer )
		{
			writer.WriteBitLong( ValueSetFlags );
			writer.WriteBitDouble( BoundedBelow );
			writer.WriteBitDouble( BoundedAbove );
			writer.WriteBitDouble( Increment );
			writer.WriteBitLong( List == null ? 0 : List.Length );
			if ( List != null )
				foreach ( double value in List )
					writer.WriteBitDouble( value );
		}
	}
}
