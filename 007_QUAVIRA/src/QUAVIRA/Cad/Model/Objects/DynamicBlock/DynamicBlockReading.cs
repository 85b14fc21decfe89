using System;
using System.Globalization;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// The DXF groups every dynamic block object has beside its own: the handle (5), the owner
	/// (330), the extension dictionary and reactors (102) and extended data (1001).
	/// </summary>
	internal static class DynamicBlockReading
	{
		/// <summary>
		/// Reads the current group into <paramref name="dxfObject"/> when it is one of the
		/// common ones and moves past it; false leaves the reader where it is.
		/// </summary>
		internal static bool TryReadCommonGroup( DxfObject dxfObject, DxfReader reader, ObjectBuilder builder )
		{
			GroupValue token = reader.CurrentToken;
			switch ( token.GroupCode )
			{
				case 5:
					if ( token.Value is string )
						dxfObject.SetHandle( (string)token.Value );
					else
						dxfObject.SetHandle( Convert.ToUInt64( token.Value, CultureInfo.InvariantCulture ) );
					break;
				case 330:
					builder.OwnerHandle = Convert.ToUInt64( token.Value, CultureInfo.InvariantCulture );
					break;
				case 102:
					DxfHandledObject.ReadExtensionDictionary( reader, builder );
					break;
				case 1001:
					DxfAppId appId;
					reader.Model.AppIds.TryGetValue( (string)token.Value, out appId );
					dxfObject.ExtendedDataCollection.Add( new DxfExtendedData( appId, DxfExtendedData.ValueCollection.Read( builder, reader ) ) );
					return true;
				default:
					return false;
			}
			reader.AdvanceToken();
			return true;
		}

		/// <summary>
		/// Reads the common groups that come before the object's first subclass marker (100).
		/// </summary>
		internal static void ReadHeader( DxfObject dxfObject, DxfReader reader, ObjectBuilder builder )
		{
			while ( reader.CurrentToken.GroupCode != 100 && reader.CurrentToken.GroupCode != 0 )
				if ( !TryReadCommonGroup( dxfObject, reader, builder ) )
					reader.AdvanceToken();
		}
	}

	public abstract partial class DxfEvalGraphExpression
	{
		/// <summary>
		/// Reads the current group when it is one every object has (handle, owner, extension
		/// dictionary, extended data) and moves past it; false leaves the reader where it is.
		/// </summary>
		internal bool HandleCommonSubentities( DxfReader reader, ObjectBuilder builder )
		{
			return DynamicBlockReading.TryReadCommonGroup( this, reader, builder );
		}

		/// <inheritdoc cref="HandleCommonSubentities" />
		internal bool ReadExtendedObject( DxfReader reader, ObjectBuilder builder )
		{
			return DynamicBlockReading.TryReadCommonGroup( this, reader, builder );
		}

		/// <summary>
		/// Reads the common groups before the expression's subclass marker.
		/// </summary>
		internal void ReadStatistics( DxfReader reader, ObjectBuilder builder )
		{
			DynamicBlockReading.ReadHeader( this, reader, builder );
		}
	}

	public partial class DxfEvalGraph
	{
		/// <inheritdoc cref="DxfEvalGraphExpression.HandleCommonSubentities" />
		internal bool ReadExtendedObject( DxfReader reader, ObjectBuilder builder )
		{
			return DynamicBlockReading.TryReadCommonGroup( this, reader, builder );
		}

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

	public partial class DxfBlockPurgePreventer
	{
		/// <summary>
		/// Reads the common groups before the object's subclass marker.
		/// </summary>
		internal void BeginReadDxf( DxfReader reader, ObjectBuilder builder )
		{
			DynamicBlockReading.ReadHeader( this, reader, builder );
		}

		/// <inheritdoc cref="DxfEvalGraphExpression.HandleCommonSubentities" />
		internal bool HandleCommonSubentities( DxfReader reader, ObjectBuilder builder )
		{
			return DynamicBlockReading.TryReadCommonGroup( this, reader, builder );
		}
	}

	public partial class DxfBlockRepresentationData
	{
		/// <inheritdoc cref="DxfBlockPurgePreventer.BeginReadDxf" />
		internal void BeginReadDxf( DxfReader reader, ObjectBuilder builder )
		{
			DynamicBlockReading.ReadHeader( this, reader, builder );
		}

		/// <inheritdoc cref="DxfEvalGraphExpression.HandleCommonSubentities" />
		internal bool HandleCommonSubentities( DxfReader reader, ObjectBuilder builder )
		{
			return DynamicBlockReading.TryReadCommonGroup( this, reader, builder );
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
