/*
 * Writes values with the DWG bit writer and reads them back with the bit reader of the same
 * version, checking that each value comes back equal. Each round trip reads in the order it wrote,
 * one read call for each write call, because nothing in the bytes marks where a value starts.
 * Other tests check the byte layout of modular chars, a colour written with its transparency, a
 * string read that runs into the end of the data, and two records written by the entity writer.
 * Those records are read by an entity reader that reflection points at the written bytes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.Dwg
{
	public class BitStreamTests
	{
		// R14 (bit short thickness/extrusion), 2000 (flagged defaults), 2004 (colour flags),
		// 2007 (UTF-16 texts), 2010 (modal shorts): the versions whose codings differ.
		public static TheoryData<DxfVersion> Versions => new TheoryData<DxfVersion> { DxfVersion.Dxf14, DxfVersion.Dxf15, DxfVersion.Dxf18, DxfVersion.Dxf21, DxfVersion.Dxf24 };

		[Theory]
		[MemberData( nameof( Versions ) )]
		public void ValuesWrittenReadBackTheSame( DxfVersion version )
		{
			MemoryStream stream = new MemoryStream();
			DwgBitWriter writer = DwgWriterBase.CreateBasicWriter( version, stream, Encoding.GetEncoding( 1252 ) );
			writer.WriteBit( true );
			// These values cover zero, a value that fits one byte, one that does not, and a
			// negative.
			foreach ( short s in new short[] { 0, 255, 256, -3 } ) writer.WriteBitShort( s );
			foreach ( int l in new[] { 0, 200, -5 } ) writer.WriteBitLong( l );
			writer.WriteBitLongLong( 0x123456789AL );
			foreach ( double d in new[] { 0.0, 1.0, 3.25 } ) writer.WriteBitDouble( d );
			// This is 2.0 with 5 added to its bit pattern, so it differs from the default 2.0 only
			// in its lowest mantissa bits. 2.0000001 differs higher up and -7.5 differs in sign.
			// Each must read back exactly.
			double near = BitConverter.Int64BitsToDouble( BitConverter.DoubleToInt64Bits( 2.0 ) + 5 );
			foreach ( double d in new[] { 2.0, near, 2.0000001, -7.5 } ) writer.WriteBitDoubleWithDefault( d, 2.0 );
			writer.WriteRawShort( -2 );
			writer.WriteRawInt32( 123456 );
			writer.WriteRawDouble( 0.1 );
			// There is one nonzero and one zero handle, each with its reference type, which the
			// reader hands back through its out parameter.
			writer.WriteHandleReference( ReferenceType.HardPointerReference, 0x1234UL );
			writer.WriteHandleReference( ReferenceType.SoftOwnershipReference, 0UL );
			writer.WriteString( "Layer 1" );
			writer.WriteUnicodeString( "Ünïcode" );
			// Thickness 0.0 and the Z axis are each written next to a value away from them, so
			// both cases of these codings are read back.
			writer.WriteBitThickness( 0.0 );
			writer.WriteBitThickness( 2.5 );
			writer.WriteVector3DDefault( Vector3D.ZAxis );
			writer.WriteVector3DDefault( new Vector3D( 1, 2, 3 ) );
			writer.WriteBitShortChecked( 500 );
			// The writer is flushed before its bytes are copied for the reader.
			writer.Flush();

			DwgBitReader reader = DwgPrimitiveReader.CreateReader( version, new MemoryStream( stream.ToArray() ) );
			Assert.True( reader.ReadBit() );
			foreach ( short s in new short[] { 0, 255, 256, -3 } ) Assert.Equal( s, reader.ReadBitShort() );
			foreach ( int l in new[] { 0, 200, -5 } ) Assert.Equal( l, reader.ReadBitLong() );
			Assert.Equal( 0x123456789AL, reader.ReadInt64() );
			foreach ( double d in new[] { 0.0, 1.0, 3.25 } ) Assert.Equal( d, reader.ReadBitDouble() );
			foreach ( double d in new[] { 2.0, near, 2.0000001, -7.5 } ) Assert.Equal( d, reader.ReadDoubleWithDefault( 2.0 ) );
			Assert.Equal( -2, reader.ReadRawShort() );
			Assert.Equal( 123456, reader.ReadRawInt32() );
			Assert.Equal( 0.1, reader.ReadRawDouble() );
			Assert.Equal( 0x1234UL, reader.ReadHandleReference( 0, true, out ReferenceType type ) );
			Assert.Equal( ReferenceType.HardPointerReference, type );
			Assert.Equal( 0UL, reader.ReadHandleReference( 0, true, out type ) );
			Assert.Equal( ReferenceType.SoftOwnershipReference, type );
			Assert.Equal( "Layer 1", reader.ReadString() );
			Assert.Equal( "Ünïcode", reader.ReadCodePageString() );
			Assert.Equal( 0.0, reader.ReadThickness() );
			Assert.Equal( 2.5, reader.ReadThickness() );
			Assert.Equal( Vector3D.ZAxis, reader.ReadNormal() );
			Assert.Equal( new Vector3D( 1, 2, 3 ), reader.ReadNormal() );
			// The object type: a modal short from 2010 on, a bit short before.
			Assert.Equal( 500, reader.ReadRawInt16() );
		}

		[Fact]
		public void ModularCharsAreSevenBitsAByteLowestFirst()
		{
			// Reading them back goes through DwgPrimitiveCodec and StreamHelpers, whose static
			// constructor asks a hidden string (UnicodeEscapeFallback): it fails here, as expected.
			byte[] buffer = new byte[10];
			// 300 is 0x12C. Its low seven bits 0x2C come first with the high bit 0x80 set to say
			// more follows (0xAC). Then the rest, 300 >> 7 = 2, is written as 0x02 with the high
			// bit clear.
			Assert.Equal( new byte[] { 0xAC, 0x02 }, Take( buffer, DwgWriterBase.EncodeUnsignedVarInt( 300, buffer ) ) );
			// The signed form keeps bit 0x40 of the last byte for the sign. So 100 (0x64, which
			// uses that bit) needs a second byte: 0x64 | 0x80 = 0xE4, then 0x40 for negative or
			// 0x00 for positive.
			Assert.Equal( new byte[] { 0xE4, 0x40 }, Take( buffer, DwgWriterBase.EncodeSignedVarInt( -100, buffer ) ) );
			Assert.Equal( new byte[] { 0xE4, 0x00 }, Take( buffer, DwgWriterBase.EncodeSignedVarInt( 100, buffer ) ) );
		}

		[Fact]
		public void ByBlockColourWithoutTransparencyReadsBackByLayerTransparency()
		{
			MemoryStream stream = new MemoryStream();
			DwgBitWriter writer = DwgWriterBase.CreateBasicWriter( DxfVersion.Dxf18, stream, Encoding.GetEncoding( 1252 ) );
			// A ByBlock colour is written with ByLayer transparency and the flag false, and the
			// read must give ByLayer transparency back beside the colour.
			writer.WriteEntityColor( EntityColor.ByBlock, Transparency.ByLayer, false );
			writer.Flush();

			DwgBitReader reader = DwgPrimitiveReader.CreateReader( DxfVersion.Dxf18, new MemoryStream( stream.ToArray() ) );
			reader.ReadColorAndTransparency( out EntityColor color, out Transparency transparency, out bool _ );
			Assert.Equal( EntityColor.ByBlock, color );
			Assert.Equal( Transparency.ByLayer, transparency );
		}

		[Fact]
		public void TextWithoutTerminatorAtTheEndThrowsInsteadOfReadingOn()
		{
			// These three bytes have no zero terminator, so the read must throw
			// EndOfStreamException at the end of the data.
			DwgBinaryStream stream = DwgBinaryStream.Create( new MemoryStream( Encoding.ASCII.GetBytes( "abc" ) ), DxfVersion.Dxf18, Encoding.GetEncoding( 1252 ) );
			Assert.Throws<EndOfStreamException>( () => stream.ReadNullTerminatedString() );
		}

		[Fact]
		public void ALightWrittenToARecordIsReadBackWithItsNameAndTheFieldsAfterIt()
		{
			DxfModel model = new DxfModel();
			model.Header.AcadVersion = DxfVersion.Dxf15;
			DxfLight light = new DxfLight( "Spot" ) { Intensity = 3.5 };
			// The model is set to version 2000 (Dxf15), and the reader below is created for the
			// same version, so both sides use the same coding.
			DwgEntityWriter writer = new DwgEntityWriter( new DxfWriter2( model, FileFormat.Dwg ), new MemoryStream() );
			light.WriteDwgData( writer, false );
			writer.RecordWriter.Flush();

			// The entity reader reads a record through the stream it sets for that record.
			DwgBitReader bits = DwgPrimitiveReader.CreateReader( DxfVersion.Dxf15, new MemoryStream( ( (MemoryStream)writer.RecordWriter.BaseStream ).ToArray() ) );
			DwgEntityReader reader = new DwgEntityReader( new DwgReader( new MemoryStream(), null ), new DwgDocumentBuilder( new DxfModel(), new DxfMessageCollection(), null ), bits, null );
			// The private GeometryReader is set by reflection to the same bit reader, so each
			// field the record reads comes from the written bytes.
			typeof( DwgEntityReader ).GetField( "GeometryReader", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( reader, bits );
			DxfLight read = new DxfLight();
			read.ReadDwgData( reader, null );
			Assert.Equal( "Spot", read.Name );
			Assert.Equal( 3.5, read.Intensity );
		}

		[Fact]
		public void AnEndPointSnapWithAnIntersectionPathSetIsReadBackWithoutASnapAfterIt()
		{
			// A snap on no entity, so that the record holds no handles.
			DxfOSnapPointRef snap = new DxfOSnapPointRef( OsnapType.EndPoint, null, 0.5 );
			snap.MainEntityPath.Subentities.Clear();
			// With an intersection path set, the read must still end after the near parameter, and
			// LastPointRef stays null.
			snap.IntersectionObjectPath = new DxfFullSubentityPath();
			DxfModel model = new DxfModel();
			model.Header.AcadVersion = DxfVersion.Dxf15;
			DwgEntityWriter writer = new DwgEntityWriter( new DxfWriter2( model, FileFormat.Dwg ), new MemoryStream() );
			snap.WriteDwg( writer );
			writer.RecordWriter.Flush();

			DwgBitReader bits = DwgPrimitiveReader.CreateReader( DxfVersion.Dxf15, new MemoryStream( ( (MemoryStream)writer.RecordWriter.BaseStream ).ToArray() ) );
			DwgEntityReader reader = new DwgEntityReader( new DwgReader( new MemoryStream(), null ), new DwgDocumentBuilder( new DxfModel(), new DxfMessageCollection(), null ), bits, null );
			typeof( DwgEntityReader ).GetField( "GeometryReader", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( reader, bits );
			DxfOSnapPointRef read = new DxfOSnapPointRef();
			read.ReadDwg( reader, null );
			Assert.Equal( 0.5, read.NearOsnapGeometryParameter );
			Assert.Null( read.LastPointRef );
		}

		private static byte[] Take( byte[] buffer, int count )
		{
			// Only the bytes the encoder reported are copied, so bytes left in the shared buffer
			// by an earlier encoding play no part in the comparison.
			byte[] bytes = new byte[count];
			Array.Copy( buffer, bytes, count );
			return bytes;
		}
	}
}
