/*
 * Reads and writes the sections of a DWG file body. StoredObject pairs a DwgHeader with the stream
 * offset where its section starts, and each nested subclass adds a body after that header. On
 * read, ReadFields records the start and parses the header; subclasses then parse their own
 * fields, often seeking to offsets taken from the header or from lists on the serializer. On
 * write, WriteRecord writes the header as a placeholder and lets WriteBody emit the body, which
 * may set header offsets through ChainedOffset and EndPosition. It then pads the section to 128
 * bytes and rewrites the header with the final values. Sections also link through serializer
 * state: ObjectTable adds SegmentRef records to serializer.ObjectIndex, and StringStore fills the
 * descriptor and entry lists of serializer.ObjectIdSection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Diagnostics;
using QUAVIRA.IO;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.DataStorage
{
	using Math = System.Math;
	/// <summary>
	/// Base section type. It owns one DwgHeader and the absolute offset where the header begins.
	/// The header keeps its internal offsets relative to that start, so startOffset must be set
	/// before ChainedOffset or EndPosition is read or assigned.
	/// </summary>
	internal class StoredObject : IDumpable
	{
		/// <summary>
		/// The name is handed to the DwgHeader; each subclass passes its own fixed section name.
		/// </summary>
		public StoredObject(string name)
		{
			this.storage = new DwgHeader(name);
		}

		public DwgHeader Storage
		{
			get
			{
				return this.storage;
			}
		}

		public ulong StartOffset
		{
			get
			{
				return this.startOffset;
			}
			set
			{
				this.startOffset = value;
			}
		}

		/// <summary>
		/// Absolute position of an extra block that follows the body, stored in the header relative
		/// to startOffset. A stored relative offset of 0 means no such block, so get returns null
		/// for it, and setting null stores 0. Example: start 1000 and a stored offset of 240 give
		/// 1240.
		/// </summary>
		public ulong? ChainedOffset
		{
			get
			{
				if (this.storage.FirstHandleBitOffset != 0UL)
				{
					return new ulong?(this.startOffset + this.storage.FirstHandleBitOffset);
				}
				return null;
			}
			set
			{
				this.storage.FirstHandleBitOffset = ((value == null) ? 0UL : (value.Value - this.startOffset));
			}
		}

		/// <summary>
		/// Absolute end of the fixed fields, kept in the header relative to startOffset.
		/// ObjectTable uses it as the start of its payload data. Setting 1300 with start 1000
		/// stores 300.
		/// </summary>
		public ulong EndPosition
		{
			get
			{
				return this.startOffset + this.storage.LastHandleBitOffset;
			}
			set
			{
				this.storage.LastHandleBitOffset = value - this.startOffset;
			}
		}

		public virtual void Dump(DumpWriter dumper)
		{
			dumper.WriteField("SectionHeader", storage);
			dumper.WriteField("SectionOffset", this.startOffset);
		}

		/// <summary>
		/// Decodes the header's VersionBytes as ASCII, or returns an empty string when there is no
		/// header.
		/// </summary>
		public override string ToString()
		{
			if (this.storage != null)
			{
				return Encodings.Ascii.GetString(this.storage.VersionBytes, 0, this.storage.VersionBytes.Length);
			}
			return string.Empty;
		}

		/// <summary>
		/// Subclasses call this first, so that the start offset is known and the header is parsed
		/// before they read their own fields right after it.
		/// </summary>
		internal virtual void ReadFields(DocumentData.DwgModelSerializer serializer)
		{
			DwgBinaryStream stream = serializer.DwgStream;
			this.startOffset = (ulong)stream.Position;
			this.storage.ReadFrom(serializer);
		}

		/// <summary>
		/// Writes header, body and padding, then goes back and rewrites the header. WriteBody may
		/// change header fields (ChainedOffset, EndPosition), and the total size is only known at
		/// the end, so the first header written is just a placeholder. The second write has to be
		/// the same length, because it overwrites the same bytes in place.
		/// </summary>
		internal void WriteRecord(DocumentData.DwgModelSerializer serializer)
		{
			DwgBinaryStream stream = serializer.DwgStream;
			this.startOffset = (ulong)stream.BaseStream.Position;
			this.storage.WriteTo(serializer);
			this.WriteBody(serializer);
			// Section length from the header start to the end of the body. It is cast to uint, so
			// a section is assumed to be smaller than 4 GB.
			uint size = (uint)(stream.BaseStream.Position - (long)this.startOffset);
			// Rounds the section up to a multiple of 128. For example, 200 bytes need 56 bytes of
			// padding, which makes 256.
			uint padding = StoredObject.PaddingFor(size, 128);
			// SectionPageAddress holds the padded total length. ObjectTable.ReadFields later
			// subtracts LastHandleBitOffset from it to find where its data area ends.
			this.storage.SectionPageAddress = size + padding;
			for (int i = 0; i < (int)padding; i++)
			{
				stream.WriteByte(112);
			}
			// Saves the end position so the stream can go back to the end of the padded section
			// after the header is rewritten at the start.
			long position = stream.BaseStream.Position;
			stream.Position = (long)this.startOffset;
			this.storage.WriteTo(serializer);
			stream.Position = position;
		}

		internal virtual void WriteBody(DocumentData.DwgModelSerializer serializer)
		{
		}

		/// <summary>
		/// Number of fill bytes that bring size up to the next multiple of alignment, or 0 when
		/// size is already a multiple. With alignment 128: size 200 gives 127 - 199 % 128 = 56, and
		/// size 256 gives 127 - 127 = 0. For size 0, the unsigned subtraction wraps to
		/// uint.MaxValue, whose remainder by 128 or 16 is alignment - 1, so the padding is also 0.
		/// </summary>
		internal static uint PaddingFor(uint size, int alignment)
		{
			return (uint)alignment - 1U - (size - 1U) % (uint)alignment;
		}

		/// <summary>
		/// Limits a list's initial capacity to the number of whole records of recordSize bytes
		/// still left in the stream, and never goes below 0. Example: 100 bytes left with 12-byte
		/// records allows 8, so a count of 1000 gives capacity 8. A negative count gives 0. It only
		/// sets the starting capacity; the read loops still run the full count.
		/// </summary>
		private static int CapacityFor(DwgBinaryStream stream, long count, int recordSize)
		{
			long available = (stream.BaseStream.Length - stream.BaseStream.Position) / recordSize;
			return (int)Math.Max(0L, Math.Min(count, available));
		}

		private DwgHeader storage;

		private ulong startOffset;

		internal const int PageAlignment = 128;

		internal const int BlockAlignment = 16;

		internal const byte PaddingByte = 115;

		/// <summary>
		/// A section whose body holds two 64-bit values, two 32-bit values, a 64-bit payload size
		/// and then the payload bytes themselves. LargeObjectData.ReadStream reads one of these for
		/// each chunk.
		/// </summary>
		internal class StreamSegment : StoredObject
		{
			public StreamSegment() : base("AcDb:Handles")
			{
			}

			public ulong RecordStart
			{
				get
				{
					return this.recordStart;
				}
				set
				{
					this.recordStart = value;
				}
			}

			public ulong RecordEnd
			{
				get
				{
					return this.recordEnd;
				}
				set
				{
					this.recordEnd = value;
				}
			}

			public int Flags
			{
				get
				{
					return this.flags;
				}
				set
				{
					this.flags = value;
				}
			}

			public int Type
			{
				get
				{
					return this.type;
				}
				set
				{
					this.type = value;
				}
			}

			public ulong PayloadSize
			{
				get
				{
					return this.payloadSize;
				}
				set
				{
					this.payloadSize = value;
				}
			}

			public global::QUAVIRA.Cad.Model.DataStorage.StreamSegment Payload
			{
				get
				{
					return this.payload;
				}
				set
				{
					this.payload = value;
				}
			}

			public void DumpState(DumpWriter dw)
			{
				dw.WriteField("StartThreadOffset", this.recordStart);
				dw.WriteField("LastRecordOffset", this.recordEnd);
				dw.WriteField("ThreadReferences", this.flags);
				dw.WriteField("Dependencies", this.type);
				dw.WriteField("Compression", this.payloadSize);
				dw.WriteField("DependencyData", payload);
			}

			internal override void ReadFields(DocumentData.DwgModelSerializer serializer)
			{
				base.ReadFields(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				this.recordStart = stream.ReadUInt64();
				this.recordEnd = stream.ReadUInt64();
				this.flags = stream.ReadInt32();
				this.type = stream.ReadInt32();
				this.payloadSize = stream.ReadUInt64();
				// Rejects any size that does not fit in an int or that is larger than the bytes
				// left after the current position, before a stream of that length is built.
				if (this.payloadSize > (ulong)int.MaxValue || this.payloadSize > (ulong)Math.Max(0L, stream.BaseStream.Length - stream.BaseStream.Position))
				{
					throw new Exception("Unexpected payload size.");
				}
				// The payload segment covers payloadSize bytes, built from the base stream at its
				// current position, starting at offset 0.
				this.payload = new global::QUAVIRA.Cad.Model.DataStorage.StreamSegment(new PagedMemoryStream(stream.BaseStream, (long)((int)this.payloadSize)), 0, (int)this.payloadSize);
			}

			/// <summary>
			/// The size written is the stored payloadSize field, not the payload segment's Length.
			/// A caller that replaces Payload must also update PayloadSize, or ReadFields will read
			/// back the wrong number of bytes.
			/// </summary>
			internal override void WriteBody(DocumentData.DwgModelSerializer serializer)
			{
				DwgBinaryStream stream = serializer.DwgStream;
				stream.WriteUInt64(this.recordStart);
				stream.WriteUInt64(this.recordEnd);
				stream.WriteInt32(this.flags);
				stream.WriteInt32(this.type);
				stream.WriteUInt64(this.payloadSize);
				StreamUtil.Forward(this.payload.Stream, this.payload.Offset, stream.BaseStream, this.payload.Length);
			}

			private ulong recordStart;

			private ulong recordEnd;

			private int flags;

			private int type;

			private ulong payloadSize;

			private global::QUAVIRA.Cad.Model.DataStorage.StreamSegment payload;
		}

		public class RecordBase
		{
			public RecordBase()
			{
			}
		}

		/// <summary>
		/// Object data section. Its body starts with a table of 20-byte ObjectEntry records (handle
		/// plus data offset), padded with fill bytes to whole 16-byte blocks. The payload data
		/// follows, starting at EndPosition, and each entry's Offset is relative to that start.
		/// </summary>
		internal class ObjectTable : StoredObject
		{
			public ObjectTable() : base("AcDb:AcDbObjects")
			{
			}

			public List<StoredObject.ObjectTable.ObjectEntry> Entries
			{
				get
				{
					return this.entries;
				}
			}

			public override void Dump(DumpWriter dw)
			{
				base.Dump(dw);
				dw.WriteField("Records", entries);
			}

			internal void AddEntry(ulong handle, ObjectPayload payload)
			{
				this.entries.Add(new StoredObject.ObjectTable.ObjectEntry
				{
					Handle = handle,
					Payload = payload
				});
			}

			/// <summary>
			/// Entries are found through the SegmentRef list that the serializer keeps under this
			/// header's PreviewAddress. Each ref's Offset is relative to the position right after
			/// the header. A SectionPageAddress of 0 means nothing was written, and in that case no
			/// entries are read.
			/// </summary>
			internal override void ReadFields(DocumentData.DwgModelSerializer serializer)
			{
				base.ReadFields(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				if (this.storage.SectionPageAddress != 0U)
				{
					long start = stream.Position;
					List<StoredObject.SegmentIndex.SegmentRef> refs = serializer.EntriesByHandle[this.storage.PreviewAddress];
					int count = refs.Count;
					this.entries.Capacity = count;
					for (int i = 0; i < count; i++)
					{
						stream.Position = start + (long)((ulong)refs[i].Offset);
						StoredObject.ObjectTable.ObjectEntry entry = new StoredObject.ObjectTable.ObjectEntry();
						if (entry.ReadEntry(stream))
						{
							this.entries.Add(entry);
						}
					}
				}
				// Each payload's available length is the gap to the next entry's offset. The last
				// payload runs to the end of the padded section.
				if (this.entries.Count > 0)
				{
					long dataStart = (long)this.EndPosition;
					int length;
					for (int j = 0; j < this.entries.Count - 1; j++)
					{
						stream.Position = dataStart + (long)((ulong)this.entries[j].Offset);
						// The offsets are unsigned, so when the next offset is lower the
						// subtraction wraps. The cast back to int then gives a negative value: for
						// example 100 - 300 wraps, and the cast yields -200.
						length = (int)(this.entries[j + 1].Offset - this.entries[j].Offset);
						// When entries are out of order, this falls back to the space between this
						// entry and the end of the section, as for the last entry. Example:
						// section size 1024, data starting 64 bytes after the start, and entry
						// offset 300 give 1024 - 64 - 300 = 660.
						if (length < 0)
						{
							length = (int)(-(long)this.storage.LastHandleBitOffset + (long)((ulong)this.storage.SectionPageAddress) - (long)((ulong)this.entries[j].Offset));
						}
						this.ReadPayload(serializer, stream, this.entries[j], (uint)length);
					}
					stream.Position = dataStart + (long)((ulong)this.entries[this.entries.Count - 1].Offset);
					length = (int)(-(long)this.storage.LastHandleBitOffset + (long)((ulong)this.storage.SectionPageAddress) - (long)((ulong)this.entries[this.entries.Count - 1].Offset));
					this.ReadPayload(serializer, stream, this.entries[this.entries.Count - 1], (uint)length);
				}
			}

			/// <summary>
			/// Reads the 4-byte record size and picks the payload type. A size that fits (with its
			/// 4-byte prefix) inside available gives a plain StreamDataHolder. A fixed marker
			/// value, the same one LargeObjectData.WriteData writes, gives a chunked
			/// LargeObjectData. Anything else is reported as corrupted data, and the entry's
			/// Payload is left unchanged.
			/// </summary>
			private void ReadPayload(DocumentData.DwgModelSerializer serializer, DwgBinaryStream stream, StoredObject.ObjectTable.ObjectEntry entry, uint available)
			{
				uint recordSize = stream.ReadUInt32();
				ObjectPayload payload = null;
				if (recordSize + 4U <= available)
				{
					payload = new StreamDataHolder();
				}
				else if (recordSize == 3138415537U)
				{
					payload = new StoredObject.ObjectTable.LargeObjectData();
				}
				else
				{
					// The message carries the entry's handle under the "Offset" parameter so the
					// bad record can be located.
					DxfMessage dxfMessage = new DxfMessage(DxfStatus.InvalidDataRecordSizeInDataFileSegmentData, Severity.CorruptedData, "Invalid data record in file segment data: data record size is 0x{0:x}.", recordSize);
					dxfMessage.Parameters.Add("Offset", entry.Handle);
					serializer.AddMessage(dxfMessage);
				}
				if (payload != null)
				{
					payload.ReadHeader(stream, recordSize);
					entry.Payload = payload;
				}
			}

			/// <summary>
			/// Writes in two passes. First it reserves the entry table with fill bytes, then writes
			/// the payloads so their offsets are known, then seeks back and fills in the table over
			/// the reserved bytes.
			/// </summary>
			internal override void WriteBody(DocumentData.DwgModelSerializer serializer)
			{
				DwgBinaryStream stream = serializer.DwgStream;
				long tableStart = stream.Position;
				// Reserves whole 16-byte blocks with room for every 20-byte entry. Three entries
				// give (60 + 16) / 16 = 4 blocks, which is 64 bytes. No entries still reserve one
				// block.
				int blockCount = (this.entries.Count * 20 + 16) / 16;
				for (int i = 0; i < blockCount; i++)
				{
					for (int j = 0; j < 16; j++)
					{
						stream.WriteByte(98);
					}
				}
				long dataStart = stream.Position;
				// Marks where payload data starts. The setter stores it relative to startOffset,
				// so this relies on WriteRecord having set the start already.
				this.EndPosition = (ulong)dataStart;
				for (int k = 0; k < this.entries.Count; k++)
				{
					// Offset relative to the data start. It is measured before WriteData and
					// stored after it, so it points at the payload's own first byte.
					uint offset = (uint)(stream.Position - (long)this.EndPosition);
					StoredObject.ObjectTable.ObjectEntry entry = this.entries[k];
					if (entry.Payload == null)
					{
						throw new Exception("Can't write object: internal SpatialIndex state is database corrupt.");
					}
					entry.Payload.WriteData(stream);
					entry.Offset = offset;
				}
				long dataEnd = stream.Position;
				// The entries now have final offsets, so they are written into the space reserved
				// at tableStart.
				stream.Position = tableStart;
				for (int l = 0; l < this.entries.Count; l++)
				{
					// Each entry's position inside the table is recorded under this header's
					// PreviewAddress. ReadFields looks up the same key in
					// serializer.EntriesByHandle to find the entries again. The entry at index l
					// lands at l * 20.
					serializer.ObjectIndex.Segments.Add(new StoredObject.SegmentIndex.SegmentRef
					{
						Owner = this.storage.PreviewAddress,
						Offset = (uint)(stream.Position - tableStart)
					});
					this.entries[l].WriteEntry(stream);
				}
				stream.Position = dataEnd;
			}

			private readonly List<StoredObject.ObjectTable.ObjectEntry> entries = new List<StoredObject.ObjectTable.ObjectEntry>();

			internal const byte FillByte = 98;

			public const int ChunkSize = 262144;

			/// <summary>
			/// Payload for an object stored as several compressed chunks in other pages. It holds
			/// the total decompressed size, the page layout and one ChunkReference per chunk.
			/// </summary>
			public class LargeObjectData : ObjectPayload, IDumpable
			{
				public LargeObjectData()
				{
				}

				public ulong DataSize
				{
					get
					{
						return this.dataSize;
					}
					set
					{
						this.dataSize = value;
					}
				}

				public uint PageCount
				{
					get
					{
						return this.pageCount;
					}
					set
					{
						this.pageCount = value;
					}
				}

				public uint PageSize
				{
					get
					{
						return this.pageSize;
					}
					set
					{
						this.pageSize = value;
					}
				}

				public uint LastPageSize
				{
					get
					{
						return this.lastPageSize;
					}
					set
					{
						this.lastPageSize = value;
					}
				}

				public List<StoredObject.ObjectTable.LargeObjectData.ChunkReference> Chunks
				{
					get
					{
						return this.chunks;
					}
				}

				/// <summary>
				/// Splits a size into pages of at most MaxPageDataSize bytes. For example,
				/// 2,500,000 gives 2 full pages and a remainder of 403,008, so PageCount becomes 3
				/// and LastPageSize 403,008. A size that is an exact multiple, such as 2,096,992,
				/// gives 2 pages and a LastPageSize of 0.
				/// </summary>
				public void SetSize(ulong size)
				{
					this.dataSize = size;
					if (size <= 1048496UL)
					{
						this.pageCount = 1U;
						this.pageSize = (uint)size;
						this.lastPageSize = this.pageSize;
						return;
					}
					this.pageCount = (uint)((size <= 1048496UL) ? 1UL : (size / 1048496UL));
					this.pageSize = 1048496U;
					this.lastPageSize = (uint)(size - (ulong)(this.pageCount * this.pageSize));
					if (this.lastPageSize > 0U)
					{
						this.pageCount += 1U;
					}
				}

				/// <summary>
				/// Joins the object's bytes by reading one StreamSegment for each chunk, in list
				/// order. Each chunk's page is found through serializer.PageTable.SegmentHeaders,
				/// indexed by ChunkIndex and offset by serializer.BaseOffset. The serializer
				/// stream's position is moved here and is not restored.
				/// </summary>
				public override Stream ReadStream(DocumentData.DwgModelSerializer serializer)
				{
					PagedMemoryStream pagedMemoryStream = new PagedMemoryStream((long)((int)this.dataSize));
					foreach (StoredObject.ObjectTable.LargeObjectData.ChunkReference chunk in this.chunks)
					{
						serializer.DwgStream.Position = serializer.BaseOffset + (long)((ulong)serializer.PageTable.SegmentHeaders[(int)chunk.ChunkIndex].Address);
						StoredObject.StreamSegment segment = new StoredObject.StreamSegment();
						segment.ReadFields(serializer);
						// Each chunk's payload must be exactly the length its ChunkReference
						// records; otherwise reading stops with an exception.
						if (segment.Payload.Length != (long)((ulong)chunk.ChunkLength))
						{
							throw new Exception("Unexpected number of bytes in decompressed data.");
						}
						StreamUtil.Forward(segment.Payload.Stream, segment.Payload.Offset, pagedMemoryStream, segment.Payload.Length);
					}
					// Rewinds so the caller reads the joined data from its first byte.
					pagedMemoryStream.Position = 0L;
					return pagedMemoryStream;
				}

				/// <summary>
				/// ReadPayload has already used up the leading marker, so this starts at the size
				/// field and skips the same three fields that WriteData writes as a length and two
				/// zeros.
				/// </summary>
				public override void ReadHeader(DwgBinaryStream stream, uint recordSize)
				{
					this.dataSize = stream.ReadUInt64();
					this.pageCount = stream.ReadUInt32();
					stream.ReadUInt32();
					this.pageSize = stream.ReadUInt32();
					this.lastPageSize = stream.ReadUInt32();
					stream.ReadUInt32();
					stream.ReadUInt32();
					// The capacity is clamped to the 8-byte chunk records the stream can still
					// hold, but the loop still reads PageCount chunks.
					this.chunks.Capacity = StoredObject.CapacityFor(stream, (long)this.pageCount, 8);
					for (int i = 0; (long)i < (long)((ulong)this.pageCount); i++)
					{
						StoredObject.ObjectTable.LargeObjectData.ChunkReference chunk = new StoredObject.ObjectTable.LargeObjectData.ChunkReference();
						chunk.ReadFrom(stream);
						this.chunks.Add(chunk);
					}
				}

				/// <summary>
				/// Writes the marker first, because ReadPayload reads it as the record size before
				/// calling ReadHeader. The loop indexes chunks up to PageCount, so Chunks must hold
				/// at least that many entries.
				/// </summary>
				public override void WriteData(DwgBinaryStream stream)
				{
					stream.WriteUInt32(3138415537U);
					stream.WriteUInt64(this.dataSize);
					stream.WriteUInt32(this.pageCount);
					// Byte count of everything after the marker: 32 bytes of fixed fields (8 + 6 ×
					// 4) plus 8 per chunk. Three chunks give 56.
					stream.WriteUInt32((uint)(32 + this.chunks.Count * 8));
					stream.WriteUInt32(this.pageSize);
					stream.WriteUInt32(this.lastPageSize);
					stream.WriteUInt32(0U);
					stream.WriteUInt32(0U);
					for (int i = 0; (long)i < (long)((ulong)this.pageCount); i++)
					{
						this.chunks[i].WriteTo(stream);
					}
				}

				public override string ToString()
				{
					return string.Format("Size: {0}, Parts: {1}", this.dataSize, this.pageCount);
				}

				public void Dump(DumpWriter dw)
				{
					dw.WriteField("DecompressedSize", this.dataSize);
					dw.WriteField("Parts", this.pageCount);
					dw.WriteField("CompressedChunkSize", this.pageSize);
					dw.WriteField("LastChunkSize", this.lastPageSize);
					dw.WriteField("Chunks", chunks);
				}

				private ulong dataSize;

				private uint pageCount;

				private uint pageSize;

				private uint lastPageSize;

				public const int MaxPageDataSize = 1048496;

				private List<StoredObject.ObjectTable.LargeObjectData.ChunkReference> chunks = new List<StoredObject.ObjectTable.LargeObjectData.ChunkReference>();

				/// <summary>
				/// Locates one chunk. ChunkIndex selects a page in the serializer's page table, and
				/// ChunkLength is the byte count its StreamSegment payload must have.
				/// </summary>
				public class ChunkReference : IDumpable
				{
					public ChunkReference()
					{
					}

					public uint ChunkIndex
					{
						get
						{
							return this.chunkIndex;
						}
						set
						{
							this.chunkIndex = value;
						}
					}

					public uint ChunkLength
					{
						get
						{
							return this.chunkLength;
						}
						set
						{
							this.chunkLength = value;
						}
					}

					internal void ReadFrom(DwgBinaryStream stream)
					{
						this.chunkIndex = stream.ReadUInt32();
						this.chunkLength = stream.ReadUInt32();
					}

					internal void WriteTo(DwgBinaryStream stream)
					{
						stream.WriteUInt32(this.chunkIndex);
						stream.WriteUInt32(this.chunkLength);
					}

					public void Dump(DumpWriter dw)
					{
						dw.WriteField("Offset", this.chunkIndex);
						dw.WriteField("SourceSize", this.chunkLength);
					}

					private uint chunkIndex;

					private uint chunkLength;
				}
			}

			/// <summary>
			/// One 20-byte table record on disk: a length field that must equal 20, a second 32-bit
			/// field, the 64-bit handle, and the data offset. Offset is relative to the owning
			/// table's EndPosition.
			/// </summary>
			public class ObjectEntry : IDumpable
			{
				public ObjectEntry()
				{
				}

				public ulong Handle
				{
					get
					{
						return this.handle;
					}
					set
					{
						this.handle = value;
					}
				}

				public uint Offset
				{
					get
					{
						return this.offset;
					}
					set
					{
						this.offset = value;
					}
				}

				public ObjectPayload Payload
				{
					get
					{
						return this.payload;
					}
					set
					{
						this.payload = value;
					}
				}

				/// <summary>
				/// Any length field other than 20 throws. On success this always returns true.
				/// </summary>
				internal bool ReadEntry(DwgBinaryStream stream)
				{
					if (stream.ReadUInt32() != 20U)
					{
						throw new Exception("Unexpected chunk length.");
					}
					// The second field is ignored on read; WriteEntry always writes 1 here.
					stream.ReadUInt32();
					this.handle = stream.ReadUInt64();
					this.offset = stream.ReadUInt32();
					return true;
				}

				internal void WriteEntry(DwgBinaryStream stream)
				{
					stream.WriteUInt32(20U);
					stream.WriteUInt32(1U);
					stream.WriteUInt64(this.handle);
					stream.WriteUInt32(this.offset);
				}

				public void Dump(DumpWriter dw)
				{
					dw.WriteField("Offset", this.handle);
					dw.WriteField("PreviousAddress", this.offset);
					dw.WriteField("Data", "...");
				}

				public override string ToString()
				{
					return string.Format("Offset: {0}, PreviousAddress: {1}, {2}", this.handle, this.offset, this.payload);
				}

				private ulong handle;

				private uint offset;

				private ObjectPayload payload;

				public const int EntrySize = 20;
			}

			public enum EntryKind
			{
				None,
				Primary,
				Secondary,
				Tertiary
			}
		}

		/// <summary>
		/// Section holding a count, a 32-bit value written as 0, and then 12-byte SegmentRef
		/// records.
		/// </summary>
		internal class SegmentIndex : StoredObject
		{
			public SegmentIndex() : base("AcDb:AcDbObjectHoles")
			{
			}

			public List<StoredObject.SegmentIndex.SegmentRef> Segments
			{
				get
				{
					return this.segments;
				}
			}

			public override void Dump(DumpWriter dw)
			{
				base.Dump(dw);
				dw.WriteField("Entries", segments);
			}

			internal override void ReadFields(DocumentData.DwgModelSerializer serializer)
			{
				base.ReadFields(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				int count = stream.ReadInt32();
				stream.ReadInt32();
				// A negative or oversized count only limits the initial capacity. A negative count
				// also skips the loop, leaving the list empty.
				this.segments.Capacity = StoredObject.CapacityFor(stream, (long)count, 12);
				for (int i = 0; i < count; i++)
				{
					StoredObject.SegmentIndex.SegmentRef segment = new StoredObject.SegmentIndex.SegmentRef();
					segment.ReadFrom(stream);
					this.segments.Add(segment);
				}
			}

			internal override void WriteBody(DocumentData.DwgModelSerializer serializer)
			{
				DwgBinaryStream stream = serializer.DwgStream;
				stream.WriteInt32(this.segments.Count);
				stream.WriteInt32(0);
				foreach (StoredObject.SegmentIndex.SegmentRef segment in this.segments)
				{
					segment.WriteTo(stream);
				}
			}

			private readonly List<StoredObject.SegmentIndex.SegmentRef> segments = new List<StoredObject.SegmentIndex.SegmentRef>();

			/// <summary>
			/// Refers to a location inside another section. Owner is the owning header's
			/// PreviewAddress, Offset is relative to that section's body, and Length is stored as
			/// read. ObjectTable.WriteBody leaves Length at 0.
			/// </summary>
			public class SegmentRef : StoredObject.RecordBase
			{
				public SegmentRef()
				{
				}

				public uint Owner
				{
					get
					{
						return this.owner;
					}
					set
					{
						this.owner = value;
					}
				}

				/// <summary>
				/// True when Owner is 0.
				/// </summary>
				public bool IsUnowned
				{
					get
					{
						return this.owner == 0U;
					}
				}

				public uint Offset
				{
					get
					{
						return this.offset;
					}
					set
					{
						this.offset = value;
					}
				}

				public uint Length
				{
					get
					{
						return this.length;
					}
					set
					{
						this.length = value;
					}
				}

				internal void ReadFrom(DwgBinaryStream stream)
				{
					this.owner = stream.ReadUInt32();
					this.offset = stream.ReadUInt32();
					this.length = stream.ReadUInt32();
				}

				internal void WriteTo(DwgBinaryStream stream)
				{
					stream.WriteUInt32(this.owner);
					stream.WriteUInt32(this.offset);
					stream.WriteUInt32(this.length);
				}

				private uint owner;

				private uint offset;

				private uint length;
			}
		}

		/// <summary>
		/// Section holding handle pairs and named tables whose positions are listed in
		/// serializer.ObjectIdSection. It ends with a 16-byte aligned block of shared strings,
		/// located through ChainedOffset.
		/// </summary>
		internal class StringStore : StoredObject
		{
			public StringStore() : base("AcDb:Handles")
			{
			}

			public List<DxfTable2> NamedReferences
			{
				get
				{
					return this.namedReferences;
				}
			}

			public List<DwgHandlePair> HandleReferences
			{
				get
				{
					return this.handleReferences;
				}
			}

			public override void Dump(DumpWriter dw)
			{
				base.Dump(dw);
				dw.WriteField("InsertReferences", namedReferences);
				dw.WriteField("ReferenceLists", handleReferences);
			}

			/// <summary>
			/// Parses in three stages: handle pairs, then tables, then the string block. The record
			/// texts can only be resolved once the strings are loaded.
			/// </summary>
			internal override void ReadFields(DocumentData.DwgModelSerializer serializer)
			{
				base.ReadFields(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				long start = stream.Position;
				// The pairs are read one after another from the body start, once for each entry
				// this section owns. Each entry's Offset is not used to seek, so the pairs must be
				// stored in entry order.
				foreach (StoredObject.HeaderIndex.RecordEntry entry in serializer.ObjectIdSection.Entries)
				{
					if (entry.OwnerId == this.storage.PreviewAddress)
					{
						DwgHandlePair pair = new DwgHandlePair();
						pair.ReadFrom(stream);
						this.handleReferences.Add(pair);
					}
				}
				uint index = 0U;
				// The index counts every descriptor, including those of other owners, so each
				// table's Flags holds its position in the whole descriptor list.
				foreach (StoredObject.HeaderIndex.RecordDescriptor descriptor in serializer.ObjectIdSection.Descriptors)
				{
					if (descriptor.OwnerId == this.storage.PreviewAddress)
					{
						stream.Position = start + (long)((ulong)descriptor.Offset);
						DxfTable2 table = new DxfTable2();
						// TableName comes from the header index's Strings list, at the position
						// given by StringIndex.
						table.Flags = index;
						table.TableName = serializer.ObjectIdSection.Strings[(int)descriptor.StringIndex];
						table.ReadFrom(stream);
						this.namedReferences.Add(table);
					}
					index += 1U;
				}
				List<string> list;
				// Without a chained offset the string list stays empty, so this only works if no
				// record refers into it.
				if (this.ChainedOffset != null)
				{
					stream.Position = (long)this.ChainedOffset.Value;
					uint count = stream.ReadUInt32();
					list = new List<string>(StoredObject.CapacityFor(stream, (long)count, 1));
					for (int i = 0; i < (int)count; i++)
					{
						list.Add(stream.ReadNullTerminatedString());
					}
				}
				else
				{
					list = new List<string>(0);
				}
				// Each record's Handle holds an index into the string list while reading. It is
				// replaced by the text, and then set to uint.MaxValue so it is no longer taken for
				// an index.
				for (int j = 0; j < this.namedReferences.Count; j++)
				{
					foreach (DwgRecord record in this.namedReferences[j].Records)
					{
						record.Text = list[(int)record.Handle];
						record.Handle = uint.MaxValue;
					}
				}
			}

			/// <summary>
			/// Adds index records to serializer.ObjectIdSection while writing the body, with
			/// offsets relative to the body start. It then writes the de-duplicated string block
			/// after padding to 16 bytes.
			/// </summary>
			internal override void WriteBody(DocumentData.DwgModelSerializer serializer)
			{
				DwgBinaryStream stream = serializer.DwgStream;
				long start = stream.Position;
				// New entries continue the numbering after the last existing entry's Index, or
				// start at 1 when there are none.
				uint nextIndex = (serializer.ObjectIdSection.Entries.Count == 0) ? 1U : (serializer.ObjectIdSection.Entries[serializer.ObjectIdSection.Entries.Count - 1].Index + 1U);
				foreach (DwgHandlePair pair in this.handleReferences)
				{
					uint offset = (uint)(stream.Position - start);
					serializer.ObjectIdSection.Entries.Add(new StoredObject.HeaderIndex.RecordEntry
					{
						Index = nextIndex,
						OwnerId = this.storage.PreviewAddress,
						Offset = offset
					});
					pair.WriteTo(stream);
					nextIndex += 1U;
				}
				List<string> list = new List<string>();
				Dictionary<string, uint> dictionary = new Dictionary<string, uint>();
				// Builds the string block with each text stored once, and rewrites each record's
				// Handle as the index of its text. For example, texts "A", "B", "A" give the list
				// [A, B] with handles 0, 1, 0.
				foreach (DxfTable2 table in this.namedReferences)
				{
					foreach (DwgRecord record in table.Records)
					{
						uint stringIndex;
						if (!dictionary.TryGetValue(record.Text, out stringIndex))
						{
							stringIndex = (uint)list.Count;
							list.Add(record.Text);
							dictionary.Add(record.Text, stringIndex);
						}
						record.Handle = stringIndex;
					}
				}
				// The descriptor list must be empty at this point, so only one StringStore per
				// write can add descriptors.
				if (serializer.ObjectIdSection.Descriptors.Count != 0)
				{
					throw new Exception("Unexpectedly already having records with data in header section.");
				}
				// StringIndex is the table's position in namedReferences. On read it indexes the
				// header index's Strings, which HeaderIndex.WriteBody fills from
				// serializer.Model.Objects, so the two orders have to match.
				uint descriptorIndex = 0U;
				foreach (DxfTable2 table2 in this.namedReferences)
				{
					uint offset = (uint)(stream.Position - start);
					serializer.ObjectIdSection.Descriptors.Add(new StoredObject.HeaderIndex.RecordDescriptor
					{
						StringIndex = descriptorIndex,
						OwnerId = this.storage.PreviewAddress,
						Offset = offset
					});
					table2.WriteTo(stream);
					descriptorIndex += 1U;
				}
				// Pads relative to the body start, not the header start. For example, a body of 20
				// bytes gets 12 fill bytes.
				uint padding = StoredObject.PaddingFor((uint)(stream.Position - start), 16);
				for (int j = 0; j < (int)padding; j++)
				{
					stream.WriteByte(115);
				}
				// The setter stores this offset in the header. The header only reaches the file
				// because WriteRecord rewrites it after WriteBody.
				this.ChainedOffset = new ulong?((ulong)stream.Position);
				stream.WriteUInt32((uint)list.Count);
				foreach (string s in list)
				{
					stream.WriteNullTerminatedString(s);
				}
			}

			private readonly List<DxfTable2> namedReferences = new List<DxfTable2>();

			private readonly List<DwgHandlePair> handleReferences = new List<DwgHandlePair>();
		}

		/// <summary>
		/// Index section listing RecordDescriptor and RecordEntry records for all owners, plus the
		/// table-name strings that descriptors refer to. OwnerIds collects every owner seen while
		/// reading.
		/// </summary>
		internal class HeaderIndex : StoredObject
		{
			public HeaderIndex() : base("AcDb:AcDbObjects")
			{
			}

			public HashSet<uint> OwnerIds
			{
				get
				{
					return this.ownerIds;
				}
			}

			public List<string> Strings
			{
				get
				{
					return this.strings;
				}
			}

			public List<StoredObject.HeaderIndex.RecordDescriptor> Descriptors
			{
				get
				{
					return this.descriptors;
				}
			}

			public List<StoredObject.HeaderIndex.RecordEntry> Entries
			{
				get
				{
					return this.entries;
				}
			}

			public override void Dump(DumpWriter dw)
			{
				base.Dump(dw);
				dw.OpenObject("RegularSectionIds");
				foreach (uint id in this.ownerIds)
				{
					dw.WriteLine(id.ToString() + ".");
				}
				dw.CloseObject();
				dw.WriteField("CustomProperties", strings);
				dw.WriteField("Records", descriptors);
				dw.WriteField("Objects", entries);
			}

			/// <summary>
			/// Layout: descriptor count and a skipped field, the descriptors, 8 skipped bytes,
			/// entry count and a skipped field, the entries, and then the strings at ChainedOffset.
			/// </summary>
			internal override void ReadFields(DocumentData.DwgModelSerializer serializer)
			{
				base.ReadFields(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				uint descriptorCount = stream.ReadUInt32();
				stream.ReadUInt32();
				this.descriptors.Capacity = StoredObject.CapacityFor(stream, (long)descriptorCount, 12);
				for (int i = 0; i < (int)descriptorCount; i++)
				{
					StoredObject.HeaderIndex.RecordDescriptor descriptor = new StoredObject.HeaderIndex.RecordDescriptor();
					descriptor.ReadFrom(stream);
					this.descriptors.Add(descriptor);
					if (!this.ownerIds.Contains(descriptor.OwnerId))
					{
						this.ownerIds.Add(descriptor.OwnerId);
					}
				}
				// Skipped on read; WriteBody writes a fixed constant here.
				stream.ReadInt64();
				uint entryCount = stream.ReadUInt32();
				stream.ReadUInt32();
				this.entries.Capacity = StoredObject.CapacityFor(stream, (long)entryCount, 12);
				for (int j = 0; j < (int)entryCount; j++)
				{
					StoredObject.HeaderIndex.RecordEntry entry = new StoredObject.HeaderIndex.RecordEntry();
					entry.ReadFrom(stream);
					this.entries.Add(entry);
					if (!this.ownerIds.Contains(entry.OwnerId))
					{
						this.ownerIds.Add(entry.OwnerId);
					}
				}
				// The string count is read without limiting the list's capacity, and the loop adds
				// one string per count.
				if (this.ChainedOffset != null)
				{
					stream.Position = (long)this.ChainedOffset.Value;
					uint stringCount = stream.ReadUInt32();
					for (int k = 0; k < (int)stringCount; k++)
					{
						this.strings.Add(stream.ReadNullTerminatedString());
					}
				}
			}

			/// <summary>
			/// The lists are written as they stand. Any records added to them, as
			/// StringStore.WriteBody does through serializer.ObjectIdSection, must be added before
			/// this runs.
			/// </summary>
			internal override void WriteBody(DocumentData.DwgModelSerializer serializer)
			{
				DwgBinaryStream stream = serializer.DwgStream;
				// Rebuilds Strings from the model's table names in order, so a descriptor's
				// StringIndex refers to a table's position in serializer.Model.Objects.
				this.strings.Clear();
				foreach (DxfTable2 table in serializer.Model.Objects)
				{
					this.strings.Add(table.TableName);
				}
				stream.WriteUInt32((uint)this.descriptors.Count);
				stream.WriteUInt32(0U);
				foreach (StoredObject.HeaderIndex.RecordDescriptor descriptor in this.descriptors)
				{
					descriptor.WriteTo(stream);
				}
				stream.WriteInt64(717068L);
				stream.WriteUInt32((uint)this.entries.Count);
				stream.WriteUInt32(0U);
				foreach (StoredObject.HeaderIndex.RecordEntry entry in this.entries)
				{
					entry.WriteTo(stream);
				}
				// Unlike StringStore, this pads relative to startOffset, which includes the
				// header.
				uint padding = StoredObject.PaddingFor((uint)(stream.Position - (long)this.startOffset), 16);
				for (int i = 0; i < (int)padding; i++)
				{
					stream.WriteByte(115);
				}
				this.ChainedOffset = new ulong?((ulong)stream.Position);
				stream.WriteUInt32((uint)this.strings.Count);
				foreach (string s in this.strings)
				{
					stream.WriteNullTerminatedString(s);
				}
			}

			private HashSet<uint> ownerIds = new HashSet<uint>();

			private readonly List<string> strings = new List<string>();

			private readonly List<StoredObject.HeaderIndex.RecordDescriptor> descriptors = new List<StoredObject.HeaderIndex.RecordDescriptor>();

			private readonly List<StoredObject.HeaderIndex.RecordEntry> entries = new List<StoredObject.HeaderIndex.RecordEntry>();

			/// <summary>
			/// 12-byte record: string index, owner and offset, written in that order.
			/// </summary>
			public class RecordDescriptor : StoredObject.RecordBase, IDumpable
			{
				public RecordDescriptor()
				{
				}

				public uint StringIndex
				{
					get
					{
						return this.stringIndex;
					}
					set
					{
						this.stringIndex = value;
					}
				}

				public uint OwnerId
				{
					get
					{
						return this.ownerId;
					}
					set
					{
						this.ownerId = value;
					}
				}

				public uint Offset
				{
					get
					{
						return this.offset;
					}
					set
					{
						this.offset = value;
					}
				}

				public override string ToString()
				{
					return string.Format("{0}: {1},{2}", this.stringIndex, this.ownerId, this.offset);
				}

				internal void ReadFrom(DwgBinaryStream stream)
				{
					this.stringIndex = stream.ReadUInt32();
					this.ownerId = stream.ReadUInt32();
					this.offset = stream.ReadUInt32();
				}

				internal void WriteTo(DwgBinaryStream stream)
				{
					stream.WriteUInt32(this.stringIndex);
					stream.WriteUInt32(this.ownerId);
					stream.WriteUInt32(this.offset);
				}

				public void Dump(DumpWriter dw)
				{
					dw.WriteField("StringsId", this.stringIndex);
					dw.WriteField("ObjectsId", this.ownerId);
					dw.WriteField("ObjectsOffset", this.offset);
				}

				private uint stringIndex;

				private uint ownerId;

				private uint offset;
			}

			/// <summary>
			/// 12-byte record. On disk the order is owner, offset and then index, not the order of
			/// the properties.
			/// </summary>
			public class RecordEntry : StoredObject.RecordBase, IDumpable
			{
				public RecordEntry()
				{
				}

				public uint Index
				{
					get
					{
						return this.index;
					}
					set
					{
						this.index = value;
					}
				}

				public uint OwnerId
				{
					get
					{
						return this.ownerId;
					}
					set
					{
						this.ownerId = value;
					}
				}

				public uint Offset
				{
					get
					{
						return this.offset;
					}
					set
					{
						this.offset = value;
					}
				}

				public override string ToString()
				{
					return string.Format("{0}: {1},{2}", this.index, this.ownerId, this.offset);
				}

				internal void ReadFrom(DwgBinaryStream stream)
				{
					this.ownerId = stream.ReadUInt32();
					this.offset = stream.ReadUInt32();
					this.index = stream.ReadUInt32();
				}

				internal void WriteTo(DwgBinaryStream stream)
				{
					stream.WriteUInt32(this.ownerId);
					stream.WriteUInt32(this.offset);
					stream.WriteUInt32(this.index);
				}

				public void Dump(DumpWriter dw)
				{
					dw.WriteField("SectionId", this.index);
					dw.WriteField("ObjectsId", this.ownerId);
					dw.WriteField("SectionOffset", this.offset);
				}

				private uint index;

				private uint ownerId;

				private uint offset;
			}
		}

		/// <summary>
		/// Section holding a 32-bit count followed by that many DwgIndexTable records.
		/// </summary>
		internal class ItemList : StoredObject
		{
			public ItemList() : base("AcDb:Classes")
			{
			}

			public List<DwgIndexTable> Items
			{
				get
				{
					return this.items;
				}
			}

			public override void Dump(DumpWriter dw)
			{
				base.Dump(dw);
				dw.WriteField("Entries", items);
			}

			internal override void ReadFields(DocumentData.DwgModelSerializer serializer)
			{
				base.ReadFields(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				uint count = stream.ReadUInt32();
				for (int i = 0; i < (int)count; i++)
				{
					DwgIndexTable item = new DwgIndexTable();
					item.ReadFrom(stream);
					this.items.Add(item);
				}
			}

			internal override void WriteBody(DocumentData.DwgModelSerializer serializer)
			{
				DwgBinaryStream stream = serializer.DwgStream;
				stream.WriteUInt32((uint)this.items.Count);
				foreach (DwgIndexTable item in this.items)
				{
					item.WriteTo(stream);
				}
			}

			private readonly List<DwgIndexTable> items = new List<DwgIndexTable>();
		}

		/// <summary>
		/// Page map section. It stores only the 12-byte headers, with no count; the count comes
		/// from serializer.Header.PageCount.
		/// </summary>
		internal class SegmentTable : StoredObject
		{
			public SegmentTable() : base("AcDb:SectionPageMap")
			{
			}

			public List<StoredObject.SegmentTable.SegmentHeader> SegmentHeaders
			{
				get
				{
					return this.segmentHeaders;
				}
			}

			public override void Dump(DumpWriter dw)
			{
				base.Dump(dw);
				dw.WriteField("Entries", segmentHeaders);
			}

			internal override void ReadFields(DocumentData.DwgModelSerializer serializer)
			{
				base.ReadFields(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				// Because the file holds no count of its own, the writer has to keep
				// Header.PageCount equal to SegmentHeaders.Count, or reading takes the wrong
				// number of records.
				this.segmentHeaders.Capacity = StoredObject.CapacityFor(stream, (long)serializer.Header.PageCount, 12);
				for (int i = 0; i < serializer.Header.PageCount; i++)
				{
					StoredObject.SegmentTable.SegmentHeader header = new StoredObject.SegmentTable.SegmentHeader();
					header.ReadFrom(stream);
					this.segmentHeaders.Add(header);
				}
			}

			internal override void WriteBody(DocumentData.DwgModelSerializer serializer)
			{
				base.WriteBody(serializer);
				DwgBinaryStream stream = serializer.DwgStream;
				foreach (StoredObject.SegmentTable.SegmentHeader header in this.segmentHeaders)
				{
					header.WriteTo(stream);
				}
			}

			private readonly List<StoredObject.SegmentTable.SegmentHeader> segmentHeaders = new List<StoredObject.SegmentTable.SegmentHeader>();

			/// <summary>
			/// One page in the map: a 64-bit address, used relative to serializer.BaseOffset, and a
			/// 32-bit size.
			/// </summary>
			public class SegmentHeader : IDumpable
			{
				public SegmentHeader()
				{
				}

				public ulong Address
				{
					get
					{
						return this.address;
					}
					set
					{
						this.address = value;
					}
				}

				public uint Size
				{
					get
					{
						return this.size;
					}
					set
					{
						// Only assignments through the property are checked. ReadFrom sets the
						// field directly, so sizes read from a file are accepted as they are.
						if (value % 128U != 0U)
						{
							throw new Exception("DatSection size not a multiple of 128 bytes.");
						}
						this.size = value;
					}
				}

				public override string ToString()
				{
					return string.Format("Offset: {0}, Size: {1}", this.address, this.size);
				}

				internal void ReadFrom(DwgBinaryStream stream)
				{
					this.address = stream.ReadUInt64();
					this.size = stream.ReadUInt32();
				}

				internal void WriteTo(DwgBinaryStream stream)
				{
					stream.WriteUInt64(this.address);
					stream.WriteUInt32(this.size);
				}

				public void Dump(DumpWriter dw)
				{
					dw.WriteField("Offset", this.address);
					dw.WriteField("Size", this.size);
				}

				private ulong address;

				private uint size;
			}
		}
	}
}
