using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// How a layer reads itself from DXF and DWG files and writes itself to them.
	/// </summary>
	public partial class DxfLayer
	{
		// Bits of the layer flags (DXF group code 70 and the DWG flags from R2000 on).
		private const short FrozenFlag = 1;
		private const short LockedFlag = 4;
		private const short DwgOffFlag = 2;
		private const short DwgLockedFlag = 8;
		private const short DwgPlotFlag = 16;

		/// <summary>
		/// Reads the layer from a DXF file; the reader stands on its "0 LAYER" group and is left
		/// on the next group 0. The line type is looked up by name among the line types read.
		/// </summary>
		internal void InitializeFromDxf( DxfReader reader )
		{
			LayerBuilder builder = new LayerBuilder( this );
			reader.AddBuilder( builder );
			reader.AdvanceToken();
			while ( reader.CurrentToken.GroupCode != 0 )
			{
				GroupValue token = reader.CurrentToken;
				switch ( token.GroupCode )
				{
					case 2:
						SetName( (string)token.Value );
						break;
					case 70:
						short flags = token.ShortValue;
						frozen_ = ( flags & FrozenFlag ) != 0;
						locked_ = ( flags & LockedFlag ) != 0;
						StandardFlags = (StandardFlags)( flags & ~( FrozenFlag | 2 | LockedFlag ) );
						break;
					case 62:
						short colorIndex = token.ShortValue;
						// A negative index marks a layer that is off.
						enabled_ = colorIndex >= 0;
						color_ = Color.CreateFromColorIndex( System.Math.Abs( colorIndex ) );
						break;
					case 420:
						color_ = Color.CreateFromRgb( Convert.ToInt32( token.Value ) );
						break;
					case 430:
						builder.ColorData = (string)token.Value;
						break;
					case 6:
						DxfLineType lineType;
						if ( reader.Model.LineTypes.TryGetValue( (string)token.Value, out lineType ) )
							LineType = lineType;
						break;
					case 290:
						plotEnabled_ = Convert.ToBoolean( token.Value );
						break;
					case 370:
						lineWeight_ = token.ShortValue;
						break;
					default:
						if ( TryReadCommonGroup( reader, builder ) )
							continue;
						break;
				}
				reader.AdvanceToken();
			}
		}

		/// <summary>
		/// Writes the layer record to a DXF file.
		/// </summary>
		internal override void WriteDxf( DxfWriter writer )
		{
			writer.WriteTag( CommonGroupValues.ZeroCodeValue05 );
			writer.WriteHandledObject( this );
			writer.WriteSubclassMarker( "AcDbSymbolTableRecord" );
			writer.WriteSubclassMarker( "AcDbLayerTableRecord" );
			writer.WriteValue( 2, Name );
			short flags = (short)StandardFlags;
			if ( frozen_ )
				flags |= FrozenFlag;
			if ( locked_ )
				flags |= LockedFlag;
			writer.WriteValue( 70, flags );
			if ( enabled_ )
			{
				writer.WriteColorFull( 62, color_, Color.ByLayer, true, true );
			}
			else
			{
				writer.WriteValue( 62, (short)-DxfIndexedColorSet.GetColorIndex( color_ ) );
			}
			writer.WriteValue( 6, LineType == null ? DxfLineType.ContinuousName : LineType.Name );
			writer.WriteValue( 290, plotEnabled_ );
			writer.WriteValue( 370, lineWeight_ );
		}

		/// <summary>
		/// Reads the layer record from a DWG file.
		/// </summary>
		internal override void ReadDwg( DwgEntityReader reader, HandledObjectBuilder builder )
		{
			reader.ReadNonEntityHeader( builder );
			SetName( reader.TextStream.ReadTextString() );
			reader.ReadTableRecordFlags( this );
			DwgBitReader stream = reader.CurrentStream;
			if ( reader.Context.IsVersion15OrLater )
			{
				short flags = stream.ReadBitShort();
				frozen_ = ( flags & FrozenFlag ) != 0;
				enabled_ = ( flags & DwgOffFlag ) == 0;
				locked_ = ( flags & DwgLockedFlag ) != 0;
				plotEnabled_ = ( flags & DwgPlotFlag ) != 0;
				lineWeight_ = DwgUtilities.FromLineWeightIndex( (short)( ( flags >> 5 ) & 0x1F ) );
			}
			else
			{
				frozen_ = stream.ReadBit();
				enabled_ = stream.ReadBit();
				stream.ReadBit();
				locked_ = stream.ReadBit();
			}
			color_ = stream.ReadColor();
			// The external reference block; then the plot style (R2000 on) and the material (R2007
			// on), none of them kept; then the line type.
			reader.ReadHandleReference();
			if ( reader.Context.IsVersion15OrLater )
				reader.ReadHandleReference();
			if ( reader.Context.IsVersion21OrLater )
				reader.ReadHandleReference();
			( (LayerBuilder)builder ).LineTypeHandle = reader.ReadHandleReference();
		}

		/// <summary>
		/// Writes the layer record to a DWG file.
		/// </summary>
		internal override void WriteReferences( DwgEntityWriter writer, bool handled )
		{
			DwgBitWriter stream = writer.RecordWriter;
			writer.WriteObject( 51, this, false );
			if ( writer.Version < DxfVersion.Dxf21 )
				stream.WriteString( writer.EncodeString( Name ) );
			writer.WriteTableRecordHeader( this );
			if ( writer.Version >= DxfVersion.Dxf15 )
			{
				short flags = 0;
				if ( frozen_ )
					flags |= FrozenFlag;
				if ( !enabled_ )
					flags |= DwgOffFlag;
				if ( locked_ )
					flags |= DwgLockedFlag;
				if ( plotEnabled_ )
					flags |= DwgPlotFlag;
				flags |= (short)( DwgUtilities.ToLineWeightIndex( lineWeight_ ) << 5 );
				stream.WriteBitShort( flags );
			}
			else
			{
				stream.WriteBit( frozen_ );
				stream.WriteBit( enabled_ );
				stream.WriteBit( false );
				stream.WriteBit( locked_ );
			}
			stream.WriteCmColor( color_ );
			if ( writer.Version >= DxfVersion.Dxf21 )
				stream.WriteUnicodeString( Name );
			writer.WriteReference( ReferenceType.SoftPointerReference, this, writer.Model.LayerTable );
			writer.WritePersistentReactors( this );
			writer.WriteExtensionDictionary( ExtensionDictionary );
			writer.WriteReference( ReferenceType.HardPointerReference, this, null );
			if ( writer.Version >= DxfVersion.Dxf15 )
				writer.WriteReference( ReferenceType.HardPointerReference, this, null );
			if ( writer.Version >= DxfVersion.Dxf21 )
				writer.WriteReference( ReferenceType.HardPointerReference, this, null );
			writer.WriteReference( ReferenceType.HardPointerReference, this, LineType );
			writer.WriteObjectRecord( this );
		}
	}
}
