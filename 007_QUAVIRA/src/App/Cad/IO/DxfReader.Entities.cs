/*
 * Turns a stream of DXF group-code tags into leader, table, tolerance, line, ray, OLE, Inventor
 * block reference, 3D solid, region and body entities. Each Read method creates a builder for its
 * entity, registers it in documentBuilder.EntityBuilders, and loops until the next group code 0
 * starts another entity. Subclass markers (code 100) send the loop to subclass readers; other tags
 * go to per-entity Apply methods, then to TryReadCommonGroup, and are skipped if nothing handles
 * them. Every helper shares the tagReader cursor and follows one rule: a handler that consumes a
 * tag also advances past it, and returns false otherwise so the caller skips the tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.InventorDrawing;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Collections;
using QUAVIRA.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Reader for .DXF files.
	/// </summary>
	public partial class DxfReader : IDisposable
	{
		/// <summary>
		/// Applies the current tag to the leader. It returns true once the tag is consumed and the
		/// reader has advanced. Otherwise it returns whatever TryReadCommonGroup returns, and a
		/// false result leaves the caller to skip the tag.
		/// </summary>
		private bool ApplyLeaderTag(EntityBuilder builder, DxfLeader leader)
		{
			bool loadCurrentCode_None = true;
			switch (tagReader.GroupCode)
			{
				// Code 3 names a dimension style. When the model has no style with that name, an
				// UnresolvedReference error message is queued and the leader keeps whatever style
				// it already had.
				case 3:
					{
						string sStyleCurrent = (string)tagReader.Value;
						DxfDimensionStyle style = model.GetDimensionStyleWithName(sStyleCurrent);
						if (style == null)
						{
							DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Error);
							message.Parameters.Add(StringLookup.GetString(69015), StringLookup.GetString(69021));
							message.Parameters.Add(StringLookup.GetString(68996), sStyleCurrent);
							messages.Add(message);
						}
						else
						{
							leader.DimensionStyle = style;
						}
						break;
					}
				case 71:
					leader.ArrowHeadEnabled = ((short)tagReader.Value == 1);
					break;
				case 72:
					leader.PathType = (LeaderPathType)(short)tagReader.Value;
					break;
				case 73:
					leader.CreationType = (LeaderCreationType)(short)tagReader.Value;
					break;
				case 74:
					leader.HookLineDirection = (HookLineDirection)(short)tagReader.Value;
					break;
				// Codes 75 and 76 are consumed so they never reach TryReadCommonGroup, but they do
				// not change the leader.
				case 75:
				case 76:
					break;
				case 40:
					{
						double dDim = (double)tagReader.Value;
						leader.TextAnnotationHeight = dDim;
						break;
					}
				case 41:
					{
						double dDim = (double)tagReader.Value;
						leader.TextAnnotationWidth = dDim;
						break;
					}
				// Each code 10 starts a new vertex, and the following 20 and 30 tags fill in the
				// newest one. For example, 10=1, 20=2, 30=0, 10=5, 20=2 gives two vertices,
				// (1,2,0) and (5,2,0).
				case 10:
					{
						double dX = (double)tagReader.Value;
						leader.Vertices.Add(new Point3D(dX, 0, 0));
						break;
					}
				case 20:
					{
						// Writes Y into the last vertex added by code 10. The list entry is read,
						// changed and stored back, so the list holds the updated point.
						Point3D point = leader.Vertices[leader.Vertices.Count - 1];
						point.Y = (double)tagReader.Value;
						leader.Vertices[leader.Vertices.Count - 1] = point;
						break;
					}
				case 30:
					{
						Point3D point = leader.Vertices[leader.Vertices.Count - 1];
						point.Z = (double)tagReader.Value;
						leader.Vertices[leader.Vertices.Count - 1] = point;
						break;
					}
				case 77:
					{
						short iColorIndex = tagReader.ShortValue;
						leader.ByBlockColor = Color.CreateFromColorIndex(iColorIndex);
						break;
					}
				// The annotation handle is not resolved here. It is kept with its leader in
				// leaderHandleReferences so it can be matched to the annotation object later.
				case 340:
					{
						UInt64 annotationHandle = (UInt64)tagReader.Value;
						leaderHandleReferences.Add(new Pair<DxfLeader, UInt64>(leader, annotationHandle));
						break;
					}
				// The normal, horizontal direction and both offsets are rebuilt one component per
				// tag, and the whole vector is written back each time. This means X, Y and Z may
				// arrive in any order, and a missing component keeps its previous value.
				case 210:
					{
						Vector3D normal = leader.ZAxis;
						normal.X = (double)tagReader.Value;
						leader.ZAxis = normal;
						break;
					}
				case 220:
					{
						Vector3D normal = leader.ZAxis;
						normal.Y = (double)tagReader.Value;
						leader.ZAxis = normal;
						break;
					}
				case 230:
					{
						Vector3D normal = leader.ZAxis;
						normal.Z = (double)tagReader.Value;
						leader.ZAxis = normal;
						break;
					}
				case 211:
					{
						Vector3D direction = leader.HorizontalDirection;
						direction.X = (double)tagReader.Value;
						leader.HorizontalDirection = direction;
						break;
					}
				case 221:
					{
						Vector3D direction = leader.HorizontalDirection;
						direction.Y = (double)tagReader.Value;
						leader.HorizontalDirection = direction;
						break;
					}
				case 231:
					{
						Vector3D direction = leader.HorizontalDirection;
						direction.Z = (double)tagReader.Value;
						leader.HorizontalDirection = direction;
						break;
					}
				case 212:
					{
						Vector3D offset = leader.LastVertexOffsetFromBlock;
						offset.X = (double)tagReader.Value;
						leader.LastVertexOffsetFromBlock = offset;
						break;
					}
				case 222:
					{
						Vector3D offset = leader.LastVertexOffsetFromBlock;
						offset.Y = (double)tagReader.Value;
						leader.LastVertexOffsetFromBlock = offset;
						break;
					}
				case 232:
					{
						Vector3D offset = leader.LastVertexOffsetFromBlock;
						offset.Z = (double)tagReader.Value;
						leader.LastVertexOffsetFromBlock = offset;
						break;
					}
				case 213:
					{
						Vector3D offset = leader.LastVertexOffsetFromAnnotation;
						offset.X = (double)tagReader.Value;
						leader.LastVertexOffsetFromAnnotation = offset;
						break;
					}
				case 223:
					{
						Vector3D offset = leader.LastVertexOffsetFromAnnotation;
						offset.Y = (double)tagReader.Value;
						leader.LastVertexOffsetFromAnnotation = offset;
						break;
					}
				case 233:
					{
						Vector3D offset = leader.LastVertexOffsetFromAnnotation;
						offset.Z = (double)tagReader.Value;
						leader.LastVertexOffsetFromAnnotation = offset;
						break;
					}
				default:
					return TryReadCommonGroup(builder);
			}
			if (loadCurrentCode_None)
			{
				AdvanceToken();
			}
			return true;
		}

		/// <summary>
		/// Reads a table entity. A TableLinks builder covers the insert-like part, and the nested
		/// TableEntityBuilder, added to its Records, covers the cell grid. Both are registered
		/// before any tag is read, so the later linking stage sees them even if the table data is
		/// partial.
		/// </summary>
		private void ReadTable(DxfTable table)
		{
			TableLinks tableBuilder = new TableLinks(table);
			documentBuilder.EntityBuilders.Add(tableBuilder);
			TableEntityBuilder rowsBuilder = new TableEntityBuilder(table.TableData);
			tableBuilder.Records.Add(rowsBuilder);

			AdvanceToken();

			// Group code 0 marks the start of the next entity, so reaching it ends this table.
			while (tagReader.GroupCode != 0)
			{
				// Subclass markers are handled in three ways: cell data goes to ReadTableCell,
				// block data goes to ReadInsertBlock, and entity data goes to ReadSubEntity. An
				// unrecognised marker is skipped on its own, and the tags after it are then
				// handled one at a time.
				if (tagReader.GroupCode == 100)
				{
					string subclassMarker = (string)tagReader.Value;
					if (subclassMarker == StringLookup.GetString(68990))
					{
						ReadTableCell(rowsBuilder);
					}
					else if (subclassMarker == StringLookup.GetString(68962))
					{
						ReadInsertBlock(tableBuilder);
					}
					else if (subclassMarker == StringLookup.GetString(68959))
					{
						ReadSubEntity(tableBuilder);
					}
					else
					{
						AdvanceToken();
					}
				}
				else
				{
					// Tags outside a recognised subclass are offered to the table's own
					// common-group reader, which is given this reader and the links builder.
					if (!table.TryReadCommonGroup(this, tableBuilder))
					{
						// Ignore.
						AdvanceToken();
					}
				}
			}
		}

		/// <summary>
		/// Reads the block-reference subclass of a table through the insert builder. ExpectString
		/// requires the current tag to hold the marker string. The loop then runs until
		/// TryMatchString reports that same string again.
		/// </summary>
		private void ReadInsertBlock(InsertBuilder tableBuilder)
		{
			ExpectString(StringLookup.GetString(68932));

			AdvanceToken();

			// Tags that ApplyInsertTag does not recognise are skipped one at a time, so unknown
			// data inside the subclass cannot stall the loop.
			while (!TryMatchString(StringLookup.GetString(68932)))
			{
				if (!ApplyInsertTag(tableBuilder))
				{
					// Ignore current.
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Handles the block name and the insertion point of an insert-based entity. For any other
		/// code it returns false without advancing, which tells the caller to skip that tag.
		/// </summary>
		private bool ApplyInsertTag(InsertBuilder builder)
		{
			DxfInsertBase insert = (DxfInsertBase)builder.HandledObject;
			switch (tagReader.GroupCode)
			{
				case 2:
					// Only the name is stored here. The builder looks up the actual block after
					// reading is finished.
					builder.BlockName = (string)tagReader.Value;
					break;
				case 10:
					{
						Point3D insertionPoint = insert.InsertionPoint;
						insertionPoint.X = (double)tagReader.Value;
						insert.InsertionPoint = insertionPoint;
						break;
					}
				case 20:
					{
						Point3D insertionPoint = insert.InsertionPoint;
						insertionPoint.Y = (double)tagReader.Value;
						insert.InsertionPoint = insertionPoint;
						break;
					}
				case 30:
					{
						Point3D insertionPoint = insert.InsertionPoint;
						insertionPoint.Z = (double)tagReader.Value;
						insert.InsertionPoint = insertionPoint;
						break;
					}
				default:
					return false;
			}
			AdvanceToken();
			return true;
		}

		/// <summary>
		/// Reads the cell-data subclass of a table. Table-wide values and cell values share group
		/// codes. Whether a code is treated as table-level or cell-level depends on whether
		/// builder.HasCurrentCell is set, and code 171 is what starts a cell. After the switch,
		/// every tag is advanced past, so unknown codes are dropped silently.
		/// </summary>
		private void ReadTableCell(TableEntityBuilder builder)
		{
			ExpectString(StringLookup.GetString(68913));

			TableEntity table = builder.Table;
			// dataType, unitType and overrideFlags carry over from tag to tag within this
			// subclass. Codes 97 and 98 set the type and unit, and a later code 4 combines them
			// with the format string.
			ValueDataType? dataType = null;
			ValueUnitType? unitType = null;
			CellOverrideFlags overrideFlags = 0;

			AdvanceToken();

			while (!TryMatchString(StringLookup.GetString(68913)))
			{
				switch (tagReader.GroupCode)
				{
					case 342:
						builder.StyleHandle = (UInt64)tagReader.Value;
						break;
					case 343:
						builder.SecondaryHandle = (UInt64)tagReader.Value;
						break;
					case 11:
						{
							Vector3D horizontalDirection = table.HorizontalDirection;
							horizontalDirection.X = (double)tagReader.Value;
							table.HorizontalDirection = horizontalDirection;
						}
						break;
					case 12:
						{
							Vector3D horizontalDirection = table.HorizontalDirection;
							horizontalDirection.Y = (double)tagReader.Value;
							table.HorizontalDirection = horizontalDirection;
						}
						break;
					case 13:
						{
							Vector3D horizontalDirection = table.HorizontalDirection;
							horizontalDirection.Z = (double)tagReader.Value;
							table.HorizontalDirection = horizontalDirection;
						}
						break;
					// Codes 90, 92, 93 and 94 are used only before the first cell starts. Once a
					// cell is current they are ignored.
					case 90:
						if (!builder.HasCurrentCell)
						{
							builder.Table.Flags = (int)tagReader.Value;
						}
						break;
					// Code 91 has two meanings. Inside a cell it is the cell's sequence value,
					// which is also copied into overrideFlags for later code 4 tags. Before any
					// cell exists it sets the row count.
					case 91:
						if (builder.HasCurrentCell)
						{
							builder.CurrentCellBuilder.Sequence = (int)tagReader.Value;
							overrideFlags = (CellOverrideFlags)builder.CurrentCellBuilder.Sequence;
						}
						else
						{
							// Row and column counts are passed with false as the second argument.
							// Widths and heights then come from the separate 141 and 142 tags,
							// which the builder collects.
							table.SetRowCount((int)tagReader.Value, false);
						}
						break;
					case 92:
						if (!builder.HasCurrentCell)
						{
							table.SetColumnCount((int)tagReader.Value, false);
						}
						break;
					case 93:
						if (!builder.HasCurrentCell)
						{
							builder.StartRow = (int)tagReader.Value;
						}
						break;
					case 94:
						if (!builder.HasCurrentCell)
						{
							builder.StartColumn = (int)tagReader.Value;
						}
						break;
					case 95:
						builder.EndRow = (int)tagReader.Value;
						break;
					case 96:
						builder.EndColumn = (int)tagReader.Value;
						break;
					case 140:
						if (builder.HasCurrentCell)
						{
							builder.CurrentCell.TextHeight = (double)tagReader.Value;
						}
						break;
					case 141:
						builder.AddRowHeight((double)tagReader.Value);
						break;
					case 142:
						builder.AddColumnWidth((double)tagReader.Value);
						break;
					// Code 171 begins a new cell of the given kind. The codes that follow without
					// a HasCurrentCell check (172 to 179, 145, 344, 331 and others) all expect a
					// cell to have been begun here first.
					case 171:
						builder.BeginCell((CellKind)(short)tagReader.Value);
						break;
					case 172:
						builder.CurrentCellBuilder.Flags = (short)tagReader.Value;
						break;
					case 174:
						// ShortToBool converts the stored short flag into the cell's enabled
						// state.
						builder.CurrentCell.IsEnabled = ShortToBool((short)tagReader.Value);
						break;
					case 175:
						builder.CurrentCell.ColumnSpan = (short)tagReader.Value;
						break;
					case 176:
						builder.CurrentCell.RowSpan = (short)tagReader.Value;
						break;
					case 177:
						if (builder.HasCurrentCell)
						{
							// Code 177 also sets Sequence, but unlike code 91 it does not reload
							// overrideFlags.
							builder.CurrentCellBuilder.Sequence = (short)tagReader.Value;
						}
						break;
					case 178:
						builder.CurrentCellBuilder.State = (short)tagReader.Value;
						break;
					case 145:
						builder.CurrentCell.Margin = (double)tagReader.Value;
						break;
					case 344:
						builder.CurrentCellBuilder.ValueHandle = (UInt64)tagReader.Value;
						break;
					// In DXF 18 and earlier, cell text comes as code 1 and code 2 chunks that are
					// joined together. The first chunk also sets the value format to plain string.
					// For example, "AB" followed by "CD" gives "ABCD".
					case 1:
					case 2:
						if (model.Header.AcadVersion <= DxfVersion.Dxf18)
						{
							string textValue = (string)builder.CurrentCell.Value.Value;
							if (textValue == null)
							{
								builder.CurrentCell.Value.SetFormat(DxfValueFormat.Create(ValueDataType.String, ValueUnitType.None));
								textValue = (string)tagReader.Value;
							}
							else
							{
								textValue += (string)tagReader.Value;
							}
							builder.CurrentCell.Value.SetValue(textValue);
						}
						break;
					case 340:
						builder.CurrentCellBuilder.ValueHandle = (UInt64)tagReader.Value;
						break;
					case 144:
						builder.CurrentCell.Scale = (double)tagReader.Value;
						break;
					case 179:
						builder.CurrentCellBuilder.Options = (short)tagReader.Value;
						break;
					case 331:
						// Code 331 creates a new attribute entry. A following code 300 sets the
						// value of the entry created most recently.
						builder.CurrentCellBuilder.AddAttribute().DefinitionHandle = (UInt64)tagReader.Value;
						break;
					case 300:
						builder.CurrentCellBuilder.CurrentAttribute.Attribute.Value = (string)tagReader.Value;
						break;
					// A code 301 fragment name equal to the lookup string starts an embedded value
					// block. ReadCellValue reads it, and the ValueBuilder is kept as a child so
					// its value handle can be resolved later.
					case 301:
						{
							string fragmentName = (string)tagReader.Value;
							if (fragmentName == StringLookup.GetString(68903))
							{
								ValueBuilder ctx = new ValueBuilder(builder.CurrentCellBuilder.Cell.Value);
								ReadCellValue(ctx);
								builder.Children.Add(ctx);
							}
						}
						break;
					// The text style is stored by name only and resolved after reading.
					case 7:
						builder.CurrentCellBuilder.TextStyleName = (string)tagReader.Value;
						break;
					case 170:
						builder.CurrentCell.Alignment = (CellAlignment)(short)tagReader.Value;
						break;
					case 64:
						// Colours are turned into colours through DxfIndexedColorSet, using the
						// short index from the tag.
						builder.CurrentCell.ContentColor = DxfIndexedColorSet.GetColor(tagReader.ShortValue);
						break;
					case 63:
						builder.CurrentCell.BackgroundColor = DxfIndexedColorSet.GetColor(tagReader.ShortValue);
						break;
					case 65:
						builder.CurrentCell.TopBorder.Color = DxfIndexedColorSet.GetColor(tagReader.ShortValue);
						break;
					case 66:
						builder.CurrentCell.RightBorder.Color = DxfIndexedColorSet.GetColor(tagReader.ShortValue);
						break;
					case 68:
						builder.CurrentCell.LeftBorder.Color = DxfIndexedColorSet.GetColor(tagReader.ShortValue);
						break;
					case 69:
						builder.CurrentCell.BottomBorder.Color = DxfIndexedColorSet.GetColor(tagReader.ShortValue);
						break;
					case 275:
						builder.CurrentCell.TopBorder.LineWeight = (short)tagReader.Value;
						break;
					case 276:
						builder.CurrentCell.RightBorder.LineWeight = (short)tagReader.Value;
						break;
					case 278:
						builder.CurrentCell.LeftBorder.LineWeight = (short)tagReader.Value;
						break;
					case 279:
						builder.CurrentCell.BottomBorder.LineWeight = (short)tagReader.Value;
						break;
					// The stored byte is inverted, so a byte that ByteToBool reads as true turns
					// the background fill off.
					case 283:
						builder.CurrentCell.HasBackgroundFill = !ByteToBool((byte)tagReader.Value);
						break;
					case 285:
						builder.CurrentCell.TopBorder.Visible = ByteToBool((byte)tagReader.Value);
						break;
					case 286:
						builder.CurrentCell.RightBorder.Visible = ByteToBool((byte)tagReader.Value);
						break;
					case 288:
						builder.CurrentCell.LeftBorder.Visible = ByteToBool((byte)tagReader.Value);
						break;
					case 289:
						builder.CurrentCell.BottomBorder.Visible = ByteToBool((byte)tagReader.Value);
						break;
					case 97:
						dataType = (ValueDataType)(int)tagReader.Value;
						break;
					case 98:
						unitType = (ValueUnitType)(int)tagReader.Value;
						break;
					// A format string goes to the first flag that is set, checked in the order
					// data type, unit type, format string, and that flag is then cleared. For
					// example, if the data-type and format-string flags are both set, the first
					// code 4 takes the data-type branch and the second takes the format-string
					// branch. With no flag set, the string is dropped.
					case 4:
						{
							string format = (string)tagReader.Value;
							if ((overrideFlags & CellOverrideFlags.ValueDataType) != 0)
							{
								// dataType and unitType fall back to their default values when
								// codes 97 or 98 have not been seen.
								table.TitleCellOverrides.ValueFormat = DxfValueFormat.Create(dataType.GetValueOrDefault(), unitType.GetValueOrDefault(), format);
								overrideFlags &= ~CellOverrideFlags.ValueDataType;
							}
							else if ((overrideFlags & CellOverrideFlags.ValueUnitType) != 0)
							{
								table.TitleCellOverrides.ValueFormat = DxfValueFormat.Create(dataType.GetValueOrDefault(), unitType.GetValueOrDefault(), format);
								overrideFlags &= ~CellOverrideFlags.ValueUnitType;
							}
							else if ((overrideFlags & CellOverrideFlags.ValueFormatString) != 0)
							{
								table.TitleCellOverrides.ValueFormat = DxfValueFormat.Create(dataType.GetValueOrDefault(), unitType.GetValueOrDefault(), format);
								overrideFlags &= ~CellOverrideFlags.ValueFormatString;
							}
						}
						break;
					case 70:
						// Pour this item down the rows or right across the columns.
						table.FlowDirection = (TableFlowDirection)(short)tagReader.Value;
						break;
					case 40:
						// Horizontal cell margin.
						table.HorizontalMargin = (double)tagReader.Value;
						break;
					case 41:
						// Vertical cell margin.
						table.VerticalMargin = (double)tagReader.Value;
						break;
					case 280:
						// Flag for whether the title is suppressed.
						table.SuppressTitle = ByteToBool((byte)tagReader.Value);
						break;
					case 281:
						// Flag for whether the header is suppressed.
						table.SuppressHeaderRow = ByteToBool((byte)tagReader.Value);
						break;
				}
				AdvanceToken();
			}
		}

		/// <summary>
		/// Reads one embedded cell value up to the code 304 tag holding the closing lookup string.
		/// The typed value is set as tags arrive. The format, the cached display text and the
		/// long-string fallback are applied once the loop ends.
		/// </summary>
		private void ReadCellValue(ValueBuilder builder)
		{
			DxfValue value = builder.Value;
			ValueDataType? dataType = null;
			ValueUnitType? unitType = null;
			string format = null;
			StringBuilder longText = null;

			AdvanceToken();

			// Code 2 chunks collect into longString. A later code 1 adds its text and sets the
			// joined value. For example, 2="abc", 2="def", 1="gh" gives "abcdefgh".
			StringBuilder longString = null;
			while (tagReader.GroupCode != 304 || (string)tagReader.Value != StringLookup.GetString(69234))
			{
				switch (tagReader.GroupCode)
				{
					case 1:
						// If no code 2 chunk came first, a code 1 tag sets the value directly and
						// replaces any earlier value.
						if (longString == null)
							value.SetValue((string)tagReader.Value);
						else
						{
							longString.Append((string)tagReader.Value);
							value.SetValue(longString.ToString());
						}
						break;
					case 2:
						// Each code 2 chunk is appended to the long string.
						if (longString == null)
						{
							longString = new StringBuilder();
						}
						longString.Append((string)tagReader.Value);
						break;
					case 11:
						{
							// ReadPoint3D consumes the 21 and 31 tags that follow the code 11 tag
							// itself, so those components never reach this switch on their own.
							Point3D point = ReadPoint3D();
							value.SetValue(point);
						}
						break;
					case 90:
						dataType = (ValueDataType)(int)tagReader.Value;
						break;
					case 91:
						value.SetValue((int)tagReader.Value);
						break;
					case 93:
						value.Flags = (int)tagReader.Value;
						break;
					case 94:
						unitType = (ValueUnitType)(int)tagReader.Value;
						break;
					case 300:
						format = (string)tagReader.Value;
						break;
					// Codes 302 and 303 both add to the cached display text. That text is kept
					// apart from the typed value and applied after the loop.
					case 302:
					case 303:
						if (longText == null)
						{
							longText = new StringBuilder();
						}
						longText.Append((string)tagReader.Value);
						break;
					case 140:
						value.SetValue((double)tagReader.Value);
						break;
					// The binary date bytes are decoded according to the file version. If decoding
					// gives no date, the value is left as it was.
					case 310:
						{
							byte[] bytes = (byte[])tagReader.Value;
							DateTime? date = DxfValue.DecodeDate(model.Header.AcadVersion, bytes);
							if (date.HasValue)
							{
								value.SetValue(date.Value);
							}
						}
						break;
					case 330:
						builder.ValueHandle = (UInt64)tagReader.Value;
						break;
					default:
						break;
				}

				// In DXF 18 and earlier, reading stops as soon as a value or handle is known. The
				// reader stays on that tag, and ReadTableCell's AdvanceToken then moves past it.
				if (model.Header.AcadVersion <= DxfVersion.Dxf18 &&
					(value.Value != null || builder.ValueHandle != 0))
					break;

				AdvanceToken();
			}

			// If only code 2 chunks arrived and no code 1 tag completed them, their joined text
			// still becomes the value.
			if (value.Value == null && longString != null)
				value.SetValue(longString.ToString());

			value.Format = DxfValueFormat.Create(dataType.GetValueOrDefault(), unitType.GetValueOrDefault(), format);
			if (longText != null)
				value.SetCachedString(longText.ToString());

			// A string-typed value with nothing read is set to an empty string, so a string cell
			// does not end up with a null value.
			if (dataType.GetValueOrDefault() == ValueDataType.String && value.Value == null)
			{
				value.SetValue(string.Empty);
			}
		}

		/// <summary>
		/// Reads a point whose x code is the current group code, with y at that code plus 10 and z
		/// at that code plus 20. For example, codes 11, 21 and 31 give (x, y, z). When all three
		/// are present the reader is left on the z tag. When y or z is missing, the reader is left
		/// on the tag that broke the sequence, and that component stays 0.
		/// </summary>
		private Point3D ReadPoint3D()
		{
			int groupCode = tagReader.GroupCode;
			double x = (double)tagReader.Value;

			AdvanceToken();

			double y = 0;
			double z = 0;
			if (tagReader.GroupCode == groupCode + 10)
			{
				y = (double)tagReader.Value;

				AdvanceToken();
				if (tagReader.GroupCode == groupCode + 20)
				{
					z = (double)tagReader.Value;
				}
			}
			return new Point3D(x, y, z);
		}

		/// <summary>
		/// This is the 2D form of ReadPoint3D. It reads x from the current tag and y from the tag
		/// whose code is 10 higher, and defaults y to 0 when that tag is absent. The reader is left
		/// on the y tag, or on the non-matching tag if y is absent.
		/// </summary>
		private Point2D ReadPoint2D()
		{
			int groupCode = tagReader.GroupCode;
			double x = (double)tagReader.Value;

			AdvanceToken();

			double y = 0;
			if (tagReader.GroupCode == groupCode + 10)
			{
				y = (double)tagReader.Value;
			}
			return new Point2D(x, y);
		}

		/// <summary>
		/// A tolerance has no subclass dispatch. Every tag until the next group code 0 goes through
		/// ApplyToleranceTag, and anything unhandled is skipped.
		/// </summary>
		private void ReadTolerance(DxfTolerance tolerance)
		{
			ToleranceBuilder toleranceBuilder = new ToleranceBuilder(tolerance);
			documentBuilder.EntityBuilders.Add(toleranceBuilder);

			AdvanceToken();

			while (tagReader.GroupCode != 0)
			{
				if (!ApplyToleranceTag(toleranceBuilder, tolerance))
				{
					// Ignore.
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Same contract as ApplyLeaderTag: it returns true after consuming and advancing. Unknown
		/// codes go to TryReadCommonGroup.
		/// </summary>
		private bool ApplyToleranceTag(EntityBuilder builder, DxfTolerance tolerance)
		{
			bool loadCurrentCode_None = true;
			switch (tagReader.GroupCode)
			{
				// An unknown dimension style name queues an UnresolvedReference error and leaves
				// the tolerance's style unchanged.
				case 3:
					{
						string sStyleCurrent = (string)tagReader.Value;
						DxfDimensionStyle style = model.GetDimensionStyleWithName(sStyleCurrent);
						if (style == null)
						{
							DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Error);
							message.Parameters.Add(StringLookup.GetString(69226), StringLookup.GetString(69205));
							message.Parameters.Add(StringLookup.GetString(69212), sStyleCurrent);
							messages.Add(message);
						}
						else
						{
							tolerance.DimensionStyle = style;
						}
						break;
					}
				case 10:
					{
						Point3D insertionPoint = tolerance.InsertionPoint;
						insertionPoint.X = (double)tagReader.Value;
						tolerance.InsertionPoint = insertionPoint;
						break;
					}
				case 20:
					{
						Point3D insertionPoint = tolerance.InsertionPoint;
						insertionPoint.Y = (double)tagReader.Value;
						tolerance.InsertionPoint = insertionPoint;
						break;
					}
				case 30:
					{
						Point3D insertionPoint = tolerance.InsertionPoint;
						insertionPoint.Z = (double)tagReader.Value;
						tolerance.InsertionPoint = insertionPoint;
						break;
					}
				case 1:
					tolerance.Text = (string)tagReader.Value;
					break;
				case 210:
					{
						Vector3D normal = tolerance.ZAxis;
						normal.X = (double)tagReader.Value;
						tolerance.ZAxis = normal;
						break;
					}
				case 220:
					{
						Vector3D normal = tolerance.ZAxis;
						normal.Y = (double)tagReader.Value;
						tolerance.ZAxis = normal;
						break;
					}
				case 230:
					{
						Vector3D normal = tolerance.ZAxis;
						normal.Z = (double)tagReader.Value;
						tolerance.ZAxis = normal;
						break;
					}
				// Codes 11, 21 and 31 set the tolerance's X axis one component at a time, writing
				// the whole vector back each time.
				case 11:
					{
						Vector3D direction = tolerance.XAxis;
						direction.X = (double)tagReader.Value;
						tolerance.XAxis = direction;
						break;
					}
				case 21:
					{
						Vector3D direction = tolerance.XAxis;
						direction.Y = (double)tagReader.Value;
						tolerance.XAxis = direction;
						break;
					}
				case 31:
					{
						Vector3D direction = tolerance.XAxis;
						direction.Z = (double)tagReader.Value;
						tolerance.XAxis = direction;
						break;
					}
				default:
					return TryReadCommonGroup(builder);
			}
			if (loadCurrentCode_None)
			{
				AdvanceToken();
			}
			return true;
		}

		/// <summary>
		/// Line tags are accepted both inside the line subclass and outside any subclass, and both
		/// paths use ApplyLineTag. This means start, end, thickness and normal are read the same
		/// way wherever they appear.
		/// </summary>
		private void ReadLine(DxfLine line)
		{
			EntityBuilder lineBuilder = new EntityBuilder(line);
			documentBuilder.EntityBuilders.Add(lineBuilder);

			AdvanceToken();

			while (tagReader.GroupCode != 0)
			{
				if (tagReader.GroupCode == 100)
				{
					string subclassMarker = (string)tagReader.Value;
					if (subclassMarker == StringLookup.GetString(69188))
					{
						ReadLineSubclass(lineBuilder, line);
					}
					else if (subclassMarker == StringLookup.GetString(69182))
					{
						ReadSubEntity(lineBuilder);
					}
					else
					{
						AdvanceToken();
					}
				}
				else
				{
					if (!ApplyLineTag(lineBuilder, line))
					{
						// Ignore.
						AdvanceToken();
					}
				}
			}
		}

		/// <summary>
		/// Runs from the ExpectString marker until TryMatchString sees that string again, applying
		/// each tag as a line tag and skipping any it does not recognise.
		/// </summary>
		private void ReadLineSubclass(EntityBuilder builder, DxfLine line)
		{
			ExpectString(StringLookup.GetString(69155));

			AdvanceToken();

			while (!TryMatchString(StringLookup.GetString(69155)))
			{
				if (!ApplyLineTag(builder, line))
				{
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Codes 10, 20 and 30 set the start point, and 11, 21 and 31 set the end point. Each
		/// coordinate tag replaces one component and writes the whole point back.
		/// </summary>
		private bool ApplyLineTag(EntityBuilder builder, DxfLine line)
		{
			bool loadCurrentCode_None = true;
			switch (tagReader.GroupCode)
			{
				case 10:
					{
						Point3D start = line.Start;
						start.X = (double)tagReader.Value;
						line.Start = start;
						break;
					}
				case 20:
					{
						Point3D start = line.Start;
						start.Y = (double)tagReader.Value;
						line.Start = start;
						break;
					}
				case 30:
					{
						Point3D start = line.Start;
						start.Z = (double)tagReader.Value;
						line.Start = start;
						break;
					}
				case 11:
					{
						Point3D end = line.End;
						end.X = (double)tagReader.Value;
						line.End = end;
						break;
					}
				case 21:
					{
						Point3D end = line.End;
						end.Y = (double)tagReader.Value;
						line.End = end;
						break;
					}
				case 31:
					{
						Point3D end = line.End;
						end.Z = (double)tagReader.Value;
						line.End = end;
						break;
					}
				case 39:
					line.Thickness = (double)tagReader.Value;
					break;
				case 210:
					{
						Vector3D normal = line.ZAxis;
						normal.X = (double)tagReader.Value;
						line.ZAxis = normal;
						break;
					}
				case 220:
					{
						Vector3D normal = line.ZAxis;
						normal.Y = (double)tagReader.Value;
						line.ZAxis = normal;
						break;
					}
				case 230:
					{
						Vector3D normal = line.ZAxis;
						normal.Z = (double)tagReader.Value;
						line.ZAxis = normal;
						break;
					}
				default:
					return TryReadCommonGroup(builder);
			}
			if (loadCurrentCode_None)
			{
				AdvanceToken();
			}
			return true;
		}

		/// <summary>
		/// Ray tags have no subclass dispatch. The start point, the direction and all common groups
		/// are handled by ApplyRayTag until the next entity begins.
		/// </summary>
		private void ReadRay(DxfRay ray)
		{
			EntityBuilder rayBuilder = new EntityBuilder(ray);
			documentBuilder.EntityBuilders.Add(rayBuilder);

			AdvanceToken();

			while (tagReader.GroupCode != 0)
			{
				if (!ApplyRayTag(rayBuilder, ray))
				{
					// Ignore.
					AdvanceToken();
				}
			}
		}

		private bool ApplyRayTag(EntityBuilder builder, DxfRay ray)
		{
			bool loadCurrentCode_None = true;
			switch (tagReader.GroupCode)
			{
				case 10:
					{
						Point3D startPoint = ray.StartPoint;
						startPoint.X = (double)tagReader.Value;
						ray.StartPoint = startPoint;
						break;
					}
				case 20:
					{
						Point3D startPoint = ray.StartPoint;
						startPoint.Y = (double)tagReader.Value;
						ray.StartPoint = startPoint;
						break;
					}
				case 30:
					{
						Point3D startPoint = ray.StartPoint;
						startPoint.Z = (double)tagReader.Value;
						ray.StartPoint = startPoint;
						break;
					}
				case 11:
					{
						Vector3D direction = ray.Direction;
						direction.X = (double)tagReader.Value;
						ray.Direction = direction;
						break;
					}
				case 21:
					{
						Vector3D direction = ray.Direction;
						direction.Y = (double)tagReader.Value;
						ray.Direction = direction;
						break;
					}
				case 31:
					{
						Vector3D direction = ray.Direction;
						direction.Z = (double)tagReader.Value;
						ray.Direction = direction;
						break;
					}
				default:
					return TryReadCommonGroup(builder);
			}
			if (loadCurrentCode_None)
			{
				AdvanceToken();
			}
			return true;
		}

		/// <summary>
		/// Reads the OLE data subclass. It collects every code 310 binary chunk in order, joins
		/// them into one buffer, and parses that buffer as a DWG-encoded OLE object into the same
		/// entity.
		/// </summary>
		private bool ReadOleData(EntityBuilder builder)
		{
			ExpectString(StringLookup.GetString(69540));

			DxfOle _oleObject = builder.Entity as DxfOle;

			List<byte[]> data = new List<byte[]>();

			bool loadCurrentCode_None = true;
			AdvanceToken();

			while (!TryMatchString(StringLookup.GetString(69540)))
			{
				// The flag is cleared at the start of each tag. It becomes true again only if
				// TryReadCommonGroup handled the tag and advanced the reader itself. Otherwise the
				// reader is advanced below, so each tag is consumed exactly once.
				loadCurrentCode_None = false;
				switch (tagReader.GroupCode)
				{
					case 70:
						_oleObject.OleDataVersion = (short)tagReader.Value;
						break;
					case 3:
						_oleObject.UserType = (string)tagReader.Value;
						break;
					case 71:
						_oleObject.OleObjectType = (DxfOle.Type)(short)tagReader.Value;
						break;
					case 73:
						_oleObject.Quality = (DxfOle.QualityType)(short)tagReader.Value;
						break;
					case 310:
						byte[] rawData = (byte[])tagReader.Value;
						data.Add(rawData);
						break;
					// These codes are consumed without being stored, which keeps them away from
					// TryReadCommonGroup.
					case 1:
						break;
					case 10:
					case 11:
						break;
					case 20:
					case 21:
						break;
					case 30:
					case 31:
						break;
					case 72:
						break;
					case 90:
						break;
					default:
						loadCurrentCode_None = TryReadCommonGroup(builder);
						break;
				}
				if (!loadCurrentCode_None)
				{
					AdvanceToken();
					loadCurrentCode_None = true;
				}
			}

			// Calculate the binary data.
			long dataLength = 0;
			// The total length is worked out first so the joined array can be allocated once. For
			// example, chunks of 127, 127 and 50 bytes give a 304-byte buffer, filled at offsets
			// 0, 127 and 254.
			foreach (byte[] buffer in data)
			{
				dataLength += buffer.Length;
			}
			long dataPosition = 0;
			byte[] dataBytes = new byte[dataLength];
			foreach (byte[] buffer in data)
			{
				buffer.CopyTo(dataBytes, dataPosition);
				dataPosition += buffer.Length;
			}

			if (dataBytes.Length > 0)
			{
				// The same bytes are wrapped in two separate MemoryStreams: one for the DwgReader
				// and one for the primitive reader. The primitive reader is created for the
				// document's version.
				DwgReader oleReader = new DwgReader(new MemoryStream(dataBytes), null);
				bool success = DwgEntityReader.TryReadOle(DwgPrimitiveReader.Create(documentBuilder.Version, oleReader, new MemoryStream(dataBytes), false), _oleObject);

				if (!success)
				{
					// A failed parse throws. ReadOle catches the exception and drops the OLE
					// entity instead of registering it.
					throw new Exception(StringLookup.GetString(69471));
				}

				// The model's OLE item counter is updated with this object's ItemId.
				model.UpdateOleItemCounter((uint)_oleObject.ItemId);
			}
			return loadCurrentCode_None;
		}

		/// <summary>
		/// Unlike the other readers, the builder is registered only after the whole entity has been
		/// read without an exception. On any failure the method returns early, and the entity never
		/// reaches documentBuilder.
		/// </summary>
		private void ReadOle(DxfOle ole)
		{
			EntityBuilder oleBuilder = new EntityBuilder(ole);

			try
			{
				AdvanceToken();

				while (tagReader.GroupCode != 0)
				{
					if (tagReader.GroupCode == 100)
					{
						string subclassMarker = (string)tagReader.Value;
						if (subclassMarker == StringLookup.GetString(69422))
						{
							// ReadOleData's return value is ignored, and the loop continues from
							// wherever that method left the reader.
							ReadOleData(oleBuilder);
						}
						else if (subclassMarker == StringLookup.GetString(69381))
						{
							ReadSubEntity(oleBuilder);
						}
						else
						{
							AdvanceToken();
						}
					}
					else
					{
						// Tags that TryReadCommonGroup does not handle are skipped.
						if (!TryReadCommonGroup(oleBuilder))
						{
							AdvanceToken();
						}
					}
				}
			}
			catch (Exception)
			{
				return;
			}

			documentBuilder.EntityBuilders.Add(oleBuilder);
		}

		/// <summary>
		/// Reads an Inventor block reference with an IdBlockReferenceBuilder. The insert subclass
		/// is read through ReadInsertSubclass, and common tags are handled the same way as in the
		/// other entity readers.
		/// </summary>
		private void ReadInventorBlockReference(DxfIDBlockReference blockReference)
		{
			IdBlockReferenceBuilder builder = new IdBlockReferenceBuilder(blockReference);
			documentBuilder.EntityBuilders.Add(builder);

			AdvanceToken();

			while (tagReader.GroupCode != 0)
			{
				if (tagReader.GroupCode == 100)
				{
					string subclassMarker = (string)tagReader.Value;
					if (subclassMarker == StringLookup.GetString(65732))
					{
						ReadInsertSubclass(builder, blockReference);
					}
					else if (subclassMarker == StringLookup.GetString(65696))
					{
						ReadSubEntity(builder);
					}
					else
					{
						AdvanceToken();
					}
				}
				else
				{
					// Tags that TryReadCommonGroup does not handle are skipped.
					if (!TryReadCommonGroup(builder))
					{
						AdvanceToken();
					}
				}
			}
		}

		/// <summary>
		/// Reads a 3D solid. Modeler geometry tags may arrive inside their subclass or outside any
		/// subclass, and both paths append to one StringBuilder. Its text becomes SatText only
		/// after the entity ends.
		/// </summary>
		private void Read3DSolid(Dxf3DSolid solid)
		{
			EntityBuilder fragmentBuilder = new EntityBuilder(solid);
			documentBuilder.EntityBuilders.Add(fragmentBuilder);

			// The initial capacity of 65536 characters avoids repeated regrowth while modeler text
			// is appended tag by tag.
			StringBuilder satTextBuilder = new StringBuilder(65536);
			AdvanceToken();

			while (tagReader.GroupCode != 0)
			{
				if (tagReader.GroupCode == 100)
				{
					string subclassMarker = (string)tagReader.Value;
					if (subclassMarker == StringLookup.GetString(65695))
					{
						// Inside this subclass, a code 350 handle tag is consumed only if it comes
						// right after the marker. Any other tag is left for the main loop.
						AdvanceToken();
						if (tagReader.GroupCode == 350)
						{
							solid.HistoryId = (UInt64)tagReader.Value;
							solid.HistoryId = 0ul;
							AdvanceToken();
						}
					}
					else if (subclassMarker == StringLookup.GetString(65658))
					{
						ReadModelerGeometry(fragmentBuilder, solid, satTextBuilder);
					}
					else if (subclassMarker == StringLookup.GetString(65617))
					{
						ReadSubEntity(fragmentBuilder);
					}
					else
					{
						AdvanceToken();
					}
				}
				else
				{
					// ReadModelerGeometryCode returns false for tags it does not handle, and those
					// tags are then skipped.
					if (!ReadModelerGeometryCode(fragmentBuilder, solid, satTextBuilder))
					{
						// Ignore.
						AdvanceToken();
					}
				}
			}

			solid.SatText = satTextBuilder.ToString();
		}

		/// <summary>
		/// Reads a region using the same scheme as Read3DSolid, but without the history subclass.
		/// Modeler text is collected from both paths and stored in SatText at the end.
		/// </summary>
		private void ReadRegion(DxfRegion region)
		{
			EntityBuilder fragmentBuilder = new EntityBuilder(region);
			documentBuilder.EntityBuilders.Add(fragmentBuilder);

			StringBuilder satTextBuilder = new StringBuilder(65536);
			AdvanceToken();

			while (tagReader.GroupCode != 0)
			{
				if (tagReader.GroupCode == 100)
				{
					string subclassMarker = (string)tagReader.Value;
					if (subclassMarker == StringLookup.GetString(65591))
					{
						ReadModelerGeometry(fragmentBuilder, region, satTextBuilder);
					}
					else if (subclassMarker == StringLookup.GetString(65571))
					{
						ReadSubEntity(fragmentBuilder);
					}
					else
					{
						AdvanceToken();
					}
				}
				else
				{
					if (!ReadModelerGeometryCode(fragmentBuilder, region, satTextBuilder))
					{
						// Ignore.
						AdvanceToken();
					}
				}
			}

			region.SatText = satTextBuilder.ToString();
		}

		/// <summary>
		/// Reads a body using the same scheme as ReadRegion. Modeler text from both paths is
		/// gathered and stored in SatText once the next entity starts.
		/// </summary>
		private void ReadBody(DxfBody body)
		{
			EntityBuilder fragmentBuilder = new EntityBuilder(body);
			documentBuilder.EntityBuilders.Add(fragmentBuilder);

			StringBuilder satTextBuilder = new StringBuilder(65536);
			AdvanceToken();

			while (tagReader.GroupCode != 0)
			{
				if (tagReader.GroupCode == 100)
				{
					string subclassMarker = (string)tagReader.Value;
					if (subclassMarker == StringLookup.GetString(65552))
					{
						ReadModelerGeometry(fragmentBuilder, body, satTextBuilder);
					}
					else if (subclassMarker == StringLookup.GetString(80152))
					{
						ReadSubEntity(fragmentBuilder);
					}
					else
					{
						AdvanceToken();
					}
				}
				else
				{
					if (!ReadModelerGeometryCode(fragmentBuilder, body, satTextBuilder))
					{
						// Ignore.
						AdvanceToken();
					}
				}
			}

			body.SatText = satTextBuilder.ToString();
		}
	}
}
