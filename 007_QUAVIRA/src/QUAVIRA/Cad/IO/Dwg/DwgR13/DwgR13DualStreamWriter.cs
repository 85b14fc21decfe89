/*
 * Builds one object's record from two filers: ordinary data goes to the primary writer and most
 * handle references to the secondary writer. The order per object is Reset, then optionally
 * WriteLongPlaceholder, then the data and handle writes, then Flush. Flush writes a size into the
 * placeholder and copies the secondary writer's bytes onto the end of the primary's. The secondary
 * writer's BaseStream must be a MemoryStream, and members that cast to DwgWriterBase require
 * filers of that type.
 */
using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
namespace QUAVIRA.Cad.IO.Dwg.DwgR13
{
	/// <summary>
	/// Writer that routes data writes to the primary writer and handle writes to the secondary
	/// writer, then appends the handle bytes after the data in Flush.
	/// </summary>
	internal class DwgR13DualStreamWriter : DwgBitWriter
	{
		public DwgR13DualStreamWriter(Stream stream, DwgFilerBase objectStreamWriter, DwgFilerBase handleStreamWriter)
		{
			this.stream = stream;
			this.primaryWriter = objectStreamWriter;
			this.secondaryWriter = handleStreamWriter;
		}

		public Stream BaseStream
		{
			get
			{
				// This is the stream given to the constructor; no member here writes to it
				// directly, since all output goes through the two filers.
				return this.stream;
			}
		}

		public DxfVersion Version
		{
			get
			{
				return this.primaryWriter.Version;
			}
		}

		public DwgFilerBase MainWriter
		{
			get
			{
				// MainWriter and DataWriter both return the same primary writer.
				return this.primaryWriter;
			}
		}

		public DwgFilerBase DataWriter
		{
			get
			{
				return this.primaryWriter;
			}
		}

		public DwgFilerBase HandleWriter
		{
			get
			{
				return this.secondaryWriter;
			}
		}

		/// <summary>
		/// Records where the primary writer reserved room for a size, so Flush can patch in the
		/// data length once it is known.
		/// </summary>
		public long WriteLongPlaceholder()
		{
			// Only one placeholder is kept: a second call replaces the recorded position, and
			// Reset forgets it.
			this.markerSet = true;
			return this.markerPosition = this.primaryWriter.WriteLongPlaceholder();
		}

		/// <summary>
		/// Flushes both writers; the order does not matter because they write to separate streams.
		/// Named as the 2007 container's twin: Flush is the DwgBitWriter member (patch the size).
		/// </summary>
		public void FlushAll()
		{
			this.primaryWriter.Flush();
			this.secondaryWriter.Flush();
		}

		public Encoding Encoding
		{
			get
			{
				return this.primaryWriter.Encoding;
			}
		}

		public Encoding TextEncodingFallback
		{
			get
			{
				// This reports the primary writer's ActiveEncoding, which is read separately from
				// Encoding.
				return this.primaryWriter.ActiveEncoding;
			}
		}

		public void Flush()
		{
			// The bit position is captured before anything is patched or appended, so the
			// placeholder receives the primary writer's position at that moment, truncated to int.
			// A position of 1000 bits is written as 1000.
			int position = (int)this.primaryWriter.GetPositionInBits();
			this.primaryWriter.Flush();
			if (this.markerSet)
			{
				// The writer jumps back to the placeholder and overwrites it, pushes out any
				// partial byte, then returns to the end so later writes follow the data.
				this.primaryWriter.SetPositionInBits(this.markerPosition);
				this.primaryWriter.WriteRawInt32(position);
				this.primaryWriter.FlushPendingBits();
				this.primaryWriter.SetPositionInBits(position);
			}
			// The secondary writer is flushed before its buffer is read. GetBuffer can return an
			// array longer than the data, so the copy is bounded by Length.
			this.secondaryWriter.Flush();
			((DwgWriterBase)this.primaryWriter).WriteBytes(((MemoryStream)this.secondaryWriter.BaseStream).GetBuffer(), 0, (int)this.secondaryWriter.BaseStream.Length);
			// Second flush of the primary writer covers the handle bytes just appended.
			this.primaryWriter.Flush();
		}

		public void WriteBitThickness(double d)
		{
			this.primaryWriter.WriteBitThickness(d);
		}

		public void WriteVector3D(Vector3D vector3D)
		{
			this.primaryWriter.WriteVector3D(vector3D);
		}

		public void WriteVector3DDefault(Vector3D vector3D)
		{
			this.primaryWriter.WriteVector3DDefault(vector3D);
		}

		public void WriteBitCode(byte code)
		{
			this.primaryWriter.WriteBitCode(code);
		}

		public void WriteBitDoubleWithDefault(double d, double defaultValue)
		{
			this.primaryWriter.WriteBitDoubleWithDefault(d, defaultValue);
		}

		public void WriteBitPoint3DWithDefault(Point3D point, Point3D defaultPoint)
		{
			this.primaryWriter.WriteBitPoint3DWithDefault(point, defaultPoint);
		}

		/// <summary>
		/// Empties both streams for the next object.
		/// </summary>
		public void Reset()
		{
			this.markerSet = false;
			this.primaryWriter.Reset();
			this.secondaryWriter.Reset();
		}

		public void WriteBitVector3D(Vector3D vector3D)
		{
			this.primaryWriter.WriteBitVector3D(vector3D);
		}

		public void WriteString(string s)
		{
			this.primaryWriter.WriteString(s);
		}

		public void WriteUnicodeString(string s)
		{
			this.primaryWriter.WriteUnicodeString(s);
		}

		public void WriteByte(byte b)
		{
			this.primaryWriter.WriteByte(b);
		}

		public void WriteBytes(byte[] bytes)
		{
			((DwgWriterBase)this.primaryWriter).WriteBytes(bytes);
		}

		public void WriteBytes(byte[] bytes, int offset, int count)
		{
			((DwgWriterBase)this.primaryWriter).WriteBytes(bytes, offset, count);
		}

		public void WriteBit(bool b)
		{
			this.primaryWriter.WriteBit(b);
		}

		public void WriteRawChar(byte b)
		{
			// WriteRawChar writes through the primary writer's WriteByte.
			this.primaryWriter.WriteByte(b);
		}

		public void WriteRawDouble(double d)
		{
			this.primaryWriter.WriteRawDouble(d);
		}

		public void WriteTwoRawDoubles(double d1, double d2)
		{
			this.primaryWriter.WriteRawDouble(d1);
			this.primaryWriter.WriteRawDouble(d2);
		}

		public void WriteRawShort(short number)
		{
			this.primaryWriter.WriteRawShort(number);
		}

		public void WriteRawInt32(int number)
		{
			this.primaryWriter.WriteRawInt32(number);
		}

		public void WriteBitDouble(double d)
		{
			this.primaryWriter.WriteBitDouble(d);
		}

		public void WriteRawUInt32(uint number)
		{
			this.primaryWriter.WriteRawUInt32(number);
		}

		public void WriteRawUInt64(ulong number)
		{
			this.primaryWriter.WriteRawUInt64(number);
		}

		public void WriteRawPoint2D(Point2D p)
		{
			this.primaryWriter.WriteRawPoint2D(p);
		}

		public void WriteRawPoint3D(Point3D point)
		{
			this.primaryWriter.WriteRawPoint3D(point);
		}

		public void WriteBitPoint2D(Point2D point)
		{
			this.primaryWriter.WriteBitPoint2D(point);
		}

		public void WriteBitPoint3D(Point3D point)
		{
			this.primaryWriter.WriteBitPoint3D(point);
		}

		public void WriteRawVector2D(Vector2D v)
		{
			this.primaryWriter.WriteRawVector2D(v);
		}

		public void WriteBitVector2D(Vector2D v)
		{
			this.primaryWriter.WriteBitVector2D(v);
		}

		public void WriteRawVector3D(Vector3D v)
		{
			this.primaryWriter.WriteRawVector3D(v);
		}

		public void WritePoint2DPair(Point2D p1, Point2D p2)
		{
			this.primaryWriter.WriteBitPoint2D(p1);
			this.primaryWriter.WriteBitPoint2D(p2);
		}

		public void WritePoint3DPair(Point3D p1, Point3D p2)
		{
			this.primaryWriter.WriteBitPoint3D(p1);
			this.primaryWriter.WriteBitPoint3D(p2);
		}

		public void WriteBitShort(short number)
		{
			this.primaryWriter.WriteBitShort(number);
		}

		public void WriteBitLong(int number)
		{
			this.primaryWriter.WriteBitLong(number);
		}

		public void WriteBitLongLong(long number)
		{
			this.primaryWriter.WriteBitLongLong(number);
		}

		/// <summary>
		/// Unlike the other handle overloads, this one goes to the primary writer, so its bytes
		/// land in the data part rather than the appended handle part.
		/// </summary>
		public void WriteHandleReference(ReferenceType? referenceType, ulong offset)
		{
			this.primaryWriter.WriteHandleReference(referenceType, offset);
		}

		/// <summary>
		/// The handle and reference writes from here on go to the secondary writer and end up after
		/// the data once Flush runs.
		/// </summary>
		public void WriteHandleReference(byte referenceCode, IDxfHandledObject handledObject)
		{
			((DwgWriterBase)this.secondaryWriter).WriteHandleReference(referenceCode, handledObject);
		}

		public void WriteHandleReference(byte referenceCode, ulong handle)
		{
			((DwgWriterBase)this.secondaryWriter).WriteHandleReference(referenceCode, handle);
		}

		public void WriteSoftOwnershipReference(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteSoftOwnershipReference(handledObject);
		}

		public void WriteHardOwnershipReference(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteHardOwnershipReference(handledObject);
		}

		public void WriteHardPointerReference(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteHardPointerReference(handledObject);
		}

		public void WriteSoftPointerReference(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteSoftPointerReference(handledObject);
		}

		public void WriteHandleReference(ReferenceType referenceType, IDxfHandledObject handledObject)
		{
			((DwgWriterBase)this.secondaryWriter).WriteHandleReference(referenceType, handledObject);
		}

		public void WriteHandle(ReferenceType? referenceType, ulong handle)
		{
			((DwgWriterBase)this.secondaryWriter).WriteHandle(referenceType, handle);
		}

		public void WriteDateTime(DateTime dateTime)
		{
			this.primaryWriter.WriteDateTime(dateTime);
		}

		public void WriteTimeSpan(DxfTimeSpan timeSpan)
		{
			this.primaryWriter.WriteTimeSpan(timeSpan);
		}

		public void WriteColor(Color color)
		{
			((DwgWriterBase)this.primaryWriter).WriteColor(color);
		}

		public void WriteColor(DwgBitWriter writerBase, Color color)
		{
			// The overload taking an explicit writer always throws; callers must use
			// WriteColor(Color).
			throw new NotSupportedException();
		}

		public void WriteEntityColor(EntityColor entityColor, Transparency transparency, bool allowLayerByBlock)
		{
			this.primaryWriter.WriteEntityColor(entityColor, transparency, allowLayerByBlock);
		}

		public void WriteCmColor(Color color)
		{
			((DwgWriterBase)this.primaryWriter).WriteCmColor(color);
		}

		public void WriteCmColor(DwgBitWriter writerBase, Color color)
		{
			// Always throws; callers must use WriteCmColor(Color).
			throw new NotSupportedException();
		}

		public void WriteBitShortChecked(short number)
		{
			this.primaryWriter.WriteBitShortChecked(number);
		}

		/// <summary>
		/// Held only so BaseStream can return it.
		/// </summary>
		private Stream stream;

		private DwgFilerBase primaryWriter;

		private DwgFilerBase secondaryWriter;

		/// <summary>
		/// Tells Flush whether a size placeholder exists; markerPosition holds its bit position in
		/// the primary writer.
		/// </summary>
		private bool markerSet;

		private long markerPosition;
	}
}
