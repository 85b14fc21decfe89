/*
 * Decodes DWG entity records from a bit stream into model entities, and wraps each one in a
 * builder that carries handle references for later linking. Each reader creates the entity and its
 * builder, then registers the builder with the context. It calls ReadEntity or ReadEntityBase for
 * the shared header and then reads the type-specific fields, branching on context.Version. Values
 * come from bitReader, text from stringReader, and handles from ReadHandleReference, with handles
 * always read after the data fields. The reads must match the stored order exactly, because one
 * missing or extra read shifts every field after it.
 */
using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;
namespace QUAVIRA.Cad.IO.Dwg;

internal partial class DwgEntityReader
{
	/// <summary>
	/// Reads an OLE frame. Its builder is added to context.EntityBuilders only after TryReadOle
	/// succeeds, so a failed frame leaves no builder behind. Exceptions from the body are caught
	/// and recorded as an ObjectReadError message that names the entity and its handle, and reading
	/// goes on; exceptions from ReadEntity are outside the try and are not caught here.
	/// </summary>
	private void ReadOleFrame()
	{
		DxfOle dxfOle = new DxfOle();
		EntityBuilder builder = new EntityBuilder(dxfOle);
		ReadEntity(builder);
		try
		{
			dxfOle.UserType = "";
			// The data version is stored as a BitLong and narrowed to short.
			dxfOle.OleDataVersion = (short)bitReader.ReadBitLong();
			if (context.Version > DxfVersion.Dxf14)
			{
				dxfOle.UnknownLong = bitReader.ReadBitLong();
			}
			// This BitLong is read and thrown away, only to keep the stream aligned for
			// TryReadOle.
			bitReader.ReadBitLong();
			if (TryReadOle(bitReader, dxfOle))
			{
				// The item id read by TryReadOle is passed to the model's OLE item counter as an
				// unsigned value.
				model.UpdateOleItemCounter((uint)dxfOle.ItemId);
				if (context.Version > DxfVersion.Dxf14)
				{
					// The quality byte is read only after a successful TryReadOle, and only for
					// versions after Dxf14.
					dxfOle.Quality = (DxfOle.QualityType)bitReader.ReadRawByte();
				}
				context.EntityBuilders.Add(builder);
			}
		}
		catch (Exception ex)
		{
			context.Messages.Add(new DxfMessage(DxfStatus.ObjectReadError, Severity.Error, StringLookup.GetString(75354), dxfOle, StringLookup.GetString(75331), dxfOle.Handle, StringLookup.GetString(75340), ex));
		}
	}

	/// <summary>
	/// Block begin markers go to context.StyleBuilders rather than EntityBuilders. The block name
	/// is read through the string reader after the common entity data.
	/// </summary>
	private void ReadBlockBegin()
	{
		BlockBeginBuilder blockBeginBuilder = new BlockBeginBuilder(new DxfBlockBegin());
		context.StyleBuilders.Add(blockBeginBuilder);
		ReadEntity(blockBeginBuilder);
		blockBeginBuilder.BlockName = stringReader.ReadString();
	}

	/// <summary>
	/// Block end markers carry no data beyond the common entity fields.
	/// </summary>
	private void ReadBlockEnd()
	{
		EntityBuilder item = new EntityBuilder(new DxfBlockEnd());
		context.EntityBuilders.Add(item);
		ReadEntity(item);
	}

	/// <summary>
	/// Sequence end markers also carry only the common entity fields.
	/// </summary>
	private void ReadSequenceEnd()
	{
		EntityBuilder item = new EntityBuilder(new DxfSequenceEnd());
		context.EntityBuilders.Add(item);
		ReadEntity(item);
	}

	/// <summary>
	/// Insert reading is split into two helpers so that ReadMInsert can read its array fields
	/// between the geometry and the handles.
	/// </summary>
	private void ReadInsert()
	{
		InsertBuilder insertBuilder = new InsertBuilder(new DxfInsert());
		context.EntityBuilders.Add(insertBuilder);
		ReadInsertCommon(insertBuilder, out var flag, out var num);
		ReadInsertAttributes(insertBuilder, flag, num);
	}

	/// <summary>
	/// The cast requires builder.Entity to be a DxfInsertBase. The method reads insertion point,
	/// scale, rotation, normal and the attribute flag, and returns the flag and count for
	/// ReadInsertAttributes.
	/// </summary>
	private void ReadInsertCommon(InsertBuilder builder, out bool hasAttributes, out int attributeCount)
	{
		DxfInsertBase dxfInsertBase = (DxfInsertBase)(builder.Entity);
		ReadEntity(builder);
		dxfInsertBase.InsertionPoint = bitReader.ReadPoint3D();
		if (context.IsVersion12To14)
		{
			// Versions 12 to 14 store the scale as a plain vector.
			dxfInsertBase.ScaleFactor = bitReader.ReadVector3D();
		}
		if (context.IsVersion15OrLater)
		{
			// Versions 15 and later store a two-bit scale code followed by only the values that
			// code needs. Any other code leaves ScaleFactor unchanged.
			byte scaleType = bitReader.ReadBitPair();
			switch (scaleType)
			{
			// Code 0 gives an explicit X. Y and Z are read with X as their default, so with X = 2
			// both are relative to 2.
			case 0:
			{
				double num = bitReader.ReadRawDouble();
				double num2 = bitReader.ReadDoubleWithDefault(num);
				double num3 = bitReader.ReadDoubleWithDefault(num);
				dxfInsertBase.ScaleFactor = new Vector3D(num, num2, num3);
				break;
			}
			// Code 1 fixes X at 1.0 without reading it, and Y and Z default from 1.0.
			case 1:
			{
				double num4 = 1.0;
				double num5 = bitReader.ReadDoubleWithDefault(num4);
				double num6 = bitReader.ReadDoubleWithDefault(num4);
				dxfInsertBase.ScaleFactor = new Vector3D(num4, num5, num6);
				break;
			}
			// Code 2 reads one value and uses it uniformly, so 1.5 gives (1.5, 1.5, 1.5).
			case 2:
			{
				double num7 = bitReader.ReadRawDouble();
				dxfInsertBase.ScaleFactor = new Vector3D(num7, num7, num7);
				break;
			}
			// Code 3 stores nothing and means unit scale.
			case 3:
				dxfInsertBase.ScaleFactor = new Vector3D(1.0, 1.0, 1.0);
				break;
			}
		}
		dxfInsertBase.Rotation = bitReader.ReadBitDouble();
		dxfInsertBase.ZAxis = bitReader.ReadVector3D();
		hasAttributes = bitReader.ReadBit();
		// The count stays 0 unless the version is 18 or later and the attribute flag is set.
		// ReadInsertAttributes uses it as the exact number of handles to read.
		attributeCount = 0;
		if (context.IsVersion18OrLater && hasAttributes)
		{
			attributeCount = bitReader.ReadBitLong();
		}
	}

	/// <summary>
	/// Reads the handle section in stored order: the block handle first, then the attribute
	/// handles, then the sequence end. When hasAttributes is false, only the block handle is read.
	/// </summary>
	private void ReadInsertAttributes(InsertBuilder builder, bool hasAttributes, int attributeCount)
	{
		builder.BlockHandle = ReadHandleReference();
		if (!hasAttributes)
		{
			return;
		}
		if (context.Version >= DxfVersion.Dxf12 && context.Version <= DxfVersion.Dxf15)
		{
			// Versions 12 to 15 link attributes by first and last handle, not by a list.
			builder.FirstAttributeHandle = ReadHandleReference();
			builder.LastAttributeHandle = ReadHandleReference();
		}
		else if (context.IsVersion18OrLater)
		{
			// Versions 18 and later list every attribute handle. A count of zero reads none.
			for (int i = 0; i < attributeCount; i++)
			{
				builder.AttributeHandles.Add(ReadHandleReference());
			}
		}
		// The sequence end handle is present only when the insert has attributes.
		builder.SequenceEndHandle = ReadHandleReference();
	}

	/// <summary>
	/// A minsert is a DxfInsert whose row and column data sit between the common insert fields and
	/// the handle section.
	/// </summary>
	private void ReadMInsert()
	{
		DxfInsert dxfInsert = new DxfInsert();
		InsertBuilder builder = new InsertBuilder(dxfInsert);
		context.EntityBuilders.Add(builder);
		ReadInsertCommon(builder, out var hasAttributes, out var attributeCount);
		// Counts are stored as BitShort and cast to ushort, so a stored -1 becomes 65535.
		dxfInsert.ColumnCount = (ushort)bitReader.ReadBitShort();
		dxfInsert.RowCount = (ushort)bitReader.ReadBitShort();
		dxfInsert.ColumnSpacing = bitReader.ReadBitDouble();
		dxfInsert.RowSpacing = bitReader.ReadBitDouble();
		ReadInsertAttributes(builder, hasAttributes, attributeCount);
	}

	/// <summary>
	/// Reads a 2D vertex. Its flags go into the entity's InternalFlags; ReadVertex3D stores flags
	/// on the builder instead.
	/// </summary>
	private void ReadVertex2D()
	{
		DxfVertex2D dxfVertex2D = new DxfVertex2D();
		EntityBuilder builder = new EntityBuilder(dxfVertex2D);
		context.EntityBuilders.Add(builder);
		ReadEntity(builder);
		dxfVertex2D.InternalFlags = (VertexFlags)bitReader.ReadRawByte();
		Point3D point3D = bitReader.ReadPoint3D();
		// The stored point is 3D, but only X and Y are kept.
		dxfVertex2D.Position = new Point2D(point3D.X, point3D.Y);
		double num = bitReader.ReadBitDouble();
		// A negative first width means both widths share its magnitude and no end width follows.
		// For example, -0.5 sets both widths to 0.5, while 0.5 sets the start width to 0.5 and
		// reads the end width next. Zero takes the second path.
		if (num < 0.0)
		{
			dxfVertex2D.StartWidth = 0.0 - num;
			dxfVertex2D.EndWidth = 0.0 - num;
		}
		else
		{
			dxfVertex2D.StartWidth = num;
			dxfVertex2D.EndWidth = bitReader.ReadBitDouble();
		}
		dxfVertex2D.Bulge = bitReader.ReadBitDouble();
		if (context.Version > DxfVersion.Dxf21)
		{
			// A vertex id exists only in versions after Dxf21, between the bulge and the tangent
			// direction.
			dxfVertex2D.VertexId = bitReader.ReadBitLong();
		}
		dxfVertex2D.TangentDirection = bitReader.ReadBitDouble();
	}

	private void ReadVertex3D()
	{
		DxfVertex3D dxfVertex3D = new DxfVertex3D();
		VertexBuilder builder = new VertexBuilder(dxfVertex3D);
		context.EntityBuilders.Add(builder);
		ReadEntity(builder);
		// The 3D vertex flags are kept on the VertexBuilder, not on the entity.
		builder.Flags = (VertexFlags)bitReader.ReadRawByte();
		dxfVertex3D.Position = bitReader.ReadPoint3D();
	}

	private void ReadMeshFace()
	{
		MeshFaceBuilder builder = new MeshFaceBuilder(new DxfMeshFace());
		context.EntityBuilders.Add(builder);
		ReadEntity(builder);
		// The four vertex indices are stored on the builder, not on the face entity.
		builder.VertexIndex1 = bitReader.ReadBitShort();
		builder.VertexIndex2 = bitReader.ReadBitShort();
		builder.VertexIndex3 = bitReader.ReadBitShort();
		builder.VertexIndex4 = bitReader.ReadBitShort();
	}

	/// <summary>
	/// Reads the common data into a temporary PolylineEntity, decides the concrete class from its
	/// flags, copies the properties across, and replaces links.Entity. The builder is registered in
	/// EntityBuilders at the start and passed to context.AddEntityBuilder at the end.
	/// </summary>
	private void ReadPolyline2D()
	{
		PolylineEntity polylineEntity = new PolylineEntity();
		Polyline2DLinks links = new Polyline2DLinks(polylineEntity);
		context.EntityBuilders.Add(links);
		ReadEntityBase(links, false);
		polylineEntity.Flags = (PolylineFlags)bitReader.ReadBitShort();
		DxfPolyline2DBase dxfPolyline2DBase = null;
		// With spline fit, the following short is the spline type. Without it, the same short is
		// read and discarded so the later fields stay aligned.
		if (polylineEntity.HasSplineFit)
		{
			DxfPolyline2DSpline dxfPolyline2DSpline = new DxfPolyline2DSpline();
			CopyEntityProperties(polylineEntity, dxfPolyline2DSpline);
			dxfPolyline2DSpline.Flags = polylineEntity.Flags;
			dxfPolyline2DSpline.SplineType = (SplineType)bitReader.ReadBitShort();
			links.Entity = dxfPolyline2DSpline;
			dxfPolyline2DBase = dxfPolyline2DSpline;
		}
		else
		{
			DxfPolyline2D dxfPolyline2D = new DxfPolyline2D();
			CopyEntityProperties(polylineEntity, dxfPolyline2D);
			dxfPolyline2D.Flags = polylineEntity.Flags;
			bitReader.ReadBitShort();
			links.Entity = dxfPolyline2D;
			dxfPolyline2DBase = dxfPolyline2D;
		}
		dxfPolyline2DBase.DefaultStartWidth = bitReader.ReadBitDouble();
		dxfPolyline2DBase.DefaultEndWidth = bitReader.ReadBitDouble();
		dxfPolyline2DBase.Thickness = bitReader.ReadThickness();
		dxfPolyline2DBase.Elevation = bitReader.ReadBitDouble();
		dxfPolyline2DBase.ZAxis = bitReader.ReadNormal();
		// The vertex count is read before the handles, but is used only for the version 18 handle
		// list that follows the first/last pair check.
		int num = 0;
		if (context.IsVersion18OrLater)
		{
			num = bitReader.ReadBitLong();
		}
		if (context.Version >= DxfVersion.Dxf12 && context.Version <= DxfVersion.Dxf15)
		{
			links.FirstVertexHandle = ReadHandleReference();
			links.LastVertexHandle = ReadHandleReference();
		}
		if (context.IsVersion18OrLater)
		{
			for (int i = 0; i < num; i++)
			{
				links.VertexHandles.Add(ReadHandleReference());
			}
		}
		links.SequenceEndHandle = ReadHandleReference();
		context.AddEntityBuilder(links);
	}

	/// <summary>
	/// Same flow as ReadPolyline2D, except the curve kind comes from a raw flag byte instead of
	/// PolylineFlags.
	/// </summary>
	private void ReadPolyline3D()
	{
		PolylineEntity polylineEntity = new PolylineEntity();
		Polyline3DLinks links = new Polyline3DLinks(polylineEntity);
		context.EntityBuilders.Add(links);
		ReadEntityBase(links, false);
		byte splineFlags = bitReader.ReadRawByte();
		// Bit 1 selects a quadratic spline and bit 2 a cubic one. If both are set, for example in
		// a byte of 3, the quadratic type wins.
		bool flag = (splineFlags & 1) != 0;
		bool flag2 = (splineFlags & 2) != 0;
		DxfPolyline3DBase dxfPolyline3DBase = null;
		if (flag || flag2)
		{
			DxfPolyline3DSpline dxfPolyline3DSpline = new DxfPolyline3DSpline();
			CopyEntityProperties(polylineEntity, dxfPolyline3DSpline);
			// The spline-fit flag is OR-ed into whatever flags CopyEntityProperties set, instead
			// of being copied from a stored short.
			dxfPolyline3DSpline.Flags |= PolylineFlags.HasSplineFitVertices;
			if (flag)
			{
				dxfPolyline3DSpline.SplineType = SplineType.QuadraticBSpline;
			}
			else if (flag2)
			{
				dxfPolyline3DSpline.SplineType = SplineType.CubicBSpline;
			}
			links.Entity = dxfPolyline3DSpline;
			dxfPolyline3DBase = dxfPolyline3DSpline;
		}
		else
		{
			DxfPolyline3D dxfPolyline3D = new DxfPolyline3D();
			CopyEntityProperties(polylineEntity, dxfPolyline3D);
			links.Entity = dxfPolyline3D;
			dxfPolyline3DBase = dxfPolyline3D;
		}
		// A second raw byte follows, and only its lowest bit is used, to mark the polyline closed.
		if ((bitReader.ReadRawByte() & 1) != 0)
		{
			dxfPolyline3DBase.Closed = true;
		}
		int num = 0;
		if (context.IsVersion18OrLater)
		{
			num = bitReader.ReadBitLong();
		}
		if (context.Version >= DxfVersion.Dxf12 && context.Version <= DxfVersion.Dxf15)
		{
			links.FirstVertexHandle = ReadHandleReference();
			links.LastVertexHandle = ReadHandleReference();
		}
		if (context.IsVersion18OrLater)
		{
			for (int i = 0; i < num; i++)
			{
				links.VertexHandles.Add(ReadHandleReference());
			}
		}
		links.SequenceEndHandle = ReadHandleReference();
		context.AddEntityBuilder(links);
	}

	/// <summary>
	/// Arc fields are read in stored order: center, radius, thickness, normal, start angle, end
	/// angle.
	/// </summary>
	private void ReadArc()
	{
		DxfArc dxfArc = new DxfArc();
		EntityBuilder builder = new EntityBuilder(dxfArc);
		context.EntityBuilders.Add(builder);
		ReadEntity(builder);
		dxfArc.Center = bitReader.ReadPoint3D();
		dxfArc.Radius = bitReader.ReadBitDouble();
		dxfArc.Thickness = bitReader.ReadThickness();
		dxfArc.ZAxis = bitReader.ReadNormal();
		dxfArc.StartAngle = bitReader.ReadBitDouble();
		dxfArc.EndAngle = bitReader.ReadBitDouble();
	}

	private void ReadLine()
	{
		DxfLine dxfLine = new DxfLine();
		EntityBuilder builder = new EntityBuilder(dxfLine);
		context.EntityBuilders.Add(builder);
		ReadEntity(builder);
		// Versions 12 to 14 store both endpoints as full 3D points.
		if (context.IsVersion12To14)
		{
			dxfLine.Start = bitReader.ReadPoint3D();
			dxfLine.End = bitReader.ReadPoint3D();
		}
		if (context.IsVersion15OrLater)
		{
			// In versions 15 and later, the bit tells whether Z is omitted, in which case both Z
			// values stay 0. The coordinates are interleaved in the order start X, end X, start Y,
			// end Y, and each end coordinate is read with the start coordinate as its default.
			bool flag = bitReader.ReadBit();
			double x = bitReader.ReadRawDouble();
			double x2 = bitReader.ReadDoubleWithDefault(x);
			double y = bitReader.ReadRawDouble();
			double y2 = bitReader.ReadDoubleWithDefault(y);
			double z = 0.0;
			double z2 = 0.0;
			if (!flag)
			{
				z = bitReader.ReadRawDouble();
				z2 = bitReader.ReadDoubleWithDefault(z);
			}
			dxfLine.Start = new Point3D(x, y, z);
			dxfLine.End = new Point3D(x2, y2, z2);
		}
		dxfLine.Thickness = bitReader.ReadThickness();
		dxfLine.ZAxis = bitReader.ReadNormal();
	}

	/// <summary>
	/// Ordinate dimension: common dimension data, three points, a flag byte, then the text
	/// (versions 21 and later) and the handles.
	/// </summary>
	private void ReadOrdinateDimension()
	{
		DxfDimension.Ordinate ordinate = new DxfDimension.Ordinate(model);
		DimensionBuilder builder = new DimensionBuilder(ordinate);
		context.EntityBuilders.Add(builder);
		ReadDimensionCommon(builder);
		ordinate.UcsOrigin = bitReader.ReadPoint3D();
		ordinate.FeaturePosition = bitReader.ReadPoint3D();
		ordinate.LeaderEndPoint = bitReader.ReadPoint3D();
		byte b = bitReader.ReadRawByte();
		// Only bit 0 of the flag byte is used, to set ShowX.
		ordinate.ShowX = (b & 1) != 0;
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	/// <summary>
	/// Reads the header that every dimension type shares. The cast requires HandledObject to be a
	/// DxfDimension. The elevation read here is also used as the Z of both the text middle point
	/// and the insertion point.
	/// </summary>
	private void ReadDimensionCommon(DimensionBuilder builder)
	{
		DxfDimension dxfDimension = (DxfDimension)(builder.HandledObject);
		ReadEntity(builder);
		if (context.Version > DxfVersion.Dxf21)
		{
			dxfDimension.DimensionVersion = bitReader.ReadRawByte();
		}
		dxfDimension.ZAxis = bitReader.ReadVector3D();
		Point2D point2D = bitReader.ReadRawPoint2D();
		double d = bitReader.ReadBitDouble();
		dxfDimension.TextMiddlePoint = new Point3D(point2D.X, point2D.Y, d);
		byte b = bitReader.ReadRawByte();
		// UseTextMiddlePoint is true when bit 0 is clear, so a byte of 1 turns it off.
		dxfDimension.UseTextMiddlePoint = (b & 1) == 0;
		// Before version 21 the text is read here. From version 21 on, it is read later by
		// ReadDimensionText, after the type-specific points.
		if (!context.IsVersion21OrLater)
		{
			dxfDimension.Text = stringReader.ReadString();
		}
		dxfDimension.SetTextRotation(bitReader.ReadBitDouble());
		dxfDimension.HorizontalDirection = bitReader.ReadBitDouble();
		// C# evaluates arguments left to right, so the three doubles fill X, Y and Z in stored
		// order.
		dxfDimension.InsertionScaleFactor = new Vector3D(bitReader.ReadBitDouble(), bitReader.ReadBitDouble(), bitReader.ReadBitDouble());
		dxfDimension.InsertionRotation = bitReader.ReadBitDouble();
		if (context.IsVersion15OrLater)
		{
			dxfDimension.AttachmentPoint = (AttachmentPoint)bitReader.ReadBitShort();
			dxfDimension.LineSpacingStyle = (LineSpacingStyle)bitReader.ReadBitShort();
			dxfDimension.LineSpacingFactor = bitReader.ReadBitDouble();
			dxfDimension.Measurement = bitReader.ReadBitDouble();
		}
		if (context.IsVersion21OrLater)
		{
			// Versions 21 and later store three bits here that are read and discarded to keep the
			// stream aligned.
			bitReader.ReadBit();
			bitReader.ReadBit();
			bitReader.ReadBit();
		}
		// The 2D insertion point is the last field of the common block and takes the elevation
		// read earlier as its Z.
		Point2D point2D2 = bitReader.ReadRawPoint2D();
		dxfDimension.InsertionPoint = new Point3D(point2D2.X, point2D2.Y, d);
	}

	/// <summary>
	/// Does nothing before version 21, which keeps text handling in one call for every dimension
	/// reader.
	/// </summary>
	private void ReadDimensionText(DimensionBuilder builder)
	{
		if (context.IsVersion21OrLater)
		{
			((DxfDimension)(builder.HandledObject)).Text = stringReader.ReadString();
		}
	}

	/// <summary>
	/// The dimension style handle must be read before the block handle.
	/// </summary>
	private void ReadDimensionDefPoints(DimensionBuilder builder)
	{
		builder.DimensionStyleHandle = ReadHandleReference();
		builder.BlockHandle = ReadHandleReference();
	}

	/// <summary>
	/// The rotation sits between the aligned points and the text. Linear is accepted by the cast in
	/// ReadAlignedDimensionPoints.
	/// </summary>
	private void ReadLinearDimension()
	{
		DxfDimension.Linear linear = new DxfDimension.Linear(model);
		DimensionBuilder builder = new DimensionBuilder(linear);
		context.EntityBuilders.Add(builder);
		ReadAlignedDimensionPoints(builder);
		linear.Rotation = bitReader.ReadBitDouble();
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	private void ReadAlignedDimension()
	{
		DxfDimension.Aligned aligned = new DxfDimension.Aligned(model);
		DimensionBuilder builder = new DimensionBuilder(aligned);
		context.EntityBuilders.Add(builder);
		ReadAlignedDimensionPoints(builder);
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	/// <summary>
	/// Reads the common header and then the aligned geometry. The builder's object must be a
	/// DxfDimension.Aligned or a subtype.
	/// </summary>
	private void ReadAlignedDimensionPoints(DimensionBuilder builder)
	{
		DxfDimension.Aligned aligned = (DxfDimension.Aligned)(builder.HandledObject);
		ReadDimensionCommon(builder);
		aligned.ExtensionLine1StartPoint = bitReader.ReadPoint3D();
		aligned.ExtensionLine2StartPoint = bitReader.ReadPoint3D();
		aligned.DimensionLineLocation = bitReader.ReadPoint3D();
		aligned.ObliqueAngle = bitReader.ReadBitDouble();
	}

	private void ReadAngular3PointDimension()
	{
		DxfDimension.Angular3Point angular3Point = new DxfDimension.Angular3Point(model);
		DimensionBuilder builder = new DimensionBuilder(angular3Point);
		context.EntityBuilders.Add(builder);
		ReadDimensionCommon(builder);
		angular3Point.DimensionLineArcPoint = bitReader.ReadPoint3D();
		angular3Point.ExtensionLine1StartPoint = bitReader.ReadPoint3D();
		angular3Point.ExtensionLine2StartPoint = bitReader.ReadPoint3D();
		angular3Point.AngleVertex = bitReader.ReadPoint3D();
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	/// <summary>
	/// Four-point angular dimension. The arc point is stored as 2D and takes Z from
	/// TextMiddlePoint, which ReadDimensionCommon set to the elevation.
	/// </summary>
	private void ReadAngular4PointDimension()
	{
		DxfDimension.Angular4Point angular4Point = new DxfDimension.Angular4Point(model);
		DimensionBuilder builder = new DimensionBuilder(angular4Point);
		context.EntityBuilders.Add(builder);
		ReadDimensionCommon(builder);
		Point2D point2D = bitReader.ReadRawPoint2D();
		angular4Point.DimensionLineArcPoint = new Point3D(point2D.X, point2D.Y, angular4Point.TextMiddlePoint.Z);
		angular4Point.ExtensionLine1StartPoint = bitReader.ReadPoint3D();
		angular4Point.ExtensionLine1EndPoint = bitReader.ReadPoint3D();
		angular4Point.ExtensionLine2StartPoint = bitReader.ReadPoint3D();
		angular4Point.ExtensionLine2EndPoint = bitReader.ReadPoint3D();
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	/// <summary>
	/// Radial dimension: center, arc intersection point and leader length, then text and handles.
	/// </summary>
	private void ReadRadialDimension()
	{
		DxfDimension.Radial radial = new DxfDimension.Radial(model);
		DimensionBuilder builder = new DimensionBuilder(radial);
		context.EntityBuilders.Add(builder);
		ReadDimensionCommon(builder);
		radial.Center = bitReader.ReadPoint3D();
		radial.ArcLineIntersectionPoint = bitReader.ReadPoint3D();
		radial.LeaderLength = bitReader.ReadBitDouble();
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	/// <summary>
	/// Diametric dimension: two intersection points and a leader length, then text and handles.
	/// </summary>
	private void ReadDiametricDimension()
	{
		DxfDimension.Diametric diametric = new DxfDimension.Diametric(model);
		DimensionBuilder builder = new DimensionBuilder(diametric);
		context.EntityBuilders.Add(builder);
		ReadDimensionCommon(builder);
		diametric.ArcLineIntersectionPoint1 = bitReader.ReadPoint3D();
		diametric.ArcLineIntersectionPoint2 = bitReader.ReadPoint3D();
		diametric.LeaderLength = bitReader.ReadBitDouble();
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	/// <summary>
	/// Arc dimension. The two leader points are read whether or not HasLeader is set, because they
	/// are always stored.
	/// </summary>
	private void ReadArcDimension()
	{
		DxfDimension.Arc arc = new DxfDimension.Arc(model);
		DimensionBuilder builder = new DimensionBuilder(arc);
		context.EntityBuilders.Add(builder);
		ReadDimensionCommon(builder);
		arc.DimensionLineArcPoint = bitReader.ReadPoint3D();
		arc.ExtensionLine1StartPoint = bitReader.ReadPoint3D();
		arc.ExtensionLine2StartPoint = bitReader.ReadPoint3D();
		arc.Center = bitReader.ReadPoint3D();
		arc.IsPartial = bitReader.ReadBit();
		arc.StartAngle = bitReader.ReadBitDouble();
		arc.EndAngle = bitReader.ReadBitDouble();
		arc.HasLeader = bitReader.ReadBit();
		arc.LeaderPoint1 = bitReader.ReadPoint3D();
		arc.LeaderPoint2 = bitReader.ReadPoint3D();
		ReadDimensionText(builder);
		ReadDimensionDefPoints(builder);
	}

	/// <summary>
	/// Point fields are read in stored order: position, thickness, normal, X-axis angle.
	/// </summary>
	private void ReadPoint()
	{
		DxfPoint dxfPoint = new DxfPoint();
		EntityBuilder item = new EntityBuilder(dxfPoint);
		context.EntityBuilders.Add(item);
		ReadEntity(item);
		dxfPoint.Position = bitReader.ReadPoint3D();
		dxfPoint.Thickness = bitReader.ReadThickness();
		dxfPoint.ZAxis = bitReader.ReadNormal();
		dxfPoint.XAxisAngle = bitReader.ReadBitDouble();
	}

	/// <summary>
	/// Reads a 3D face. Versions 12 to 14 always add four corners and the edge flags.
	/// </summary>
	private void Read3DFace()
	{
		Dxf3DFace dxf3DFace = new Dxf3DFace();
		EntityBuilder builder = new EntityBuilder(dxf3DFace);
		context.EntityBuilders.Add(builder);
		ReadEntity(builder);
		if (context.IsVersion12To14)
		{
			dxf3DFace.Points.Add(bitReader.ReadPoint3D());
			dxf3DFace.Points.Add(bitReader.ReadPoint3D());
			dxf3DFace.Points.Add(bitReader.ReadPoint3D());
			dxf3DFace.Points.Add(bitReader.ReadPoint3D());
			dxf3DFace.SetInvisibleEdgeFlags((InvisibleEdgeFlags)bitReader.ReadBitShort());
		}
		if (context.IsVersion15OrLater)
		{
			// The first bit says there are no edge flags. The second says the first corner's Z is
			// omitted and 0.
			bool flag = bitReader.ReadBit();
			bool flag2 = bitReader.ReadBit();
			double x = bitReader.ReadRawDouble();
			double y = bitReader.ReadRawDouble();
			double z = 0.0;
			if (!flag2)
			{
				z = bitReader.ReadRawDouble();
			}
			Point3D point3D = new Point3D(x, y, z);
			dxf3DFace.Points.Add(point3D);
			// Each later corner is read with the previous corner as its default.
			Point3D point3D2 = bitReader.ReadPoint3DWithDefault(point3D);
			dxf3DFace.Points.Add(point3D2);
			Point3D point3D3 = bitReader.ReadPoint3DWithDefault(point3D2);
			dxf3DFace.Points.Add(point3D3);
			Point3D point3D4 = bitReader.ReadPoint3DWithDefault(point3D3);
			// The fourth corner is added only when it differs from the first, so a triangle stored
			// with a repeated first corner yields three points.
			if (point3D4 != point3D)
			{
				dxf3DFace.Points.Add(point3D4);
			}
			if (!flag)
			{
				dxf3DFace.SetInvisibleEdgeFlags((InvisibleEdgeFlags)bitReader.ReadBitShort());
			}
		}
	}

	/// <summary>
	/// Reads a polyface mesh through ReadEntity and discards two BitShorts. It then reads the
	/// vertex handles by the same version rules as the polylines and ends with the sequence end
	/// handle.
	/// </summary>
	private void ReadPolyfaceMesh()
	{
		DxfPolyfaceMesh dxfPolyfaceMesh = new DxfPolyfaceMesh();
		PolyfaceMeshLinks links = new PolyfaceMeshLinks(dxfPolyfaceMesh);
		context.EntityBuilders.Add(links);
		ReadEntity(links);
		bitReader.ReadBitShort();
		bitReader.ReadBitShort();
		int num = 0;
		if (context.IsVersion18OrLater)
		{
			num = bitReader.ReadBitLong();
		}
		if (context.Version >= DxfVersion.Dxf12 && context.Version <= DxfVersion.Dxf15)
		{
			links.FirstVertexHandle = ReadHandleReference();
			links.LastVertexHandle = ReadHandleReference();
		}
		if (context.IsVersion18OrLater)
		{
			for (int i = 0; i < num; i++)
			{
				links.VertexHandles.Add(ReadHandleReference());
			}
		}
		links.SequenceEndHandle = ReadHandleReference();
	}

	/// <summary>
	/// Same flow as ReadPolyline2D: a temporary entity, a class chosen by its spline flag, copied
	/// properties, and links.Entity replaced. The M and N counts and densities follow on the links.
	/// </summary>
	private void ReadPolygonMesh()
	{
		PolygonMeshEntity polygonMeshEntity = new PolygonMeshEntity();
		PolygonMeshLinks links = new PolygonMeshLinks(polygonMeshEntity);
		context.EntityBuilders.Add(links);
		ReadEntityBase(links, false);
		polygonMeshEntity.Flags = (PolylineFlags)bitReader.ReadBitShort();
		if (polygonMeshEntity.HasSplineFit)
		{
			DxfPolygonSplineMesh dxfPolygonSplineMesh = new DxfPolygonSplineMesh();
			CopyEntityProperties(polygonMeshEntity, dxfPolygonSplineMesh);
			dxfPolygonSplineMesh.Flags = polygonMeshEntity.Flags;
			dxfPolygonSplineMesh.SplineType = (SplineType)bitReader.ReadBitShort();
			links.Entity = dxfPolygonSplineMesh;
		}
		else
		{
			DxfPolygonMesh dxfPolygonMesh = new DxfPolygonMesh();
			CopyEntityProperties(polygonMeshEntity, dxfPolygonMesh);
			dxfPolygonMesh.Flags = polygonMeshEntity.Flags;
			// Without spline fit, the spline type short is still read and discarded to stay
			// aligned.
			bitReader.ReadBitShort();
			links.Entity = dxfPolygonMesh;
		}
		links.MCount = (ushort)bitReader.ReadBitShort();
		links.NCount = (ushort)bitReader.ReadBitShort();
		links.MDensity = (ushort)bitReader.ReadBitShort();
		links.NDensity = (ushort)bitReader.ReadBitShort();
		int num = 0;
		if (context.IsVersion18OrLater)
		{
			num = bitReader.ReadBitLong();
		}
		if (context.Version >= DxfVersion.Dxf12 && context.Version <= DxfVersion.Dxf15)
		{
			links.FirstVertexHandle = ReadHandleReference();
			links.LastVertexHandle = ReadHandleReference();
		}
		if (context.IsVersion18OrLater)
		{
			for (int i = 0; i < num; i++)
			{
				links.VertexHandles.Add(ReadHandleReference());
			}
		}
		links.SequenceEndHandle = ReadHandleReference();
		context.AddEntityBuilder(links);
	}

	/// <summary>
	/// Reads a shape. Its thickness is read as a plain BitDouble, not through ReadThickness, and
	/// the text style handle comes last.
	/// </summary>
	private void ReadShape()
	{
		DxfShape dxfShape = new DxfShape();
		ShapeLinks links = new ShapeLinks(dxfShape);
		context.EntityBuilders.Add(links);
		ReadEntity(links);
		dxfShape.InsertionPoint = bitReader.ReadPoint3D();
		dxfShape.ScaleFactor = bitReader.ReadBitDouble();
		dxfShape.Rotation = bitReader.ReadBitDouble();
		dxfShape.RelativeXScaleFactor = bitReader.ReadBitDouble();
		dxfShape.ObliqueAngle = bitReader.ReadBitDouble();
		dxfShape.Thickness = bitReader.ReadBitDouble();
		dxfShape.SetShapeNumber((ushort)bitReader.ReadBitShort());
		dxfShape.ZAxis = bitReader.ReadNormal();
		links.TextStyleHandle = ReadHandleReference();
	}

	/// <summary>
	/// Reads a solid. The thickness comes first, then one elevation shared as the Z of all four 2D
	/// corners, then the normal.
	/// </summary>
	private void ReadSolid()
	{
		DxfSolid dxfSolid = new DxfSolid();
		EntityBuilder builder = new EntityBuilder(dxfSolid);
		context.EntityBuilders.Add(builder);
		ReadEntity(builder);
		dxfSolid.Thickness = bitReader.ReadThickness();
		double z = bitReader.ReadBitDouble();
		Point2D point2D = bitReader.ReadRawPoint2D();
		dxfSolid.Points.Add(new Point3D(point2D.X, point2D.Y, z));
		Point2D point2D2 = bitReader.ReadRawPoint2D();
		dxfSolid.Points.Add(new Point3D(point2D2.X, point2D2.Y, z));
		Point2D point2D3 = bitReader.ReadRawPoint2D();
		dxfSolid.Points.Add(new Point3D(point2D3.X, point2D3.Y, z));
		Point2D point2D4 = bitReader.ReadRawPoint2D();
		dxfSolid.Points.Add(new Point3D(point2D4.X, point2D4.Y, z));
		dxfSolid.ZAxis = bitReader.ReadNormal();
	}
}
