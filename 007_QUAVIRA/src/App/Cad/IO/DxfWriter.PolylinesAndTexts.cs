/*
 * Writes polyline, mesh, vertex, shape, solid, text, attribute, hatch, viewport and tolerance
 * entities, plus the objects section and dictionaries, as DXF group-code/value pairs for the
 * partial DxfWriter. Most entity writers start with WriteEntityCommon and a subclass marker, then
 * emit group codes, and they skip many optional codes when the value equals its default. Polyline
 * and mesh writers emit each vertex as its own record after the header and close the sequence with
 * WriteEntityHeader on the SeqEnd object. Output depends on the shared version field and on
 * model.Header capabilities, and angles are multiplied by 180/π (57.2957…) to write degrees from
 * radians. Objects reach the objects section through QueueObject, which deduplicates them before
 * WriteObjectsSection drains objectQueue.
 */
namespace QUAVIRA.Cad.IO;

public partial class DxfWriter {
	/// <summary>
	/// Writes a 3D spline-fit polyline header and then its vertices in a fixed order: the first
	/// control point, then every approximation point, then the remaining control points. For
	/// control points C0, C1, C2 and fit points F0, F1 the output is C0, F0, F1, C1, C2. With no
	/// control points, only the approximation points are written. The vertex list is closed by the
	/// SeqEnd record.
	/// </summary>
	private void WritePolyline3DSpline(QUAVIRA.Cad.Model.Entities.DxfPolyline3DSpline polyline) {
		WriteEntityCommon(polyline);
		WriteSubclassMarker(global::StringLookup.GetString(103433));
		// Group 66 is always 1 because vertex records always follow, even when both point lists
		// are empty.
		WriteValue(66, (short)1);
		// OR-ing in 12 (bits 4 and 8) makes sure those two bits are set whatever Flags holds; for
		// example, Flags 1 gives 13.
		WriteValue(70, (short)(12 | (short)polyline.Flags));

		// Spline type 75 is written only when it is non-zero.
		if ((short)polyline.SplineType != 0) {
			WriteValue(75, (short)polyline.SplineType);
		}

		polyline.WriteCustomData(this);

		if (polyline.ControlPoints.Count > 0) {
			QUAVIRA.Cad.Model.Entities.DxfVertex3D firstControlPoint = polyline.ControlPoints[0];
			WriteSplineVertex(firstControlPoint, QUAVIRA.Cad.Model.Entities.VertexFlags.Polyline3DVertex | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineControlPoint);
		}

		foreach (QUAVIRA.Cad.Model.Entities.DxfVertex3D approximationPoint in polyline.ApproximationPoints) {
			WriteSplineVertex(approximationPoint, QUAVIRA.Cad.Model.Entities.VertexFlags.Polyline3DVertex | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineFitVertex);
		}

		// Starts at 1 because index 0 was already written before the approximation points.
		for (int i = 1; i < polyline.ControlPoints.Count; i++) {
			QUAVIRA.Cad.Model.Entities.DxfVertex3D controlPoint = polyline.ControlPoints[i];
			WriteSplineVertex(controlPoint, QUAVIRA.Cad.Model.Entities.VertexFlags.Polyline3DVertex | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineControlPoint);
		}

		WriteEntityHeader(polyline.SeqEnd);
	}

	/// <summary>
	/// Writes a 2D polyline header. Optional codes (thickness 39, widths 40/41, extrusion) appear
	/// only when they differ from their defaults. Each vertex is then written with its own
	/// InternalFlags, and WriteEntityHeader on SeqEnd closes the sequence.
	/// </summary>
	private void WritePolyline2D(QUAVIRA.Cad.Model.Entities.DxfPolyline2D polyline) {
		WriteEntityCommon(polyline);
		WriteSubclassMarker(global::StringLookup.GetString(103930));
		WriteValue(66, (short)1);
		WriteValue(70, (short)polyline.Flags);

		if (polyline.Thickness != 0.0) {
			WriteValue(39, polyline.Thickness);
		}

		// Group 10 carries only the elevation: X and Y are always written as 0 and Z is Elevation.
		WriteVector3D(10, new QUAVIRA.Math.Vector3D(0.0, 0.0, polyline.Elevation));

		if (polyline.DefaultStartWidth != 0.0) {
			WriteValue(40, polyline.DefaultStartWidth);
		}

		if (polyline.DefaultEndWidth != 0.0) {
			WriteValue(41, polyline.DefaultEndWidth);
		}

		WriteExtrusionIfNotDefault(polyline.ZAxis);
		polyline.WriteCustomData(this);

		foreach (QUAVIRA.Cad.Model.Entities.DxfVertex2D vertex in polyline.Vertices) {
			WriteVertex2D(vertex, vertex.InternalFlags);
		}

		WriteEntityHeader(polyline.SeqEnd);
	}

	/// <summary>
	/// Writes a 2D spline polyline. The header matches WritePolyline2D plus spline type 75, and the
	/// vertices use the same first-control, fit points, remaining-control order as the 3D spline
	/// writer.
	/// </summary>
	private void WritePolyline2DSpline(QUAVIRA.Cad.Model.Entities.DxfPolyline2DSpline polyline) {
		WriteEntityCommon(polyline);
		WriteSubclassMarker(global::StringLookup.GetString(103915));
		WriteValue(66, (short)1);
		WriteValue(70, (short)polyline.Flags);

		if ((short)polyline.SplineType != 0) {
			WriteValue(75, (short)polyline.SplineType);
		}

		if (polyline.Thickness != 0.0) {
			WriteValue(39, polyline.Thickness);
		}

		WriteVector3D(10, new QUAVIRA.Math.Vector3D(0.0, 0.0, polyline.Elevation));

		if (polyline.DefaultStartWidth != 0.0) {
			WriteValue(40, polyline.DefaultStartWidth);
		}

		if (polyline.DefaultEndWidth != 0.0) {
			WriteValue(41, polyline.DefaultEndWidth);
		}

		WriteExtrusionIfNotDefault(polyline.ZAxis);
		polyline.WriteCustomData(this);

		if (polyline.ControlPoints.Count > 0) {
			QUAVIRA.Cad.Model.Entities.DxfVertex2D firstControlPoint = polyline.ControlPoints[0];
			// The vertex's own InternalFlags are kept, and the spline control-point bit is added
			// on top.
			WriteVertex2D(firstControlPoint, firstControlPoint.InternalFlags | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineControlPoint);
		}

		foreach (QUAVIRA.Cad.Model.Entities.DxfVertex2D approximationPoint in polyline.ApproximationPoints) {
			// Fit vertices keep their InternalFlags with the spline fit-vertex bit added.
			WriteVertex2D(approximationPoint, approximationPoint.InternalFlags | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineFitVertex);
		}

		for (int i = 1; i < polyline.ControlPoints.Count; i++) {
			QUAVIRA.Cad.Model.Entities.DxfVertex2D controlPoint = polyline.ControlPoints[i];
			WriteVertex2D(controlPoint, controlPoint.InternalFlags | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineControlPoint);
		}

		WriteEntityHeader(polyline.SeqEnd);
	}

	/// <summary>
	/// Writes a polygon mesh header with its M and N vertex counts, each only when non-zero, then
	/// every vertex flagged as a polygon mesh vertex, then the SeqEnd record.
	/// </summary>
	private void WritePolygonMesh(QUAVIRA.Cad.Model.Entities.DxfPolygonMesh mesh) {
		WriteEntityCommon(mesh);
		WriteSubclassMarker(global::StringLookup.GetString(103900));
		WriteValue(66, (short)1);
		// 16 is OR'd into the mesh's own Flags, so that bit is always set.
		WriteValue(70, (short)(16 | (short)mesh.Flags));

		if (mesh.MVertexCount != 0) {
			WriteValue(71, (short)mesh.MVertexCount);
		}

		if (mesh.NVertexCount != 0) {
			WriteValue(72, (short)mesh.NVertexCount);
		}

		mesh.WriteCustomData(this);

		foreach (QUAVIRA.Cad.Model.Entities.DxfVertex3D vertex in mesh.Vertices) {
			WriteMeshVertex(vertex, QUAVIRA.Cad.Model.Entities.VertexFlags.PolygonMeshVertex);
		}

		WriteEntityHeader(mesh.SeqEnd);
	}

	/// <summary>
	/// Writes a spline-fit polygon mesh. The header carries control-point counts, surface densities
	/// and spline type, each only when non-zero. Vertex order is the first control point, then all
	/// approximation points, then the rest of the control points.
	/// </summary>
	private void WritePolygonSplineMesh(QUAVIRA.Cad.Model.Entities.DxfPolygonSplineMesh mesh) {
		WriteEntityCommon(mesh);
		WriteSubclassMarker(global::StringLookup.GetString(103884));
		WriteValue(66, (short)1);
		// 20 sets bits 4 and 16 on top of mesh.Flags; for example, Flags 0 becomes 20.
		WriteValue(70, (short)(20 | (short)mesh.Flags));

		if (mesh.MControlPointCount != 0) {
			WriteValue(71, (short)mesh.MControlPointCount);
		}

		if (mesh.NControlPointCount != 0) {
			WriteValue(72, (short)mesh.NControlPointCount);
		}

		if (mesh.SmoothSurfaceMDensity != 0) {
			WriteValue(73, (short)mesh.SmoothSurfaceMDensity);
		}

		if (mesh.SmoothSurfaceNDensity != 0) {
			WriteValue(74, (short)mesh.SmoothSurfaceNDensity);
		}

		if ((short)mesh.SplineType != 0) {
			WriteValue(75, (short)mesh.SplineType);
		}

		mesh.WriteCustomData(this);
		bool hasControlPoints = mesh.ControlPoints.Count > 0;

		if (hasControlPoints) {
			WriteMeshVertex(mesh.ControlPoints[0], QUAVIRA.Cad.Model.Entities.VertexFlags.PolygonMeshVertex | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineControlPoint);
		}

		foreach (QUAVIRA.Cad.Model.Entities.DxfVertex3D approximationPoint in mesh.ApproximationPoints) {
			WriteMeshVertex(approximationPoint, QUAVIRA.Cad.Model.Entities.VertexFlags.PolygonMeshVertex | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineFitVertex);
		}

		if (hasControlPoints) {
			// isFirst skips ControlPoints[0] in this loop because it was already written before
			// the approximation points.
			bool isFirst = true;

			foreach (QUAVIRA.Cad.Model.Entities.DxfVertex3D controlPoint in mesh.ControlPoints) {
				if (isFirst) {
					isFirst = false;
					continue;
				}

				WriteMeshVertex(controlPoint, QUAVIRA.Cad.Model.Entities.VertexFlags.PolygonMeshVertex | QUAVIRA.Cad.Model.Entities.VertexFlags.SplineControlPoint);
			}
		}

		WriteEntityHeader(mesh.SeqEnd);
	}

	/// <summary>
	/// Writes a polyface mesh: a header whose flag is fixed at 64, then every vertex record, then
	/// every face record, then SeqEnd. Vertices must come before faces because face records refer
	/// to them by position.
	/// </summary>
	private void WritePolyfaceMesh(QUAVIRA.Cad.Model.Entities.DxfPolyfaceMesh mesh) {
		WriteEntityCommon(mesh);
		WriteSubclassMarker(global::StringLookup.GetString(103868));
		WriteValue(66, (short)1);
		WriteValue(70, (short)64);

		if (mesh.Vertices.Count != 0) {
			// The counts are cast to short and written only when non-zero, so an empty vertex or
			// face list leaves out 71 or 72.
			WriteValue(71, (short)mesh.Vertices.Count);
		}

		if (mesh.Faces.Count != 0) {
			WriteValue(72, (short)mesh.Faces.Count);
		}

		mesh.WriteCustomData(this);
		System.Collections.Generic.IList<QUAVIRA.Cad.Model.Entities.DxfVertex3D> vertices = mesh.Vertices;
		int vertexIndex = 0;

		while (vertexIndex < vertices.Count) {
			WritePolyfaceVertex(vertices[vertexIndex]);
			vertexIndex++;
		}

		System.Collections.Generic.List<QUAVIRA.Cad.Model.Entities.DxfMeshFace> faces = mesh.Faces;
		int faceIndex = 0;

		while (faceIndex < faces.Count) {
			WritePolyfaceFace(faces[faceIndex], vertices);
			faceIndex++;
		}

		WriteEntityHeader(mesh.SeqEnd);
	}

	/// <summary>
	/// Writes one 2D vertex record. The caller supplies the flags, so the same method serves plain,
	/// control-point and fit vertices. Width, bulge and tangent are written only when set, and the
	/// tangent is converted to degrees.
	/// </summary>
	private void WriteVertex2D(QUAVIRA.Cad.Model.Entities.DxfVertex2D vertex, QUAVIRA.Cad.Model.Entities.VertexFlags flags) {
		WriteEntityCommon(vertex);
		WriteSubclassMarker(global::StringLookup.GetString(103851));
		// Two subclass markers are written in sequence, the general one followed by the specific
		// vertex one.
		WriteSubclassMarker(global::StringLookup.GetString(103824));
		WritePoint2D(10, vertex.Position);

		if (vertex.StartWidth != 0.0) {
			WriteValue(40, vertex.StartWidth);
		}

		if (vertex.EndWidth != 0.0) {
			WriteValue(41, vertex.EndWidth);
		}

		if (vertex.Bulge != 0.0) {
			WriteValue(42, vertex.Bulge);
		}

		if (vertex.HasTangent) {
			WriteValue(50, vertex.TangentDirection * 57.29577951308232);
		}

		WriteValue(70, (short)flags);
	}

	/// <summary>
	/// Writes a 3D spline polyline vertex: its position plus the caller's flags, with no widths or
	/// bulge.
	/// </summary>
	private void WriteSplineVertex(QUAVIRA.Cad.Model.Entities.DxfVertex3D vertex, QUAVIRA.Cad.Model.Entities.VertexFlags flags) {
		WriteEntityCommon(vertex);
		WriteSubclassMarker(global::StringLookup.GetString(103811));
		WriteSubclassMarker(global::StringLookup.GetString(103816));
		WritePoint3D(10, vertex.Position);
		WriteValue(70, (short)flags);
	}

	/// <summary>
	/// Writes a polygon mesh vertex: its position plus the caller's flags.
	/// </summary>
	private void WriteMeshVertex(QUAVIRA.Cad.Model.Entities.DxfVertex3D vertex, QUAVIRA.Cad.Model.Entities.VertexFlags flags) {
		WriteEntityCommon(vertex);
		WriteSubclassMarker(global::StringLookup.GetString(103779));
		WriteSubclassMarker(global::StringLookup.GetString(103784));
		WritePoint3D(10, vertex.Position);
		WriteValue(70, (short)flags);
	}

	/// <summary>
	/// Writes a polyface vertex position. The flag is fixed at 192 (bits 64 and 128) whatever the
	/// vertex holds.
	/// </summary>
	private void WritePolyfaceVertex(QUAVIRA.Cad.Model.Entities.DxfVertex3D vertex) {
		WriteEntityCommon(vertex);
		WriteSubclassMarker(global::StringLookup.GetString(103746));
		WriteSubclassMarker(global::StringLookup.GetString(103735));
		WritePoint3D(10, vertex.Position);
		WriteValue(70, (short)192);
	}

	/// <summary>
	/// Writes a polyface face record. Its location is always the zero vector and its flag is 128.
	/// Each corner goes to code 71+i, holding the 1-based vertex index, negated when the edge is
	/// hidden. Corner 0 with VertexIndex 2 and a hidden edge gives code 71 with value -3, and the
	/// fourth corner uses code 74.
	/// </summary>
	private void WritePolyfaceFace(QUAVIRA.Cad.Model.Entities.DxfMeshFace face, System.Collections.Generic.IList<QUAVIRA.Cad.Model.Entities.DxfVertex3D> vertices) {
		WriteEntityCommon(face);
		WriteSubclassMarker(global::StringLookup.GetString(103712));
		WriteVector3D(10, QUAVIRA.Math.Vector3D.Zero);
		WriteValue(70, (short)128);
		int count = face.Corners.Count;

		for (int i = 0; i < count; i++) {
			QUAVIRA.Cad.Model.Entities.DxfMeshFace.Corner corner = face.Corners[i];
			WriteInt16(71 + i, (short)((corner.VertexIndex + 1) * (corner.EdgeVisible ? 1 : -1)));
		}
	}

	/// <summary>
	/// Writes the record that ends a vertex or face sequence: group 0 with a looked-up name, the
	/// seqEnd handle (only when subclass writing is enabled), a marker and layer 8 set to the
	/// model's ZeroLayer name.
	/// </summary>
	private void WriteEntityHeader(QUAVIRA.Cad.Model.DxfHandledObject seqEnd) {
		WriteValue(0, global::StringLookup.GetString(103697));

		if (IsSubclassWriteEnabled) {
			WriteHandle(seqEnd);
		}

		WriteSubclassMarker(global::StringLookup.GetString(103706));
		WriteValue(8, model.ZeroLayer.Name);
	}

	/// <summary>
	/// Writes a shape entity. Thickness, rotation, relative X scale and oblique angle are written
	/// only when they differ from 0, 1, 0 and 0.
	/// </summary>
	private void WriteShape(QUAVIRA.Cad.Model.Entities.DxfShape shape) {
		WriteEntityCommon(shape);
		WriteSubclassMarker(global::StringLookup.GetString(103695));

		if (shape.Thickness != 0.0) {
			WriteValue(39, shape.Thickness);
		}

		WritePoint3D(10, shape.InsertionPoint);
		WriteValue(40, shape.ScaleFactor);

		// When version is 9 or less, Name is written only if non-empty and ShapeIndex only if Name
		// is empty, so exactly one identifies the shape; above 9 both are written.
		if ((short)version > 9 || !string.IsNullOrEmpty(shape.Name)) {
			WriteValue(2, shape.Name);
		}

		if (shape.Rotation != 0.0) {
			WriteValue(50, shape.Rotation * 57.29577951308232);
		}

		if (shape.RelativeXScaleFactor != 1.0) {
			WriteValue(41, shape.RelativeXScaleFactor);
		}

		if (shape.ObliqueAngle != 0.0) {
			WriteValue(51, shape.ObliqueAngle * 57.29577951308232);
		}

		if ((short)version > 9 || string.IsNullOrEmpty(shape.Name)) {
			WriteValue(70, (short)shape.ShapeIndex.Value);
		}

		WriteExtrusionIfNotDefault(shape.ZAxis);
	}

	/// <summary>
	/// Writes a solid's corner points at consecutive codes starting at 10 (point 0 at 10, point 1
	/// at 11, and so on), then optional thickness and extrusion.
	/// </summary>
	private void WriteSolid(QUAVIRA.Cad.Model.Entities.DxfSolid solid) {
		WriteEntityCommon(solid);
		WriteSubclassMarker(global::StringLookup.GetString(104181));

		for (int i = 0; i < solid.Points.Count; i++) {
			WritePoint3D(10 + i, solid.Points[i]);
		}

		if (solid.Thickness != 0.0) {
			WriteValue(39, solid.Thickness);
		}

		WriteExtrusionIfNotDefault(solid.ZAxis);
	}

	/// <summary>
	/// Writes the text fields shared by plain text, attributes and attribute definitions.
	/// alignmentPointOverride, when present, replaces AlignmentPoint2 as the second point, and
	/// writeVerticalAlignment controls whether group 73 is emitted at the end.
	/// </summary>
	private void WriteText(
		QUAVIRA.Cad.Model.Entities.DxfText text,
		bool writeVerticalAlignment,
		System.Nullable<QUAVIRA.Math.Point3D> alignmentPointOverride
	) {
		WriteEntityCommon(text);
		WriteSubclassMarker(global::StringLookup.GetString(104187));

		if (text.Thickness != 0.0) {
			WriteValue(39, text.Thickness);
		}

		WritePoint3D(10, text.AlignmentPoint1);
		WriteValue(40, text.Height);
		WriteValue(1, text.Text);

		if (text.WidthFactor != 1.0) {
			WriteValue(41, text.WidthFactor);
		}

		if (text.ObliqueAngle != 0.0) {
			WriteValue(51, text.ObliqueAngle * 57.29577951308232);
		}

		if (text.Rotation != 0.0) {
			WriteValue(50, text.Rotation * 57.29577951308232);
		}

		if ((short)text.TextGenerationFlags != 0) {
			WriteValue(71, (short)text.TextGenerationFlags);
		}

		if ((short)text.HorizontalAlignment != 0) {
			WriteValue(72, (short)text.HorizontalAlignment);
		}

		// Without an override, the second point is written only when some alignment is non-default
		// and AlignmentPoint2 exists, so left/baseline text carries only point 10.
		if (alignmentPointOverride.HasValue) {
			WritePoint3D(11, alignmentPointOverride.Value);
		} else if ((short)text.HorizontalAlignment != 0 || (short)text.VerticalAlignment != 0) {
			if (text.AlignmentPoint2.HasValue) {
				WritePoint3D(11, text.AlignmentPoint2.Value);
			}
		}

		if (text.Style != null) {
			WriteValue(7, text.Style.Name);
		}

		if (text.ZAxis != QUAVIRA.Math.Vector3D.ZAxis) {
			WriteExtrusionIfNotDefault(text.ZAxis);
		}

		// The repeated subclass marker is written only for the exact DxfText type. Attributes and
		// definitions derive from it and write their own marker next instead.
		if (text.GetType() == typeof(QUAVIRA.Cad.Model.Entities.DxfText)) {
			WriteSubclassMarker(global::StringLookup.GetString(104187));
		}

		// Attribute writers pass false here and write their vertical alignment as code 74 in
		// WriteAttributeBase.
		if (writeVerticalAlignment && (short)text.VerticalAlignment != 0) {
			WriteValue(73, (short)text.VerticalAlignment);
		}
	}

	/// <summary>
	/// When the header does not support R13 entities, the MText is counted as unsupported and
	/// nothing is written. Otherwise the content is written after the common entity data.
	/// </summary>
	private void WriteMText(QUAVIRA.Cad.Model.Entities.DxfMText mtext) {
		if (!model.Header.SupportsR13Entities) {
			CountUnsupportedObject(mtext.EntityType);
			return;
		}

		WriteEntityCommon(mtext);
		WriteSubclassMarker(global::StringLookup.GetString(104162));
		WriteMTextContent(mtext);
	}

	/// <summary>
	/// Writes the MText body. WriteAttributeBase also calls it for a multiline attribute's embedded
	/// MText, so it writes no entity header of its own. Some codes depend on version: 46 from
	/// Dxf21, 73 above Dxf14, and background fill from Dxf18.
	/// </summary>
	private void WriteMTextContent(QUAVIRA.Cad.Model.Entities.DxfMText mtext) {
		WritePoint3D(10, mtext.InsertionPoint);
		WriteVector3D(11, mtext.XAxis);
		WriteValue(40, mtext.Height);
		WriteValue(41, mtext.ReferenceRectangleWidth);

		if (version >= QUAVIRA.Cad.Model.DxfVersion.Dxf21) {
			WriteValue(46, mtext.ReferenceRectangleHeight);
		}

		WriteValue(71, (short)mtext.AttachmentPoint);
		WriteValue(72, (short)mtext.DrawingDirection);
		// The text goes through WriteSatLine, not WriteValue as other strings in this file do.
		WriteSatLine(mtext.Text);
		// The style comes from GetEffectiveTextStyle(model), and code 7 is skipped when that
		// returns null.
		global::QUAVIRA.Cad.Model.Tables.DxfTextStyle dxfTextStyle = mtext.GetEffectiveTextStyle(model);

		if (dxfTextStyle != null) {
			WriteValue(7, dxfTextStyle.Name);
		}

		if (version > QUAVIRA.Cad.Model.DxfVersion.Dxf14 && (short)mtext.LineSpacingStyle != 0) {
			WriteValue(73, (short)mtext.LineSpacingStyle);
		}

		if (mtext.LineSpacingFactor != 1.0) {
			WriteValue(44, mtext.LineSpacingFactor);
		}

		if (version >= QUAVIRA.Cad.Model.DxfVersion.Dxf18) {
			// Code 90 is written whenever the version allows it. Color, offset and transparency
			// follow only if a fill-color or frame bit is set and BackgroundFillInfo is non-null.
			WriteValue(90, (int)(byte)mtext.BackgroundFillFlags);

			if ((mtext.BackgroundFillFlags & (QUAVIRA.Cad.Model.Entities.BackgroundFillFlags.UseBackgroundFillColor | QUAVIRA.Cad.Model.Entities.BackgroundFillFlags.TextFrame)) != 0
				&& mtext.BackgroundFillInfo != null) {
				WriteColor(63, mtext.BackgroundFillInfo.Color);
				WriteValue(45, mtext.BackgroundFillInfo.BorderOffsetFactor);
				WriteValue(441, (int)mtext.BackgroundFillInfo.Transparency.Data);
			}
		}

		WriteExtrusionIfNotDefault(mtext.ZAxis);

		// The column block is written only above Dxf27, when ColumnsData exists and its ColumnType
		// is non-zero. It starts with the embedded-object marker and repeats the axis, insertion
		// point and rectangle size inside it.
		if (version > QUAVIRA.Cad.Model.DxfVersion.Dxf27 && mtext.ColumnsData != null && (short)mtext.ColumnsData.ColumnType != 0) {
			WriteEmbeddedObjectMarker();
			WriteValue(70, (short)1);
			WriteVector3D(10, mtext.XAxis);
			WritePoint3D(11, mtext.InsertionPoint);
			WriteValue(40, mtext.ReferenceRectangleWidth);
			WriteValue(41, mtext.ReferenceRectangleHeight);
			WriteValue(42, mtext.BoxWidth);
			WriteValue(43, mtext.BoxHeight);
			WriteValue(71, (short)mtext.ColumnsData.ColumnType);
			WriteValue(72, (short)mtext.ColumnsData.Columns.Count);
			WriteValue(44, mtext.ColumnsData.ColumnWidth);
			WriteValue(45, mtext.ColumnsData.Gutter);
			WriteValue(73, ToInt16(mtext.ColumnsData.AutoHeight));
			WriteValue(74, ToInt16(mtext.ColumnsData.FlowReversed));

			// One code 46 is written per column, so the count written at 72 matches the number of
			// height entries.
			foreach (QUAVIRA.Cad.Model.Entities.ColumnData column in mtext.ColumnsData.Columns) {
				WriteValue(46, column.Height);
			}
		}
	}

	/// <summary>
	/// Writes the code-101 marker that starts an embedded object inside an entity.
	/// </summary>
	private void WriteEmbeddedObjectMarker() {
		WriteValue(101, global::StringLookup.GetString(104168));
	}

	/// <summary>
	/// Writes an attribute definition as text, using the attribute alignment point as the
	/// second-point override and leaving out code 73 from the text part. It then writes the prompt
	/// string and the shared attribute fields.
	/// </summary>
	private void WriteAttributeDefinition(QUAVIRA.Cad.Model.Entities.DxfAttributeDefinition attributeDefinition) {
		WriteText(attributeDefinition, false, attributeDefinition.AttributeAlignmentPoint);
		WriteSubclassMarker(global::StringLookup.GetString(104152));
		WriteValue(3, attributeDefinition.PromptString);
		WriteAttributeBase(attributeDefinition);
	}

	/// <summary>
	/// Same as WriteAttributeDefinition but without a prompt string and with a different subclass
	/// marker.
	/// </summary>
	private void WriteAttribute(QUAVIRA.Cad.Model.Entities.DxfAttribute attribute) {
		WriteText(attribute, false, attribute.AttributeAlignmentPoint);
		WriteSubclassMarker(global::StringLookup.GetString(104112));
		WriteAttributeBase(attribute);
	}

	/// <summary>
	/// Writes the tag and flags shared by attributes and definitions. Code 73 is always written as
	/// 0, and the vertical alignment moves to code 74.
	/// </summary>
	private void WriteAttributeBase(QUAVIRA.Cad.Model.Entities.DxfAttributeBase attribute) {
		WriteValue(2, attribute.TagString);
		WriteValue(70, (short)attribute.AttributeFlags);
		WriteValue(73, (short)0);

		if ((short)attribute.VerticalAlignment != 0) {
			WriteValue(74, (short)attribute.VerticalAlignment);
		}

		if (model.Header.SupportsLockPosition) {
			WriteBoolAsByte(280, attribute.LockPosition);
		}

		// Multiline data is written only above Dxf27 and when the mode is not SingleLine, and the
		// embedded MText follows only if Mtext is non-null.
		if (version > QUAVIRA.Cad.Model.DxfVersion.Dxf27 && attribute.MultilineMode != QUAVIRA.Cad.Model.Entities.AttributeMode.SingleLine) {
			WriteValue(71, (short)(byte)attribute.MultilineMode);
			WriteValue(72, (short)0);
			WritePoint3D(11, attribute.AlignmentPoint1);

			if (attribute.Mtext != null) {
				WriteEmbeddedObjectMarker();
				WriteMTextContent(attribute.Mtext);
			}
		}
	}

	/// <summary>
	/// Writes a hatch, or counts it as unsupported when the header lacks hatch support. The order
	/// is elevation and extrusion, name and fill flags, then boundary paths with their
	/// source-object references, then style and pattern data, pixel size, seed points and, on newer
	/// versions, the gradient.
	/// </summary>
	private void WriteHatch(QUAVIRA.Cad.Model.Entities.DxfHatch hatch) {
		if (!model.Header.SupportsHatch) {
			CountUnsupportedObject(hatch.EntityType);
			return;
		}

		WriteEntityCommon(hatch);
		WriteSubclassMarker(global::StringLookup.GetString(104098));
		WriteValue(10, 0.0);
		WriteValue(20, 0.0);
		// Only the Z of the elevation point is kept; X and Y are always written as 0.
		WriteValue(30, hatch.ElevationPoint.Z);
		WriteExtrusion(hatch.ZAxis);
		WriteValue(2, hatch.Name);
		bool hasPatternLines = hatch.Pattern != null && hatch.Pattern.Lines.Count > 0;
		// Code 70 is 1 when there is no pattern or the pattern has no lines, and 0 otherwise.
		WriteValue(70, (short)(!hasPatternLines ? 1 : 0));
		WriteValue(71, (short)(hatch.Associative ? 1 : 0));
		WriteValue(91, hatch.BoundaryPaths.Count);
		bool hasDerivedPath = false;

		foreach (QUAVIRA.Cad.Model.Entities.DxfHatch.BoundaryPath boundaryPath in hatch.BoundaryPaths) {
			// A derived path anywhere forces code 47 to be written later even if PixelSize is 0.
			if ((boundaryPath.Type & QUAVIRA.Cad.Model.Entities.BoundaryPathType.Derived) == QUAVIRA.Cad.Model.Entities.BoundaryPathType.Derived) {
				hasDerivedPath = true;
			}

			WriteValue(92, (int)boundaryPath.Type);

			// Polyline paths write their PolylineData, or nothing if it is null. All other paths
			// write edges.
			if ((boundaryPath.Type & QUAVIRA.Cad.Model.Entities.BoundaryPathType.Polyline) == QUAVIRA.Cad.Model.Entities.BoundaryPathType.Polyline) {
				if (boundaryPath.PolylineData != null) {
					boundaryPath.PolylineData.WriteTo(this);
				}
			} else {
				boundaryPath.WriteEdges(this);
			}

			WriteValue(97, boundaryPath.BoundaryObjects.Count);

			foreach (QUAVIRA.Cad.Model.Entities.DxfEntity boundaryObject in boundaryPath.BoundaryObjects) {
				WriteObjectReference(330, boundaryObject);
			}
		}

		WriteValue(75, (short)hatch.HatchStyle);
		WriteValue(76, (short)(ushort)hatch.HatchPatternType);

		// Angle, scale and double flag need only a non-null Pattern, but the pattern lines are
		// written only when it has at least one line.
		if (hatch.Pattern != null) {
			WriteValue(52, hatch.HatchPatternAngle * 57.29577951308232);
			WriteValue(41, hatch.Scale);
			WriteValue(77, (short)(hatch.IsDouble ? 1 : 0));
		}

		if (hasPatternLines) {
			hatch.Pattern.WriteTo(this);
		}

		if (hasDerivedPath || hatch.PixelSize != 0.0) {
			WriteValue(47, hatch.PixelSize);
		}

		WriteValue(98, hatch.SeedPoints.Count);

		foreach (QUAVIRA.Math.Point2D seedPoint in hatch.SeedPoints) {
			QUAVIRA.Math.Vector2D p = (QUAVIRA.Math.Vector2D)seedPoint;
			WriteVector2D(10, p);
		}

		// The gradient block is written only above Dxf15 for hatches without pattern lines. A null
		// ColorGradient falls back to DxfColorGradient.Default, so the block is still complete.
		if (version > QUAVIRA.Cad.Model.DxfVersion.Dxf15 && !hasPatternLines) {
			QUAVIRA.Cad.Model.Entities.DxfColorGradient dxfColorGradient = hatch.ColorGradient ?? QUAVIRA.Cad.Model.Entities.DxfColorGradient.Default;
			WriteValue(450, dxfColorGradient.Enabled ? 1 : 0);
			WriteValue(451, dxfColorGradient.Reserved1);
			WriteValue(460, dxfColorGradient.Angle);
			WriteValue(461, dxfColorGradient.Shift);
			WriteValue(452, dxfColorGradient.IsSingleColorGradient ? 1 : 0);
			WriteValue(462, dxfColorGradient.ColorTint);
			WriteValue(453, dxfColorGradient.GradientColors.Count);

			foreach (QUAVIRA.Cad.Model.Entities.DxfGradientColor gradientColor in dxfColorGradient.GradientColors) {
				WriteValue(463, gradientColor.Value);
				WriteColor(63, gradientColor.Color);
			}

			WriteValue(470, dxfColorGradient.Name);
		}
	}

	/// <summary>
	/// Writes only the viewport's center, size, status and id, with a different subclass marker
	/// than WriteViewport.
	/// </summary>
	private void WriteViewportBasic(QUAVIRA.Cad.Model.Entities.DxfViewport viewport) {
		WriteEntityCommon(viewport);
		WriteSubclassMarker(global::StringLookup.GetString(104104));
		WritePoint3D(10, viewport.Center);
		WriteValue(40, viewport.Size.X);
		WriteValue(41, viewport.Size.Y);
		WriteInt16(68, viewport.Status);
		WriteValue(69, viewport.Id);
	}

	/// <summary>
	/// Writes the full viewport: view geometry, angles in degrees, frozen layer references, flags,
	/// UCS data, and, depending on version, shade plot and lighting fields.
	/// </summary>
	private void WriteViewport(QUAVIRA.Cad.Model.Entities.DxfViewport viewport) {
		WriteEntityCommon(viewport);
		WriteSubclassMarker(global::StringLookup.GetString(104091));
		WritePoint3D(10, viewport.Center);
		WriteValue(40, viewport.Size.X);
		WriteValue(41, viewport.Size.Y);
		WriteInt16(68, viewport.Status);
		WriteValue(69, viewport.Id);
		WritePoint2D(12, viewport.ViewCenter);
		WritePoint2D(13, viewport.SnapBasePoint);
		WriteVector2D(14, viewport.SnapSpacing);
		WriteVector2D(15, viewport.GridSpacing);
		WriteVector3D(16, viewport.Direction);
		WritePoint3D(17, viewport.Target);
		WriteValue(42, viewport.LensLength);
		WriteValue(43, viewport.FrontClipPlaneZValue);
		WriteValue(44, viewport.BackClipPlaneZValue);
		WriteValue(45, viewport.ViewHeight);
		WriteValue(50, viewport.SnapAngle * 57.29577951308232);
		WriteValue(51, viewport.TwistAngle * 57.29577951308232);
		WriteValue(72, viewport.CircleZoomPercentage);
		int frozenLayerCode;

		// The frozen-layer reference code is 341 when AcadVersionString equals either of two
		// looked-up strings, and 331 otherwise.
		if (
			model.Header.AcadVersionString == global::StringLookup.GetString(104078)
			|| model.Header.AcadVersionString == global::StringLookup.GetString(104055)
		) {
			frozenLayerCode = 341;
		} else {
			frozenLayerCode = 331;
		}

		foreach (global::QUAVIRA.Cad.Model.Tables.DxfLayer frozenLayer in viewport.FrozenLayers) {
			WriteObjectReference(frozenLayerCode, frozenLayer);
		}

		// Bit 32768 is always set on top of the stored StatusFlags.
		WriteValue(90, (int)viewport.StatusFlags | 32768);

		if (viewport.ClippingBoundaryEntity != null) {
			WriteObjectReference(340, viewport.ClippingBoundaryEntity);
		}

		WriteValue(1, viewport.PlotStyleSheetName);
		WriteValue(281, (byte)viewport.RenderMode);
		WriteValue(71, (short)(viewport.UcsPerViewport ? 1 : 0));
		WriteValue(74, (short)(viewport.DisplayUcsIcon ? 1 : 0));
		WritePoint3D(110, viewport.Ucs.Origin);
		WriteVector3D(111, viewport.Ucs.XAxis);
		WriteVector3D(112, viewport.Ucs.YAxis);

		// A UCS reference is written only when the UCS has a non-zero handle. It uses 345 for
		// orthographic type 0 and 346 otherwise.
		if (viewport.Ucs.Handle != 0UL) {
			if ((ushort)viewport.UcsOrthographicType == 0) {
				WriteObjectReference(345, viewport.Ucs);
			} else {
				WriteObjectReference(346, viewport.Ucs);
			}
		}

		WriteValue(79, (short)(ushort)viewport.UcsOrthographicType);
		WriteValue(146, viewport.Ucs.Elevation);

		if (version >= QUAVIRA.Cad.Model.DxfVersion.Dxf18) {
			WriteValue(170, (short)viewport.ShadePlotMode);
		}

		if (version >= QUAVIRA.Cad.Model.DxfVersion.Dxf21) {
			if (viewport.VisualStyle != null) {
				WriteObjectReference(348, viewport.VisualStyle);
			}

			WriteInt16Variant(61, viewport.MajorGridLineFrequency);
			WriteValue(292, viewport.UseDefaultLighting);
			WriteValue(282, (byte)viewport.DefaultLightingType);
			WriteValue(141, viewport.Brightness);
			WriteValue(142, viewport.Constrast);
			WriteColor(63, viewport.AmbientLightColor);

			if (viewport.Sun != null) {
				WriteObjectReference(361, viewport.Sun);
			}
		}
	}

	/// <summary>
	/// Writes a tolerance entity, or counts it as unsupported when the header lacks R13 entity
	/// support.
	/// </summary>
	private void WriteTolerance(QUAVIRA.Cad.Model.Entities.DxfTolerance tolerance) {
		if (!model.Header.SupportsR13Entities) {
			CountUnsupportedObject(tolerance.EntityType);
			return;
		}

		WriteEntityCommon(tolerance);
		WriteSubclassMarker(global::StringLookup.GetString(104048));

		// The dimension style name is written only when both the overrides and the style are
		// non-null.
		if (tolerance.DimensionStyleOverrides != null && tolerance.DimensionStyle != null) {
			WriteValue(3, tolerance.DimensionStyle.Name);
		}

		WritePoint3D(10, tolerance.InsertionPoint);
		WriteValue(1, tolerance.Text);
		WriteExtrusionIfNotDefault(tolerance.ZAxis);
		WriteVector3D(11, tolerance.XAxis);
	}

	/// <summary>
	/// Opens the objects section, drains objectQueue and closes it. Because Count is checked on
	/// every pass, objects queued while WriteObject runs are also written before the section ends.
	/// </summary>
	private void WriteObjectsSection() {
		WriteTag(CommonGroupValues.ZeroCodeValue01);
		WriteValue(2, global::StringLookup.GetString(104056));

		while (objectQueue.Count > 0) {
			QUAVIRA.Cad.Model.Objects.DxfObject dxfObject = objectQueue.Dequeue();
			WriteObject(dxfObject);
		}

		WriteTag(CommonGroupValues.ZeroCodeValue02);
	}

	/// <summary>
	/// Enqueues an object only if the header enables it and it has not been queued before.
	/// writtenObjects records it when it is queued, so repeated calls never add it twice.
	/// </summary>
	internal void QueueObject(QUAVIRA.Cad.Model.Objects.DxfObject dxfObject) {
		if (dxfObject.IsEnabledInHeader(model) && !writtenObjects.Contains(dxfObject)) {
			writtenObjects.Add(dxfObject);
			objectQueue.Enqueue(dxfObject);
		}
	}

	private void WriteDictionary(QUAVIRA.Cad.Model.Objects.DxfDictionary dictionary) {
		WriteObjectHeader(dictionary);
		WriteDictionaryEntries(dictionary);
	}

	/// <summary>
	/// Writes dictionary ownership settings when the header supports them, with 280 only when
	/// HardOwner is true, followed by name/reference pairs.
	/// </summary>
	private void WriteDictionaryEntries(QUAVIRA.Cad.Model.Objects.DxfDictionary dictionary) {
		WriteSubclassMarker(global::StringLookup.GetString(104032));

		if (model.Header.SupportsDictionaryOwnership) {
			if (dictionary.HardOwner) {
				WriteBoolAsByte(280, dictionary.HardOwner);
			}

			WriteValue(281, (byte)dictionary.DuplicateRecordCloning);
		}

		foreach (QUAVIRA.Cad.Model.Objects.IDictionaryEntry entry in dictionary.Entries) {
			// Null entries and entries whose value the header disables are skipped entirely, so
			// neither a name nor a reference is written for them.
			if (entry.Value != null && entry.Value.IsEnabledInHeader(model)) {
				WriteValue(3, entry.Name);

				// Hard references use code 360 and soft references use 350.
				if (entry.ValueReferenceIsHard) {
					WriteObjectReference(360, entry.Value);
				} else {
					WriteObjectReference(350, entry.Value);
				}
			}
		}
	}
}
