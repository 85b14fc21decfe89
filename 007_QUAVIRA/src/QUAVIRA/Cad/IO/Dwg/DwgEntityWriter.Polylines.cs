/*
 * Serialises polylines, polygon and polyface meshes, multilines, multiline text, multileaders and
 * points into the DWG bit stream through the visitor interfaces, using `writer` and choosing
 * fields by `version`. A polyline or mesh is written in a fixed order. Its `Visit` method writes
 * the header, the counts and the handle references the target version needs, then the parent's own
 * record. After that, a companion method writes each vertex or face record and finally the
 * sequence end. During that walk the shared `previousEntity` and `nextEntity` fields always name
 * the neighbours of the record being written. The caller's values are saved and restored around
 * the walk. Each child write is bracketed by `SetCurrentObject`, which allows only one registered
 * owner at a time.
 */
using System;

using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO.Dwg
{
  internal partial class DwgEntityWriter : IEntityVisitor, IObjectVisitor, DxfHatch.BoundaryPath.IEdgeVisitor
  {
    /// <summary>
    /// Faces are written by `WritePolyfaceFace`, which needs the owning mesh to register it as the
    /// current object. A face reached through the plain visitor path has no owner, so it is refused
    /// with an exception.
    /// </summary>
    public void Visit(DxfMeshFace entity)
    {
      throw new NotSupportedException("This method should never have been called.  DxfMeshFace needs to be special cased.");
    }

    /// <summary>
    /// Writes a PolyfaceMesh face.  The face's vertex indices needs to
    /// be adjusted by looking up the index of the referenced vertices.
    /// Unlike the other versions of this routine, this one has the entity (mesh)
    /// for which the face is for.
    /// </summary>
    private void WritePolyfaceFace(DxfPolyfaceMesh fmentity, DxfMeshFace entity)
    {
      // Registers the mesh as owner while the face is written. `SetCurrentObject` throws if
      // another owner is still registered, so this call must be matched by the reset at the end of
      // the method.
      SetCurrentObject(fmentity);
      WriteEntity(entity, false);

      // Exactly four corner slots are written. Slots past the last corner get 0, and corners
      // beyond the fourth are not written. A triangle, for example, writes its three indices and
      // then 0.
      int cornersCount = entity.Corners.Count;
      writer.WriteBitShort((short)(cornersCount > 0 ? GetCornerIndex(fmentity, entity.Corners[0]) : 0));
      writer.WriteBitShort((short)(cornersCount > 1 ? GetCornerIndex(fmentity, entity.Corners[1]) : 0));
      writer.WriteBitShort((short)(cornersCount > 2 ? GetCornerIndex(fmentity, entity.Corners[2]) : 0));
      writer.WriteBitShort((short)(cornersCount > 3 ? GetCornerIndex(fmentity, entity.Corners[3]) : 0));

      WriteObjectRecord(entity);

      // Clearing the owner is required before the next vertex, face or parent can register.
      // Without it the next `SetCurrentObject` call with an entity would throw.
      SetCurrentObject(null);
    }

    /// <summary>
    /// Enforces strict set and reset pairing for the owner of a sub-entity. Setting an entity
    /// requires that none is registered, and passing null requires that one is registered. Nested
    /// or unbalanced calls therefore throw instead of silently replacing the owner.
    /// </summary>
    private void SetCurrentObject(DxfEntity entity)
    {
      if(entity == null)
      {
        if(currentHandledObject == null)
          throw new Exception("Trying to reset current entity in writing stub but no current entity was registered.");
      }
      else if(currentHandledObject != null)
        throw new Exception("Trying to start writing entity for stub but there is a current entity registered.");
      currentHandledObject = entity;
    }

    /// <summary>
    /// Returns the one-based vertex index.  Negative if the edge starting at that corner is not visible.
    /// </summary>
    private short GetCornerIndex(DxfPolyfaceMesh pfm, DxfMeshFace.Corner co)
    {
      // Converts the zero-based vertex index to one-based and encodes a hidden edge as a negative
      // sign. For example, `VertexIndex` 2 gives 3 when the edge is visible and -3 when it is not.
      // Zero is never produced here, which leaves 0 free for the empty slots in
      // `WritePolyfaceFace`.
      short v = (short)(co.VertexIndex + 1);
      if(!co.EdgeVisible)
        v = (short)(-v);
      return v;
    }

    /// <summary>
    /// Used to write out vertices of polyline.
    /// </summary>
    /// <param name="a">The parent entity for the subentity (used to lookup default widths)</param>
    private void WriteVertex2D(DxfPolyline2DBase a, DxfVertex2D v, VertexFlags vertexFlags)
    {
      // Registers the polyline as owner. It is paired with the reset after the vertex record so
      // that the next vertex can register.
      SetCurrentObject(a);
      double w1, w2;
      WriteEntity(v, false);

      //write out our Vertex information
      writer.WriteByte((byte)((int)v.Flags | (int)vertexFlags));
      writer.WriteBitDouble(v.Position.X);                 // X
      writer.WriteBitDouble(v.Position.Y);                 // Y
      // The Z coordinate is always written as zero; the vertex position contributes only X and Y.
      writer.WriteBitDouble(0);                            // Z

      // A zero width on the vertex falls back to the polyline's default width. A vertex cannot
      // override a non-zero default with zero.
      w1 = (v.StartWidth == 0.0) ? a.DefaultStartWidth : v.StartWidth;
      w2 = (v.EndWidth == 0.0) ? a.DefaultEndWidth : v.EndWidth;
      // Equal non-zero widths are written as one negated value instead of two. Start and end 0.5
      // write just -0.5, while 0.5 and 0.75 write both values. 0 and 0 write two zeros, because
      // the shorthand needs a non-zero width.
      if(w1 != 0.0 && w2 == w1)
        writer.WriteBitDouble(-w1);
      else
      {
        writer.WriteBitDouble(w1);
        writer.WriteBitDouble(w2);
      }
      writer.WriteBitDouble(v.Bulge);

      // The vertex id is written only for versions after `Dxf21`, not for `Dxf21` itself.
      if(version > DxfVersion.Dxf21)
      {
        writer.WriteBitLong(v.VertexId);
      }

      writer.WriteBitDouble(v.TangentDirection);
      WriteObjectRecord(v);
      SetCurrentObject(null);
    }

    /// <summary>
    /// Used to write out the 3D vertices of a 3D polyline or polyface mesh or polygon mesh or poly spline mesh.
    /// </summary>
    /// <param name="dxfEntity">The parent entity for the vertex</param>
    private void WriteVertex3D(DxfEntity dxfEntity, DxfVertex3D vertex, VertexFlags vertexFlags)
    {
      // Registers the owning polyline or mesh; the reset at the end of the method must follow
      // before the next child registers.
      SetCurrentObject(dxfEntity);
      WriteEntity(vertex, false);

      //write out our Vertex information
      writer.WriteByte((byte)vertexFlags);
      writer.WriteBitPoint3D(vertex.Position);                 // X, Y, Z

      WriteObjectRecord(vertex);

      SetCurrentObject(null);
    }

    public void Visit(DxfMLeader entity)
    {
      // The multileader writes its own body through the entity, with this writer passed in; only
      // the closing record is written here.
      entity.WriteDwgData(this, false);
      WriteObjectRecord(entity);
    }

    public void Visit(DxfMLine entity)
    {
      WriteEntity(entity, false);
      writer.WriteBitDouble(entity.ScaleFactor);
      writer.WriteByte((byte)entity.Alignment);
      writer.WriteBitPoint3D(entity.StartPoint);
      writer.WriteVector3D(entity.ZAxis);
      // Closed multilines write 3 and open ones write 1.
      writer.WriteBitShort((short)(entity.Closed ? 3 : 1));
      // The element count comes from the first segment and is used for every segment. Each segment
      // must therefore hold at least that many elements, or the indexer throws. A multiline with
      // no segments writes 0 and no segment data.
      int elementCount = 0;
      if(entity.Segments.Count > 0)
        elementCount = entity.Segments[0].Elements.Count;
      // The count goes out as a single byte, so only its low 8 bits are kept.
      writer.WriteByte((byte)elementCount);
      int segmentCount = entity.Segments.Count;
      writer.WriteBitShort((short)segmentCount);
      for(int i = 0; i < segmentCount; i++)
      {
        DxfMLine.Segment segment = entity.Segments[i];
        writer.WriteBitPoint3D(segment.Position);
        writer.WriteVector3D(segment.Direction);
        writer.WriteVector3D(segment.MiterDirection);
        for(int j = 0; j < elementCount; j++)
        {
          DxfMLine.Segment.Element element = segment.Elements[j];
          int parameterCount = element.Parameters.Count;
          // Each element writes its parameter list and then its area fill list, each as a short
          // count followed by that many doubles.
          writer.WriteBitShort((short)parameterCount);
          int k;
          for(k = 0; k < parameterCount; k++)
            writer.WriteBitDouble(element.Parameters[k]);
          int afpCount = element.AreaFillParameters.Count;
          writer.WriteBitShort((short)afpCount);
          for(k = 0; k < afpCount; k++)
            writer.WriteBitDouble(element.AreaFillParameters[k]);
        }
      }
      // The style reference is written only after all segment data.
      writer.WriteHardPointerReference(entity.Style);

      WriteObjectRecord(entity);
    }

    public void Visit(DxfMText entity)
    {
      // Top-level text passes false for `isInnerText`, which `WriteMTextBody` hands on to
      // `WriteEntity`.
      WriteMTextBody(entity, false);
      WriteObjectRecord(entity);
    }

    /// <summary>
    /// Writes the text fields in order and adds fields by version. Rectangle height appears from
    /// `Dxf21`, line spacing from `Dxf15` and background fill from `Dxf18`. For versions after
    /// `Dxf27` an annotation context block with column data follows.
    /// </summary>
    private void WriteMTextBody(DxfMText entity, bool isInnerText)
    {
      WriteEntity(entity, isInnerText);
      writer.WriteBitPoint3D(entity.InsertionPoint);
      writer.WriteVector3D(entity.ZAxis);
      writer.WriteVector3D(entity.XAxis);
      writer.WriteBitDouble(entity.ReferenceRectangleWidth);
      if(version >= DxfVersion.Dxf21)
        writer.WriteBitDouble(entity.ReferenceRectangleHeight);
      writer.WriteBitDouble(entity.Height);
      writer.WriteBitShort((short)entity.AttachmentPoint);
      writer.WriteBitShort((short)entity.DrawingDirection);
      // The extents are computed from the model and the text rather than read from a stored field.
      // Height (`Delta.Y`) is written before width (`Delta.X`).
      Bounds2D bounds = entity.GetBounds(model, TextDefaults.EmptyLine);
      writer.WriteBitDouble(bounds.Delta.Y);
      writer.WriteBitDouble(bounds.Delta.X);
      writer.WriteString(entity.Text);
      writer.WriteHardPointerReference(entity.Style);
      if(version >= DxfVersion.Dxf15)
      {
        writer.WriteBitShort((short)entity.LineSpacingStyle);
        writer.WriteBitDouble(entity.LineSpacingFactor);
        // A constant false bit always follows the line spacing factor.
        writer.WriteBit(false);
      }
      if(version >= DxfVersion.Dxf18)
      {
        // The fill flags are narrowed to a byte before being written as a long, so only their low
        // 8 bits are kept.
        writer.WriteBitLong((byte)entity.BackgroundFillFlags);
        // Because `&&` binds tighter than `||`, fill data is written in two cases. One is when the
        // fill-colour flag is set in any `Dxf18`-or-later version. The other is when the frame
        // flag is set in a version after `Dxf27`.
        if((entity.BackgroundFillFlags & BackgroundFillFlags.UseBackgroundFillColor) != 0 ||
          version > DxfVersion.Dxf27 &&
          (entity.BackgroundFillFlags & BackgroundFillFlags.TextFrame) != 0)
        {
          // Fill data is required once either flag asks for it. The exception carries the entity
          // in its `Data` dictionary under the key "entity", so a handler can locate the object.
          if(entity.BackgroundFillInfo == null)
          {
            Exception exception = new Exception("The entity " + entity.Handle.ToString() + " is an MTEXT entity which claims to have a background fill (fill color or frame flag)." +
              " That can only be the case if the entity's BackgroundFillInfo member is filled in. It is currently null. This means the resulting DWG is surely bogus.");
            exception.Data.Add("entity", entity);
            throw exception;
          }
          writer.WriteBitDouble(entity.BackgroundFillInfo.BorderOffsetFactor);
          writer.WriteColor(entity.BackgroundFillInfo.Color);
          // Transparency is written as its raw data value cast to int.
          writer.WriteBitLong((int)entity.BackgroundFillInfo.Transparency.Data);
        }
      }
      if(version > DxfVersion.Dxf27)
      {
        // An annotative entity writes only a false bit here. The whole context block below is
        // written only for non-annotative text.
        if(entity.IsAnnotative)
          writer.WriteBit(false);
        else
        {
          writer.WriteBit(true);
          writer.WriteBitShort(entity.Version);
          writer.WriteBit(entity.DefaultFlag);
          writer.WriteHardPointerReference(entity.RegisteredApplication);
          // The attachment point is written a second time, here as a long rather than a short.
          writer.WriteBitLong((short)entity.AttachmentPoint);
          writer.WriteVector3D(entity.XAxis);
          writer.WriteBitPoint3D(entity.InsertionPoint);
          writer.WriteBitDouble(entity.ReferenceRectangleWidth);
          writer.WriteBitDouble(entity.ReferenceRectangleHeight);
          writer.WriteBitDouble(entity.BoxWidth);
          writer.WriteBitDouble(entity.BoxHeight);
          // Without column data, only a zero column type is written and none of the other column
          // fields.
          ColumnsData columnsData = entity.ColumnsData;
          if(columnsData == null)
          {
            writer.WriteBitShort(0);
          }
          else
          {
            writer.WriteBitShort((short)columnsData.ColumnType);
            // The column count is written whenever column data exists. The heights follow only for
            // dynamic columns without auto height; two static columns, for example, write count 2
            // and no heights.
            writer.WriteBitLong(columnsData.Columns.Count); // number of column heights
            writer.WriteBitDouble(columnsData.ColumnWidth);
            writer.WriteBitDouble(columnsData.Gutter);
            writer.WriteBit(columnsData.AutoHeight);
            writer.WriteBit(columnsData.FlowReversed);
            if(!columnsData.AutoHeight && columnsData.ColumnType == ColumnType.DynamicColumns)
            {
              foreach(ColumnData columnHeight in columnsData.Columns)
                writer.WriteBitDouble(columnHeight.Height);
            }
          }
        }
      }
    }

    public void Visit(DxfPoint entity)
    {
      WriteEntity(entity, false);
      writer.WriteBitPoint3D(entity.Position);
      writer.WriteBitThickness(entity.Thickness);
      writer.WriteVector3DDefault(entity.ZAxis);
      writer.WriteBitDouble(entity.XAxisAngle);
      WriteObjectRecord(entity);
    }

    /// <summary>
    /// Writes the mesh header and its own record, then all vertex and face records right after it.
    /// </summary>
    public void Visit(DxfPolyfaceMesh entity)
    {
      WriteEntity(entity, false);
      // Vertex and face counts are narrowed to shorts.
      writer.WriteBitShort((short)entity.Vertices.Count);
      writer.WriteBitShort((short)entity.Faces.Count);

      if(version >= DxfVersion.Dxf18)
      {
        // From `Dxf18`, the owned count is vertices plus faces, matching the length of the handle
        // list written below.
        writer.WriteBitLong(entity.Vertices.Count + entity.Faces.Count);
      }

      // `Dxf13` to `Dxf15` store only the first and last owned sub-entity as soft pointers,
      // treating vertices and then faces as one sequence. With 3 vertices and 2 faces, the first
      // is vertex 0 and the last is face 1. With no vertices the first is face 0, and with neither
      // both pointers are null.
      if(version >= DxfVersion.Dxf13 && version <= DxfVersion.Dxf15)
      {
        DxfHandledObject firstVertexOrFace = null;
        DxfHandledObject lastVertexOrFace = null;

        if(entity.Vertices.Count > 0)
        {
          firstVertexOrFace = entity.Vertices[0];
          lastVertexOrFace = entity.Vertices[entity.Vertices.Count - 1];
        }
        if(entity.Faces.Count > 0)
        {
          if(firstVertexOrFace == null)
            firstVertexOrFace = entity.Faces[0];
          lastVertexOrFace = entity.Faces[entity.Faces.Count - 1];
        }
        writer.WriteSoftPointerReference(firstVertexOrFace);
        writer.WriteSoftPointerReference(lastVertexOrFace);
      }

      // From `Dxf18`, every vertex and then every face is listed as an owned handle, in the same
      // order the records are written afterwards.
      if(version >= DxfVersion.Dxf18)
      {
        for(int i = 0; i < entity.Vertices.Count; i++)
        {
          writer.WriteHardOwnershipReference(entity.Vertices[i]);
        }
        for(int i = 0; i < entity.Faces.Count; i++)
        {
          writer.WriteHardOwnershipReference(entity.Faces[i]);
        }
      }
      writer.WriteHardOwnershipReference(entity.SeqEnd);
      WriteObjectRecord(entity);
      // Sub-entity records are written after the parent's record, so they follow it in the stream.
      WritePolyfaceVertices(entity);
    }

    /// <summary>
    /// Writes each vertex and then each face, staying one item behind the loop. When a record is
    /// written, `nextEntity` already names the following item and `previousEntity` the one before.
    /// The chain crosses from the last vertex to the first face. The caller's links are saved here
    /// and restored at the end.
    /// </summary>
    private void WritePolyfaceVertices(DxfPolyfaceMesh entity)
    {
      DxfEntity oldPE = previousEntity;
      DxfEntity oldNE = nextEntity;
      // The first child has no predecessor. `nextEntity` is assigned before every write, so it is
      // not cleared here.
      previousEntity = null;

      if(entity.Vertices.Count > 0)
      {
        int count = entity.Vertices.Count;
        DxfVertex3D previousVertex = entity.Vertices[0];

        for(int i = 1; i < count; i++)
        {
          DxfVertex3D vertex = entity.Vertices[i];
          nextEntity = vertex;
          // Every polyface vertex carries both the polygon mesh and polyface mesh vertex flags.
          WriteVertex3D(entity, previousVertex, VertexFlags.PolygonMeshVertex | VertexFlags.PolyfaceMeshVertex);
          previousEntity = previousVertex;
          previousVertex = vertex;
        }
        // The last vertex links forward to the first face, or to nothing when the mesh has no
        // faces.
        if(entity.Faces.Count > 0)
          nextEntity = entity.Faces[0];
        else
          nextEntity = null;
        WriteVertex3D(entity, previousVertex, VertexFlags.PolygonMeshVertex | VertexFlags.PolyfaceMeshVertex);
        previousEntity = previousVertex;
      }
      // With no vertices, `previousEntity` is still null here, so the first face has no
      // predecessor; otherwise it is the last vertex.
      if(entity.Faces.Count > 0)
      {
        int count = entity.Faces.Count;
        DxfMeshFace previousFace = entity.Faces[0];

        for(int i = 1; i < count; i++)
        {
          DxfMeshFace face = entity.Faces[i];
          nextEntity = face;
          WritePolyfaceFace(entity, previousFace);
          previousEntity = previousFace;
          previousFace = face;
        }
        nextEntity = null;
        WritePolyfaceFace(entity, previousFace);
      }
      // The sequence end is written even when there are no vertices or faces.
      WriteSequenceEnd(entity.SeqEnd);

      // Restoring the saved links lets the enclosing writer continue its own neighbour chain after
      // this nested sequence.
      previousEntity = oldPE;
      nextEntity = oldNE;
    }

    public void Visit(DxfPolygonMesh entity)
    {
      WriteEntity(entity, false);
      // The mesh flags are OR-ed with 16 before being written.
      writer.WriteBitShort((short)(16 | (int)entity.Flags));
      writer.WriteBitShort(0);
      // Only the M and N counts come from the mesh; the shorts around them are written as zero.
      writer.WriteBitShort((short)entity.MVertexCount);
      writer.WriteBitShort((short)entity.NVertexCount);
      writer.WriteBitShort(0);
      writer.WriteBitShort(0);

      int vertexCount = entity.Vertices.Count;
      if(version >= DxfVersion.Dxf18)
      {
        writer.WriteBitLong(vertexCount);
      }

      // For `Dxf13` to `Dxf15`, the first and last vertices are stored as soft pointers, both null
      // for an empty mesh.
      if(version >= DxfVersion.Dxf13 && version <= DxfVersion.Dxf15)
      {
        DxfVertex3D firstVertex = null;
        DxfVertex3D lastVertex = null;

        if(entity.Vertices.Count > 0)
        {
          firstVertex = entity.Vertices[0];
          lastVertex = entity.Vertices[entity.Vertices.Count - 1];
        }
        writer.WriteSoftPointerReference(firstVertex);
        writer.WriteSoftPointerReference(lastVertex);
      }

      if(version >= DxfVersion.Dxf18)
      {
        foreach(DxfVertex3D vertex in entity.Vertices)
          writer.WriteHardOwnershipReference(vertex);
      }

      writer.WriteHardOwnershipReference(entity.SeqEnd);
      WriteObjectRecord(entity);
      // Vertex records follow the parent's record in the stream.
      WritePolygonMeshVertices(entity);
    }

    /// <summary>
    /// Walks the vertices one step behind, so each vertex is written when its successor is reached;
    /// the last one is written after the loop with no successor. Vertices A, B and C are written as
    /// A (previous null, next B), then B (previous A, next C), then C (previous B, next null).
    /// </summary>
    private void WritePolygonMeshVertices(DxfPolygonMesh entity)
    {
      DxfEntity oldPE = previousEntity;
      DxfEntity oldNE = nextEntity;
      previousEntity = null;
      nextEntity = null;

      DxfEntity previousVertex = null;
      VertexFlags vertexFlags = VertexFlags.PolygonMeshVertex; // The vertex flags says it's a polygon mesh vertex.

      foreach(DxfVertex3D vertex in entity.Vertices)
      {
        nextEntity = vertex;
        if(previousVertex != null)
        {
          WriteVertex3D(entity, (DxfVertex3D)previousVertex, vertexFlags);
        }
        previousEntity = previousVertex;
        previousVertex = nextEntity;
      }

      // An empty mesh writes no vertices but still writes the sequence end.
      if(previousVertex != null)
      {
        nextEntity = null;
        WriteVertex3D(entity, (DxfVertex3D)previousVertex, vertexFlags);
      }

      WriteSequenceEnd(entity.SeqEnd);

      previousEntity = oldPE;
      nextEntity = oldNE;
    }

    public void Visit(DxfPolygonSplineMesh entity)
    {
      WriteEntity(entity, false);
      // The mesh flags are OR-ed with 20 here, a different constant from the plain polygon mesh.
      writer.WriteBitShort((short)(20 | (int)entity.Flags));
      writer.WriteBitShort((short)entity.SplineType); // Spline type
      writer.WriteBitShort((short)entity.MControlPointCount);
      writer.WriteBitShort((short)entity.NControlPointCount);
      writer.WriteBitShort((short)entity.SmoothSurfaceMDensity);
      writer.WriteBitShort((short)entity.SmoothSurfaceNDensity);

      // The owned count includes both control points and approximation points.
      int vertexCount = entity.ControlPoints.Count + entity.ApproximationPoints.Count;
      if(version >= DxfVersion.Dxf18)
      {
        writer.WriteBitLong(vertexCount);
      }

      // First and last come from the control points when any exist. The approximation points are
      // used only where the control list supplies none.
      if(version >= DxfVersion.Dxf13 && version <= DxfVersion.Dxf15)
      {
        DxfVertex3D firstVertex = null;
        DxfVertex3D lastVertex = null;

        if(entity.ControlPoints.Count > 0)
        {
          firstVertex = entity.ControlPoints[0];
          lastVertex = entity.ControlPoints[entity.ControlPoints.Count - 1];
        }
        if(entity.ApproximationPoints.Count > 0)
        {
          if(firstVertex == null)
            firstVertex = entity.ApproximationPoints[0];
          if(lastVertex == null)
            lastVertex = entity.ApproximationPoints[entity.ApproximationPoints.Count - 1];
        }

        writer.WriteSoftPointerReference(firstVertex);
        writer.WriteSoftPointerReference(lastVertex);
      }

      if(version >= DxfVersion.Dxf18)
      {
        // From `Dxf18`, control point handles are listed first, then approximation point handles.
        foreach(DxfVertex3D vertex in entity.ControlPoints)
          writer.WriteHardOwnershipReference(vertex);
        foreach(DxfVertex3D vertex in entity.ApproximationPoints)
          writer.WriteHardOwnershipReference(vertex);
      }

      writer.WriteHardOwnershipReference(entity.SeqEnd);
      WriteObjectRecord(entity);
      // Vertex records follow the parent's record in the stream.
      WriteSplineMeshVertices(entity);
    }

    /// <summary>
    /// Writes control point 0 first, then all approximation points, then control points 1 onward,
    /// each flagged by its role. `nextEntity` always names the record written after the current
    /// one. The chain therefore runs from control point 0 into the approximation points and back to
    /// control point 1.
    /// </summary>
    private void WriteSplineMeshVertices(DxfPolygonSplineMesh entity)
    {
      DxfEntity oldPE = previousEntity;
      DxfEntity oldNE = nextEntity;
      previousEntity = null;
      nextEntity = null;

      DxfEntity previousVertex;

      if(entity.ControlPoints.Count > 0)
      {
        previousVertex = entity.ControlPoints[0];
        // Control point 0 links forward to the first approximation point if there is one,
        // otherwise to control point 1. With a single control point and no approximation points it
        // stays null.
        if(entity.ApproximationPoints.Count > 0)
          nextEntity = entity.ApproximationPoints[0];
        else if(entity.ControlPoints.Count > 1)
          nextEntity = entity.ControlPoints[1];
        VertexFlags vertexFlags = VertexFlags.PolygonMeshVertex | VertexFlags.SplineFrameControlPoint;
        WriteVertex3D(entity, (DxfVertex3D)previousVertex, vertexFlags);
        previousEntity = previousVertex;
      }

      DxfEntity previousAVertex = null;
      VertexFlags vertexFlagsA = VertexFlags.PolygonMeshVertex | VertexFlags.SplineVertexCreated; // The vertex flags says it's a polygon mesh vertex, created by spline fitting.

      bool first = true;

      // The first approximation point is only remembered. Each later one triggers the write of its
      // predecessor, and the final one is written after the loop.
      foreach(DxfVertex3D vertex in entity.ApproximationPoints)
      {
        nextEntity = vertex;
        if(first)
        {
          first = false;
        }
        else
        {
          WriteVertex3D(entity, (DxfVertex3D)previousAVertex, vertexFlagsA);
          previousEntity = previousAVertex;
        }
        previousAVertex = nextEntity;
      }

      if(previousAVertex != null)
      {
        // The last approximation point links forward to control point 1, the next record written.
        if(entity.ControlPoints.Count > 1)
          nextEntity = entity.ControlPoints[1];
        else
          nextEntity = null;
        WriteVertex3D(entity, (DxfVertex3D)previousAVertex, vertexFlagsA);
        previousEntity = previousAVertex;
      }

      {
        DxfEntity previousCVertex = null;
        VertexFlags vertexFlagsC = VertexFlags.PolygonMeshVertex | VertexFlags.SplineFrameControlPoint; // The vertex flags says it's a polygon mesh vertex, and spline frame.

        int i = 0;

        // Index 0 was written already and index 1 is only remembered, so writes start at index 2
        // with the predecessor; the last point is written after the loop. With control points C0
        // to C3, for example, this block writes C1, C2 and C3 in turn.
        foreach(DxfVertex3D vertex in entity.ControlPoints)
        {
          if(i > 0)
          {
            nextEntity = vertex;
            if(i > 1)
            {
              WriteVertex3D(entity, (DxfVertex3D)previousCVertex, vertexFlagsC);
              previousEntity = previousCVertex;
            }
            previousCVertex = nextEntity;
          }
          i++;
        }

        if(previousCVertex != null)
        {
          nextEntity = null;
          WriteVertex3D(entity, (DxfVertex3D)previousCVertex, vertexFlagsC);
        }

        // The sequence end is written even when both lists are empty.
        WriteSequenceEnd(entity.SeqEnd);

        previousEntity = oldPE;
        nextEntity = oldNE;
      }
    }

    public void Visit(DxfPolyline2D entity)
    {
      WriteEntity(entity, false);
      writer.WriteBitShort((short)entity.Flags);
      // The short after the flags is zero here; the spline variant writes its spline type in the
      // same slot.
      writer.WriteBitShort(0);
      writer.WriteBitDouble(entity.DefaultStartWidth);
      writer.WriteBitDouble(entity.DefaultEndWidth);
      writer.WriteBitThickness(entity.Thickness);
      writer.WriteBitDouble(entity.Elevation);
      writer.WriteVector3DDefault(entity.ZAxis);
      int vertexCount = entity.Vertices.Count;
      if(version >= DxfVersion.Dxf18)
      {
        writer.WriteBitLong(vertexCount);
      }
      // For `Dxf13` to `Dxf15`, the first and last vertices are stored as soft pointers, both null
      // when there are no vertices.
      if(version >= DxfVersion.Dxf13 && version <= DxfVersion.Dxf15)
      {
        DxfVertex2D firstVertex = null;
        DxfVertex2D lastVertex = null;

        if(entity.Vertices.Count > 0)
        {
          firstVertex = entity.Vertices[0];
          lastVertex = entity.Vertices[entity.Vertices.Count - 1];
        }

        writer.WriteSoftPointerReference(firstVertex);
        writer.WriteSoftPointerReference(lastVertex);
      }
      // From `Dxf18`, each vertex is listed as an owned handle in the order the records follow.
      if(version >= DxfVersion.Dxf18)
      {
        for(int i = 0; i < vertexCount; i++)
        {
          writer.WriteHardOwnershipReference(entity.Vertices[i]);
        }
      }
      writer.WriteHardOwnershipReference(entity.SeqEnd);
      WriteObjectRecord(entity);
      // Vertex records follow the parent's record in the stream.
      WritePolyline2DVertices(entity);
    }

    /// <summary>
    /// Uses the same one-behind walk as the polygon mesh. With no vertices the neighbour links are
    /// left untouched and only the sequence end is written.
    /// </summary>
    private void WritePolyline2DVertices(DxfPolyline2D entity)
    {
      int vertexCount = entity.Vertices.Count;
      if(vertexCount > 0)
      {
        DxfEntity oldPE = previousEntity;
        DxfEntity oldNE = nextEntity;
        previousEntity = null;
        nextEntity = null;

        DxfEntity previousVertex = entity.Vertices[0];

        for(int i = 1; i < vertexCount; i++)
        {
          nextEntity = entity.Vertices[i];
          // Plain vertices pass no role flags, so only the vertex's own flags reach the flag byte.
          WriteVertex2D(entity, (DxfVertex2D)previousVertex, 0);
          previousEntity = previousVertex;
          previousVertex = nextEntity;
        }

        if(previousVertex != null)
        {
          nextEntity = null;
          WriteVertex2D(entity, (DxfVertex2D)previousVertex, 0);
        }

        previousEntity = oldPE;
        nextEntity = oldNE;
      }
      WriteSequenceEnd(entity.SeqEnd);
    }

    public void Visit(DxfPolyline2DSpline entity)
    {
      WriteEntity(entity, false);
      writer.WriteBitShort((short)entity.Flags);
      writer.WriteBitShort((short)entity.SplineType);
      writer.WriteBitDouble(entity.DefaultStartWidth);
      writer.WriteBitDouble(entity.DefaultEndWidth);
      writer.WriteBitThickness(entity.Thickness);
      writer.WriteBitDouble(entity.Elevation);
      writer.WriteVector3DDefault(entity.ZAxis);
      // The owned count includes both control points and approximation points.
      int vertexCount = entity.ControlPoints.Count + entity.ApproximationPoints.Count;
      if(version >= DxfVersion.Dxf18)
      {
        writer.WriteBitLong(vertexCount);
      }
      // First and last come from the control points when any exist, falling back to the
      // approximation points.
      if(version >= DxfVersion.Dxf13 && version <= DxfVersion.Dxf15)
      {
        DxfVertex2D firstVertex = null;
        DxfVertex2D lastVertex = null;

        if(entity.ControlPoints.Count > 0)
        {
          firstVertex = entity.ControlPoints[0];
          lastVertex = entity.ControlPoints[entity.ControlPoints.Count - 1];
        }
        if(entity.ApproximationPoints.Count > 0)
        {
          if(firstVertex == null)
            firstVertex = entity.ApproximationPoints[0];
          if(lastVertex == null)
            lastVertex = entity.ApproximationPoints[entity.ApproximationPoints.Count - 1];
        }

        writer.WriteSoftPointerReference(firstVertex);
        writer.WriteSoftPointerReference(lastVertex);
      }
      if(version >= DxfVersion.Dxf18)
      {
        foreach(DxfVertex2D vertex in entity.ControlPoints)
          writer.WriteHardOwnershipReference(vertex);
        foreach(DxfVertex2D vertex in entity.ApproximationPoints)
          writer.WriteHardOwnershipReference(vertex);
      }
      writer.WriteHardOwnershipReference(entity.SeqEnd);
      WriteObjectRecord(entity);
      // Vertex records follow the parent's record in the stream.
      WriteSpline2DVertices(entity);
    }

    /// <summary>
    /// Uses the same record order as `WriteSplineMeshVertices`: control point 0, the approximation
    /// points, then control points 1 onward. At the end of each stage, `nextEntity` already holds
    /// the first item of the next stage, and that value seeds the next stage's predecessor.
    /// </summary>
    private void WriteSpline2DVertices(DxfPolyline2DSpline entity)
    {
      DxfEntity oldPE = previousEntity;
      DxfEntity oldNE = nextEntity;
      previousEntity = null;
      nextEntity = null;

      DxfEntity previousVertex;

      if(entity.ControlPoints.Count > 0)
      {
        previousVertex = entity.ControlPoints[0];
        if(entity.ApproximationPoints.Count > 0)
          nextEntity = entity.ApproximationPoints[0];
        else if(entity.ControlPoints.Count > 1)
          nextEntity = entity.ControlPoints[1];
        else
          nextEntity = null;
        WriteVertex2D(entity, (DxfVertex2D)previousVertex, VertexFlags.SplineFrameControlPoint);
        previousEntity = previousVertex;
      }
      else if(entity.ApproximationPoints.Count > 0)
        nextEntity = entity.ApproximationPoints[0];

      int approximationVertexCount = entity.ApproximationPoints.Count;
      if(approximationVertexCount > 0)
      {
        // In every path that reaches this line, `nextEntity` holds the first approximation point,
        // so the walk starts from it.
        DxfEntity previousAVertex = nextEntity;

        for(int i = 1; i < approximationVertexCount; i++)
        {
          nextEntity = entity.ApproximationPoints[i];
          WriteVertex2D(entity, (DxfVertex2D)previousAVertex, VertexFlags.SplineVertexCreated);
          previousEntity = previousAVertex;
          previousAVertex = nextEntity;
        }

        if(previousAVertex != null)
        {
          if(entity.ControlPoints.Count > 1)
            nextEntity = entity.ControlPoints[1];
          else
            nextEntity = null;
          WriteVertex2D(entity, (DxfVertex2D)previousAVertex, VertexFlags.SplineVertexCreated);
        }
        // `previousEntity` becomes the last approximation point, so control point 1 links back to
        // it.
        previousEntity = previousAVertex;
      }

      int controlVertexCount = entity.ControlPoints.Count;
      if(controlVertexCount > 1)
      {
        // `nextEntity` is control point 1 here. It was set at the start when there are no
        // approximation points, or after the last approximation point otherwise.
        DxfEntity previousCVertex = nextEntity;

        // Control point 0 is already written and point 1 seeds the walk, so the loop starts at
        // index 2. The last point is written after the loop with no successor.
        for(int i = 2; i < controlVertexCount; i++)
        {
          nextEntity = entity.ControlPoints[i];
          WriteVertex2D(entity, (DxfVertex2D)previousCVertex, VertexFlags.SplineFrameControlPoint);
          previousEntity = previousCVertex;
          previousCVertex = nextEntity;
        }
        if(previousCVertex != null)
        {
          nextEntity = null;
          WriteVertex2D(entity, (DxfVertex2D)previousCVertex, VertexFlags.SplineFrameControlPoint);
        }
      }

      // The sequence end is written even when both lists are empty.
      WriteSequenceEnd(entity.SeqEnd);

      previousEntity = oldPE;
      nextEntity = oldNE;
    }

    public void Visit(DxfPolyline3D entity)
    {
      WriteEntity(entity, false);
      // A zero byte is written before the closed flag byte, which is 1 when closed and 0
      // otherwise.
      writer.WriteByte(0);
      byte crossingFlags = (byte)(entity.Closed ? 1 : 0);
      writer.WriteByte(crossingFlags);
      int vertexCount = entity.Vertices.Count;
      if(version >= DxfVersion.Dxf18)
      {
        writer.WriteBitLong(vertexCount);
      }
      // For `Dxf13` to `Dxf15`, the first and last vertices are stored as soft pointers, both null
      // when there are no vertices.
      if(version >= DxfVersion.Dxf13 && version <= DxfVersion.Dxf15)
      {
        DxfVertex3D firstVertex = null;
        DxfVertex3D lastVertex = null;

        if(entity.Vertices.Count > 0)
        {
          firstVertex = entity.Vertices[0];
          lastVertex = entity.Vertices[entity.Vertices.Count - 1];
        }

        writer.WriteSoftPointerReference(firstVertex);
        writer.WriteSoftPointerReference(lastVertex);
      }
      if(version >= DxfVersion.Dxf18)
      {
        foreach(DxfVertex3D vertex in entity.Vertices)
          writer.WriteHardOwnershipReference(vertex);
      }
      writer.WriteHardOwnershipReference(entity.SeqEnd);
      WriteObjectRecord(entity);
      // Vertex records follow the parent's record in the stream.
      WritePolyline3DVertices(entity);
    }

    /// <summary>
    /// Uses the same one-behind walk as the 2D polyline. With no vertices the neighbour links stay
    /// untouched and only the sequence end is written.
    /// </summary>
    private void WritePolyline3DVertices(DxfPolyline3D entity)
    {
      int vertexCount = entity.Vertices.Count;
      if(vertexCount > 0)
      {
        DxfEntity oldPE = previousEntity;
        DxfEntity oldNE = nextEntity;
        previousEntity = null;
        nextEntity = null;

        DxfEntity previousVertex = entity.Vertices[0];

        for(int i = 1; i < vertexCount; i++)
        {
          nextEntity = entity.Vertices[i];
          // No role flags are passed, so a zero flag byte is written for each vertex.
          WriteVertex3D(entity, (DxfVertex3D)previousVertex, 0);
          previousEntity = previousVertex;
          previousVertex = nextEntity;
        }

        if(previousVertex != null)
        {
          nextEntity = null;
          WriteVertex3D(entity, (DxfVertex3D)previousVertex, 0);
        }

        previousEntity = oldPE;
        nextEntity = oldNE;
      }

      WriteSequenceEnd(entity.SeqEnd);
    }

    public void Visit(DxfPolyline3DSpline entity)
    {
      WriteEntity(entity, false);
      // The spline type goes out as a byte, followed by the closed flag byte (1 when closed, 0
      // otherwise).
      writer.WriteByte((byte)entity.SplineType);
      byte crossingFlags = (byte)(entity.Closed ? 1 : 0);
      writer.WriteByte(crossingFlags);
      // The owned count includes both control points and approximation points.
      int vertexCount = entity.ControlPoints.Count + entity.ApproximationPoints.Count;
      if(version >= DxfVersion.Dxf18)
      {
        writer.WriteBitLong(vertexCount);
      }
      // First and last come from the control points when any exist, falling back to the
      // approximation points.
      if(version >= DxfVersion.Dxf13 && version <= DxfVersion.Dxf15)
      {
        DxfVertex3D firstVertex = null;
        DxfVertex3D lastVertex = null;

        if(entity.ControlPoints.Count > 0)
        {
          firstVertex = entity.ControlPoints[0];
          lastVertex = entity.ControlPoints[entity.ControlPoints.Count - 1];
        }
        if(entity.ApproximationPoints.Count > 0)
        {
          if(firstVertex == null)
            firstVertex = entity.ApproximationPoints[0];
          if(lastVertex == null)
            lastVertex = entity.ApproximationPoints[entity.ApproximationPoints.Count - 1];
        }

        writer.WriteSoftPointerReference(firstVertex);
        writer.WriteSoftPointerReference(lastVertex);
      }
      if(version >= DxfVersion.Dxf18)
      {
        foreach(DxfVertex3D vertex in entity.ControlPoints)
          writer.WriteHardOwnershipReference(vertex);
        foreach(DxfVertex3D vertex in entity.ApproximationPoints)
          writer.WriteHardOwnershipReference(vertex);
      }
      writer.WriteHardOwnershipReference(entity.SeqEnd);
      WriteObjectRecord(entity);
      // Vertex records and the sequence end follow the parent's record in the stream.
      WriteSplineVertices(entity);
    }
  }
}
