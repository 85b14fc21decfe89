using System;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Utils;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// Encapsulates the writing of dxf files to streams.
	/// </summary>
	public partial class DxfWriter
	{
		#region Dynamic Block Methods

		private void WriteBlockElement(DxfBlockElement element, bool writeObjectHeader)
		{
			// Every block element begins with its evaluation graph expression data, so this must
			// run before the element's own 100 marker.
			WriteEvalGraphExpression(element, writeObjectHeader);
			// The block element subclass marker follows the evaluation graph data and precedes the
			// element name.
			WriteValue(100, StringLookup.GetString(101688));
			WriteValue(300, element.Name);
			// The version is compared through its short value. Versions up to 18 get the pair 25
			// and 104, and all later versions get 27 and 1.
			if (version <= DxfVersion.Dxf18)
			{
				WriteValue(98, 25);
				WriteValue(99, 104);
			}
			else
			{
				WriteValue(98, 27);
				WriteValue(99, 1);
			}
			WriteValue(1071, element.UnknownField);
		}

		private void WriteBasePointParameter2(DxfBlockBasePointParameter parameter)
		{
			// As with every writer in this region, the base data is written first, so the 100
			// subclass markers come out in inheritance order. Calling this after the marker would
			// misplace the base groups.
			WriteSinglePointParameter(parameter);
			WriteValue(100, StringLookup.GetString(101655));
			WritePoint3D(1011, parameter.BasePoint1);
			WritePoint3D(1012, parameter.BasePoint2);
		}

		private void WriteArrayAction2(DxfBlockArrayAction action)
		{
			WriteAction(action);
			WriteValue(100, StringLookup.GetString(101643));
			// Connections use 92 for the count and 301 for the strings. The row and column offsets
			// follow as doubles 140 and 141.
			WriteConnectionPoints(action.ActionConnections, 92, 301);
			WriteValue(140, action.RowOffset);
			WriteValue(141, action.ColumnOffset);
		}

		private void WriteAlignmentParameter2(DxfBlockAlignmentParameter parameter)
		{
			WriteTwoPointsParameter(parameter);
			WriteValue(100, StringLookup.GetString(102118));
			// Written as a byte: 1 for perpendicular, 0 otherwise.
			WriteValue(280, (byte)(parameter.IsPerpendicular ? 1 : 0));
		}

		private void WriteBasePointAction(DxfBlockBasePointAction action)
		{
			WriteAction(action);
			WriteValue(100, StringLookup.GetString(102106));
			// Connections are written before the base point, the flag and the offset, in that
			// order.
			WriteConnectionPoints(action.Connections, 92, 301);
			WritePoint3D(1011, action.BasePoint);
			// Writes 1 when IndependentFlag is false and 0 when it is true.
			WriteValue(280, (byte)(!action.IndependentFlag ? 1 : 0));
			WritePoint3D(1012, action.Offset);
		}

		private void WriteAction(DxfBlockAction action)
		{
			WriteBlockElement(action, true);
			WriteValue(100, StringLookup.GetString(102064));
			// The loop reads the first count entries, so count must not exceed the list's length.
			// Count is narrowed to short for the 70 group, so values above 32767 would wrap.
			int count = DynamicBlockHelpers.CountGraphNodeIds(action.AttachedElements);
			WriteValue(70, (short)count);
			for (int i = 0; i < count; i++)
				WriteValue(91, action.AttachedElements[i].Id);
			// Same rule for the attached entities: the 71 group holds the count, followed by one
			// 330 reference per entity.
			count = DynamicBlockHelpers.CountHandledObjectList(action.AttachedEntities);
			WriteValue(71, (short)count);
			for (int i = 0; i < count; i++)
				WriteObjectReference(330, action.AttachedEntities[i]);
			// The position comes last, after both counted lists.
			WritePoint3D(1010, action.Position);
		}

		private void WriteParameterProperties(DxfBlockParameterPropertyInfo propertyInfo, int countCode, int idCode, int connectionCode)
		{
			// Each connection point writes an id group and a string group, in that order, after
			// the count group. The count is narrowed to short.
			int count = DynamicBlockHelpers.CountConnectionPoints(propertyInfo.ConnectionPoints);
			WriteValue(countCode, (short)count);
			for (int i = 0; i < count; i++)
			{
				WriteValue(idCode, propertyInfo.ConnectionPoints[i].ConnectionPointId.Id);
				WriteValue(connectionCode, propertyInfo.ConnectionPoints[i].ConnectionString);
			}
		}

		internal void WriteTwoPointsParameter(DxfBlockTwoPointsParameter parameter)
		{
			WriteTwoPointsParameterCore(parameter, true);
		}

		/// <summary>
		/// Always writes exactly four grip ids and four property sets, so GripIds and Properties
		/// must each hold at least four entries.
		/// </summary>
		internal void WriteTwoPointsParameterCore(DxfBlockTwoPointsParameter parameter, bool writeObjectHeader)
		{
			WriteParameterBase(parameter, writeObjectHeader);
			WriteValue(100, StringLookup.GetString(102048));
			WritePoint3D(1010, parameter.FirstPoint);
			WritePoint3D(1011, parameter.SecondPoint);
			WriteValue(170, (short)4);
			for (int i = 0; i < 4; i++)
				WriteValue(91, parameter.GripIds[i].Id);
			// The codes step with the index. For example, i = 2 uses 173 for the count, 94 for the
			// ids and 303 for the strings. Grip ids above use 91, and the first property set
			// starts at 92.
			for (int i = 0; i < 4; i++)
				WriteParameterProperties(parameter.Properties[i], 171 + i, 92 + i, 301 + i);
			// BasePoint is written as a short in group 177.
			WriteValue(177, (short)parameter.BasePoint);
		}

		private void WriteXRecordValue(DxfXRecordValue value, bool skipUndefined)
		{
			// A null value is not an error. It is written as a 170 group holding -9999.
			if (value == null)
			{
				// -9999 is the same value the code check below treats as undefined.
				WriteValue(170, (short)(-9999));
				return;
			}
			short code = value.Code;
			// A stored code of -9999 either ends the write without output or throws, depending on
			// skipUndefined. This differs from the null case above, which writes a group.
			if (code == -9999)
			{
				if (skipUndefined)
					return;
				throw new Exception(StringLookup.GetString(102042));
			}
			// Each case unboxes value.Value with a cast. The boxed type must match that cast
			// exactly: for example, an int boxed for an Int16 or UInt16 code throws
			// InvalidCastException, and a ushort boxed for a UInt16 code does too.
			GroupValueType valueType = DxfGroupCodeTable.GetValueType(code);
			switch (valueType)
			{
				case GroupValueType.Bool:
					// Any nonzero byte is normalised to 1, so 0 and 1 are the only values written
					// for boolean codes.
					WriteValue(code, (byte)((byte)value.Value != 0 ? 1 : 0));
					return;
				case GroupValueType.Handle:
					WriteValue(code, DxfHandledObject.HandleFormatter.Format((ulong)value.Value));
					return;
				case GroupValueType.HandleAsString:
					WriteValue(code, (string)value.Value);
					return;
				case GroupValueType.Point3D:
					WritePoint3D(code, (Point3D)value.Value);
					return;
				case GroupValueType.Double:
					WriteValue(code, (double)value.Value);
					return;
				case GroupValueType.Byte:
					WriteValue(code, (byte)value.Value);
					return;
				case GroupValueType.ByteArray:
					_ = (byte)value.Value;
					throw new Exception(StringLookup.GetString(101989));
				case GroupValueType.Int16:
				case GroupValueType.UInt16:
					WriteValue(code, (short)value.Value);
					return;
				case GroupValueType.Int32:
					WriteValue(code, (int)value.Value);
					return;
				case GroupValueType.Int64:
					WriteValue(code, (long)value.Value);
					return;
				case GroupValueType.ObjectId:
				case GroupValueType.HardPointer:
				case GroupValueType.HardOwner:
				case GroupValueType.SoftOwner:
				case GroupValueType.SoftPointer:
					// A null reference is written as handle 0. Otherwise the value must be a
					// DxfHandledObject.
					WriteValue(code, value.Value == null ? 0UL : ((DxfHandledObject)value.Value).Handle);
					return;
				case GroupValueType.String:
					WriteValue(code, (string)value.Value);
					return;
				// Throws for any value type that has no case above, and names the type and the
				// code in the message.
				default:
					throw new Exception(StringLookup.GetString(101978) + valueType.ToString() + StringLookup.GetString(101936) + code.ToString() + StringLookup.GetString(101924));
			}
		}

		/// <summary>
		/// Maps a group code to the kind of value it holds. The cases cover every code from -6 to
		/// 479, from 1000 to 1071, and from 5000 to 5020 without gaps. Any other code, including
		/// -9999, below -6, 480 to 999, 1072 to 4999 and above 5020, throws.
		/// </summary>
		private static ResourceTypes GetResourceType(short code)
		{
			return code switch
			{
				-6 or -5 or -3 => ResourceTypes.Unknown,
				-4 => ResourceTypes.String,
				-2 => ResourceTypes.HardPointerId,
				-1 => ResourceTypes.SoftPointerId,
				>= 0 and <= 4 => ResourceTypes.String,
				5 => ResourceTypes.Handle,
				>= 6 and <= 8 => ResourceTypes.Name,
				9 => ResourceTypes.String,
				>= 10 and <= 19 => ResourceTypes.Point,
				>= 20 and <= 49 => ResourceTypes.Double,
				>= 50 and <= 59 => ResourceTypes.Angle,
				>= 60 and <= 79 => ResourceTypes.Integer16,
				>= 80 and <= 89 => ResourceTypes.Unknown,
				90 => ResourceTypes.Integer32,
				>= 91 and <= 99 => ResourceTypes.Handle,
				>= 100 and <= 102 => ResourceTypes.String,
				103 or 104 => ResourceTypes.Unknown,
				105 => ResourceTypes.Handle,
				>= 106 and <= 109 => ResourceTypes.Unknown,
				>= 110 and <= 119 => ResourceTypes.Point,
				>= 120 and <= 149 => ResourceTypes.Double,
				>= 150 and <= 159 => ResourceTypes.Unknown,
				>= 160 and <= 169 => ResourceTypes.Integer64,
				>= 170 and <= 179 => ResourceTypes.Integer16,
				>= 180 and <= 209 => ResourceTypes.Unknown,
				>= 210 and <= 219 => ResourceTypes.Point,
				220 => ResourceTypes.Double,
				>= 221 and <= 223 => ResourceTypes.Point,
				>= 224 and <= 229 => ResourceTypes.Unknown,
				230 => ResourceTypes.Double,
				>= 231 and <= 233 => ResourceTypes.Point,
				>= 234 and <= 269 => ResourceTypes.Unknown,
				>= 270 and <= 279 => ResourceTypes.Integer16,
				>= 280 and <= 289 => ResourceTypes.Integer8,
				>= 290 and <= 299 => ResourceTypes.Bool,
				>= 300 and <= 309 => ResourceTypes.String,
				>= 310 and <= 319 => ResourceTypes.BinaryChunk,
				>= 320 and <= 329 => ResourceTypes.ObjectId,
				>= 330 and <= 349 => ResourceTypes.HardPointerId,
				>= 350 and <= 359 => ResourceTypes.SoftOwnershipId,
				>= 360 and <= 369 => ResourceTypes.HardOwnershipId,
				>= 370 and <= 389 => ResourceTypes.Integer16,
				>= 390 and <= 399 => ResourceTypes.ObjectId,
				>= 400 and <= 409 => ResourceTypes.Integer16,
				>= 410 and <= 419 => ResourceTypes.String,
				>= 420 and <= 429 => ResourceTypes.Integer32,
				>= 430 and <= 439 => ResourceTypes.String,
				>= 440 and <= 459 => ResourceTypes.Integer32,
				>= 460 and <= 469 => ResourceTypes.Double,
				>= 470 and <= 479 => ResourceTypes.String,
				>= 1000 and <= 1002 => ResourceTypes.String,
				1003 => ResourceTypes.LayerName,
				1004 => ResourceTypes.BinaryChunk,
				1005 => ResourceTypes.Handle,
				>= 1006 and <= 1009 => ResourceTypes.Unknown,
				>= 1010 and <= 1013 => ResourceTypes.Point,
				>= 1014 and <= 1019 => ResourceTypes.Unknown,
				>= 1020 and <= 1059 => ResourceTypes.Double,
				>= 1060 and <= 1070 => ResourceTypes.Integer16,
				1071 => ResourceTypes.Integer32,
				5000 or 5007 => ResourceTypes.Unknown,
				5001 => ResourceTypes.Double,
				5002 or 5009 => ResourceTypes.Point,
				5003 => ResourceTypes.Integer16,
				5004 or 5008 => ResourceTypes.Angle,
				5005 or 5020 => ResourceTypes.String,
				5006 => ResourceTypes.HardPointerId,
				5010 => ResourceTypes.Integer32,
				>= 5011 and <= 5019 => ResourceTypes.Unknown,
				_ => throw new Exception(StringLookup.GetString(101922) + code.ToString())
			};
		}

		/// <summary>
		/// Gives the group code that announces the value's type in an evaluation graph expression.
		/// For example, 290 (Bool) gives 70, 10 (Point) gives 11, 40 (Double) gives 40 and 330
		/// (HardPointerId) gives 91.
		/// </summary>
		public static short ConvertResourceTypeForEvalGraphExpression(short valueCode)
		{
			switch (GetResourceType(valueCode))
			{
				case ResourceTypes.Name:
				case ResourceTypes.String:
				case ResourceTypes.LayerName:
					return 1;
				case ResourceTypes.Bool:
				case ResourceTypes.Integer8:
				case ResourceTypes.Integer16:
					return 70;
				case ResourceTypes.Integer32:
					return 90;
				case ResourceTypes.Double:
				case ResourceTypes.Angle:
					return 40;
				case ResourceTypes.Point:
					return 11;
				case ResourceTypes.Handle:
				case ResourceTypes.ObjectId:
				case ResourceTypes.SoftPointerId:
				case ResourceTypes.HardPointerId:
				case ResourceTypes.SoftOwnershipId:
				case ResourceTypes.HardOwnershipId:
					return 91;
				// Unknown and BinaryChunk have no type code here and throw. So does any code that
				// GetResourceType itself rejects.
				default:
					throw new Exception(StringLookup.GetString(102388) + valueCode.ToString());
			}
		}

		private void WriteEvalGraphExpression(DxfEvalGraphExpression expression, bool writeObjectHeader)
		{
			// With writeObjectHeader false, only the handled-object part is written, not the full
			// object header.
			if (writeObjectHeader)
				WriteObjectHeader(expression);
			else
				WriteHandledObject(expression);
			// The evaluation graph subclass marker comes right after the header, before the node
			// id and version groups.
			WriteValue(100, StringLookup.GetString(102347));
			// The node id, major version and minor version are always written, in that order, even
			// when no data value follows.
			WriteValue(90, expression.NodeId.Id);
			WriteValue(98, expression.VersionMajor);
			WriteValue(99, expression.VersionMinor);
			// Without a data value, the 1, 70 and value groups are all left out, and the
			// expression ends after 99.
			if (expression.DataValue != null)
			{
				// The order is fixed: an empty 1 group first, then the 70 group naming the value's
				// type code, then the value itself.
				WriteValue(1, string.Empty);
				WriteValue(70, ConvertResourceTypeForEvalGraphExpression(expression.DataValue.Code));
				WriteXRecordValue(expression.DataValue, true);
			}
		}

		private void WriteSinglePointParameter(DxfBlockSinglePointParameter parameter)
		{
			// Writes the parameter base data first, so the single-point subclass fields follow it
			// in inheritance order.
			WriteParameterBase(parameter, true);
			WriteValue(100, StringLookup.GetString(102334));
			WritePoint3D(1010, parameter.BasePoint);
			WriteValue(93, parameter.GripId.Id);
			// The two property sets use different codes (170/91/301 and 171/92/302), so their
			// order here matters to any reader matching by code.
			WriteParameterProperties(parameter.FirstProperty, 170, 91, 301);
			WriteParameterProperties(parameter.SecondProperty, 171, 92, 302);
		}

		private void WriteXYGrip(DxfBlockXYGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(102312));
		}

		private void WriteVisibilityGrip(DxfBlockVisibilityGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(102296));
		}

		private void WriteRotationGrip(DxfBlockRotationGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(102256));
		}

		private void WritePolarGrip(DxfBlockPolarGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(102250));
		}

		/// <summary>
		/// No subclass marker or extra fields are written for this grip; only the common grip data
		/// is.
		/// </summary>
		private void WritePropertiesTableGrip(DxfBlockPropertiesTableGrip grip)
		{
			WriteGrip(grip);
		}

		private void WriteLookupGrip(DxfBlockLookupGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(102215));
		}

		private void WriteLinearGrip(DxfBlockLinearGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(102195));
			// The distance is written as three separate doubles (140, 141, 142), not as one point
			// group.
			WriteValue(140, grip.Distance.X);
			WriteValue(141, grip.Distance.Y);
			WriteValue(142, grip.Distance.Z);
		}

		/// <summary>
		/// The common grip data follows the block element data. Each specific grip writer calls
		/// this before adding its own 100 marker.
		/// </summary>
		private void WriteGrip(DxfBlockGrip grip)
		{
			WriteBlockElement(grip, true);
			WriteValue(100, StringLookup.GetString(102191));
			WriteValue(91, grip.GripExpression1.Id);
			WriteValue(92, grip.GripExpression2.Id);
			WritePoint3D(1010, grip.Position);
			// Written as a byte: 1 or 0.
			WriteValue(280, (byte)(grip.CyclingFlag ? 1 : 0));
			WriteValue(93, grip.CyclingWeight);
		}

		private void WriteFlipGrip(DxfBlockFlipGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(102161));
			// The orientation is written as separate doubles 140 to 142. The flip expression id
			// follows in 93.
			WriteValue(140, grip.Orientation.X);
			WriteValue(141, grip.Orientation.Y);
			WriteValue(142, grip.Orientation.Z);
			WriteValue(93, grip.FlipExpression.Id);
		}

		private void WriteRepresentationData(DxfBlockRepresentationData representationData)
		{
			WriteObjectHeader(representationData);
			WriteValue(100, StringLookup.GetString(102159));
			WriteValue(70, representationData.Version);
			// DynamicBlock must not be null, because its Handle is read directly.
			WriteValue(340, representationData.DynamicBlock.Handle);
		}

		private void WritePurgePreventer(DxfBlockPurgePreventer purgePreventer)
		{
			WriteObjectHeader(purgePreventer);
			WriteValue(100, StringLookup.GetString(98531));
			WriteValue(70, purgePreventer.Version);
		}

		private void WriteAlignmentGrip(DxfBlockAlignmentGrip grip)
		{
			WriteGrip(grip);
			WriteValue(100, StringLookup.GetString(98500));
			// The alignment is written as separate doubles 140 to 142, each cast to double.
			WriteValue(140, (double)grip.Alignment.X);
			WriteValue(141, (double)grip.Alignment.Y);
			WriteValue(142, (double)grip.Alignment.Z);
		}

		private void WriteGripExpression(DxfBlockGripExpression gripExpression)
		{
			// The header is written here directly from the evaluation graph expression, without
			// the block element fields.
			WriteEvalGraphExpression(gripExpression, true);
			WriteValue(100, StringLookup.GetString(98493));
			WriteConnectionPoint(gripExpression.ActionConnection, 91, 300);
		}

		private void WriteDynamicBlockProxyNode(DxfDynamicBlockProxyNode proxyNode)
		{
			// A proxy node writes only the evaluation graph expression fields, with a full object
			// header.
			WriteEvalGraphExpression(proxyNode, true);
		}

		/// <summary>
		/// Every Y field is written before its X counterpart, with separate codes. The same holds
		/// for the value sets: Y uses 97/146/176/309 and X uses 96/142/175/410.
		/// </summary>
		private void WriteXYParameter2(DxfBlockXYParameter parameter)
		{
			WriteTwoPointsParameter(parameter);
			WriteValue(100, StringLookup.GetString(98475));
			WriteValue(305, parameter.LabelTextY);
			WriteValue(306, parameter.LabelTextX);
			WriteValue(307, parameter.DescriptionY);
			WriteValue(308, parameter.DescriptionX);
			WriteValue(140, parameter.LabelOffsetY);
			WriteValue(141, parameter.LabelOffsetX);
			WriteValueSet(parameter.ParameterValueSetY, 97, 146, 176, 309);
			WriteValueSet(parameter.ParameterValueSetX, 96, 142, 175, 410);
		}

		#endregion

		/// <summary>
		/// A visitor that writes the entities as dxf.
		/// </summary>
		private class DxfEntityVisitor : IEntityVisitor
		{
			#region Public Methods
			/// <summary>
			/// Initializes a new instance of the <see cref="DxfEntityVisitor"/> class.
			/// </summary>
			/// <param name="writer">The dxf writer to use.</param>
			public DxfEntityVisitor(DxfWriter writer)
			{
				this.writer = writer;
			}

			/// <summary>
			/// Visits the <see cref="Dxf3DFace"/> instance.
			/// </summary>
			/// <param name="td">The <see cref="Dxf3DFace"/> instance to visit.</param>
			public void Visit(Dxf3DFace td)
			{
				// Most visits write the entity's data and then its extended data, in that order.
				// Visits for inserts, polylines and meshes call only the writer method, with no
				// WriteExtendedData call after it.
				writer.Write3DFace(td);
				td.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="Dxf3DSolid"/> instance.
			/// </summary>
			/// <param name="ts">The <see cref="Dxf3DSolid"/> instance to visit.</param>
			public void Visit(Dxf3DSolid ts)
			{
				writer.Write3DSolid(ts);
				ts.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfArc"/> instance.
			/// </summary>
			/// <param name="arc">The <see cref="DxfArc"/> instance to visit.</param>
			public void Visit(DxfArc arc)
			{
				writer.WriteArc(arc);
				arc.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfAttribute"/> instance.
			/// </summary>
			/// <param name="attribute">The <see cref="DxfAttribute"/> instance that must
			/// be visited.</param>
			public void Visit(DxfAttribute attribute)
			{
				writer.WriteAttribute(attribute);
				attribute.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfAttributeDefinition"/> instance.
			/// </summary>
			/// <param name="attdef">The <see cref="DxfAttributeDefinition"/>
			/// instance that must be visited.</param>
			public void Visit(DxfAttributeDefinition attdef)
			{
				writer.WriteAttributeDefinition(attdef);
				attdef.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfBody"/> instance.
			/// </summary>
			/// <param name="dxfBody">The <see cref="DxfBody"/> instance that must
			/// be visited.</param>
			public void Visit(DxfBody dxfBody)
			{
				writer.WriteBody(dxfBody);
				dxfBody.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfCircle"/> instance.
			/// </summary>
			/// <param name="c">The <see cref="DxfCircle"/> instance that must be
			/// visited.</param>
			public void Visit(DxfCircle c)
			{
				// Circles go through the shared circle writer, followed by their extended data.
				writer.WriteCircleCommon(c);
				c.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfDimension.Aligned"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Aligned"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Aligned dim)
			{
				// The dimension type is passed explicitly for aligned dimensions.
				writer.WriteAlignedDimension(dim, DimensionType.Aligned);
				dim.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfDimension.Angular3Point"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Angular3Point"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Angular3Point dim)
			{
				writer.WriteAngular3PointDimension(dim);
				dim.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfDimension.Angular4Point"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Angular4Point"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Angular4Point dim)
			{
				writer.WriteAngular4PointDimension(dim);
				dim.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfDimension.Diametric"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Diametric"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Diametric dim)
			{
				writer.WriteDiametricDimension(dim);
				dim.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfDimension.Linear"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Linear"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Linear dim)
			{
				writer.WriteLinearDimension(dim);
				dim.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfDimension.Ordinate"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Ordinate"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Ordinate dim)
			{
				writer.WriteOrdinateDimension(dim);
				dim.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfDimension.Radial"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Radial"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Radial dim)
			{
				writer.WriteRadialDimension(dim);
				dim.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfDimension.Arc"/> instance.
			/// </summary>
			/// <param name="dim">The <see cref="DxfDimension.Arc"/> instance that must
			/// be visited.</param>
			public void Visit(DxfDimension.Arc dim)
			{
				writer.WriteArcDimension(dim);
				dim.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfEllipse"/> instance.
			/// </summary>
			/// <param name="e">The <see cref="DxfEllipse"/> instance that must be
			/// visited.</param>
			public void Visit(DxfEllipse e)
			{
				writer.WriteEllipse(e);
				e.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfHatch"/> instance.
			/// </summary>
			/// <param name="h">The <see cref="DxfHatch"/> instance that must be
			/// visited.</param>
			public void Visit(DxfHatch h)
			{
				writer.WriteHatch(h);
				h.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfHelix"/> instance.
			/// </summary>
			/// <param name="helix">The <see cref="DxfHelix"/> instance that must be
			/// visited.</param>
			public void Visit(DxfHelix helix)
			{
				// This entity writes its own dxf data through WriteEntityCommon, followed by its
				// extended data.
				WriteEntityCommon(helix);
			}

			/// <summary>
			/// Visits the <see cref="DxfImage"/> instance.
			/// </summary>
			/// <param name="t">The <see cref="DxfImage"/> instance that must be
			/// visited.</param>
			public void Visit(DxfImage t)
			{
				writer.WriteImage(t);
				t.WriteExtendedData(writer);
			}
			/// <summary>
			/// Visits the <see cref="DxfWipeout"/> instance.
			/// </summary>
			/// <param name="t">The <see cref="DxfWipeout"/> instance that must be
			/// visited.</param>
			public void Visit(DxfWipeout t)
			{
				writer.WriteWipeout(t);
				t.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfInsert"/> instance.
			/// </summary>
			/// <param name="i">The <see cref="DxfInsert"/> instance that must be
			/// visited.</param>
			public void Visit(DxfInsert i)
			{
				// Only WriteInsert is called here; no WriteExtendedData call follows.
				writer.WriteInsert(i);
			}

			/// <summary>
			/// Visits the <see cref="QUAVIRA.Cad.Model.InventorDrawing.DxfIDBlockReference"/> instance.
			/// </summary>
			/// <param name="blockReference">The <see cref="QUAVIRA.Cad.Model.InventorDrawing.DxfIDBlockReference"/> instance that must be
			/// visited.</param>
			public void Visit(QUAVIRA.Cad.Model.InventorDrawing.DxfIDBlockReference blockReference)
			{
				// This block reference type is written through the same insert writer as
				// DxfInsert.
				writer.WriteInsert(blockReference);
			}

			/// <summary>
			/// Visits the <see cref="DxfLeader"/> instance.
			/// </summary>
			/// <param name="l">The <see cref="DxfLeader"/> instance that must be
			/// visited.</param>
			public void Visit(DxfLeader l)
			{
				writer.WriteLeader(l);
				l.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfLight"/> instance.
			/// </summary>
			/// <param name="light">The <see cref="DxfLight"/> instance that must be
			/// visited.</param>
			public void Visit(DxfLight light)
			{
				WriteEntityCommon(light);
			}

			/// <summary>
			/// Visits the <see cref="DxfLine"/> instance.
			/// </summary>
			/// <param name="l">The <see cref="DxfLine"/> instance that must be
			/// visited.</param>
			public void Visit(DxfLine l)
			{
				writer.WriteLine(l);
				l.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfMesh"/> instance.
			/// </summary>
			/// <param name="mesh">The <see cref="DxfMesh"/> instance that must be
			/// visited.</param>
			public void Visit(DxfMesh mesh)
			{
				WriteEntityCommon(mesh);
			}

			/// <summary>
			/// Visits the <see cref="DxfLwPolyline"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfLwPolyline"/> instance that must be
			/// visited.</param>
			public void Visit(DxfLwPolyline p)
			{
				writer.WriteLwPolyline(p);
				p.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfMeshFace"/> instance.
			/// </summary>
			/// <param name="meshFace">The <see cref="DxfMeshFace"/> instance that must be
			/// visited.</param>
			public void Visit(DxfMeshFace meshFace)
			{
				// Nothing to do here; entity is part of a mesh.
			}

			/// <summary>
			/// Visits the <see cref="DxfMLeader"/> instance.
			/// </summary>
			/// <param name="mLeader">The <see cref="DxfMLeader"/> instance that must be
			/// visited.</param>
			public void Visit(DxfMLeader mLeader)
			{
				WriteEntityCommon(mLeader);
			}

			/// <summary>
			/// Visits the <see cref="DxfMLine"/> instance.
			/// </summary>
			/// <param name="m">The <see cref="DxfMLine"/> instance that must be
			/// visited.</param>
			public void Visit(DxfMLine m)
			{
				writer.WriteMLine(m);
				m.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfMText"/> instance.
			/// </summary>
			/// <param name="tx">The <see cref="DxfMText"/> instance that must
			/// be visited.</param>
			public void Visit(DxfMText tx)
			{
				writer.WriteMText(tx);
				tx.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfPoint"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPoint"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPoint p)
			{
				writer.WritePoint(p);
				p.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfPolyfaceMesh"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPolyfaceMesh"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPolyfaceMesh p)
			{
				// Only the writer method is called; no WriteExtendedData call follows.
				writer.WritePolyfaceMesh(p);
			}

			/// <summary>
			/// Visits the <see cref="DxfPolygonMesh"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPolygonMesh"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPolygonMesh p)
			{
				writer.WritePolygonMesh(p);
			}

			/// <summary>
			/// Visits the <see cref="DxfPolygonSplineMesh"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPolygonSplineMesh"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPolygonSplineMesh p)
			{
				writer.WritePolygonSplineMesh(p);
			}

			/// <summary>
			/// Visits the <see cref="DxfPolyline2D"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPolyline2D"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPolyline2D p)
			{
				// Only the writer method is called; no WriteExtendedData call follows.
				writer.WritePolyline2D(p);
			}

			/// <summary>
			/// Visits the <see cref="DxfPolyline2DSpline"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPolyline2DSpline"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPolyline2DSpline p)
			{
				writer.WritePolyline2DSpline(p);
			}

			/// <summary>
			/// Visits the <see cref="DxfPolyline3D"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPolyline3D"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPolyline3D p)
			{
				writer.WritePolyline3D(p);
			}

			/// <summary>
			/// Visits the <see cref="DxfPolyline3DSpline"/> instance.
			/// </summary>
			/// <param name="p">The <see cref="DxfPolyline3DSpline"/> instance that must
			/// be visited.</param>
			public void Visit(DxfPolyline3DSpline p)
			{
				writer.WritePolyline3DSpline(p);
			}

			/// <summary>
			/// Visits the <see cref="DxfProxyEntity"/> instance.
			/// </summary>
			/// <param name="proxyEntity">The <see cref="DxfProxyEntity"/> instance that
			/// must be visited.</param>
			public void Visit(DxfProxyEntity proxyEntity)
			{
				WriteEntityCommon(proxyEntity);
			}

			/// <summary>
			/// Visits the <see cref="DxfRay"/> instance.
			/// </summary>
			/// <param name="r">The <see cref="DxfRay"/> instance that must
			/// be visited.</param>
			public void Visit(DxfRay r)
			{
				writer.WriteRay(r);
				r.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfRegion"/> instance.
			/// </summary>
			/// <param name="rg">The <see cref="DxfRegion"/> instance that must
			/// be visited.</param>
			public void Visit(DxfRegion rg)
			{
				writer.WriteRegion(rg);
				rg.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfSection"/> instance.
			/// </summary>
			/// <param name="section">The <see cref="DxfSection"/> instance that must
			/// be visited.</param>
			public void Visit(DxfSection section)
			{
				WriteEntityCommon(section);
			}

			/// <summary>
			/// Visits the <see cref="DxfSequenceEnd"/> instance.
			/// </summary>
			/// <param name="sequenceEnd">The <see cref="DxfSequenceEnd"/>
			/// instance that must be visited.</param>
			public void Visit(DxfSequenceEnd sequenceEnd)
			{
			}

			/// <summary>
			/// Visits the <see cref="DxfShape"/> instance.
			/// </summary>
			/// <param name="shape">The <see cref="DxfShape"/> instance that must
			/// be visited.</param>
			public void Visit(DxfShape shape)
			{
				writer.WriteShape(shape);
				shape.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfSolid"/> instance.
			/// </summary>
			/// <param name="solid">The <see cref="DxfSolid"/> instance that must
			/// be visited.</param>
			public void Visit(DxfSolid solid)
			{
				writer.WriteSolid(solid);
				solid.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfSpline"/> instance.
			/// </summary>
			/// <param name="s">The <see cref="DxfSpline"/> instance that must
			/// be visited.</param>
			public void Visit(DxfSpline s)
			{
				bool restoreToWhatItWas = false;
				// The spline is only rebuilt from its fit points when it is non-rational, has no
				// control points and no knots, has at least four fit points, and does not use
				// custom knot parameterization. In every other case it is written exactly as
				// stored.
				if (!s.Rational && s.ControlPoints.Count == 0 &&
					s.Knots.Count == 0 && s.FitPoints.Count >= 4 &&
					s.KnotParameterization != KnotParameterization.Custom)
					restoreToWhatItWas = s.UpdateSplineFromFitPoints();
				// WriteDxf must run between the update and the clearing below, so that the written
				// data includes the points computed from the fit points.
				s.WriteDxf(writer);
				// This runs only when UpdateSplineFromFitPoints returned true. After writing, both
				// ControlPoints and Knots are cleared, so the spline is left defined by its fit
				// points as before.
				if (restoreToWhatItWas)
				{
					s.ControlPoints.Clear();
					s.Knots.Clear();
				}
			}

			/// <summary>
			/// Visits the <see cref="DxfSurface"/> instance.
			/// </summary>
			/// <param name="dxfSurface">The <see cref="DxfSurface"/> instance that must
			/// be visited.</param>
			public void Visit(DxfSurface dxfSurface)
			{
				WriteEntityCommon(dxfSurface);
			}

			/// <summary>
			/// Visits the <see cref="DxfSurface.Extruded"/> instance.
			/// </summary>
			/// <param name="dxfSurface">The <see cref="DxfSurface.Extruded"/> instance that
			/// must be visited.</param>
			public void Visit(DxfSurface.Extruded dxfSurface)
			{
				WriteEntityCommon(dxfSurface);
			}

			/// <summary>
			/// Visits the <see cref="DxfSurface.Lofted"/> instance.
			/// </summary>
			/// <param name="dxfSurface">The <see cref="DxfSurface.Lofted"/> instance that
			/// must be visited.</param>
			public void Visit(DxfSurface.Lofted dxfSurface)
			{
				WriteEntityCommon(dxfSurface);
			}

			/// <summary>
			/// Visits the <see cref="DxfSurface.Plane"/> instance.
			/// </summary>
			/// <param name="dxfSurface">The <see cref="DxfSurface.Plane"/> instance that
			/// must be visited.</param>
			public void Visit(DxfSurface.Plane dxfSurface)
			{
				WriteEntityCommon(dxfSurface);
			}

			/// <summary>
			/// Visits the <see cref="DxfSurface.Revolved"/> instance.
			/// </summary>
			/// <param name="dxfSurface">The <see cref="DxfSurface.Revolved"/> instance that
			/// must be visited.</param>
			public void Visit(DxfSurface.Revolved dxfSurface)
			{
				WriteEntityCommon(dxfSurface);
			}

			/// <summary>
			/// Visits the <see cref="DxfSurface.Swept"/> instance.
			/// </summary>
			/// <param name="dxfSurface">The <see cref="DxfSurface.Swept"/> instance that
			/// must be visited.</param>
			public void Visit(DxfSurface.Swept dxfSurface)
			{
				WriteEntityCommon(dxfSurface);
			}

			/// <summary>
			/// Visits the <see cref="DxfTable"/> instance.
			/// </summary>
			/// <param name="t">The <see cref="DxfTable"/> instance that must be
			/// visited.</param>
			public void Visit(DxfTable t)
			{
				writer.WriteTable(t);
				t.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfText"/> instance.
			/// </summary>
			/// <param name="t">The <see cref="DxfText"/> instance that must be
			/// visited.</param>
			public void Visit(DxfText t)
			{
				// Text is followed by its extended data, the same as the other simple entities.
				writer.WriteText(t, true, null);
				t.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfTolerance"/> instance.
			/// </summary>
			/// <param name="tol">The <see cref="DxfTolerance"/> instance that must be
			/// visited.</param>
			public void Visit(DxfTolerance tol)
			{
				writer.WriteTolerance(tol);
				tol.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfUnderlayReference.Dgn"/> instance.
			/// </summary>
			/// <param name="underlayReferenceDGN">The <see cref="DxfUnderlayReference.Dgn"/> instance
			/// that must be visited.</param>
			public void Visit(DxfUnderlayReference.Dgn underlayReferenceDGN)
			{
				WriteEntityCommon(underlayReferenceDGN);
			}

			/// <summary>
			/// Visits the <see cref="DxfUnderlayReference.Dwf"/> instance.
			/// </summary>
			/// <param name="underlayReferenceDWF">The <see cref="DxfUnderlayReference.Dwf"/> instance
			/// that must be visited.</param>
			public void Visit(DxfUnderlayReference.Dwf underlayReferenceDWF)
			{
				WriteEntityCommon(underlayReferenceDWF);
			}

			/// <summary>
			/// Visits the <see cref="DxfUnderlayReference.Pdf"/> instance.
			/// </summary>
			/// <param name="underlayReferencePDF">The <see cref="DxfUnderlayReference.Pdf"/> instance
			/// that must be visited.</param>
			public void Visit(DxfUnderlayReference.Pdf underlayReferencePDF)
			{
				WriteEntityCommon(underlayReferencePDF);
			}

			/// <summary>
			/// Visits the <see cref="DxfVertex2D"/> instance.
			/// </summary>
			/// <param name="vertex2d">The <see cref="DxfVertex2D"/> instance that must
			/// be visited.</param>
			public void Visit(DxfVertex2D vertex2d)
			{
				// Nothing to do here; entity is part of polyline.
			}

			/// <summary>
			/// Visits the <see cref="DxfVertex3D"/> instance.
			/// </summary>
			/// <param name="vertex3d">The <see cref="DxfVertex3D"/> instance that must
			/// be visited.</param>
			public void Visit(DxfVertex3D vertex3d)
			{
				// Nothing to do here; entity is part of polyline.
			}

			/// <summary>
			/// Visits the <see cref="DxfViewport"/> instance.
			/// </summary>
			/// <param name="viewport">The <see cref="DxfViewport"/> instance that must
			/// be visited.</param>
			public void Visit(DxfViewport viewport)
			{
				// Files enforced to the pre-2004 format get the full viewport writer. All others
				// get the basic one. Extended data follows in both cases.
				if (viewport.Model.Header.EnforcedPre2004Format)
					writer.WriteViewport(viewport);
				else
					writer.WriteViewportBasic(viewport);
				viewport.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfXLine"/> instance.
			/// </summary>
			/// <param name="xline">The <see cref="DxfXLine"/> instance that must
			/// be visited.</param>
			public void Visit(DxfXLine xline)
			{
				writer.WriteXLine(xline);
				xline.WriteExtendedData(writer);
			}

			/// <summary>
			/// Visits the <see cref="DxfOle"/> instance.
			/// </summary>
			/// <param name="ole">The <see cref="DxfOle"/> instance that must
			/// be visited.</param>
			public void Visit(DxfOle ole)
			{
				writer.WriteOle(ole);
				ole.WriteExtendedData(writer);
			}
			#endregion

			#region Private Methods

			/// <summary>
			/// Writes the specified entity.
			/// </summary>
			/// <param name="entity">The entity to write, can not be null.</param>
			/// <param name="writeExtendedData"><c>true</c> to also write the extended data of the entity; otherwise, <c>false</c>.</param>
			/// <remarks>
			/// The entity first writes its own dxf data, after which its extended
			/// data is written if requested.
			/// </remarks>
			private void WriteEntityCommon(DxfEntity entity, bool writeExtendedData = true)
			{
				// The entity's own data must come before its extended data. Every caller in this
				// class uses the default and writes both.
				entity.WriteDxf(writer);
				if (writeExtendedData)
					entity.WriteExtendedData(writer);
			}

			#endregion

			#region Private Fields
			/// <summary>
			/// The writer is shared with the enclosing DxfWriter. All output from this visitor goes
			/// to it.
			/// </summary>
			private readonly DxfWriter writer; // the dxf writer on which to write.
			#endregion
		}

		/// <summary>
		/// Encapsulates the writing of dxf extended data.
		/// </summary>
		internal partial class ExtendedDataVisitor : IExtendedDataValueVisitor
		{
			#region Construction
			/// <summary>
			/// Intializes the <see cref="ExtendedDataVisitor"/> object.
			/// </summary>
			/// <param name="writer">The writer on which to write.</param>
			public ExtendedDataVisitor(DxfWriter writer)
			{
				// All extended data groups are written to this writer, in visit order.
				this.writer = writer;
			}

			#endregion

			#region IExtendedDataValueVisitor Members
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.ValueCollection"/> object.
			/// </summary>
			/// <param name="valueCollection">The <see cref="DxfExtendedData.ValueCollection"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.ValueCollection valueCollection)
			{
				// Brackets the collection's values with 1002 "{" and "}". A nested collection
				// visits the same way, so its braces appear nested inside.
				writer.WriteValue(1002, "{");
				foreach (IExtendedDataValue value in valueCollection)
					value.Accept(this);
				writer.WriteValue(1002, "}");
			}

			/// <summary>
			/// Visits the <see cref="DxfExtendedData.BinaryData"/> object.
			/// </summary>
			/// <param name="binaryData">The <see cref="DxfExtendedData.BinaryData"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.BinaryData binaryData)
			{
				// Splits the bytes into 1004 groups of at most 127 bytes each, in order. For
				// example, 300 bytes give chunkCount 2: two full chunks of 127, then a last chunk
				// of 46. An exact multiple such as 254 gives two full chunks and no last chunk. An
				// empty array writes no 1004 group at all.
				int chunkCount = binaryData.Value.Length / 127;
				int start = 0;
				for (int i = 0; i < chunkCount; i++)
				{
					int end = start + 127;
					byte[] chunk = new byte[end-start];
					for (int s = start, d = 0; s < end; s++, d++)
						chunk[d] = binaryData.Value[s];
					// Each chunk is a fresh array holding its own copy of the bytes, so the source
					// array is only read.
					writer.WriteValue(1004, chunk);
					start += 127;
				}
				// Whatever the full chunks did not cover, always fewer than 127 bytes, goes out as
				// one shorter chunk. It is skipped when zero so that no empty 1004 group is
				// written.
				int lastChunkLength = binaryData.Value.Length - start;
				if (lastChunkLength > 0)
				{
					byte[] lastChunk = new byte[lastChunkLength];
					for (int s = start, d = 0; s < binaryData.Value.Length; s++, d++)
						lastChunk[d] = binaryData.Value[s];
					writer.WriteValue(1004, lastChunk);
				}
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.DatabaseHandle"/> object.
			/// </summary>
			/// <param name="databaseHandle">The <see cref="DxfExtendedData.DatabaseHandle"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.DatabaseHandle databaseHandle)
			{
				// A missing handle target is written as handle 0 rather than skipped, so the group
				// is always present.
				if (databaseHandle.Value == null)
					writer.WriteValue(1005, 0UL);
				else
					writer.WriteValue(1005, databaseHandle.Value.Handle);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.Distance"/> object.
			/// </summary>
			/// <param name="distance">The <see cref="DxfExtendedData.Distance"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.Distance distance)
			{
				// Distance (1041), plain double (1040) and scale factor (1042) are all doubles.
				// Only the code tells them apart.
				writer.WriteValue(1041, distance.Value);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.Double"/> object.
			/// </summary>
			/// <param name="doubleValue">The <see cref="DxfExtendedData.Double"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.Double doubleValue)
			{
				writer.WriteValue(1040, doubleValue.Value);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.LayerReference"/> object.
			/// </summary>
			/// <param name="layerName">The <see cref="DxfExtendedData.LayerReference"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.LayerReference layerName)
			{
				// A missing layer is written as an empty name, so the 1003 group is always
				// present.
				if (layerName.Value == null)
					writer.WriteValue(1003, string.Empty);
				else
					writer.WriteValue(1003, layerName.Value.Name);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.PointOrVector"/> object.
			/// </summary>
			/// <param name="position">The <see cref="DxfExtendedData.PointOrVector"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.PointOrVector position)
			{
				// The X, Y and Z components use codes 1010, 1020 and 1030. They are written
				// separately, in that order.
				writer.WriteValue(1010, position.X);
				writer.WriteValue(1020, position.Y);
				writer.WriteValue(1030, position.Z);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.ScaleFactor"/> object.
			/// </summary>
			/// <param name="scaleFactor">The <see cref="DxfExtendedData.ScaleFactor"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.ScaleFactor scaleFactor)
			{
				writer.WriteValue(1042, scaleFactor.Value);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.Int16"/> object.
			/// </summary>
			/// <param name="integer16">The <see cref="DxfExtendedData.Int16"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.Int16 integer16)
			{
				// Int16 values use 1070 and Int32 values use 1071. These are the same codes
				// GetResourceType maps to Integer16 and Integer32.
				writer.WriteValue(1070, integer16.Value);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.Int32"/> object.
			/// </summary>
			/// <param name="integer32">The <see cref="DxfExtendedData.Int32"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.Int32 integer32)
			{
				writer.WriteValue(1071, integer32.Value);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.String"/> object.
			/// </summary>
			/// <param name="stringValue">The <see cref="DxfExtendedData.String"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.String stringValue)
			{
				writer.WriteValue(1000, stringValue.Value);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.Bracket"/> object.
			/// </summary>
			/// <param name="bracket">The <see cref="DxfExtendedData.Bracket"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.Bracket bracket)
			{
				// A single bracket value writes one brace. Matching open and close brackets is
				// left to the order of the values in the data.
				writer.WriteValue(1002, bracket.IsClosingBracket ? "}" : "{");
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.WorldDirection"/> object.
			/// </summary>
			/// <param name="direction">The <see cref="DxfExtendedData.WorldDirection"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.WorldDirection direction)
			{
				// A world direction uses the 1013/1023/1033 family, which keeps it apart from a
				// plain point (1010) and a displacement (1012).
				writer.WriteValue(1013, direction.X);
				writer.WriteValue(1023, direction.Y);
				writer.WriteValue(1033, direction.Z);
			}
			/// <summary>
			/// Visits the <see cref="DxfExtendedData.WorldSpaceDisplacement"/> object.
			/// </summary>
			/// <param name="displacement">The <see cref="DxfExtendedData.WorldSpaceDisplacement"/> object that must be visited.</param>
			public void Visit(DxfExtendedData.WorldSpaceDisplacement displacement)
			{
				writer.WriteValue(1012, displacement.X);
				writer.WriteValue(1022, displacement.Y);
				writer.WriteValue(1032, displacement.Z);
			}
			#endregion

			#region Private Fields
			private DxfWriter writer;
			#endregion
		}
	}
}
