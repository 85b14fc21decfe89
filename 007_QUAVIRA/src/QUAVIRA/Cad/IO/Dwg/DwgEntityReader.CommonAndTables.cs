/*
 * Decodes the parts of DWG object records that all entities and objects share, plus block records
 * and the control and record objects of the symbol tables, into builder objects that later stages
 * resolve into the model. Each record is read from three positioned streams: bitReader for data
 * fields, stringReader for text and handleReader for handle references. SetupSectionReaders must
 * run before any handle or string is read, and it runs at a version-dependent point in the header.
 * Reads into different streams may interleave, but reads within one stream must keep the record's
 * order. The shared currentEntry field ties a handle-map entry to the builder produced while
 * reading it, which is what lets GetObjectByHandle read a missing object on demand.
 */
using System;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
	internal partial class DwgEntityReader
	{
		/// <summary>
		/// Visits only the BlockContentBuilder entries that ReadBlockRecord put into TableBuilders,
		/// and only those whose first entity handle is non-zero. That handle is set only for Dxf12
		/// to Dxf15 block records that are not external references or overlays.
		/// </summary>
		private void LinkBlockEntities()
		{
			foreach (BlockContentBuilder blockBuilder in context.TableBuilders)
			{
				if (blockBuilder.FirstEntityHandle != 0ul)
					WalkEntityChain(blockBuilder.FirstEntityHandle, blockBuilder.LastEntityHandle);
			}
		}

		/// <summary>
		/// The loop body is empty; all the work happens in GetObjectByHandle, which reads any
		/// entity in the chain that has no builder yet. Starting at firstHandle, each step follows
		/// the current entity's GetOwnerHandleOrDefault value, and the walk stops as soon as it
		/// reaches the entity whose handle equals lastHandle.
		/// </summary>
		private void WalkEntityChain(ulong firstHandle, ulong lastHandle)
		{
			for (
				EntityBuilder entityBuilder = (EntityBuilder)GetObjectByHandle(firstHandle).Builder.Builder;
				entityBuilder.Entity.Handle != lastHandle;
				entityBuilder = (EntityBuilder)GetObjectByHandle(entityBuilder.GetOwnerHandleOrDefault()).Builder.Builder
			)
			{
			}
		}

		/// <summary>
		/// Sets the shared currentEntry field as a side effect, because ReadEntityCore and
		/// RegisterObject store their builder into currentEntry; a record read here therefore marks
		/// its own map entry as built, so it is not read again. A handle that is not in objectMap
		/// leaves currentEntry null and returns null.
		/// </summary>
		private HandleEntry GetObjectByHandle(ulong handle)
		{
			if (objectMap.TryGetValue(handle, out currentEntry))
			{
				if (currentEntry.Builder == null || currentEntry.Builder.Builder == null)
				{
					// Clears the streams and seeks the main reader to the record's offset, so this
					// record can be read even in the middle of walking another one. Every such
					// record goes through ReadUnknownEntity, whatever its type turns out to be.
					ClearStreams();
					mainReader.Position = currentEntry.Offset;
					ReadObjectType();
					ReadUnknownEntity();
					pagedStream.Dispose();
				}
			}
			else
			{
				currentEntry = null;
			}

			return currentEntry;
		}

		private void ReadProxyObject()
		{
			// The builder is added to EntityBuilders before any field is read.
			// ReadObjectReferences sets Class from classNumber during the header, so
			// OriginalCustomObjectClass can only be copied after ReadNonEntityHeader.
			DxfProxyObject proxyObject = new DxfProxyObject();
			HandledObjectBuilder objectBuilder = new HandledObjectBuilder(proxyObject);
			context.EntityBuilders.Add(objectBuilder);
			ReadNonEntityHeader(objectBuilder);
			proxyObject.OriginalCustomObjectClass = proxyObject.Class;
			proxyObject.ReadObjectData(this, objectBuilder, GeometryReader);
		}

		private void ReadUnknownEntity()
		{
			// The configuration decides whether the record becomes a proxy entity that keeps its
			// data or a plain unknown entity. In both cases the common entity fields are read the
			// same way.
			CountUnsupportedObject(classNumber);
			DxfEntity unknownObject;
			DxfProxyEntity proxyObject = null;
			if (config.ReadUnknownEntityHandling == ReadUnknownEntityHandling.ConvertToProxy)
				unknownObject = proxyObject = new DxfProxyEntity();
			else
				unknownObject = new DxfUnknownEntity();
			EntityBuilder entityBuilder = (EntityBuilder)unknownObject.CreateBuilder(FileFormat.Dwg);
			context.EntityBuilders.Add(entityBuilder);
			ReadEntity(entityBuilder);
			// Class is known only after ReadEntity has run, so the proxy's original class and its
			// remaining data are applied last.
			if (proxyObject != null)
			{
				proxyObject.OriginalCustomObjectClass = unknownObject.Class;
				proxyObject.ApplyData(this, entityBuilder, GeometryReader);
			}
		}

		/// <summary>
		/// Reads a full entity header and registers it with the context; ReadEntityBase with false
		/// reads the same fields without registering.
		/// </summary>
		public void ReadEntity(EntityBuilder entityBuilder)
		{
			ReadEntityBase(entityBuilder, true);
		}

		public void ReadEntityBase(EntityBuilder entityBuilder, bool addAddToModel)
		{
			ReadEntityCore(entityBuilder, addAddToModel, false);
		}

		/// <summary>
		/// skipHeader true starts at the line weight field, for callers that have already consumed
		/// the handle, extended data and graphics. plotStyleBinder keeps the entity so a plot style
		/// resolved later through its SetPlotStyle callback lands on the right object.
		/// </summary>
		public void ReadEntityCore(EntityBuilder entityBuilder, bool addAddToModel, bool skipHeader)
		{
			EntityPlotStyleBinder plotStyleBinder = new EntityPlotStyleBinder();
			plotStyleBinder.Entity = entityBuilder.Entity;
			if (!skipHeader)
			{
				// Setup reads the data size from the bit stream. For versions from 15 up to before
				// 24 that size comes before the handle; for 12 to 14 it comes after the graphics
				// block.
				if (context.IsVersion15OrLater && context.Version < DxfVersion.Dxf24)
					SetupSectionReaders();
				ulong handle = bitReader.ReadHandle();
				entityBuilder.HandledObject.SetHandle(handle);
				ReadExtendedData(entityBuilder);

				if (bitReader.ReadBit())
				{
					// The graphics size is a raw 32-bit value before Dxf24 and a 64-bit value from
					// Dxf24 on. The entity's ReadGraphicsData consumes that much data.
					long graphicsSize;
					if (context.Version < DxfVersion.Dxf24)
						graphicsSize = bitReader.ReadRawInt32();
					else
						graphicsSize = bitReader.ReadInt64();
					plotStyleBinder.Entity.ReadGraphicsData(this, entityBuilder, graphicsSize);
				}
				if (context.IsVersion12To14)
					SetupSectionReaders();
				// currentEntry receives the builder even when it is not registered, so
				// GetObjectByHandle treats the entry as already read.
				ObjectBuilder2 objectBuilder = new ObjectBuilder2(entityBuilder.HandledObject, entityBuilder);
				if (addAddToModel)
				{
					context.RegisterObject(objectBuilder);
				}
				currentEntry.Builder = objectBuilder;
			}

			// A value of 0 in this bit pair means a handle follows, read relative to the entity's
			// own handle.
			entityBuilder.LineWeight = bitReader.ReadBitPair();
			if (entityBuilder.LineWeight == 0)
				entityBuilder.VisualStyleHandle = ReadHandleAt(entityBuilder.HandledObject.Handle);
			ReadObjectReferences(entityBuilder);
			if (context.IsVersion12To14)
			{
				entityBuilder.LayerHandle = ReadHandleReference();
				if (!bitReader.ReadBit())
					entityBuilder.LineTypeHandle = ReadHandleReference();
			}

			// From version 18 on no links bit is stored and the value is taken as true.
			bool noLinks;
			if (context.IsVersion18OrLater)
				noLinks = true;
			else
				noLinks = bitReader.ReadBit();
			// With links present, the viewport and second owner handles are read relative to the
			// entity's handle. Without links before version 18, the neighbouring handles go on the
			// reader's queue instead; for handle 0x40 those are 0x3F and 0x41.
			if (!noLinks)
			{
				entityBuilder.ViewportHandle = ReadHandleAt(entityBuilder.Entity.Handle);
				entityBuilder.OwnerHandle2 = ReadHandleAt(entityBuilder.Entity.Handle);
			}
			else if (!context.IsVersion18OrLater)
			{
				dwgReader.HandleQueue.Enqueue(entityBuilder.Entity.Handle - 1ul);
				dwgReader.HandleQueue.Enqueue(entityBuilder.Entity.Handle + 1ul);
			}

			EntityColor color;
			Transparency transparency;
			bool hasColorHandle;
			// The third output says whether a color handle follows. Only version 18 and later read
			// that handle; earlier versions ignore the flag.
			bitReader.ReadColorAndTransparency(out color, out transparency, out hasColorHandle);
			plotStyleBinder.Entity.SetColor(color);
			plotStyleBinder.Entity.Transparency = transparency;

			if (context.IsVersion18OrLater)
			{
				if (hasColorHandle)
					entityBuilder.ColorHandle = ReadHandleReference();
			}

			plotStyleBinder.Entity.LineTypeScale = bitReader.ReadDouble();

			// Before version 15 the record ends at the visibility short. Bit 0 clear means
			// visible, so 0 gives visible and 1 gives hidden.
			if (!context.IsVersion15OrLater)
			{
				plotStyleBinder.Entity.Visible = (bitReader.ReadBitShort() & 1) == 0;
				return;
			}

			entityBuilder.LayerHandle = ReadHandleReference();
			// Only code 3 is followed by an explicit line type handle. The code is kept on the
			// builder either way.
			byte lineTypeCode = bitReader.ReadBitPair();
			entityBuilder.LineTypeCode = lineTypeCode;
			if (lineTypeCode == 3)
			{
				entityBuilder.LineTypeHandle = ReadHandleReference();
			}

			// From version 21 a material handle follows only when the bit pair is 3. The raw byte
			// after it is consumed and dropped.
			if (context.IsVersion21OrLater)
			{
				if (bitReader.ReadBitPair() == 3)
					entityBuilder.MaterialHandle = ReadHandleReference();
				bitReader.ReadRawByte();
			}

			if (bitReader.ReadBitPair() == 3)
				ReadObjectReference(plotStyleBinder.SetPlotStyle);

			// Above Dxf21 there are three optional handles, each gated by its own bit. They are
			// read only to keep the handle stream aligned, and their values are discarded.
			if (context.Version > DxfVersion.Dxf21)
			{
				if (bitReader.ReadBit())
					ReadHandleReference();
				if (bitReader.ReadBit())
					ReadHandleReference();
				if (bitReader.ReadBit())
					ReadHandleReference();
			}

			plotStyleBinder.Entity.Visible = (bitReader.ReadBitShort() & 1) == 0;
			byte lineWeightIndex = bitReader.ReadRawByte();
			// The raw byte is an index that DwgUtilities turns into a line weight value.
			plotStyleBinder.Entity.LineWeight = DwgUtilities.FromLineWeightIndex(lineWeightIndex);
		}

		/// <summary>
		/// Prepares the handle and string streams for the current record and rebuilds
		/// GeometryReader over all three readers. Anything that reads through GeometryReader has to
		/// run after this call.
		/// </summary>
		internal void SetupSectionReaders()
		{
			// The raw 32-bit size read here marks where the data part ends. The handle reader is
			// filled from a clone of the paged stream and positioned at that point, so handle
			// reads begin after the data.
			dataSize = bitReader.ReadRawUInt32();
			long size = dataSize;
			handleReader = handleStreamPool;
			handleReader.WriteFromStream(StreamHelpers.ClonePagedStream(pagedStream), objectSize * 8U);
			handleReader.SetPosition(size);
			// Only Dxf21 uses a separate string reader. Its AdvancePosition result becomes
			// DataSize and the bit reader's DataEnd, which keeps data reads from running into the
			// string area.
			if (context.Version == DxfVersion.Dxf21)
			{
				stringReader = secondaryStringReader;
				stringReader.WriteFromStream(StreamHelpers.ClonePagedStream(pagedStream), dataSize);
				DataSize = (uint)stringReader.AdvancePosition(size - 1L);
				bitReader.DataEnd = DataSize;
			}
			else
			{
				DataSize = dataSize;
			}
			GeometryReader = new CompositeSectionStream(bitReader, stringReader, handleReader);
		}

		/// <summary>
		/// Uses the same ordering as the entity header in ReadEntityCore, without the graphics
		/// block: section setup before or after the handle and extended data, depending on version.
		/// </summary>
		internal void ReadObjectHeader(HandledObjectBuilder objectBuilder)
		{
			if (context.IsVersion15OrLater && context.Version < DxfVersion.Dxf24)
				SetupSectionReaders();
			ulong handle = bitReader.ReadHandle();
			objectBuilder.HandledObject.SetHandle(handle);
			ReadExtendedData(objectBuilder);
			if (context.IsVersion12To14)
				SetupSectionReaders();
		}

		internal void ReadNonEntityHeader(HandledObjectBuilder objectBuilder)
		{
			ReadObjectCommon(objectBuilder, true);
		}

		/// <summary>
		/// register false lets a caller read the header now and call RegisterObject later itself.
		/// </summary>
		internal void ReadObjectCommon(HandledObjectBuilder objectBuilder, bool register)
		{
			ReadObjectHeader(objectBuilder);
			ReadOwnerHandle(objectBuilder);
			if (register)
				RegisterObject(objectBuilder);
		}

		/// <summary>
		/// Relies on currentEntry being the map entry of the record being read, as set by
		/// GetObjectByHandle.
		/// </summary>
		internal void RegisterObject(HandledObjectBuilder objectBuilder)
		{
			ObjectBuilder2 registeredBuilder = new ObjectBuilder2(objectBuilder.HandledObject, objectBuilder);
			context.RegisterObject(registeredBuilder);
			currentEntry.Builder = registeredBuilder;
		}

		internal void ReadOwnerHandle(HandledObjectBuilder objectBuilder)
		{
			// The owner handle is read relative to the object's own handle, then the reactor and
			// dictionary references follow.
			objectBuilder.OwnerHandle = ReadHandleAt(objectBuilder.HandledObject.Handle);
			ReadObjectReferences(objectBuilder);
		}

		private void ReadObjectReferences(HandledObjectBuilder objectBuilder)
		{
			// Class comes from the shared classNumber of the record being read, not from the
			// stream.
			objectBuilder.HandledObject.Class = model.Classes.GetClassWithClassNumber(classNumber);
			int reactorCount = bitReader.ReadInt32();
			for (int i = 0; i < reactorCount; i++)
				objectBuilder.AddReactorHandle(ReadHandleReference());
			// Before version 18 the extension dictionary handle is always present. From 18 on, a
			// set bit means it is absent.
			bool noExtensionDictionary = false;
			if (context.IsVersion18OrLater)
				noExtensionDictionary = bitReader.ReadBit();
			if (!noExtensionDictionary)
				objectBuilder.ExtensionDictionaryHandle = ReadHandleReference();
			// Above Dxf24 one extra bit is consumed and not stored.
			if (context.Version > DxfVersion.Dxf24)
				bitReader.ReadBit();
		}

		/// <summary>
		/// Only the handle, color, line type scale, visibility, line weight and the extended data
		/// entries are carried over. Layer, line type and transparency on target stay as they were.
		/// </summary>
		public void CopyEntityProperties(DxfEntity source, DxfEntity target)
		{
			target.SetHandle(source.Handle);
			target.SetColor(source.Color);
			target.LineTypeScale = source.LineTypeScale;
			target.Visible = source.Visible;
			target.LineWeight = source.LineWeight;
			foreach (DxfExtendedData extendedData in source.ExtendedDataCollection)
				target.ExtendedDataCollection.Add(extendedData);
		}

		internal ulong ReadHandleReference()
		{
			return handleReader.ReadHandleReference(true);
		}

		/// <summary>
		/// Unlike ReadHandleReference, this passes the given handle to the reader along with the
		/// read.
		/// </summary>
		internal ulong ReadHandleAt(ulong handle)
		{
			return handleReader.ReadHandleReference(handle, true);
		}

		/// <summary>
		/// Reads blocks of extended data until a size of 0 ends the list. Each block starts with an
		/// application handle and is attached to the object's builder as a child.
		/// </summary>
		private void ReadExtendedData(HandledObjectBuilder objectBuilder)
		{
			while (true)
			{
				short size = bitReader.ReadBitShort();
				if (size == 0)
				{
					break;
				}

				ExtendedDataBuilder extendedDataBuilder = new ExtendedDataBuilder(objectBuilder);
				extendedDataBuilder.Handle = bitReader.ReadHandle();
				objectBuilder.Children.Add(extendedDataBuilder);
				// end bounds the value loop, so a block's values can't run into the next block's
				// size field.
				long end = bitReader.Position + size;
				extendedDataBuilder.ExtendedData = new DxfExtendedData(null, ReadExtendedDataValues(objectBuilder, extendedDataBuilder, end));
			}
		}

		/// <summary>
		/// Each group code is 1000 plus one raw byte, so byte 4 gives 1004 and byte 70 gives 1070.
		/// Handle and layer values are only placeholders here; child builders resolve them later.
		/// </summary>
		private DxfExtendedData.ValueCollection ReadExtendedDataValues(HandledObjectBuilder objectBuilder, ExtendedDataBuilder extendedDataBuilder, long end)
		{
			DxfExtendedData.ValueCollection valueCollection = new DxfExtendedData.ValueCollection();
			bool stop = false;
			bool tracking = true;
			// depth starts at -1 and counts open brackets. Tracking turns off at the first close
			// that has no matching open.
			int depth = -1;
			bool hasBracket = false;
			while (bitReader.Position < end && !stop)
			{
				short code = (short)(1000 + bitReader.ReadRawByte());
				IExtendedDataValue extendedDataValue = null;
				switch (code)
				{
					case 1004:
						{
							byte length = bitReader.ReadRawByte();
							extendedDataValue = new DxfExtendedData.BinaryData(bitReader.ReadBytes(length));
							break;
						}
					case 1005:
						{
							DxfExtendedData.DatabaseHandle databaseHandle = new DxfExtendedData.DatabaseHandle();
							extendedDataValue = databaseHandle;
							DatabaseHandleReference handleReference = new DatabaseHandleReference(databaseHandle);
							handleReference.TargetHandle = bitReader.ReadHandleValue();
							extendedDataBuilder.Children.Add(handleReference);
							break;
						}
					case 1000:
					case 1001:
						extendedDataValue = new DxfExtendedData.String(bitReader.ReadString());
						break;
					// A 0 byte opens a bracket; any other byte closes one.
					case 1002:
						if (bitReader.ReadRawByte() == 0)
						{
							if (tracking)
							{
								hasBracket = true;
								depth++;
							}
							extendedDataValue = new DxfExtendedData.Bracket(false);
						}
						else
						{
							if (tracking)
							{
								// Trace for open, open, close, close: depth goes -1, 0, 1, 0, -1,
								// so the list ends balanced. For a leading close, depth is below
								// 0, so tracking stops and depth becomes -2.
								if (depth < 0)
								{
									tracking = false;
								}
								depth--;
							}
							extendedDataValue = new DxfExtendedData.Bracket(true);
						}
						break;
					case 1003:
						{
							ulong handleValue = bitReader.ReadHandleValue();
							DxfExtendedData.LayerReference layerReference = new DxfExtendedData.LayerReference();
							extendedDataValue = layerReference;
							LayerReferenceResolver resolver = new LayerReferenceResolver(layerReference, handleValue);
							extendedDataBuilder.Children.Add(resolver);
							break;
						}
					case 1070:
						extendedDataValue = new DxfExtendedData.Int16(bitReader.ReadRawShort());
						break;
					case 1071:
						extendedDataValue = new DxfExtendedData.Int32(bitReader.ReadRawInt32());
						break;
					case 1040:
						extendedDataValue = new DxfExtendedData.Double(bitReader.ReadRawDouble());
						break;
					case 1041:
						extendedDataValue = new DxfExtendedData.Distance(bitReader.ReadRawDouble());
						break;
					case 1042:
						extendedDataValue = new DxfExtendedData.ScaleFactor(bitReader.ReadRawDouble());
						break;
					case 1010:
						extendedDataValue = new DxfExtendedData.PointOrVector(bitReader.ReadRawDouble(), bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
						break;
					case 1011:
						extendedDataValue = new DxfExtendedData.WorldSpacePosition(bitReader.ReadRawDouble(), bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
						break;
					case 1012:
						extendedDataValue = new DxfExtendedData.WorldSpaceDisplacement(bitReader.ReadRawDouble(), bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
						break;
					case 1013:
						extendedDataValue = new DxfExtendedData.WorldDirection(bitReader.ReadRawDouble(), bitReader.ReadRawDouble(), bitReader.ReadRawDouble());
						break;
					// An unknown code logs an error that names the object and the code. It then
					// skips the rest of the block up to end and stops reading values for that
					// block.
					default:
						{
							DxfMessage dxfMessage = new DxfMessage(DxfStatus.InvalidXDataGroupCode, Severity.Error);
							dxfMessage.Parameters.Add(StringLookup.GetString(75395), objectBuilder.HandledObject);
							dxfMessage.Parameters.Add(StringLookup.GetString(75381), code);
							context.Messages.Add(dxfMessage);
							bitReader.ReadBytes((int)(end - bitReader.Position));
							stop = true;
							break;
						}
				}
				if (extendedDataValue != null)
				{
					valueCollection.Add(extendedDataValue);
				}
			}
			// Only a list that used brackets and ended balanced is rebuilt through
			// MoveBalancedValueSubsetTo. Other lists are returned as read.
			if (hasBracket && depth == -1)
			{
				DxfExtendedData.ValueCollection balancedCollection = new DxfExtendedData.ValueCollection();
				int position = 0;
				valueCollection.MoveBalancedValueSubsetTo(balancedCollection, ref position);
				valueCollection = balancedCollection;
			}
			return valueCollection;
		}

		private short BoolToShort(bool value)
		{
			return (short)(value ? 1 : 0);
		}

		/// <summary>
		/// Stores the result as the model's block control and as the context's header builder.
		/// Sequence serves both as the stored value and as the count of handles that follow, and
		/// two more handles come after that list.
		/// </summary>
		private void ReadDictionary()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.BlockControl = dxfHandledObject;
			BlockHolderBase.BlockLinkBuilder linkBuilder = new BlockHolderBase.BlockLinkBuilder(dxfHandledObject);
			context.HeaderBuilder = linkBuilder;
			ReadNonEntityHeader(linkBuilder);
			linkBuilder.Sequence = bitReader.ReadInt32();
			for (int i = 0; i < linkBuilder.Sequence; i++)
			{
				linkBuilder.Handles.Add(ReadHandleReference());
			}
			linkBuilder.FirstHandle = ReadHandleReference();
			linkBuilder.SecondHandle = ReadHandleReference();
		}

		private void ReadBlockRecord()
		{
			DxfBlock dxfBlock = new DxfBlock(false);
			BlockContentBuilder blockBuilder = new BlockContentBuilder(dxfBlock);
			// Adding to TableBuilders is what makes LinkBlockEntities visit this block later.
			context.TableBuilders.Add(blockBuilder);
			ReadNonEntityHeader(blockBuilder);
			dxfBlock.SetName(stringReader.ReadTextString());
			ReadTableRecordFlags(dxfBlock);
			dxfBlock.IsAnonymous = bitReader.ReadBit();
			blockBuilder.IsLayoutBlock = bitReader.ReadBit();
			dxfBlock.IsExternalReference = bitReader.ReadBit();
			dxfBlock.IsXRefOverlay = bitReader.ReadBit();
			if (context.IsVersion15OrLater)
			{
				dxfBlock.IsExternalReferenceUnloaded = bitReader.ReadBit();
			}
			int ownedCount = 0;
			// The owned entity count exists only from version 18 on, and only for blocks that are
			// neither external references nor overlays.
			if (context.IsVersion18OrLater && !dxfBlock.IsExternalReference && !dxfBlock.IsXRefOverlay)
			{
				ownedCount = bitReader.ReadInt32();
			}
			dxfBlock.SetBasePoint((Vector3D)bitReader.ReadPoint3D());
			dxfBlock.ExternalReference = stringReader.ReadTextString();
			int insertCount = 0;
			if (context.IsVersion15OrLater)
			{
				// The insert count is the number of non-zero raw bytes before a 0 byte, so bytes
				// 1, 1, 1, 0 give 3. The preview bytes that follow the description are skipped.
				for (byte b = bitReader.ReadRawByte(); b != 0; b = bitReader.ReadRawByte())
					insertCount++;
				dxfBlock.Description = stringReader.ReadTextString();
				int previewSize = bitReader.ReadInt32();
				for (int i = 0; i < previewSize; i++)
				{
					bitReader.ReadRawByte();
				}
			}
			if (context.IsVersion21OrLater)
			{
				dxfBlock.BlockUnits = (DrawingUnits)bitReader.ReadBitShort();
				dxfBlock.Explodable = bitReader.ReadBit();
				dxfBlock.ScaleUniformly = bitReader.ReadRawByte() != 0;
			}
			// This first handle is read and discarded. The begin handle follows it.
			ReadHandleReference();
			blockBuilder.BlockBeginHandle = ReadHandleReference();
			// The first and last entity handles exist only for Dxf12 to Dxf15 non-external blocks,
			// and LinkBlockEntities walks between them.
			if (context.Version >= DxfVersion.Dxf12 && context.Version <= DxfVersion.Dxf15 && !dxfBlock.IsExternalReference && !dxfBlock.IsXRefOverlay)
			{
				blockBuilder.FirstEntityHandle = ReadHandleReference();
				blockBuilder.LastEntityHandle = ReadHandleReference();
			}
			if (context.IsVersion18OrLater)
			{
				for (int j = 0; j < ownedCount; j++)
				{
					blockBuilder.ChildHandles.Add(ReadHandleReference());
				}
			}
			blockBuilder.BlockEndHandle = ReadHandleReference();
			if (context.IsVersion15OrLater)
			{
				// One handle per counted insert is consumed and dropped before the layout handle.
				for (int k = 0; k < insertCount; k++)
				{
					ReadHandleReference();
				}
				blockBuilder.LayoutHandle = ReadHandleReference();
			}
		}

		/// <summary>
		/// Fills the model's text style control with the handle of each text style record, using an
		/// int32 count.
		/// </summary>
		private void ReadHandleListObject()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.TextStyleControl = dxfHandledObject;
			TextStyleLinks textStyleLinks = new TextStyleLinks(dxfHandledObject);
			context.EntityBuilders.Add(textStyleLinks);
			ReadNonEntityHeader(textStyleLinks);
			int count = bitReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				textStyleLinks.TextStyleHandles.Add(ReadHandleReference());
			}
		}

		private void ReadTextStyle()
		{
			DxfTextStyle dxfTextStyle = new DxfTextStyle();
			HandledObjectBuilder builder = new HandledObjectBuilder(dxfTextStyle);
			context.EntityBuilders.Add(builder);
			ReadNonEntityHeader(builder);
			dxfTextStyle.Name = stringReader.ReadTextString();
			ReadTableRecordFlags(dxfTextStyle);
			dxfTextStyle.IsShape = bitReader.ReadBit();
			dxfTextStyle.IsVertical = bitReader.ReadBit();
			dxfTextStyle.FixedHeight = bitReader.ReadDouble();
			dxfTextStyle.WidthFactor = bitReader.ReadDouble();
			dxfTextStyle.ObliqueAngle = bitReader.ReadDouble();
			dxfTextStyle.TextGenerationFlags = (TextGenerationFlags)bitReader.ReadRawByte();
			dxfTextStyle.LastHeightUsed = bitReader.ReadDouble();
			dxfTextStyle.FontFilename = stringReader.ReadTextString();
			dxfTextStyle.ShxBigFontFilename = stringReader.ReadTextString();
			// The trailing handle is read only to advance the handle stream.
			ReadHandleReference();
		}

		private void SkipLegacyFlag()
		{
			// Before version 21 a bit short is consumed here and discarded.
			if (!context.IsVersion21OrLater)
				bitReader.ReadBitShort();
		}

		private void ReadLayerTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.LayerControl = dxfHandledObject;
			NamedRecordBuilder<DxfLayer> symbolTableBuilder = new NamedRecordBuilder<DxfLayer>(dxfHandledObject, model.Layers);
			// Unlike the other table controls here, this builder goes into context.CurrentRecord
			// rather than EntityBuilders.
			context.CurrentRecord = symbolTableBuilder;
			ReadNonEntityHeader(symbolTableBuilder);
			int count = bitReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				symbolTableBuilder.Handles.Add(ReadHandleReference());
			}
		}

		private void ReadLayer()
		{
			DxfLayer dxfLayer = new DxfLayer();
			LayerBuilder layerBuilder = new LayerBuilder(dxfLayer);
			context.EntityBuilders.Add(layerBuilder);
			// DxfLayer.ReadDwg reads the entire record through this reader, header included.
			dxfLayer.ReadDwg(this, layerBuilder);
		}

		internal void ReadTableRecordFlags(DxfTableRecord tableRecord)
		{
			// From version 21 the flags arrive as one bit short, and bit 0x100 marks external
			// dependence, so 0x0110 gives true. Earlier versions read a bit, a skipped short and
			// then the dependence bit.
			if (context.IsVersion21OrLater)
			{
				short flags = bitReader.ReadBitShort();
				tableRecord.IsExternallyDependent = ((flags & 0x100) != 0);
			}
			else
			{
				bitReader.ReadBit();
				SkipLegacyFlag();
				tableRecord.IsExternallyDependent = bitReader.ReadBit();
			}
		}

		private void ReadLineTypeTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.LineTypeControl = dxfHandledObject;
			NamedRecordBuilder<DxfLineType> symbolTableBuilder = new NamedRecordBuilder<DxfLineType>(dxfHandledObject, model.LineTypes);
			context.EntityBuilders.Add(symbolTableBuilder);
			ReadNonEntityHeader(symbolTableBuilder);
			int count = bitReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				symbolTableBuilder.Handles.Add(ReadHandleReference());
			}
			// The two trailing handles go into the same list, so Handles ends up holding count + 2
			// entries.
			ulong firstExtraHandle = ReadHandleReference();
			symbolTableBuilder.Handles.Add(firstExtraHandle);
			ulong secondExtraHandle = ReadHandleReference();
			symbolTableBuilder.Handles.Add(secondExtraHandle);
		}

		private void ReadLineType()
		{
			DxfLineType dxfLineType = new DxfLineType();
			LineTypeBuilder lineTypeBuilder = new LineTypeBuilder(dxfLineType);
			context.EntityBuilders.Add(lineTypeBuilder);
			ReadNonEntityHeader(lineTypeBuilder);
			dxfLineType.Name = stringReader.ReadTextString();
			ReadTableRecordFlags(dxfLineType);
			dxfLineType.Description = stringReader.ReadTextString();
			// A double and a raw byte are consumed without being stored. The element count is a
			// single raw byte, so at most 255 elements.
			bitReader.ReadDouble();
			bitReader.ReadRawByte();
			int elementCount = bitReader.ReadRawByte();
			bool hasText = false;
			short[] textIndices = new short[elementCount];
			for (int i = 0; i < elementCount; i++)
			{
				DxfLineType.Element element = new DxfLineType.Element();
				dxfLineType.Elements.Add(element);
				element.Length = bitReader.ReadDouble();
				// This short is the shape number for shape elements and the offset into the text
				// area for text elements. textIndices keeps it for AssignShapeTexts or
				// AssignUnicodeTexts.
				short shapeOrTextIndex = bitReader.ReadBitShort();
				textIndices[i] = shapeOrTextIndex;
				element.Offset = new Vector2D(bitReader.ReadRawDouble(), element.Offset.Y);
				element.Offset = new Vector2D(element.Offset.X, bitReader.ReadRawDouble());
				element.Scale = bitReader.ReadDouble();
				element.Rotation = bitReader.ReadDouble();
				element.ElementType = (DxfLineType.ElementType)bitReader.ReadBitShort();
				if (element.IsText)
				{
					hasText = true;
				}
				if (element.IsShape)
				{
					element.ShapeNumber = shapeOrTextIndex;
				}
			}
			// Up to Dxf18 a 256-byte text area is always present. From version 21 a 512-byte area
			// follows only if some element is text. Other versions read neither.
			if (context.Version <= DxfVersion.Dxf18)
			{
				byte[] textAreaData = bitReader.ReadBytes(256);
				AssignShapeTexts(dxfLineType, textAreaData, textIndices);
			}
			if (context.IsVersion21OrLater)
			{
				if (hasText)
				{
					byte[] unicodeTextAreaData = bitReader.ReadBytes(512);
					AssignUnicodeTexts(dxfLineType, unicodeTextAreaData, textIndices);
				}
			}
			// One handle is dropped, then one text style handle per element is read, in element
			// order.
			ReadHandleReference();
			for (int j = 0; j < elementCount; j++)
			{
				LineTypeElementBuilder elementBuilder = new LineTypeElementBuilder(dxfLineType, dxfLineType.Elements[j]);
				elementBuilder.TextStyleHandle = ReadHandleReference();
				lineTypeBuilder.AddElement(elementBuilder);
			}
		}

		/// <summary>
		/// For each text element with a non-negative offset, takes the bytes from that offset up to
		/// the first 0 byte and decodes them with the reader's text encoding. Offset 4 with a 0 at
		/// byte 9 gives 5 bytes. An element whose text has no terminator keeps its Text unset.
		/// </summary>
		private void AssignShapeTexts(DxfLineType dxfLineType, byte[] textAreaData, short[] textIndices)
		{
			int index = 0;
			foreach (DxfLineType.Element element in dxfLineType.Elements)
			{
				int start = textIndices[index];
				if (element.IsText && start >= 0)
				{
					for (int i = start; i < textAreaData.Length; i++)
					{
						if (textAreaData[i] == 0)
						{
							string text = GeometryReader.TextEncoding.GetString(textAreaData, start, i - start);
							element.Text = text;
							break;
						}
					}
				}
				index++;
			}
		}

		/// <summary>
		/// The index counts two-byte units, so it is doubled into a byte offset, and the scan moves
		/// in steps of 2 looking for a 0x0000 pair. Index 3 starts at byte 6, and a terminator at
		/// byte 14 gives 8 bytes, which is 4 UTF-16 little-endian characters.
		/// </summary>
		private void AssignUnicodeTexts(DxfLineType dxfLineType, byte[] unicodeTextAreaData, short[] textIndices)
		{
			int index = 0;
			foreach (DxfLineType.Element element in dxfLineType.Elements)
			{
				int start = 2 * textIndices[index];
				if (element.IsText && start >= 0)
				{
					for (int i = start; i + 1 < unicodeTextAreaData.Length; i += 2)
					{
						if (unicodeTextAreaData[i] == 0 && unicodeTextAreaData[i + 1] == 0)
						{
							element.Text = Encoding.Unicode.GetString(unicodeTextAreaData, start, i - start);
							break;
						}
					}
				}
				index++;
			}
		}

		private void ReadViewTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.ViewControl = dxfHandledObject;
			NamedRecordBuilder<DxfView> symbolTableBuilder = new NamedRecordBuilder<DxfView>(dxfHandledObject, model.Views);
			context.EntityBuilders.Add(symbolTableBuilder);
			ReadNonEntityHeader(symbolTableBuilder);
			int count = bitReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				symbolTableBuilder.Handles.Add(ReadHandleReference());
			}
		}

		private void ReadView()
		{
			// ViewReadState holds the view so the visual style and sun handles can be attached by
			// callbacks once they are resolved.
			ViewReadState to = new ViewReadState();
			to.view = new DxfView();
			ViewBuilder viewBuilder = new ViewBuilder(to.view);
			context.EntityBuilders.Add(viewBuilder);
			ReadNonEntityHeader(viewBuilder);
			// A handle is read right after the header and discarded.
			ReadHandleReference();
			to.view.Name = stringReader.ReadTextString();
			ReadTableRecordFlags(to.view);
			// Height comes before width in the stream. Size takes them as width, height.
			double height = bitReader.ReadDouble();
			double width = bitReader.ReadDouble();
			to.view.Size = new Size2D(width, height);
			to.view.Center = bitReader.ReadRawPoint2D();
			to.view.Target = bitReader.ReadPoint3D();
			to.view.Direction = bitReader.ReadVector3D();
			to.view.TwistAngle = bitReader.ReadDouble();
			to.view.LensLength = bitReader.ReadDouble();
			to.view.FrontClippingPlane = bitReader.ReadDouble();
			to.view.BackClippingPlane = bitReader.ReadDouble();
			to.view.PerspectiveMode = bitReader.ReadBit();
			to.view.FrontClippingActive = bitReader.ReadBit();
			to.view.BackClippingActive = bitReader.ReadBit();
			// The stored bit is inverted to get ClipFrontNotAtEye.
			to.view.ClipFrontNotAtEye = !bitReader.ReadBit();
			if (context.IsVersion15OrLater)
			{
				to.view.RenderMode = (RenderMode)bitReader.ReadRawByte();
			}
			// From version 21 one handle is dropped, the visual style and sun are queued for
			// deferred resolution, and the lighting values are read through GeometryReader.
			if (context.IsVersion21OrLater)
			{
				ReadHandleReference();
				context.AddReferenceResolution(ReadHandleReference(), to.SetVisualStyle);
				to.view.UseDefaultLighting = GeometryReader.ReadBit();
				to.view.DefaultLightingType = (DefaultLightingType)GeometryReader.ReadRawByte();
				to.view.Brightness = GeometryReader.ReadDouble();
				to.view.Contrast = GeometryReader.ReadDouble();
				to.view.AmbientColor = GeometryReader.ReadColorFrom();
				context.AddReferenceResolution(ReadHandleReference(), to.SetSun);
			}
			to.view.Paperspace = bitReader.ReadBit();
			bool hasUcsData = false;
			// UCS fields, and later the two UCS handles, exist only when this bit is set, and only
			// from version 15 on.
			if (context.IsVersion15OrLater)
			{
				hasUcsData = bitReader.ReadBit();
				if (hasUcsData)
				{
					to.view.Ucs.Origin = bitReader.ReadPoint3D();
					to.view.Ucs.XAxis = bitReader.ReadVector3D();
					to.view.Ucs.YAxis = bitReader.ReadVector3D();
					to.view.Ucs.Elevation = bitReader.ReadDouble();
					to.view.UcsOrthographicType = (OrthographicType)bitReader.ReadBitShort();
				}
			}
			if (context.IsVersion21OrLater)
			{
				bitReader.ReadBit();
			}
			if (context.IsVersion15OrLater)
			{
				if (hasUcsData)
				{
					viewBuilder.UcsHandle = ReadHandleReference();
					viewBuilder.BaseUcsHandle = ReadHandleReference();
				}
			}
			if (context.IsVersion21OrLater)
			{
				ReadHandleReference();
			}
		}

		private void ReadUcsTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.UcsControl = dxfHandledObject;
			NamedRecordBuilder<DxfUcs> symbolTableBuilder = new NamedRecordBuilder<DxfUcs>(dxfHandledObject, model.UcsCollection);
			context.EntityBuilders.Add(symbolTableBuilder);
			ReadNonEntityHeader(symbolTableBuilder);
			int count = bitReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				symbolTableBuilder.Handles.Add(ReadHandleReference());
			}
		}

		private void ReadUcs()
		{
			DxfUcs dxfUcs = new DxfUcs();
			HandledObjectBuilder builder = new HandledObjectBuilder(dxfUcs);
			context.EntityBuilders.Add(builder);
			ReadNonEntityHeader(builder);
			dxfUcs.Name = stringReader.ReadTextString();
			ReadTableRecordFlags(dxfUcs);
			dxfUcs.Origin = bitReader.ReadPoint3D();
			dxfUcs.XAxis = bitReader.ReadVector3D();
			dxfUcs.YAxis = bitReader.ReadVector3D();
			// From version 15 the elevation is followed by two bit shorts that are read and
			// discarded.
			if (context.IsVersion15OrLater)
			{
				dxfUcs.Elevation = bitReader.ReadDouble();
				bitReader.ReadBitShort();
				bitReader.ReadBitShort();
			}
			// One handle is always dropped here, and from version 15 two more are dropped as well.
			ReadHandleReference();
			if (context.IsVersion15OrLater)
			{
				ReadHandleReference();
				ReadHandleReference();
			}
		}

		/// <summary>
		/// Stores the control as the model's collection control and gathers one handle per child
		/// record from an int32 count.
		/// </summary>
		private void ReadCollectionTable()
		{
			DxfHandledObject dxfHandledObject = new DxfHandledObject();
			model.CollectionControl = dxfHandledObject;
			CollectionBuilder collectionBuilder = new CollectionBuilder(dxfHandledObject);
			context.EntityBuilders.Add(collectionBuilder);
			ReadNonEntityHeader(collectionBuilder);
			int count = bitReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				collectionBuilder.Handles.Add(ReadHandleReference());
			}
		}
	}
}
