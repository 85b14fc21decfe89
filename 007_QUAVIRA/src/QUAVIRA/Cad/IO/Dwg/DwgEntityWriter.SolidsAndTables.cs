/*
 * Serializes several kinds of drawing entities into the DWG bit stream: spline-fit 3D polyline
 * vertices, raster images and wipeouts, rays, ACIS-based solids, regions and bodies, surfaces and
 * sections, shapes, 2D solids, and tables down to their cell values. Most Visit methods write the
 * common entity header, then their own fields in a fixed order through the shared writer, and end
 * with WriteObjectRecord; surfaces, sections and splines hand their body to the entity's own
 * WriteDwg. Field layout branches on the target `version`, and later releases add fields or change
 * encodings. Vertex and sequence-end writing temporarily replace the shared
 * previousEntity/nextEntity fields and restore them afterwards.
 */
using System;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Internal;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg {
	internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor {

		/// <summary>
		/// Writes vertices in the order first control point, all approximation points, then control
		/// points from index 1, and finally the sequence end. nextEntity carries the pending vertex
		/// from one block to the next. Example with control points C0, C1, C2 and approximation
		/// points A0, A1: C0 (next A0), A0 (next A1), A1 (next C1), C1 (next C2), C2 (next null).
		/// Each WriteVertex3D call therefore sees its true neighbours in that combined order.
		/// </summary>
		private void WriteSplineVertices(DxfPolyline3DSpline entity) {
			// The outer polyline's neighbours are saved because every vertex write overwrites
			// these shared fields; they are put back at the end.
			DxfEntity prevEntity = this.previousEntity;
			DxfEntity nextEntity = this.nextEntity;

			// Cleared so that the first vertex is written with no previous entity.
			this.previousEntity = null;
			this.nextEntity = null;

			if (entity.ControlPoints.Count > 0) {
				DxfVertex3D vertex = entity.ControlPoints[0];
				if (entity.ApproximationPoints.Count > 0)
					this.nextEntity = entity.ApproximationPoints[0];
				else if (entity.ControlPoints.Count > 1)
					this.nextEntity = entity.ControlPoints[1];
				else
					this.nextEntity = null;
				this.WriteVertex3D(entity, vertex, VertexFlags.SplineFrameControlPoint);
				this.previousEntity = vertex;
			}
			int numApproxVertices = entity.ApproximationPoints.Count;
			if (numApproxVertices > 0) {
				// nextEntity still holds the first approximation point set in the control-point
				// block above, so the loop starts from index 1.
				DxfVertex3D vertex = (DxfVertex3D)this.nextEntity;
				for (int i = 1; i < numApproxVertices; i++) {
					this.nextEntity = entity.ApproximationPoints[i];
					this.WriteVertex3D(entity, vertex, VertexFlags.SplineVertex);
					this.previousEntity = vertex;
					vertex = (DxfVertex3D)this.nextEntity;
				}
				// The last approximation point is written outside the loop so that its next link
				// can jump over to the second control point, or to null when only one control
				// point exists.
				if (vertex != null) {
					if (entity.ControlPoints.Count > 1)
						this.nextEntity = entity.ControlPoints[1];
					else
						this.nextEntity = null;
					this.WriteVertex3D(entity, vertex, VertexFlags.SplineVertex);
				}
				// The last approximation point becomes the predecessor of the second control point
				// written next.
				this.previousEntity = vertex;
			}
			int numControlVertices = entity.ControlPoints.Count;
			if (numControlVertices > 1) {
				// nextEntity now holds the second control point, set either in the approximation
				// block or in the first control-point block when there are no approximation
				// points.
				DxfVertex3D vertex = (DxfVertex3D)this.nextEntity;
				for (int i = 2; i < numControlVertices; i++) {
					this.nextEntity = entity.ControlPoints[i];
					this.WriteVertex3D(entity, vertex, VertexFlags.SplineFrameControlPoint);
					this.previousEntity = vertex;
					vertex = this.nextEntity as DxfVertex3D;
				}
				// The final control point is written with no next entity, which closes the chain
				// before the sequence end.
				if (vertex != null) {
					this.nextEntity = null;
					this.WriteVertex3D(entity, vertex, VertexFlags.SplineFrameControlPoint);
				}
			}
			this.WriteSequenceEnd(entity.SeqEnd);

			this.previousEntity = prevEntity;
			this.nextEntity = nextEntity;
		}

		#region IEntityVisitor Members

		/// <summary>
		/// Images and wipeouts share one layout: class version, insertion point, pixel axes, size,
		/// display flags, clipping, brightness, contrast, fade, clip boundary, then the image
		/// definition handle.
		/// </summary>
		public void Visit(DxfImage entity) {
			WriteEntity(entity, false);

			writer.WriteBitLong(entity.ClassVersion);
			writer.WriteBitPoint3D(entity.InsertionPoint);
			writer.WriteBitVector3D(entity.XAxis);
			writer.WriteBitVector3D(entity.YAxis);
			writer.WriteRawDouble(entity.Size.X);
			writer.WriteRawDouble(entity.Size.Y);
			writer.WriteBitShort((short)entity.ImageDisplayFlags);
			writer.WriteBit(entity.ClippingEnabled);
			writer.WriteByte(entity.Brightness);
			writer.WriteByte(entity.Contrast);
			writer.WriteByte(entity.Fade);
			// The inside/outside clip-mode bit exists only in versions after AC1021.
			if (version > DxfVersion.AC1021)
				writer.WriteBit(entity.ClipMode == DxfRasterImage.ClipModes.Inside);
			// Clip type 1 stores a rectangle as exactly two corner points. More than two boundary
			// vertices switch to type 2, a polygon written as a count followed by every vertex.
			short clipType = 1;
			if (entity.BoundaryVertices.Count > 2)
				clipType = 2;
			writer.WriteBitShort(clipType); // Clip type.
			if (clipType == 1) {
				writer.WriteRawPoint2D(entity.BoundaryVertices[0]);
				writer.WriteRawPoint2D(entity.BoundaryVertices[1]);
			} else {
				writer.WriteBitLong(entity.BoundaryVertices.Count);
				for (int i = 0; i < entity.BoundaryVertices.Count; i++)
					writer.WriteRawPoint2D(entity.BoundaryVertices[i]);
			}

			writer.WriteHardPointerReference(entity.ImageDef);
			// A null owner handle is written in the image definition reactor slot.
			writer.WriteHardOwnershipReference(null); // Image def. reactor.

			WriteObjectRecord(entity);
		}

		/// <summary>
		/// Same field sequence as the image entity above, including the version-gated clip-mode bit
		/// and the two clip types.
		/// </summary>
		public void Visit(DxfWipeout entity) {
			WriteEntity(entity, false);

			writer.WriteBitLong(entity.ClassVersion);
			writer.WriteBitPoint3D(entity.InsertionPoint);
			writer.WriteBitVector3D(entity.XAxis);
			writer.WriteBitVector3D(entity.YAxis);
			writer.WriteRawDouble(entity.Size.X);
			writer.WriteRawDouble(entity.Size.Y);
			writer.WriteBitShort((short)entity.ImageDisplayFlags);
			writer.WriteBit(entity.ClippingEnabled);
			writer.WriteByte(entity.Brightness);
			writer.WriteByte(entity.Contrast);
			writer.WriteByte(entity.Fade);
			if (version > DxfVersion.AC1021)
				writer.WriteBit(entity.ClipMode == DxfRasterImage.ClipModes.Inside);
			short clipType = 1;
			if (entity.BoundaryVertices.Count > 2)
				clipType = 2;
			writer.WriteBitShort(clipType); // Clip type.
			if (clipType == 1) {
				writer.WriteRawPoint2D(entity.BoundaryVertices[0]);
				writer.WriteRawPoint2D(entity.BoundaryVertices[1]);
			} else {
				writer.WriteBitLong(entity.BoundaryVertices.Count);
				for (int i = 0; i < entity.BoundaryVertices.Count; i++)
					writer.WriteRawPoint2D(entity.BoundaryVertices[i]);
			}

			writer.WriteHardPointerReference(entity.ImageDef);
			writer.WriteHardOwnershipReference(null); // Image def. reactor.

			WriteObjectRecord(entity);
		}

		/// <summary>
		/// A ray is just its start point and direction after the common header.
		/// </summary>
		public void Visit(DxfRay entity) {
			WriteEntity(entity, false);

			writer.WriteBitPoint3D(entity.StartPoint);
			writer.WriteBitVector3D(entity.Direction);

			WriteObjectRecord(entity);
		}

		/// <summary>
		/// Splits the 16 bytes from Guid.ToByteArray into a 32-bit long, two 16-bit shorts and
		/// eight single bytes, following the Guid's field grouping.
		/// </summary>
		private void WriteGuid(Guid guid) {
			byte[] guidBytes = guid.ToByteArray();
			writer.WriteBitLong(BitConverter.ToInt32(guidBytes, 0));
			writer.WriteBitShort(BitConverter.ToInt16(guidBytes, 4));
			writer.WriteBitShort(BitConverter.ToInt16(guidBytes, 6));
			writer.WriteByte(guidBytes[8]);
			writer.WriteByte(guidBytes[9]);
			writer.WriteByte(guidBytes[10]);
			writer.WriteByte(guidBytes[11]);
			writer.WriteByte(guidBytes[12]);
			writer.WriteByte(guidBytes[13]);
			writer.WriteByte(guidBytes[14]);
			writer.WriteByte(guidBytes[15]);
		}

		/// <summary>
		/// From AC1027 on, the inline ACIS block is skipped and a GUID block is appended instead.
		/// Earlier versions pick SAT text (format 1) up to AC1015 and SAB (format 2) after it. SAB
		/// still falls back to SAT whenever SatText is non-empty, so an AC1018 target with SAT text
		/// writes format 1.
		/// </summary>
		internal void WriteModelerGeometry(DxfModelerGeometry entity) {
			bool encodeSab = version >= DxfVersion.AC1027;
			if (!encodeSab) {
				writer.WriteBit(false); // ACIS empty bit.
				short acisDataFormat = version <= DxfVersion.AC1015 ? (short)1 : (short)2;
				bool hasSat = acisDataFormat == 1;
				if (!hasSat && entity.SatText.Length != 0) {
					hasSat = true;
					acisDataFormat = 1;
				}
				// `&&` binds tighter than `||`: this throws when SAT is chosen but the text is
				// empty, or when SAB is chosen but no stream exists.
				if (hasSat && entity.SatText.Length == 0 || !hasSat && entity.SabStream == null)
					throw new Exception(StringLookup.GetString(77657));
				writer.WriteBit(hasSat);
				writer.WriteBitShort(acisDataFormat);
				switch (acisDataFormat) {
					case 1:
						// SAT
						WriteAsciiText(entity.SatText);
						break;
					case 2:
						// The SAB form is the shared header bytes from DxfModelerGeometry.sabText
						// followed by the stream contents.
						writer.WriteBytes(DxfModelerGeometry.sabText);
						byte[] sabStream = entity.SabStream.ToArray();
						writer.WriteBytes(sabStream);
						break;
				}
			}
			// This bit is written for every version, whether or not the ACIS block was emitted.
			writer.WriteBit(false);
			// After AC1018 a material list follows, each entry as a low/high pair of longs.
			if (version > DxfVersion.AC1018) {
				int numMaterials = entity.Materials.Count;
				writer.WriteBitLong(numMaterials);
				for (int i = 0; i < numMaterials; i++) {
					writer.WriteBitLong(entity.Materials[i].MaterialIdLow); // material_idl.
					writer.WriteBitLong(entity.Materials[i].MaterialIdHigh); // material_idh.
				}
			}
			if (encodeSab) {
				// The presence bit is false for Guid.Empty, but the GUID bytes are written either
				// way, followed by a zero long.
				writer.WriteBit(entity.Guid != Guid.Empty);
				WriteGuid(entity.Guid);
				writer.WriteBitLong(0);
			}
		}

		public void Visit(Dxf3DSolid entity) {
			WriteEntity(entity, false);
			WriteModelerGeometry(entity);
			// The history handle follows the modeler data only after AC1018.
			if (version > DxfVersion.AC1018)
				writer.WriteHandle(ReferenceType.HardOwner, entity.HistoryId);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfRegion entity) {
			WriteEntity(entity, false);
			WriteModelerGeometry(entity);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfBody entity) {
			WriteEntity(entity, false);
			WriteModelerGeometry(entity);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSurface entity) {
			// The surface type serializes its own body, header included, through this writer; only
			// the closing record is written here.
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSurface.Extruded entity) {
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSurface.Lofted entity) {
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSurface.Plane entity) {
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSurface.Revolved entity) {
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSurface.Swept entity) {
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSection entity) {
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSequenceEnd entity) {
			// A sequence end is never visited directly; it is written only through
			// WriteSequenceEnd as part of its owner's vertex run.
			throw new InternalException(StringLookup.GetString(73978));
		}

		/// <summary>
		/// Writes the sequence end with both neighbour links cleared, then restores the caller's
		/// links so that vertex writing can finish its cleanup.
		/// </summary>
		private void WriteSequenceEnd(DxfSequenceEnd entity) {
			DxfEntity prevEntity = this.previousEntity;
			DxfEntity nextEntity = this.nextEntity;
			this.previousEntity = null;
			this.nextEntity = null;

			WriteEntity(entity, false);
			WriteObjectRecord(entity);

			this.previousEntity = prevEntity;
			this.nextEntity = nextEntity;
		}

		public void Visit(DxfShape entity) {
			WriteEntity(entity, false);

			writer.WriteBitPoint3D(entity.InsertionPoint);
			writer.WriteBitDouble(entity.ScaleFactor);
			writer.WriteBitDouble(entity.Rotation);
			writer.WriteBitDouble(entity.RelativeXScaleFactor);
			writer.WriteBitDouble(entity.ObliqueAngle);
			writer.WriteBitDouble(entity.Thickness);
			// The shape index is narrowed to a 16-bit short.
			writer.WriteBitShort((short)entity.ShapeIndex.Value);
			writer.WriteVector3D(entity.ZAxis);
			writer.WriteHardPointerReference(entity.TextStyle);

			WriteObjectRecord(entity);
		}

		public void Visit(DxfSolid entity) {
			WriteEntity(entity, false);
			writer.WriteBitThickness(entity.Thickness);
			// One elevation, taken from the first point's Z, is stored for the whole solid. The
			// four corners follow as raw X/Y doubles only, so the Z values of points 1 to 3 are
			// not written.
			double z = entity.Points[0].Z;
			writer.WriteBitDouble(z);
			Point3D p0 = entity.Points[0];
			writer.WriteRawDouble(p0.X);
			writer.WriteRawDouble(p0.Y);
			Point3D p1 = entity.Points[1];
			writer.WriteRawDouble(p1.X);
			writer.WriteRawDouble(p1.Y);
			Point3D p2 = entity.Points[2];
			writer.WriteRawDouble(p2.X);
			writer.WriteRawDouble(p2.Y);
			Point3D p3 = entity.Points[3];
			writer.WriteRawDouble(p3.X);
			writer.WriteRawDouble(p3.Y);
			writer.WriteVector3DDefault(entity.ZAxis);
			WriteObjectRecord(entity);
		}

		public void Visit(DxfSpline entity) {
			entity.WriteDwg(this, false);
			WriteObjectRecord(entity);
		}

		/// <summary>
		/// After the insert data, versions after AC1021 write the newer table-content model, while
		/// older versions write the legacy TableData layout with per-cell records and override
		/// tables.
		/// </summary>
		public void Visit(DxfTable entity) {
			WriteInsertBase(entity);
			WriteInsertBlock(entity);
			if (version > DxfVersion.AC1021) {
				writer.WriteByte(entity.Version);
				writer.WriteSoftPointerReference(null);
				writer.WriteBitLong(entity.UniqueId);
				// After AC1024 a 32-bit override-flag word is written; between AC1021 and AC1024
				// only the title-suppressed bit is written.
				if (version > DxfVersion.AC1024)
					writer.WriteBitLong(entity.OverrideFlags);
				else
					writer.WriteBit(entity.IsTitleSuppressed);
				WriteTableContent(entity.TableContent);
				writer.WriteBitShort(entity.BorderCellColorMethod);
				writer.WriteBitVector3D(entity.HorizontalDirection);
				writer.WriteBitLong(entity.BreakData.Flags);
				// Definition (= set of parameters) of auto-break.
				if (entity.BreakData.Flags != 0) {
					writer.WriteBitLong((int)entity.BreakData.OptionFlags);
					writer.WriteBitLong((int)entity.BreakData.FlowDirection);
					writer.WriteBitDouble(entity.BreakData.BreakSpacing);
					writer.WriteBitLong(entity.BreakData.FlowItemCount);
					writer.WriteBitLong(entity.BreakData.RowItemCountPerBreakBlock);
					writer.WriteBitLong(entity.BreakData.BreakHeights.Count);
					foreach (DxfTableBreakHeight breakHeight in entity.BreakData.BreakHeights) {
						writer.WriteBitPoint3D(breakHeight.Position);
						writer.WriteBitDouble(breakHeight.Height);
						writer.WriteBitLong(breakHeight.Flags);
					}
				}
				writer.WriteBitLong(entity.BreakData.RowRanges.Count);
				foreach (DxfTableBreakRowRange breakRange in entity.BreakData.RowRanges) {
					writer.WriteBitPoint3D(breakRange.Position);
					writer.WriteBitLong(breakRange.StartRowIndex);
					writer.WriteBitLong(breakRange.EndRowIndex);
				}
			} else {
				// Legacy layout: flags, style, direction, counts, column widths, row heights, then
				// cells row by row, followed by the override, color, line-weight and visibility
				// tables.
				TableEntity briefTable = entity.TableData;
				writer.WriteBitShort((short)briefTable.Flags);
				writer.WriteHardPointerReference(briefTable.TableStyle);
				writer.WriteBitVector3D(briefTable.HorizontalDirection);
				writer.WriteBitLong(briefTable.ColumnCount);
				writer.WriteBitLong(briefTable.RowCount);
				for (int c = 0; c < briefTable.ColumnCount; c++)
					writer.WriteBitDouble(briefTable.Columns[c].Width);
				for (int r = 0; r < briefTable.RowCount; r++)
					writer.WriteBitDouble(briefTable.Rows[r].Height);
				for (int r = 0; r < briefTable.RowCount; r++) {
					for (int c = 0; c < entity.ColumnCount; c++)
						WriteTableCell(briefTable, briefTable.Rows[r].Cells[c], r, c);
				}
				WriteTableOverrides(briefTable);
				WriteCellColors(briefTable);
				WriteCellLineWeights(briefTable);
				WriteCellVisibilities(briefTable);
			}
			WriteObjectRecord(entity);
		}

		/// <summary>
		/// The formatted data, with its linked-data layers, comes first, followed by the style
		/// handle.
		/// </summary>
		private void WriteTableContent(DxfTableContent content) {
			WriteFormattedTableData(content);
			writer.WriteHardPointerReference(content.TableStyle);
		}

		/// <summary>
		/// Builds on the linked data, then adds table-wide style overrides and merged ranges, each
		/// written as top row, left column, bottom row and right column.
		/// </summary>
		private void WriteFormattedTableData(DxfFormattedTableData tableData) {
			WriteLinkedTableData(tableData);

			WriteTableCellStyle(tableData.CellStyleOverrides, false);

			writer.WriteBitLong(tableData.MergedCellRanges.Count);
			foreach (DxfTableCellRange range in tableData.MergedCellRanges) {
				writer.WriteBitLong(range.TopRowIndex);
				writer.WriteBitLong(range.LeftColumnIndex);
				writer.WriteBitLong(range.BottomRowIndex);
				writer.WriteBitLong(range.RightColumnIndex);
			}
		}

		/// <summary>
		/// Writes name and description, then each column and each row with all of its cells, and a
		/// trailing zero long.
		/// </summary>
		private void WriteLinkedTableData(DxfLinkedTableData tableData) {
			WriteLinkedData(tableData);

			writer.WriteBitLong(tableData.Columns.Count);
			foreach (DxfTableColumn column in tableData.Columns) {
				writer.WriteString(column.Name);
				writer.WriteBitLong(column.CustomData);
				writer.WriteBitLong(column.CustomDataCollection.Count);
				foreach (DxfTableCustomData customData in column.CustomDataCollection)
					WriteTableCustomData(customData);
				WriteTableCellStyle(column.CellStyleOverrides, false);
				// Cell styles are referenced by numeric Id, with 0 standing for none; rows and
				// cells use the same rule.
				writer.WriteBitLong(column.CellStyle == null ? 0 : column.CellStyle.Id);
				writer.WriteBitDouble(column.Width);
			}

			writer.WriteBitLong(tableData.Rows.Count);
			foreach (DxfTableRow row in tableData.Rows) {
				writer.WriteBitLong(row.Cells.Count);
				foreach (DxfTableCell cell in row.Cells)
					WriteTableCell(cell);
				writer.WriteBitLong(row.CustomData);
				writer.WriteBitLong(row.CustomDataCollection.Count);
				foreach (DxfTableCustomData customData in row.CustomDataCollection)
					WriteTableCustomData(customData);
				WriteTableCellStyle(row.CellStyleOverrides, false);
				writer.WriteBitLong(row.CellStyle == null ? 0 : row.CellStyle.Id);
				writer.WriteBitDouble(row.Height);
			}

			writer.WriteBitLong(0);
		}

		/// <summary>
		/// Zero longs occupy one slot before the content list and one after the style id.
		/// </summary>
		private void WriteTableCell(DxfTableCell cell) {
			writer.WriteBitLong((int)cell.StateFlags);
			writer.WriteString(cell.ToolTip);
			writer.WriteBitLong(cell.CustomData);
			writer.WriteBitLong(cell.CustomDataCollection.Count);
			foreach (DxfTableCustomData customData in cell.CustomDataCollection)
				WriteTableCustomData(customData);
			writer.WriteBitLong(0);
			writer.WriteBitLong(cell.Contents.Count);
			foreach (DxfTableCellContent cellContents in cell.Contents)
				WriteTableCellContent(cellContents);
			WriteTableCellStyle(cell.CellStyleOverrides, false);
			writer.WriteBitLong(cell.CellStyle == null ? 0 : cell.CellStyle.Id);
			writer.WriteBitLong(0);
		}

		/// <summary>
		/// Writes layout values as two vectors, four doubles and a mode long, in that order.
		/// </summary>
		private void WriteCellLayout(CellExtensionData briefTableData) {
			writer.WriteBitVector3D(briefTableData.Position);
			writer.WriteBitVector3D(briefTableData.Direction);
			writer.WriteBitDouble(briefTableData.LowerBound);
			writer.WriteBitDouble(briefTableData.UpperBound);
			writer.WriteBitDouble(briefTableData.Softness);
			writer.WriteBitDouble(briefTableData.Opacity);
			writer.WriteBitLong(briefTableData.Mode);
		}

		/// <summary>
		/// A type tag is followed by its payload. Field content writes a null handle, Block content
		/// writes the referenced object, and any other type writes no payload.
		/// </summary>
		private void WriteTableCellContent(DxfTableCellContent content) {
			writer.WriteBitLong((int)content.ContentType);
			switch (content.ContentType) {
				case TableCellContentType.Value:
					WriteValue(content.Value);
					break;
				case TableCellContentType.Field:
					writer.WriteHardPointerReference(null);
					break;
				case TableCellContentType.Block:
					writer.WriteHardPointerReference(content.ValueObject);
					break;
			}
			writer.WriteBitLong(content.Attributes.Count);
			int counter = 0;
			foreach (DxfTableAttribute attribute in content.Attributes) {
				writer.WriteSoftPointerReference(attribute.AttributeDefinition);
				writer.WriteString(attribute.Value);
				// Attributes are numbered 0, 1, 2, ... in list order as their edit index.
				writer.WriteBitLong(counter); // Text string index during edit.
				counter++;
			}
			writer.WriteBitShort(content.Format.Flags);
			// The content format body follows its flags only when it carries data.
			if (content.Format.HasData)
				WriteContentFormat(content.Format);
		}

		private void WriteTableCustomData(DxfTableCustomData customData) {
			writer.WriteString(customData.Name);
			WriteValue(customData.Value);
		}

		/// <summary>
		/// After AC1018 the flags and data type are written as they stand. Earlier versions map
		/// General to None, so an AC1018 General value writes type None and then a single zero
		/// long.
		/// </summary>
		private void WriteValue(DxfValue value) {
			ValueDataType dataType;
			if (version > DxfVersion.AC1018) {
				writer.WriteBitLong(value.Flags);
				dataType = value.Format.DataType;
			}
			else
				dataType = value.Format.DataType == ValueDataType.General ? ValueDataType.None : value.Format.DataType;
			writer.WriteBitLong((int)dataType);
			// The payload is skipped only for empty values in versions from AC1021 on; older
			// versions always write it.
			if (version < DxfVersion.AC1021 || !value.IsEmpty) {
				switch (dataType) {
					case ValueDataType.Int:
						writer.WriteBitLong((int)value.Value);
						break;
					case ValueDataType.Double:
						writer.WriteBitDouble((double)value.Value);
						break;
					case ValueDataType.String:
					case ValueDataType.General:
						WriteString((string)value.Value);
						break;
					case ValueDataType.Date:
						WriteDate((DateTime?)value.Value);
						break;
					case ValueDataType.Point2D:
						WritePoint2D((Point2D?)value.Value);
						break;
					case ValueDataType.Point3D:
						WritePoint3D((Point3D?)value.Value);
						break;
					case ValueDataType.ObjectHandle:
						writer.WriteSoftPointerReference((DxfHandledObject)value.Value);
						break;
					case ValueDataType.None:
						writer.WriteBitLong(0);
						break;
				}
			}
			// Versions after AC1018 append the unit type, the format string and the value rendered
			// as text.
			if (version > DxfVersion.AC1018) {
				writer.WriteBitLong((int)value.Format.UnitType);
				writer.WriteString(value.Format.FormatString);
				writer.WriteString(value.GetValueString(null));
			}
		}

		/// <summary>
		/// Null and empty strings both become a zero length with no bytes.
		/// </summary>
		private void WriteString(string s) {
			if (string.IsNullOrEmpty(s)) {
				writer.WriteBitLong(0);
				return;
			}
			if (version > DxfVersion.AC1018) {
				// UTF-16LE string. Length includes trailing 0 (2 bytes).
				byte[] bytes = System.Text.Encoding.Unicode.GetBytes(s);
				// "ab" gives 4 UTF-16 bytes plus a 2-byte terminator, so the length written is 6.
				writer.WriteBitLong(bytes.Length + 2);
				writer.WriteBytes(bytes);
				writer.WriteByte(0);
				writer.WriteByte(0);
			}
			else {
				// Older versions use the writer's own encoding with a one-byte terminator; "ab" in
				// a single-byte encoding gives a length of 3.
				byte[] bytes = writer.Encoding.GetBytes(s);
				writer.WriteBitLong(bytes.Length + 1);
				writer.WriteBytes(bytes);
				writer.WriteByte(0);
			}
		}

		/// <summary>
		/// A null value writes length 0. Otherwise the byte count (16 or 8) is written, followed by
		/// the bytes.
		/// </summary>
		private void WriteDate(DateTime? value) {
			if (value.HasValue) {
				byte[] bytes;
				if (version > DxfVersion.AC1018) {
					// The 16-byte form holds eight little-endian 16-bit fields: year, month, day
					// of week, day, hour, minute, second and millisecond.
					uint dayOfWeek = (uint)value.Value.DayOfWeek;
					bytes = new byte[16] {
						(byte)((value.Value.Year) & 0xFF), (byte)((value.Value.Year >> 8) & 0xFF),
						(byte)((value.Value.Month) & 0xFF), (byte)((value.Value.Month >> 8) & 0xFF),
						(byte)((dayOfWeek) & 0xFF), (byte)((dayOfWeek >> 8) & 0xFF),
						(byte)((value.Value.Day) & 0xFF), (byte)((value.Value.Day >> 8) & 0xFF),
						(byte)((value.Value.Hour) & 0xFF), (byte)((value.Value.Hour >> 8) & 0xFF),
						(byte)((value.Value.Minute) & 0xFF), (byte)((value.Value.Minute >> 8) & 0xFF),
						(byte)((value.Value.Second) & 0xFF), (byte)((value.Value.Second >> 8) & 0xFF),
						(byte)((value.Value.Millisecond) & 0xFF), (byte)((value.Value.Millisecond >> 8) & 0xFF)
					};
				}else {
					DateTime base_ = new DateTime(1970, 1, 1);
					// Despite its name, ms holds the whole seconds since base_, truncated toward
					// zero.
					long ms = (long)(value.Value - base_).TotalSeconds;
					bytes = new byte[8];
					for (int i = 0; i < 8; i++)
						bytes[i] = (byte)((ms >> 56 - (i << 3)) & 0xFF);
				}
				writer.WriteBitLong(bytes.Length);
				writer.WriteBytes(bytes);
			}
			else
				writer.WriteBitLong(0);
		}

		private void WritePoint2D(Point2D? p) {
			if (p != null) {
				// The 16 is the byte size of two raw doubles; the 3D form below uses 24 for three.
				writer.WriteBitLong(16);
				writer.WriteRawPoint2D(p.Value);
			}
			else
				writer.WriteBitLong(0);
		}

		private void WritePoint3D(Point3D? p) {
			if (p != null) {
				writer.WriteBitLong(24);
				writer.WriteRawPoint3D(p.Value);
			}
			else
				writer.WriteBitLong(0);
		}

		/// <summary>
		/// Uses the writer's own WriteString rather than the version-aware helper in this class.
		/// </summary>
		private void WriteLinkedData(DxfLinkedData linkData) {
			writer.WriteString(linkData.Name);
			writer.WriteString(linkData.Description);
		}

		#endregion
	}
}
