/*
 * Reads the type-specific body of several entity kinds from a bit-packed drawing stream:
 * viewports, ellipses, regions, bodies, 3D solids, rays, construction lines, multiline text,
 * leaders, tolerances, multilines and tables. Each top-level reader creates the model object and
 * wraps it in a builder. It registers the builder with the shared context, lets ReadEntity (or
 * ReadEntityCore) read the common entity data, then reads its own fields in the exact order they
 * occur, branching on the context version flags. Handles are stored on the builder or given to
 * context.AddReferenceResolution with a callback, so the link is made only after the referenced
 * object has been read. Every read advances its reader, so fields that are not kept are still read
 * and discarded to keep later fields aligned.
 */
using System;
using System.IO;
using QUAVIRA;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.GDI;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.IO.Dwg
{
	internal partial class DwgEntityReader
	{
		/// <summary>
		/// Builds a viewport and registers its builder in BlockRecordBuilders rather than
		/// EntityBuilders. Data fields come first, grouped by version, and all handle references
		/// come after them. The interleaving of version checks in the handle section must match the
		/// stream exactly: one misplaced handle shifts every handle after it.
		/// </summary>
		private void ReadViewport2()
		{
			DwgEntityReader.ViewportHolder viewportHolder = new DwgEntityReader.ViewportHolder();
			viewportHolder.Viewport = new DxfViewport();
			ViewportBuilder viewportBuilder = new ViewportBuilder(viewportHolder.Viewport);
			this.context.BlockRecordBuilders.Add(viewportBuilder);
			this.ReadEntity(viewportBuilder);
			viewportHolder.Viewport.Center = this.bitReader.ReadPoint3D();
			// Width and height are read as two separate doubles and combined into one size value.
			double num = this.bitReader.ReadBitDouble();
			double num2 = this.bitReader.ReadBitDouble();
			viewportHolder.Viewport.Size = new Size2D(num, num2);
			if (this.context.IsVersion15OrLater)
			{
				viewportHolder.Viewport.Target = this.bitReader.ReadPoint3D();
				viewportHolder.Viewport.Direction = this.bitReader.ReadVector3D();
				viewportHolder.Viewport.TwistAngle = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.ViewHeight = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.LensLength = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.FrontClipPlaneZValue = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.BackClipPlaneZValue = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.SnapAngle = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.ViewCenter = this.bitReader.ReadPoint2D();
				viewportHolder.Viewport.SnapBasePoint = this.bitReader.ReadPoint2D();
				viewportHolder.Viewport.SnapSpacing = this.bitReader.ReadVector2D();
				viewportHolder.Viewport.GridSpacing = this.bitReader.ReadVector2D();
				viewportHolder.Viewport.CircleZoomPercentage = this.bitReader.ReadBitShort();
			}
			if (this.context.IsVersion21OrLater)
			{
				viewportHolder.Viewport.MajorGridLineFrequency = this.bitReader.ReadBitShort();
			}
			// The frozen-layer count is read here, but the matching handles appear only later in
			// the handle section, so the count is kept until then. It stays 0 when the version
			// block does not run.
			int num3 = 0;
			if (this.context.IsVersion15OrLater)
			{
				num3 = this.bitReader.ReadBitLong();
				viewportHolder.Viewport.StatusFlags = (ViewportStatusFlags)this.bitReader.ReadBitLong();
				// This string is read only to advance the string reader; its value is not stored.
				this.stringReader.ReadString();
				viewportHolder.Viewport.RenderMode = (RenderMode)this.bitReader.ReadByte();
				viewportHolder.Viewport.DisplayUcsIcon = this.bitReader.ReadBit();
				viewportHolder.Viewport.UcsPerViewport = this.bitReader.ReadBit();
				viewportHolder.Viewport.Ucs.Origin = this.bitReader.ReadPoint3D();
				viewportHolder.Viewport.Ucs.XAxis = this.bitReader.ReadVector3D();
				viewportHolder.Viewport.Ucs.YAxis = this.bitReader.ReadVector3D();
				viewportHolder.Viewport.Ucs.Elevation = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.UcsOrthographicType = (OrthographicType)this.bitReader.ReadBitShort();
			}
			if (this.context.IsVersion18OrLater)
			{
				viewportHolder.Viewport.ShadePlotMode = (ShadePlotMode)this.bitReader.ReadBitShort();
			}
			if (this.context.IsVersion21OrLater)
			{
				viewportHolder.Viewport.UseDefaultLighting = this.bitReader.ReadBit();
				viewportHolder.Viewport.DefaultLightingType = (LightingType)this.bitReader.ReadByte();
				viewportHolder.Viewport.Brightness = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.Constrast = this.bitReader.ReadBitDouble();
				viewportHolder.Viewport.AmbientLightColor = this.bitReader.ReadColor();
			}
			// The handle section starts here. The header handle appears first for versions 12 to
			// 14, but for exactly Dxf15 it comes after the clipping boundary handle. That is why
			// it is read in two places.
			if (this.context.IsVersion12To14)
			{
				viewportBuilder.HeaderHandle = this.ReadHandleReference();
			}
			if (this.context.IsVersion15OrLater)
			{
				// Reads one handle per frozen layer, using the count taken earlier. For example, a
				// count of 3 adds three handles in stream order.
				for (int i = 0; i < num3; i++)
				{
					viewportBuilder.FrozenLayerHandles.Add(this.ReadHandleReference());
				}
				viewportBuilder.ClippingBoundaryHandle = this.ReadHandleReference();
			}
			if (this.context.Version == DxfVersion.Dxf15)
			{
				viewportBuilder.HeaderHandle = this.ReadHandleReference();
			}
			if (this.context.IsVersion15OrLater)
			{
				viewportBuilder.UcsHandle = this.ReadHandleReference();
				viewportBuilder.OrthoUcsHandle = this.ReadHandleReference();
			}
			// Four handles follow here. The first and third are read and dropped. The second and
			// fourth are registered with callbacks that set the visual style and sun on the holder
			// once those objects are resolved.
			if (this.context.IsVersion21OrLater)
			{
				this.ReadHandleReference();
				this.context.AddReferenceResolution(this.ReadHandleReference(), new Action<DxfObjectReference>(viewportHolder.SetVisualStyle));
				this.ReadHandleReference();
				this.context.AddReferenceResolution(this.ReadHandleReference(), new Action<DxfObjectReference>(viewportHolder.SetSun));
			}
		}

		/// <summary>
		/// Reads an ellipse's centre, major-axis vector, normal and axis ratio, then its start and
		/// end parameters. The ratio goes through SetAxisRatio instead of a plain assignment.
		/// </summary>
		private void ReadEllipse()
		{
			DxfEllipse dxfEllipse = new DxfEllipse();
			EntityBuilder entityBuilder = new EntityBuilder(dxfEllipse);
			this.context.EntityBuilders.Add(entityBuilder);
			this.ReadEntity(entityBuilder);
			dxfEllipse.Center = this.bitReader.ReadPoint3D();
			dxfEllipse.MajorAxisEndPoint = this.bitReader.ReadVector3D();
			dxfEllipse.ZAxis = this.bitReader.ReadVector3D();
			dxfEllipse.SetAxisRatio(this.bitReader.ReadBitDouble());
			dxfEllipse.StartParameter = this.bitReader.ReadBitDouble();
			dxfEllipse.EndParameter = this.bitReader.ReadBitDouble();
		}

		/// <summary>
		/// Reads the modeler-geometry part shared by regions, bodies and solids, and returns true
		/// unless the wireframe section throws. Versions before Dxf27 start with a bit; a cleared
		/// bit means an encoded geometry block follows at once. Any exception while reading wires
		/// or silhouettes returns false at once. In that case the material and GUID parts are not
		/// read, and the reader stays wherever the failure happened.
		/// </summary>
		internal bool ReadModelerGeometry(DxfModelerGeometry dxfModelerGeometry)
		{
			bool flag = this.context.Version >= DxfVersion.Dxf27;
			if (!flag && !this.GeometryReader.ReadBit())
			{
				this.ReadGeometryData(dxfModelerGeometry);
			}
			try
			{
				// A set bit introduces the optional wireframe data: an optional centre point, a
				// discarded long, an optional counted list of wires and a counted list of
				// silhouettes.
				if (this.GeometryReader.ReadBit())
				{
					if (this.GeometryReader.ReadBit())
					{
						dxfModelerGeometry.Center = new Point3D?(this.GeometryReader.ReadPoint3D());
					}
					this.GeometryReader.ReadBitLong();
					if (this.GeometryReader.ReadBit())
					{
						int num = this.GeometryReader.ReadBitLong();
						for (int i = 0; i < num; i++)
						{
							Wire wire = new Wire();
							this.ReadWire(wire);
							dxfModelerGeometry.Wires.Add(wire);
						}
					}
					// The count is treated as unsigned. A zero count skips the silhouette loop.
					uint num2 = (uint)this.GeometryReader.ReadBitLong();
					if (num2 != 0U)
					{
						for (uint num3 = 0U; num3 < num2; num3 += 1U)
						{
							Silhouette silhouette = new Silhouette();
							this.ReadSilhouette(silhouette);
							dxfModelerGeometry.Silhouettes.Add(silhouette);
						}
					}
					// A cleared bit here means a second geometry block follows. It is read into a
					// separate region object, which is not attached to dxfModelerGeometry.
					if (!this.GeometryReader.ReadBit())
					{
						DxfRegion dxfRegion = new DxfRegion();
						this.ReadGeometryData(dxfRegion);
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			// Versions after Dxf18 append a counted list of material entries. Each entry holds two
			// longs and a handle, and the whole list is consumed to keep the reader aligned.
			if (this.context.Version > DxfVersion.Dxf18)
			{
				int num4 = this.GeometryReader.ReadBitLong();
				// The post-decrement test runs the body once per entry: a count of 2 tests 2 and 1
				// as true and stops at 0.
				while (num4-- != 0)
				{
					ModelerGeometryMaterial modelerGeometryMaterial = new ModelerGeometryMaterial();
					modelerGeometryMaterial.MaterialIdLow = this.GeometryReader.ReadBitLong();
					modelerGeometryMaterial.MaterialIdHigh = this.GeometryReader.ReadBitLong();
					this.ReadHandleReference();
				}
			}
			// From Dxf27 on, the geometry ends with a bit, a GUID and a long. Only the GUID is
			// kept.
			if (flag)
			{
				this.GeometryReader.ReadBit();
				dxfModelerGeometry.Guid = this.ReadGuid();
				this.GeometryReader.ReadBitLong();
			}
			return true;
		}

		/// <summary>
		/// Assembles a Guid from one long, two shorts and eight single bytes, in the argument order
		/// of the System.Guid constructor that takes int, short, short and eight bytes.
		/// </summary>
		private Guid ReadGuid()
		{
			int num = this.GeometryReader.ReadBitLong();
			short num2 = this.GeometryReader.ReadBitShort();
			short num3 = this.GeometryReader.ReadBitShort();
			byte b = this.GeometryReader.ReadByte();
			byte b2 = this.GeometryReader.ReadByte();
			byte b3 = this.GeometryReader.ReadByte();
			byte b4 = this.GeometryReader.ReadByte();
			byte b5 = this.GeometryReader.ReadByte();
			byte b6 = this.GeometryReader.ReadByte();
			byte b7 = this.GeometryReader.ReadByte();
			byte b8 = this.GeometryReader.ReadByte();
			return new Guid(num, num2, num3, b, b2, b3, b4, b5, b6, b7, b8);
		}

		/// <summary>
		/// Reads common entity data, then the modeler geometry, into a region. The success result
		/// of ReadModelerGeometry is not checked here.
		/// </summary>
		private void ReadRegion()
		{
			DxfRegion dxfRegion = new DxfRegion();
			EntityBuilder entityBuilder = new EntityBuilder(dxfRegion);
			this.context.EntityBuilders.Add(entityBuilder);
			this.ReadEntity(entityBuilder);
			this.ReadModelerGeometry(dxfRegion);
		}

		/// <summary>
		/// Same sequence as ReadRegion, but the result is a body entity.
		/// </summary>
		private void ReadBody()
		{
			DxfBody dxfBody = new DxfBody();
			EntityBuilder entityBuilder = new EntityBuilder(dxfBody);
			this.context.EntityBuilders.Add(entityBuilder);
			this.ReadEntity(entityBuilder);
			this.ReadModelerGeometry(dxfBody);
		}

		/// <summary>
		/// Reads a 3D solid in the same way as a region or body, then consumes a trailing history
		/// handle for versions after Dxf18.
		/// </summary>
		private void Read3DSolid()
		{
			Dxf3DSolid dxf3DSolid = new Dxf3DSolid();
			EntityBuilder entityBuilder = new EntityBuilder(dxf3DSolid);
			this.context.EntityBuilders.Add(entityBuilder);
			this.ReadEntity(entityBuilder);
			this.ReadModelerGeometry(dxf3DSolid);
			if (this.context.Version > DxfVersion.Dxf18)
			{
				dxf3DSolid.HistoryId = this.ReadHandleReference();
				dxf3DSolid.HistoryId = 0UL;
			}
		}

		/// <summary>
		/// Opens the encoded geometry as a stream and hands it to LoadData. After a discarded bit,
		/// a short selects the format. Format 1 is a chunked, encoded byte stream read from
		/// GeometryReader. Format 2 exposes the rest of the object's data through bitReader. Any
		/// other value throws a DxfException with InvalidValue status.
		/// </summary>
		private void ReadGeometryData(DxfModelerGeometry dxfModelerGeometry)
		{
			this.GeometryReader.ReadBit();
			short num = this.GeometryReader.ReadBitShort();
			// Remembers the bit position just after the format value. If LoadData rejects the
			// stream, GeometryReader is moved back to this point.
			long num2 = this.GeometryReader.GetBitPosition();
			Stream stream;
			switch (num)
			{
			case 1:
				stream = this.ReadGeometryStream();
				break;
			case 2:
			{
				// The remaining length treats DataSize as a bit count. For example, with DataSize
				// 8000 and position 6400, 1600 bits remain, which shifts to 200 bytes.
				long num3 = this.bitReader.GetBitPosition();
				long num4 = (long)this.DataSize - num3;
				int num5 = (int)(num4 >> 3);
				stream = new BitReaderStream(this.bitReader, num5);
				break;
			}
			default:
				throw new DxfException(new DxfMessage(DxfStatus.InvalidValue, Severity.Error, StringLookup.GetString(75322), num));
			}
			if (!dxfModelerGeometry.LoadData(stream))
			{
				this.GeometryReader.SetPosition(num2);
			}
		}

		/// <summary>
		/// Collects geometry data written as length-prefixed chunks. Each chunk is decoded in place
		/// by DxfModelerGeometry.DecodeData and then appended. A zero length ends the list, so
		/// lengths 100, 40, 0 give a 140-byte stream. The position is reset to the start so the
		/// consumer reads from the first byte.
		/// </summary>
		private MemoryStream ReadGeometryStream()
		{
			MemoryStream memoryStream = new MemoryStream();
			int num = this.GeometryReader.ReadBitLong();
			while (num != 0)
			{
				byte[] array = this.GeometryReader.ReadBytes(num);
				DxfModelerGeometry.DecodeData(array, 0, num);
				memoryStream.Write(array, 0, num);
				num = this.GeometryReader.ReadBitLong();
			}
			memoryStream.Position = 0L;
			return memoryStream;
		}

		/// <summary>
		/// Reads one wire: type, selection marker, colour, ACIS index, a counted list of points and
		/// an optional transform. The transform is created only when its presence bit is set;
		/// otherwise Transform is not assigned here.
		/// </summary>
		private void ReadWire(Wire wire)
		{
			wire.Type = this.GeometryReader.ReadByte();
			wire.SelectionMarker = this.GeometryReader.ReadBitLong();
			short colorIndex = this.GeometryReader.ReadBitShort();
			// Colour indexes above 256 are clamped to 256 before the colour is built; for example,
			// 300 becomes 256. Values at or below 256, including negative ones, pass through
			// unchanged.
			if (colorIndex > 256)
			{
				colorIndex = 256;
			}
			wire.Color = EntityColor.CreateFromColorIndex(colorIndex);
			wire.AcisIndex = this.GeometryReader.ReadBitLong();
			uint num = (uint)this.GeometryReader.ReadBitLong();
			while (num-- > 0U)
			{
				wire.Points.Add(this.GeometryReader.ReadPoint3D());
			}
			if (this.GeometryReader.ReadBit())
			{
				wire.Transform = new WireTransform();
				wire.Transform.XAxis = this.GeometryReader.ReadVector3D();
				wire.Transform.YAxis = this.GeometryReader.ReadVector3D();
				wire.Transform.ZAxis = this.GeometryReader.ReadVector3D();
				wire.Transform.Translation = this.GeometryReader.ReadVector3D();
				wire.Transform.Scale = this.GeometryReader.ReadBitDouble();
				wire.Transform.HasRotation = this.GeometryReader.ReadBit();
				wire.Transform.HasReflection = this.GeometryReader.ReadBit();
				wire.Transform.HasShear = this.GeometryReader.ReadBit();
			}
		}

		/// <summary>
		/// Reads one silhouette. The viewport id is a raw 64-bit value for versions after Dxf21 and
		/// a bit-long for earlier ones. The wire list is present only when its bit is set.
		/// </summary>
		private void ReadSilhouette(Silhouette silhouette)
		{
			if (this.context.Version > DxfVersion.Dxf21)
			{
				silhouette.ViewportId = this.GeometryReader.ReadInt64();
			}
			else
			{
				silhouette.ViewportId = this.GeometryReader.ReadBitLong();
			}
			silhouette.ViewportTarget = this.GeometryReader.ReadPoint3D();
			silhouette.ViewportDirectionFromTarget = this.GeometryReader.ReadVector3D();
			silhouette.ViewportUpDirection = this.GeometryReader.ReadVector3D();
			silhouette.ViewportPerspectiveMode = this.GeometryReader.ReadBit();
			if (this.GeometryReader.ReadBit())
			{
				uint num = (uint)this.GeometryReader.ReadBitLong();
				while (num-- > 0U)
				{
					Wire wire = new Wire();
					this.ReadWire(wire);
					silhouette.Wires.Add(wire);
				}
			}
		}

		/// <summary>
		/// Reads a ray as a start point followed by a direction vector.
		/// </summary>
		private void ReadRay()
		{
			DxfRay dxfRay = new DxfRay();
			EntityBuilder entityBuilder = new EntityBuilder(dxfRay);
			this.context.EntityBuilders.Add(entityBuilder);
			this.ReadEntity(entityBuilder);
			dxfRay.StartPoint = this.bitReader.ReadPoint3D();
			dxfRay.Direction = this.bitReader.ReadVector3D();
		}

		/// <summary>
		/// Same layout as ReadRay: start point, then direction.
		/// </summary>
		private void ReadXLine()
		{
			DxfXLine dxfXLine = new DxfXLine();
			EntityBuilder entityBuilder = new EntityBuilder(dxfXLine);
			this.context.EntityBuilders.Add(entityBuilder);
			this.ReadEntity(entityBuilder);
			dxfXLine.StartPoint = this.bitReader.ReadPoint3D();
			dxfXLine.Direction = this.bitReader.ReadVector3D();
		}

		/// <summary>
		/// Standalone multiline text goes through the shared content reader. The two flag values
		/// are passed unchanged to ReadEntityCore.
		/// </summary>
		private void ReadMText()
		{
			DxfMText dxfMText = new DxfMText();
			this.ReadMTextContent(dxfMText, true, false);
		}

		/// <summary>
		/// Reads multiline text after ReadEntityCore has read the common data. The binder holds the
		/// text so that a resolution callback can later set its registered application. Fields are
		/// read from bitReader and stringReader. The one exception is the background fill colour,
		/// which is taken from GeometryReader.
		/// </summary>
		private void ReadMTextContent(DxfMText dxfMText, bool firstFlag, bool secondFlag)
		{
			DwgEntityReader.MTextAppBinder mtextBinder = new DwgEntityReader.MTextAppBinder();
			mtextBinder.MText = dxfMText;
			MTextBuilder mtextBuilder = new MTextBuilder(mtextBinder.MText);
			this.context.EntityBuilders.Add(mtextBuilder);
			this.ReadEntityCore(mtextBuilder, firstFlag, secondFlag);
			mtextBinder.MText.InsertionPoint = this.bitReader.ReadPoint3D();
			mtextBinder.MText.ZAxis = this.bitReader.ReadVector3D();
			mtextBinder.MText.XAxis = this.bitReader.ReadVector3D();
			mtextBinder.MText.ReferenceRectangleWidth = this.bitReader.ReadBitDouble();
			// The reference rectangle height exists only from version 21 on; earlier streams go
			// straight to the text height.
			if (this.context.IsVersion21OrLater)
			{
				mtextBinder.MText.ReferenceRectangleHeight = this.bitReader.ReadBitDouble();
			}
			mtextBinder.MText.Height = this.bitReader.ReadBitDouble();
			mtextBinder.MText.AttachmentPoint = (AttachmentPoint)this.bitReader.ReadBitShort();
			mtextBinder.MText.DrawingDirection = (DrawingDirection)this.bitReader.ReadBitShort();
			// Two doubles in the stream are consumed without being stored.
			this.bitReader.ReadBitDouble();
			this.bitReader.ReadBitDouble();
			mtextBinder.MText.Text = this.stringReader.ReadString();
			// The style handle is kept on the builder and resolved after reading.
			mtextBuilder.StyleHandle = this.ReadHandleReference();
			if (this.context.IsVersion15OrLater)
			{
				mtextBinder.MText.LineSpacingStyle = (LineSpacingStyle)this.bitReader.ReadBitShort();
				mtextBinder.MText.LineSpacingFactor = this.bitReader.ReadBitDouble();
				// A trailing bit of this version block is read and discarded.
				this.bitReader.ReadBit();
			}
			if (this.context.IsVersion18OrLater)
			{
				mtextBinder.MText.BackgroundFillFlags = (BackgroundFillFlags)this.bitReader.ReadBitLong();
				// Fill info is present when UseBackgroundFillColor is set, or when TextFrame is
				// set and the model header's version is after Dxf27. This test uses the header
				// version, not the context version. For example, flags with only TextFrame and a
				// Dxf27 header skip the block.
				if ((mtextBinder.MText.BackgroundFillFlags & BackgroundFillFlags.UseBackgroundFillColor) != 0 || (this.model.Header.AcadVersion > DxfVersion.Dxf27 && (mtextBinder.MText.BackgroundFillFlags & BackgroundFillFlags.TextFrame) != 0))
				{
					BackgroundFillInfo backgroundFillInfo = new BackgroundFillInfo();
					backgroundFillInfo.BorderOffsetFactor = this.bitReader.ReadBitDouble();
					backgroundFillInfo.Color = this.GeometryReader.ReadColor();
					backgroundFillInfo.Transparency = new Transparency((uint)this.bitReader.ReadBitLong());
					mtextBinder.MText.BackgroundFillInfo = backgroundFillInfo;
				}
			}
			if (this.context.Version > DxfVersion.Dxf27)
			{
				// The stored bit is the inverse of IsAnnotative. Only non-annotative text carries
				// the extra block that follows.
				mtextBinder.MText.IsAnnotative = !this.bitReader.ReadBit();
				if (!mtextBinder.MText.IsAnnotative)
				{
					mtextBinder.MText.Version = this.bitReader.ReadBitShort();
					mtextBinder.MText.DefaultFlag = this.bitReader.ReadBit();
					ulong num = this.ReadHandleReference();
					// A zero handle is taken to mean no registered application, so no resolution
					// callback is added.
					if (num != 0UL)
					{
						this.context.AddReferenceResolution(num, new Action<DxfObjectReference>(mtextBinder.SetRegisteredApplication));
					}
					// A long, a vector, a point and four doubles are consumed without being
					// stored.
					this.bitReader.ReadBitLong();
					this.bitReader.ReadVector3D();
					this.bitReader.ReadPoint3D();
					this.bitReader.ReadBitDouble();
					this.bitReader.ReadBitDouble();
					this.bitReader.ReadBitDouble();
					this.bitReader.ReadBitDouble();
					ColumnType columnType = (ColumnType)this.bitReader.ReadBitShort();
					// A column-type value other than NoColumns means a columns block follows. The
					// column count comes before the width, gutter and two flag bits.
					if (columnType != ColumnType.NoColumns)
					{
						mtextBinder.MText.ColumnsData = new ColumnsData
						{
							ColumnType = columnType
						};
						int num2 = this.bitReader.ReadBitLong();
						mtextBinder.MText.ColumnsData.ColumnWidth = this.bitReader.ReadBitDouble();
						mtextBinder.MText.ColumnsData.Gutter = this.bitReader.ReadBitDouble();
						mtextBinder.MText.ColumnsData.AutoHeight = this.bitReader.ReadBit();
						mtextBinder.MText.ColumnsData.FlowReversed = this.bitReader.ReadBit();
						// Per-column heights follow only for dynamic columns without auto height
						// and with a positive count. For example, a count of 3 gives three
						// heights; if AutoHeight were true, none would be read.
						if (!mtextBinder.MText.ColumnsData.AutoHeight && columnType == ColumnType.DynamicColumns && num2 > 0)
						{
							for (int i = 0; i < num2; i++)
							{
								mtextBinder.MText.ColumnsData.Columns.Add(new ColumnData
								{
									Height = this.bitReader.ReadBitDouble()
								});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a leader: creation and path types, a counted vertex list, the placement vectors,
		/// version-dependent annotation and dimension fields, then the annotation and
		/// dimension-style handles. UpdateHookLine runs only after every field has been read, and
		/// its HasHookLine result is copied to the builder's IsFlagged2.
		/// </summary>
		private void ReadLeader()
		{
			DxfLeader dxfLeader = new DxfLeader(this.model);
			LeaderBuilder leaderBuilder = new LeaderBuilder(dxfLeader);
			this.context.EntityBuilders.Add(leaderBuilder);
			this.ReadEntity(leaderBuilder);
			// A leading bit is read and discarded.
			this.bitReader.ReadBit();
			dxfLeader.CreationType = (LeaderCreationType)this.bitReader.ReadBitShort();
			dxfLeader.PathType = (LeaderPathType)this.bitReader.ReadBitShort();
			int num = this.bitReader.ReadBitLong();
			int i = 0;
			while (i < num)
			{
				dxfLeader.Vertices.Add(this.bitReader.ReadPoint3D());
				i++;
			}
			dxfLeader.Origin = this.bitReader.ReadPoint3D();
			dxfLeader.ZAxis = this.bitReader.ReadVector3D();
			dxfLeader.HorizontalDirection = this.bitReader.ReadVector3D();
			dxfLeader.LastVertexOffsetFromBlock = this.bitReader.ReadVector3D();
			// The offset from the annotation exists from Dxf14 on.
			if (this.context.Version >= DxfVersion.Dxf14)
			{
				dxfLeader.LastVertexOffsetFromAnnotation = this.bitReader.ReadVector3D();
			}
			if (this.context.IsVersion12To14)
			{
				dxfLeader.DimensionStyleOverrides.DimensionLineGap = this.bitReader.ReadBitDouble();
			}
			// Text annotation height and width are present only up to Dxf21.
			if (this.context.Version <= DxfVersion.Dxf21)
			{
				dxfLeader.TextAnnotationHeight = this.bitReader.ReadBitDouble();
				dxfLeader.TextAnnotationWidth = this.bitReader.ReadBitDouble();
			}
			bool flag = this.bitReader.ReadBit();
			// A set bit maps to the Same hook direction, and a cleared bit maps to Opposite.
			dxfLeader.HookLineDirection = (flag ? HookLineDirection.Same : HookLineDirection.Opposite);
			dxfLeader.ArrowHeadEnabled = this.bitReader.ReadBit();
			// Versions 12 to 14 carry a block in which only the arrow size is kept. It is stored
			// on the builder as a nullable value, so it stays null for other versions.
			if (this.context.IsVersion12To14)
			{
				this.bitReader.ReadBitShort();
				leaderBuilder.ArrowSize = new double?(this.bitReader.ReadBitDouble());
				this.bitReader.ReadBit();
				this.bitReader.ReadBit();
				this.bitReader.ReadBitShort();
				this.bitReader.ReadBitShort();
				this.bitReader.ReadBit();
				this.bitReader.ReadBit();
			}
			// From version 15 on, a short and two bits are consumed here.
			if (this.context.IsVersion15OrLater)
			{
				this.bitReader.ReadBitShort();
				this.bitReader.ReadBit();
				this.bitReader.ReadBit();
			}
			leaderBuilder.AnnotationHandle = this.ReadHandleReference();
			leaderBuilder.DimensionStyleHandle = this.ReadHandleReference();
			dxfLeader.UpdateHookLine();
			leaderBuilder.IsFlagged2 = dxfLeader.HasHookLine;
		}

		/// <summary>
		/// Reads a tolerance. Versions 12 to 14 begin with a short and two doubles, which are
		/// discarded. Then come the insertion point, x axis, normal, text and dimension-style
		/// handle.
		/// </summary>
		private void ReadTolerance()
		{
			DxfTolerance dxfTolerance = new DxfTolerance(this.model);
			ToleranceBuilder toleranceBuilder = new ToleranceBuilder(dxfTolerance);
			this.context.EntityBuilders.Add(toleranceBuilder);
			this.ReadEntity(toleranceBuilder);
			if (this.context.IsVersion12To14)
			{
				this.bitReader.ReadBitShort();
				this.bitReader.ReadBitDouble();
				this.bitReader.ReadBitDouble();
			}
			dxfTolerance.InsertionPoint = this.bitReader.ReadPoint3D();
			dxfTolerance.XAxis = this.bitReader.ReadVector3D();
			dxfTolerance.ZAxis = this.bitReader.ReadVector3D();
			dxfTolerance.Text = this.stringReader.ReadString();
			toleranceBuilder.DimensionStyleHandle = this.ReadHandleReference();
		}

		/// <summary>
		/// Reads a multiline. The element count (a byte) comes before the segment count (a short)
		/// and applies to every segment. Each element holds a counted list of parameters and a
		/// counted list of area-fill parameters. For example, 2 elements and 4 segments give 8
		/// element records.
		/// </summary>
		private void ReadMLine()
		{
			DxfMLine dxfMLine = new DxfMLine();
			MLineBuilder mlineBuilder = new MLineBuilder(dxfMLine);
			this.context.EntityBuilders.Add(mlineBuilder);
			this.ReadEntity(mlineBuilder);
			dxfMLine.ScaleFactor = this.bitReader.ReadBitDouble();
			dxfMLine.Alignment = (MLineAlignment)this.bitReader.ReadByte();
			dxfMLine.StartPoint = this.bitReader.ReadPoint3D();
			dxfMLine.ZAxis = this.bitReader.ReadVector3D();
			short num = this.bitReader.ReadBitShort();
			// Closed is true only when the flags value equals 3 exactly; 1 or 7 leaves it false.
			dxfMLine.Closed = num == 3;
			int num2 = (int)this.bitReader.ReadByte();
			int num3 = (int)this.bitReader.ReadBitShort();
			for (int i = 0; i < num3; i++)
			{
				Point3D startPoint = this.bitReader.ReadPoint3D();
				Vector3D startDirection = this.bitReader.ReadVector3D();
				Vector3D miterDirection = this.bitReader.ReadVector3D();
				DxfMLine.Segment segment = new DxfMLine.Segment(startPoint, startDirection, miterDirection);
				for (int j = 0; j < num2; j++)
				{
					DxfMLine.Segment.Element element = new DxfMLine.Segment.Element();
					int num4 = this.bitReader.ReadBitShort();
					int num5 = 0;
					while (num5 < num4)
					{
						element.Parameters.Add(this.bitReader.ReadBitDouble());
						num5++;
					}
					int num7 = this.bitReader.ReadBitShort();
					int k = 0;
					while (k < num7)
					{
						element.AreaFillParameters.Add(this.bitReader.ReadBitDouble());
						k++;
					}
					segment.Elements.Add(element);
				}
				dxfMLine.Segments.Add(segment);
			}
			// The style handle comes after all segment data and is resolved later through the
			// builder.
			mlineBuilder.StyleHandle = this.ReadHandleReference();
		}

		/// <summary>
		/// Reads a table. ReadInsertBase first reads the common insert fields and attributes, using
		/// the TableLinks builder. Versions after Dxf21 use the table-content layout and return
		/// early. Older versions fall through to the TableEntity layout. In both cases the inner
		/// builder is added to tableLinks.Records.
		/// </summary>
		private void ReadTable()
		{
			DxfTable dxfTable = new DxfTable();
			TableLinks tableLinks = new TableLinks(dxfTable);
			this.context.EntityBuilders.Add(tableLinks);
			this.ReadInsertBase(dxfTable, tableLinks);
			if (this.context.Version > DxfVersion.Dxf21)
			{
				dxfTable.Version = this.GeometryReader.ReadByte();
				tableLinks.OwnerHandle3 = this.ReadHandleReference();
				dxfTable.UniqueId = this.GeometryReader.ReadBitLong();
				// After Dxf24 a long of override flags is stored here; up to Dxf24 this position
				// holds a title-suppression bit instead.
				if (this.context.Version > DxfVersion.Dxf24)
				{
					dxfTable.OverrideFlags = this.GeometryReader.ReadBitLong();
				}
				else
				{
					dxfTable.IsTitleSuppressed = this.GeometryReader.ReadBit();
				}
				DxfTableContent dxfTableContent = new DxfTableContent();
				TableContentBuilder tableContentBuilder = new TableContentBuilder(dxfTableContent);
				tableLinks.Records.Add(tableContentBuilder);
				this.ReadTableContentBody(tableContentBuilder, dxfTableContent);
				dxfTable.TableContent = dxfTableContent;
				dxfTable.BorderCellColorMethod = this.GeometryReader.ReadBitShort();
				dxfTable.HorizontalDirection = this.GeometryReader.ReadVector3D();
				dxfTable.BreakData.Flags = this.GeometryReader.ReadBitLong();
				// The break options, spacing, counts and break heights are present only when the
				// break flags are non-zero.
				if (dxfTable.BreakData.Flags != 0)
				{
					DxfTableBreakData breakData = dxfTable.BreakData;
					breakData.OptionFlags = (TableBreakOptionFlags)this.GeometryReader.ReadBitLong();
					breakData.FlowDirection = (TableBreakFlowDirection)this.GeometryReader.ReadBitLong();
					breakData.BreakSpacing = this.GeometryReader.ReadBitDouble();
					breakData.FlowItemCount = this.GeometryReader.ReadBitLong();
					breakData.RowItemCountPerBreakBlock = this.GeometryReader.ReadBitLong();
					int num = this.GeometryReader.ReadBitLong();
					for (int i = 0; i < num; i++)
					{
						DxfTableBreakHeight dxfTableBreakHeight = new DxfTableBreakHeight();
						dxfTableBreakHeight.Position = this.GeometryReader.ReadPoint3D();
						dxfTableBreakHeight.Height = this.GeometryReader.ReadBitDouble();
						dxfTableBreakHeight.Flags = this.GeometryReader.ReadBitLong();
						breakData.BreakHeights.Add(dxfTableBreakHeight);
					}
				}
				// The row ranges are read whether or not the break flags are set.
				int num2 = this.GeometryReader.ReadBitLong();
				for (int j = 0; j < num2; j++)
				{
					DxfTableBreakRowRange dxfTableBreakRowRange = new DxfTableBreakRowRange();
					dxfTableBreakRowRange.Position = this.GeometryReader.ReadPoint3D();
					dxfTableBreakRowRange.StartRowIndex = this.GeometryReader.ReadBitLong();
					dxfTableBreakRowRange.EndRowIndex = this.GeometryReader.ReadBitLong();
					dxfTable.BreakData.RowRanges.Add(dxfTableBreakRowRange);
				}
				return;
			}
			TableEntity tableEntity = new TableEntity();
			TableEntityBuilder tableEntityBuilder = new TableEntityBuilder(tableEntity);
			tableLinks.Records.Add(tableEntityBuilder);
			dxfTable.TableData = tableEntity;
			tableEntity.Flags = this.GeometryReader.ReadBitShort();
			tableEntityBuilder.StyleHandle = this.ReadHandleReference();
			tableEntity.HorizontalDirection = this.GeometryReader.ReadVector3D();
			// The column count comes before the row count in the stream. The collections are sized
			// first so that the width, height and cell loops can index into them.
			tableEntity.SetColumnCount(this.GeometryReader.ReadBitLong(), false);
			tableEntity.SetRowCount(this.GeometryReader.ReadBitLong(), false);
			for (int k = 0; k < tableEntity.ColumnCount; k++)
			{
				tableEntity.Columns[k].Width = this.GeometryReader.ReadBitDouble();
			}
			for (int l = 0; l < tableEntity.RowCount; l++)
			{
				tableEntity.Rows[l].Height = this.GeometryReader.ReadBitDouble();
			}
			// Cells are read row by row. For example, 2 rows and 3 columns read (0,0), (0,1),
			// (0,2), then (1,0), (1,1), (1,2).
			for (int m = 0; m < tableEntity.RowCount; m++)
			{
				for (int n = 0; n < tableEntity.ColumnCount; n++)
				{
					this.ReadTableCell(tableEntityBuilder, tableEntity.Rows[m].Cells[n]);
				}
			}
			// The style overrides, border overrides, line weights and visibility follow the cells
			// in this fixed order.
			this.ReadTableStyleOverrides(tableEntity, tableEntityBuilder);
			this.ReadBorderOverrides(tableEntity, tableEntityBuilder);
			this.ReadBorderLineWeights(tableEntity, tableEntityBuilder);
			this.ReadBorderVisibility(tableEntity, tableEntityBuilder);
		}

		/// <summary>
		/// ReadInsertCommon returns a flag and a count through out parameters, and
		/// ReadInsertAttributes needs both. The two calls must therefore run in this order.
		/// </summary>
		private void ReadInsertBase(DxfInsertBase dxfInsertBase, InsertBuilder insertBuilder)
		{
			bool flag;
			int num;
			this.ReadInsertCommon(insertBuilder, out flag, out num);
			this.ReadInsertAttributes(insertBuilder, flag, num);
		}
	}
}
