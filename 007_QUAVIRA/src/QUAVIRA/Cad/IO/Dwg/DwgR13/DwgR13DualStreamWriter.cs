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
	/// writer, then appends the handle bytes after the data in Finish.
	/// </summary>
	internal class DwgR13DualStreamWriter : DwgWriterBase
	{
		public DwgR13DualStreamWriter(Stream stream, DwgFileWriter objectStreamWriter, DwgFileWriter handleStreamWriter)
		{
			this.stream = stream;
			this.primaryWriter = objectStreamWriter;
			this.secondaryWriter = handleStreamWriter;
		}

		public Stream BaseStream
		{
			get
			{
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

		public DwgFileWriter PrimaryWriter
		{
			get
			{
				return this.primaryWriter;
			}
		}

		/// <summary>
		/// Always the primary writer; handle calls on this class go to the secondary writer
		/// directly instead of through this property.
		/// </summary>
		public DwgFileWriter ActiveWriter
		{
			get
			{
				return this.primaryWriter;
			}
		}

		public DwgFileWriter SecondaryWriter
		{
			get
			{
				return this.secondaryWriter;
			}
		}

		/// <summary>
		/// Records where the primary writer reserved room for a size, so Finish can patch in the
		/// data length once it is known.
		/// </summary>
		public long SetMarker()
		{
			this.markerSet = true;
			return this.markerPosition = this.primaryWriter.SetMarker();
		}

		/// <summary>
		/// Flushes both writers; the order does not matter because they write to separate streams.
		/// </summary>
		public void Flush()
		{
			this.primaryWriter.Flush();
			this.secondaryWriter.Flush();
		}

		public Encoding TextEncoding
		{
			get
			{
				return this.primaryWriter.TextEncoding;
			}
		}

		public Encoding TextEncodingFallback
		{
			get
			{
				return this.primaryWriter.TextEncodingFallback;
			}
		}

		/// <summary>
		/// Step order matters: the data size must be read and patched before the handle bytes are
		/// appended, or the patched size would include them.
		/// </summary>
		public void Finish()
		{
			// Data end position before the handle stream is joined; the cast to int assumes the
			// data part stays under 2 GB.
			int position = (int)this.primaryWriter.GetPosition();
			this.primaryWriter.Finish();
			// Without a marker no size is patched and the handle bytes follow the data directly.
			if (this.markerSet)
			{
				this.primaryWriter.SetPosition(this.markerPosition);
				// Overwrites the reserved slot at the marker with the data end position as a raw
				// 32-bit value.
				this.primaryWriter.WriteRawInt(position);
				this.primaryWriter.FlushPartialByte();
				// Returns to the data end so the handle bytes are appended after the data and not
				// over the patched slot.
				this.primaryWriter.SetPosition(position);
			}
			// The secondary base stream must be a MemoryStream; GetBuffer may be longer than the
			// data, so only Length bytes are copied.
			this.secondaryWriter.Finish();
			((DwgWriterBase)this.primaryWriter).WriteBytes(((MemoryStream)this.secondaryWriter.BaseStream).GetBuffer(), 0, (int)this.secondaryWriter.BaseStream.Length);
			// Second Finish on the primary writer covers the handle bytes just appended.
			this.primaryWriter.Finish();
		}

		public void WriteThickness(double d)
		{
			this.primaryWriter.WriteThickness(d);
		}

		public void WriteVector3D(Vector3D vector3D)
		{
			this.primaryWriter.WriteVector3D(vector3D);
		}

		public void WriteBitVector3D(Vector3D vector3D)
		{
			this.primaryWriter.WriteBitVector3D(vector3D);
		}

		public void WriteVariableText(string s)
		{
			this.primaryWriter.WriteVariableText(s);
		}

		public void WriteTextUnicode(string s)
		{
			this.primaryWriter.WriteTextUnicode(s);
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
			this.primaryWriter.WriteRawChar(b);
		}

		public void WriteRawDouble(double d)
		{
			this.primaryWriter.WriteRawDouble(d);
		}

		public void WriteTwoRawDoubles(double d1, double d2)
		{
			this.primaryWriter.WriteTwoRawDoubles(d1, d2);
		}

		public void WriteRawShort(short number)
		{
			this.primaryWriter.WriteRawShort(number);
		}

		public void WriteRawInt(int number)
		{
			this.primaryWriter.WriteRawInt(number);
		}

		public void WriteDouble(double d)
		{
			this.primaryWriter.WriteDouble(d);
		}

		public void WriteRawUInt(uint number)
		{
			this.primaryWriter.WriteRawUInt(number);
		}

		public void WriteRawULong(ulong number)
		{
			this.primaryWriter.WriteRawULong(number);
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
			this.primaryWriter.WritePoint2DPair(p1, p2);
		}

		public void WritePoint3DPair(Point3D p1, Point3D p2)
		{
			this.primaryWriter.WritePoint3DPair(p1, p2);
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

		public void WriteHandleOffset(ReferenceType? referenceType, ulong offset)
		{
			this.primaryWriter.WriteHandleOffset(referenceType, offset);
		}

		/// <summary>
		/// All handle overloads write to the secondary writer so references end up after the object
		/// data.
		/// </summary>
		public void WriteHandle(byte referenceCode, IDxfHandledObject handledObject)
		{
			((DwgWriterBase)this.secondaryWriter).WriteHandle(referenceCode, handledObject);
		}

		public void WriteHandle(byte referenceCode, ulong handle)
		{
			((DwgWriterBase)this.secondaryWriter).WriteHandle(referenceCode, handle);
		}

		public void WriteObjectHandle(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteObjectHandle(handledObject);
		}

		public void WriteOwnerHandle(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteOwnerHandle(handledObject);
		}

		public void WriteReactorHandle(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteReactorHandle(handledObject);
		}

		public void WriteXDictionaryHandle(IDxfHandledObject handledObject)
		{
			this.secondaryWriter.WriteXDictionaryHandle(handledObject);
		}

		public void WriteHandle(ReferenceType referenceType, IDxfHandledObject handledObject)
		{
			((DwgWriterBase)this.secondaryWriter).WriteHandle(referenceType, handledObject);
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

		/// <summary>
		/// Overloads that take an explicit writer are not supported here and always throw.
		/// </summary>
		public void WriteColor(DwgWriterBase writerBase, Color color)
		{
			throw new NotSupportedException();
		}

		public void WriteEntityColor(EntityColor entityColor, Transparency transparency, bool allowLayerByBlock)
		{
			this.primaryWriter.WriteEntityColor(entityColor, transparency, allowLayerByBlock);
		}

		public void WriteColorIndex(Color color)
		{
			((DwgWriterBase)this.primaryWriter).WriteColorIndex(color);
		}

		public void WriteColorIndex(DwgWriterBase writerBase, Color color)
		{
			throw new NotSupportedException();
		}

		public void WriteShort(short number)
		{
			this.primaryWriter.WriteShort(number);
		}

		private Stream stream;

		private DwgFileWriter primaryWriter;

		private DwgFileWriter secondaryWriter;

		private bool markerSet;

		private long markerPosition;
	}
}
