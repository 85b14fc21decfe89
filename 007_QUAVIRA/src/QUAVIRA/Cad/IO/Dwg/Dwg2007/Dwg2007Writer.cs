using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
using System;
using System.IO;
using System.Text;

namespace QUAVIRA.Cad.IO.Dwg.Dwg2007
{
   /// <summary>
   /// Writes DWG 2007 object data, split over a main, a string data and a handle stream.
   /// </summary>
   internal class Dwg2007Writer: DwgBitWriter
   {
      /// <summary>
      /// Each object is written to three streams. Flush appends the string data and then the handle
      /// data to the main stream after the object data, so writes to the three can interleave in
      /// any order.
      /// </summary>
      private Stream baseStream;
      private DwgFilerBase mainWriter;
      private DwgFilerBase dataWriter;
      private DwgFilerBase handleWriter;
      private bool writeHandles;
      private long bitStreamPositionAtStartOfObjectData;
      private long handleOffsetInBits;

      /// <summary>
      /// Constructs an instance.
      /// </summary>
      /// <param name="stream">The stream.</param>
      /// <param name="mcStreamHandler">The main stream handler.</param>
      /// <param name="asStreamHandler">The string data stream handler.</param>
      /// <param name="astStreamHandler">The handle stream handler.</param>
      public Dwg2007Writer(Stream stream, DwgFilerBase mcStreamHandler, DwgFilerBase asStreamHandler, DwgFilerBase astStreamHandler)
      {
         baseStream = stream;
         mainWriter = mcStreamHandler;
         dataWriter = asStreamHandler;
         handleWriter = astStreamHandler;
      }

      /// <summary>
      /// Returns the wrapped stream.
      /// </summary>
      public Stream BaseStream
      {
         get
         {
            return baseStream;
         }
      }

      /// <summary>
      /// Gets the dxf version.
      /// </summary>
      public DxfVersion Version
      {
         get { return mainWriter.Version; }
      }

      /// <summary>
      /// Gets the wrapped main writer.
      /// </summary>
      public DwgFilerBase MainWriter
      {
         get
         {
            return mainWriter;
         }
      }

      /// <summary>
      /// Gets the wrapped string data writer.
      /// </summary>
      public DwgFilerBase DataWriter
      {
         get
         {
            return dataWriter;
         }
      }

      /// <summary>
      /// Gets the wrapped handle writer.
      /// </summary>
      public DwgFilerBase HandleWriter
      {
         get
         {
            return handleWriter;
         }
      }

      /// <summary>
      /// Gets the bit position in the main stream at which the handle data starts.
      /// </summary>
      public long HandleOffset
      {
         get
         {
            return handleOffsetInBits;
         }
      }

      /// <summary>
      /// Sets the start of a new entity.
      /// </summary>
      /// <returns>Bit stream position at which the entity start size is supposed to be put.</returns>
      public long WriteLongPlaceholder()
      {
         // Marks that an object was started, so the next Flush patches its size at the returned
         // position; Reset clears the mark.
         writeHandles = true;
         return bitStreamPositionAtStartOfObjectData = mainWriter.WriteLongPlaceholder();
      }

      /// <summary>
      /// Flushes the three writers only; unlike Flush, it patches no size and merges no data.
      /// </summary>
      public void FlushAll()
      {
         mainWriter.Flush();
         dataWriter.Flush();
         handleWriter.Flush();
      }

      /// <summary>
      /// Empties the three streams for the next object.
      /// </summary>
      public void Reset()
      {
         // Clears the started-object mark, so a Flush after Reset does not patch a stale
         // placeholder.
         writeHandles = false;
         mainWriter.Reset();
         dataWriter.Reset();
         handleWriter.Reset();
      }

      /// <summary>
      /// Gets the encoding used by the string data writer for 8-bit strings.
      /// </summary>
      public Encoding Encoding
      {
         get
         {
            return dataWriter.Encoding;
         }
      }

      /// <summary>
      /// Gets the encoding used by the string data writer for unicode strings.
      /// </summary>
      public Encoding UnicodeEncoding
      {
         get
         {
            return dataWriter.ActiveEncoding;
         }
      }

      /// <summary>
      /// Updates information that is only know after all data has been written
      /// to the main stream.
      /// </summary>
      /// <remarks>
      /// <para>This method updates the following information:</para>
      /// <para>1. The object data size, if an object was started</para>
      /// <para>2. The string data and its size</para>
      /// <para>3. The handle data and its offset in the main stream</para>
      /// </remarks>
      public void Flush()
      {
         // Both positions are taken before any flush or seek, because the steps below move the
         // main position and the merge appends to it.
         long totalMainStreamSize = mainWriter.GetPositionInBits();
         long dataSizeInBits = dataWriter.GetPositionInBits();

         mainWriter.Flush();

         if (writeHandles)
         {
            // The size in bits is main data plus string data plus one bit. Add 16 bits when string
            // data exists, 16 more from 0x8000 bits, and 16 more from 0x40000000 bits. Example:
            // 1000 main bits with no string data give 1001; with 100 string bits, 1117; with
            // 0x8000 string bits, 1000 + 32768 + 1 + 32 = 33801.
            int headerVariableSectionSize = (int)totalMainStreamSize + (int)dataSizeInBits + 1;

            if (dataSizeInBits > 0)
            {
               headerVariableSectionSize += 2 * 8;
               if (dataSizeInBits >= 0x8000)
               {
                  headerVariableSectionSize += 16;
                  if (dataSizeInBits >= 0x40000000)
                  {
                     headerVariableSectionSize += 16;
                  }
               }
            }

            // Seeks back to the placeholder, writes the size and forces out the pending bits
            // before returning to the end of the data.
            mainWriter.SetPositionInBits(bitStreamPositionAtStartOfObjectData);
            mainWriter.WriteBitLong(headerVariableSectionSize);
            mainWriter.FlushPendingBits();
         }

         // Back to the end of the object data, so the string data is appended after it.
         mainWriter.SetPositionInBits(totalMainStreamSize);

         if (dataSizeInBits > 0)
         {
            dataWriter.Flush();
            // The data writer's stream must be a MemoryStream or the cast throws. GetBuffer can be
            // longer than the stream, so only Length bytes are copied.
            WriteBytes(((MemoryStream)dataWriter.BaseStream).GetBuffer(), 0, (int)dataWriter.BaseStream.Length);
            mainWriter.Flush();

            // The copy is in whole bytes, so the position is set to exactly dataSizeInBits bits
            // after the object data, dropping the padding bits of the last byte.
            mainWriter.SetPositionInBits(totalMainStreamSize + dataSizeInBits);
            mainWriter.ReserveBits(dataSizeInBits);
         }
         else
         {
            mainWriter.ReserveBits(0);
         }

         handleWriter.Flush();
         // Recorded before copying, so HandleOffset is the bit position where the handle data
         // begins in the main stream.
         handleOffsetInBits = mainWriter.GetPositionInBits();
         // The same MemoryStream requirement and Length limit apply as for the string data.
         WriteBytes(((MemoryStream)handleWriter.BaseStream).GetBuffer(), 0, (int)handleWriter.BaseStream.Length);
         mainWriter.Flush();
      }

      public void WriteBitThickness(double val)
      {
         mainWriter.WriteBitThickness(val);
      }

      public void WriteBitVector3D(Vector3D val)
      {
         mainWriter.WriteBitVector3D(val);
      }

      public void WriteVector3D(Vector3D val)
      {
         mainWriter.WriteVector3D(val);
      }

      public void WriteVector3DDefault(Vector3D val)
      {
         mainWriter.WriteVector3DDefault(val);
      }

      public void WriteBitCode(byte code)
      {
         mainWriter.WriteBitCode(code);
      }

      public void WriteBitDoubleWithDefault(double val, double defaultValue)
      {
         mainWriter.WriteBitDoubleWithDefault(val, defaultValue);
      }

      public void WriteBitPoint3DWithDefault(Point3D val, Point3D defaultValue)
      {
         mainWriter.WriteBitPoint3DWithDefault(val, defaultValue);
      }

      public void WriteString(string val)
      {
         // 8-bit strings go to the string data stream, while WriteUnicodeString writes into the
         // main stream.
         dataWriter.WriteString(val);
      }

      public void WriteUnicodeString(string val)
      {
         mainWriter.WriteUnicodeString(val);
      }

      public void WriteCmColor(Color val)
      {
         // Written by the main writer, which is given the data writer as a second stream.
         mainWriter.WriteCmColor(dataWriter, val);
      }

      /// <exception cref="NotSupportedException">Always thrown.</exception>
      public void WriteCmColor(DwgBitWriter handler, Color val)
      {
         throw new NotSupportedException();
      }

      public void WriteEntityColor(EntityColor entityColor, Transparency transparency, bool attachedToRegion)
      {
         mainWriter.WriteEntityColor(entityColor, transparency, attachedToRegion);
      }

      public void WriteByte(byte val)
      {
         mainWriter.WriteByte(val);
      }

      /// <summary>
      /// Writes all the bytes from <paramref name="buffer"/> to the stream, starting at zero.
      /// </summary>
      /// <param name="buffer">Data to write the stream.</param>
      public void WriteBytes(byte[] buffer)
      {
         mainWriter.WriteBytes(buffer);
      }

      /// <summary>
      /// Writes <paramref name="count"/> bytes from <paramref name="buffer"/> to the stream,
      /// starting with <paramref name="offset"/> from the start of the buffer.
      /// </summary>
      /// <param name="buffer">Data to write the stream.</param>
      /// <param name="offset">The offset in the buffer form where to start copying data.</param>
      /// <param name="count">The number of bytes to write to the stream.</param>
      public void WriteBytes(byte[] buffer, int offset, int count)
      {
         mainWriter.WriteBytes(buffer, offset, count);
      }

      /// <summary>
      /// Write a bit value (one or zero).
      /// </summary>
      /// <param name="val">The bit value to write.</param>
      public void WriteBit(bool val)
      {
         mainWriter.WriteBit(val);
      }

      /// <summary>
      /// Writes an 8-bit integer (8 bits).
      /// </summary>
      /// <param name="val">The 8-bit integer to write.</param>
      public void WriteByteValue(byte val)
      {
         // Same as WriteByte; both go to the main writer.
         mainWriter.WriteByte(val);
      }

      /// <summary>
      /// Writes a BitDouble.
      /// </summary>
      /// <param name="val">The BitDouble to write.</param>
      public void WriteBitDouble(double val)
      {
         mainWriter.WriteBitDouble(val);
      }

      /// <summary>
      /// Writes two raw doubles.
      /// </summary>
      /// <param name="x">The first value to write.</param>
      /// <param name="y">The second value to write.</param>
      public void WriteRawDouble2D(double x, double y)
      {
         mainWriter.WriteRawDouble(x);
         mainWriter.WriteRawDouble(y);
      }

      /// <summary>
      /// Writes a BitShort value.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteBitShort(short val)
      {
         mainWriter.WriteBitShort(val);
      }

      /// <summary>
      /// Writes a BitLong value.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteBitLong(int val)
      {
         mainWriter.WriteBitLong(val);
      }

      /// <summary>
      /// Writes a raw double.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteRawDouble(double val)
      {
         mainWriter.WriteRawDouble(val);
      }

      /// <summary>
      /// Writes an unsigned 32-bit integer.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteRawUInt32(uint val)
      {
         mainWriter.WriteRawUInt32(val);
      }

      /// <summary>
      /// Writes an unsigned 64-bit integer.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteRawUInt64(ulong val)
      {
         mainWriter.WriteRawUInt64(val);
      }

      /// <summary>
      /// Writes a Point2D as bit doubles.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteBitPoint2D(Point2D val)
      {
         mainWriter.WriteBitPoint2D(val);
      }

      /// <summary>
      /// Writes a Point3D as bit doubles.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteBitPoint3D(Point3D val)
      {
         mainWriter.WriteBitPoint3D(val);
      }

      /// <summary>
      /// Writes a Point2D as raw doubles.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteRawPoint2D(Point2D val)
      {
         mainWriter.WriteRawPoint2D(val);
      }

      /// <summary>
      /// Writes a Point3D as raw doubles.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteRawPoint3D(Point3D val)
      {
         mainWriter.WriteRawPoint3D(val);
      }

      /// <summary>
      /// Writes a Vector2D as bit doubles.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteBitVector2D(Vector2D val)
      {
         mainWriter.WriteBitVector2D(val);
      }

      /// <summary>
      /// Writes a Vector2D as raw doubles.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteRawVector2D(Vector2D val)
      {
         mainWriter.WriteRawVector2D(val);
      }

      /// <summary>
      /// Writes a Vector3D as raw doubles.
      /// </summary>
      /// <param name="val">The value to write.</param>
      public void WriteRawVector3D(Vector3D val)
      {
         mainWriter.WriteRawVector3D(val);
      }

      /// <summary>
      /// Writes two Point2D values as raw doubles.
      /// </summary>
      /// <param name="point1">The first value to write.</param>
      /// <param name="point2">The second value to write.</param>
      public void WriteRawPoint2DPair(Point2D point1, Point2D point2)
      {
         mainWriter.WriteRawPoint2D(point1);
         mainWriter.WriteRawPoint2D(point2);
      }

      /// <summary>
      /// Writes two Point3D values as raw doubles.
      /// </summary>
      /// <param name="point1">The first value to write.</param>
      /// <param name="point2">The second value to write.</param>
      public void WriteRawPoint3DPair(Point3D point1, Point3D point2)
      {
         mainWriter.WriteRawPoint3D(point1);
         mainWriter.WriteRawPoint3D(point2);
      }

      /// <summary>
      /// Writes a raw 16-bit integer.
      /// </summary>
      /// <param name="val">The value to write</param>
      public void WriteRawShort(short val)
      {
         mainWriter.WriteRawShort(val);
      }

      /// <summary>
      /// Writes a raw 32-bit integer.
      /// </summary>
      /// <param name="val">The value to write</param>
      public void WriteRawInt32(int val)
      {
         mainWriter.WriteRawInt32(val);
      }

      /// <summary>
      /// Writes a 64-bit integer.
      /// </summary>
      /// <param name="val">The value to write</param>
      public void WriteBitLongLong(long val)
      {
         mainWriter.WriteBitLongLong(val);
      }

      ///<summary>
      /// Writes a handle reference to the main stream.
      ///</summary>
      public void WriteHandleReference(ReferenceType? refType, ulong handle)
      {
         // This overload writes into the main stream; every other handle overload writes into the
         // handle stream.
         mainWriter.WriteHandleReference(refType, handle);
      }

      /// <summary>
      /// Write the handle of an object in the handle stream.
      /// </summary>
      /// <param name="codes">Codes for the DWG handle type and reference type.</param>
      /// <param name="idxHandledObject">The handled object for which we'd like to have the handle/reference.</param>
      public void WriteHandleReference(byte codes, IDxfHandledObject idxHandledObject)
      {
         handleWriter.WriteHandleReference(codes, idxHandledObject);
      }

      /// <summary>
      /// Write a handle in the handle stream.
      /// </summary>
      /// <param name="codes">Codes for the DWG handle type and reference type.</param>
      /// <param name="handle">Handle for which we'd like to write /reference.</param>
      public void WriteHandleReference(byte codes, ulong handle)
      {
         handleWriter.WriteHandleReference(codes, handle);
      }

      /// <summary>
      /// Writes the handle of an object to the handle stream.
      /// </summary>
      /// <param name="idxHandledObject">The handled object.</param>
      public void WriteSoftOwnershipReference(IDxfHandledObject idxHandledObject)
      {
         handleWriter.WriteSoftOwnershipReference(idxHandledObject);
      }

      /// <summary>
      /// Writes an owner handle to the handle stream.
      /// </summary>
      /// <param name="idxHandledObject">The handled object.</param>
      public void WriteHardOwnershipReference(IDxfHandledObject idxHandledObject)
      {
         handleWriter.WriteHardOwnershipReference(idxHandledObject);
      }

      /// <summary>
      /// Writes an entity handle to the handle stream.
      /// </summary>
      /// <param name="idxHandledObject">The handled object.</param>
      public void WriteHardPointerReference(IDxfHandledObject idxHandledObject)
      {
         handleWriter.WriteHardPointerReference(idxHandledObject);
      }

      /// <summary>
      /// Writes an xref handle to the handle stream.
      /// </summary>
      /// <param name="idxHandledObject">The handled object.</param>
      public void WriteSoftPointerReference(IDxfHandledObject idxHandledObject)
      {
         handleWriter.WriteSoftPointerReference(idxHandledObject);
      }

      ///<summary>
      /// Writes a handle reference.
      ///</summary>
      public void WriteHandleReference(ReferenceType refType, IDxfHandledObject handleObject)
      {
         handleWriter.WriteHandleReference(refType, handleObject);
      }

      ///<summary>
      /// Writes a handle reference.
      ///</summary>
      public void WriteHandle(ReferenceType? refType, ulong handle)
      {
         handleWriter.WriteHandle(refType, handle);
      }

      public void WriteDateTime(DateTime dateTime)
      {
         mainWriter.WriteDateTime(dateTime);
      }

      public void WriteTimeSpan(DxfTimeSpan val)
      {
         mainWriter.WriteTimeSpan(val);
      }

      public void WriteColor(Color color)
      {
         mainWriter.WriteColor(color);
      }

      /// <exception cref="NotSupportedException">Always thrown.</exception>
      public void WriteColor(DwgBitWriter handler, Color color)
      {
         throw new NotSupportedException();
      }

      public void WriteBitShortChecked(short val)
      {
         mainWriter.WriteBitShortChecked(val);
      }
   }
}
