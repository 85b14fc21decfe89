/*
 * Builders that run in a later resolution step of a DXF read and turn numeric handles stored while
 * parsing into links between model objects. Each keeps the handles it collected, and in
 * ResolveReferences it first calls the base resolution and then looks those handles up through the
 * reader context. Polyline and mesh builders gather vertices in one of two ways: by walking the
 * entity sequence from a first to a last vertex handle, or, when no first handle was set, from an
 * explicit handle list. They then attach a sequence-end object. The remaining builders link shape
 * styles, register text styles in the model with duplicate repair, pair entities with sort handles
 * and connect a table's start block, reporting bad references mostly as DxfMessage entries. Two
 * entity subclasses expose polyline flag bits as boolean properties.
 */
namespace QUAVIRA.Cad.IO.Builders;

using System;
using System.Collections.Generic;
using global::QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using global::QUAVIRA.Cad.Model.Tables;

/// <summary>Resolves the references of a polyface mesh.</summary>
internal class PolyfaceMeshLinks : EntityBuilder
{
	/// <inheritdoc/>
	public PolyfaceMeshLinks(DxfPolyfaceMesh result)
		: base(result)
	{
	}

	/// <summary>Handle of first vertex in the entity sequence.</summary>
	public ulong FirstVertexHandle
	{
		get => this.firstVertexHandle;
		set => this.firstVertexHandle = value;
	}

	/// <summary>Handle of last vertex in the entity sequence.</summary>
	public ulong LastVertexHandle
	{
		get => this.lastVertexHandle;
		set => this.lastVertexHandle = value;
	}

	/// <summary>Vertex handles.</summary>
	public List<ulong> VertexHandles
	{
		// Created on first read, so the field stays null until a parser asks for the list;
		// ResolveReferences reads the field directly and treats a never-touched list as absent
		// without allocating one.
		get => this.vertexHandles ??= [];
	}

	/// <summary>Handle of end of sequence marker.</summary>
	public ulong SequenceEndHandle
	{
		get => this.sequenceEndHandle;
		set => this.sequenceEndHandle = value;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		// Base resolution runs before any vertex is attached, so whatever the base class links for
		// the mesh entity is in place first.
		base.ResolveReferences(context);
		DxfPolyfaceMesh polyMesh = (DxfPolyfaceMesh)Entity;
		if (polyMesh != null)
		{
			// A nonzero first handle selects the sequence walk and takes precedence over
			// VertexHandles; zero means the vertices were listed individually, if at all.
			if (firstVertexHandle != 0)
			{
				// Traverse sequence from first to last vertex, and add each
				// element that's a vertex to the mesh vertices, and
				// element that's a mesh face to the faces.
				ulong lastVertexHandle = this.lastVertexHandle;
				// The walk runs twice over the same range. This first pass collects only vertices,
				// so that when faces are read in the second pass, Vertices.Count already covers
				// every vertex of the sequence and a face naming a vertex that appears after it is
				// not taken for an out-of-range index.
				EntityBuilder vertex = context.FindReferenceBuilder(firstVertexHandle);
				// Stops when the next-builder lookup yields null, or right after the builder whose
				// handle equals the last vertex handle, so the last vertex itself is still
				// processed.
				while (vertex != null)
				{
					AddVertex(polyMesh, vertex);
					if (vertex.HandledObject.Handle == lastVertexHandle)
					{
						break;
					}

					vertex = context.FindNextReferenceBuilder(vertex);
				}

				// Second pass restarts from the first handle; builders that are not mesh faces
				// fall through the type test in AddFaceOrRepairMissingVertexIndex and are ignored.
				vertex = context.FindReferenceBuilder(firstVertexHandle);
				while (vertex != null)
				{
					AddFaceOrRepairMissingVertexIndex(context, polyMesh, vertex);
					if (vertex.HandledObject.Handle == lastVertexHandle)
					{
						break;
					}

					vertex = context.FindNextReferenceBuilder(vertex);
				}
			}
			else if (vertexHandles != null)
			{
				// Same two-pass order as the sequence walk: vertices from every listed handle
				// first, faces second. A handle that resolves to no builder passes null, which
				// both helpers skip through their type tests.
				for (int i = 0; i < vertexHandles.Count; i++)
				{
					ulong vertexHandle = vertexHandles[i];
					AddVertex(polyMesh, context.FindReferenceBuilder(vertexHandle));
				}

				for (int i = 0; i < vertexHandles.Count; i++)
				{
					ulong vertexHandle = vertexHandles[i];
					AddFaceOrRepairMissingVertexIndex(context, polyMesh, context.FindReferenceBuilder(vertexHandle));
				}
			}
		}

		// The sequence end is linked regardless of which vertex path ran; a handle that does not
		// resolve to a DxfSequenceEnd leaves SeqEnd as it was.
		if (sequenceEndHandle != 0)
		{
			DxfSequenceEnd seqEnd = context.GetHandledObject<DxfSequenceEnd>(sequenceEndHandle);
			if (seqEnd != null)
                polyMesh.SeqEnd = seqEnd;
		}
	}

	/// <summary>
	/// Anything other than a VertexBuilder, including null and mesh face builders, is ignored, so
	/// the order of Vertices follows the order in which vertex builders are met.
	/// </summary>
	private static void AddVertex(DxfPolyfaceMesh polyfaceMesh, EntityBuilder builder)
	{
		VertexBuilder vertex = builder as VertexBuilder;
		if (vertex != null)
		{
			polyfaceMesh.Vertices.Add((DxfVertex3D)vertex.Entity);
		}
	}

	/// <summary>
	/// Converts up to four signed 1-based corner indices of a face builder into zero-based corners
	/// and adds the face to the mesh only if every nonzero index is in range. Zero marks an unused
	/// corner and is skipped.
	/// </summary>
	private void AddFaceOrRepairMissingVertexIndex(DxfReaderBase context, DxfPolyfaceMesh polyfaceMesh, EntityBuilder builder)
	{
		MeshFaceBuilder faceVertex = builder as MeshFaceBuilder;
		if (faceVertex != null)
		{
			DxfMeshFace face = (DxfMeshFace)faceVertex.Entity;
			if (faceVertex.VertexIndex1 != 0)
			{
				// Example: a stored index of -3 gives Abs 3, minus 1, so corner index 2, with the
				// second Corner argument false because the stored value is negative; a stored 3
				// gives the same index with true.
				short vertexIndex = (short)(Math.Abs((int)faceVertex.VertexIndex1) - 1);
				// On the first out-of-range index the repair path runs and the method returns, so
				// the face is not added to Faces even though earlier corners were already appended
				// to it. With 4 vertices, a stored 5 or -5 gives 4 and fails.
				if (vertexIndex >= polyfaceMesh.Vertices.Count)
				{
					this.RepairMissingPolyfaceVertex(context, polyfaceMesh, faceVertex.VertexIndex1);
					return;
				}

				face.Corners.Add(new DxfMeshFace.Corner(vertexIndex, faceVertex.VertexIndex1 > 0));
			}

			if (faceVertex.VertexIndex2 != 0)
			{
				short vertexIndex = (short)(Math.Abs((int)faceVertex.VertexIndex2) - 1);
				if (vertexIndex >= polyfaceMesh.Vertices.Count)
				{
					this.RepairMissingPolyfaceVertex(context, polyfaceMesh, faceVertex.VertexIndex2);
					return;
				}

				face.Corners.Add(new DxfMeshFace.Corner(vertexIndex, faceVertex.VertexIndex2 > 0));
			}

			if (faceVertex.VertexIndex3 != 0)
			{
				short vertexIndex = (short)(Math.Abs((int)faceVertex.VertexIndex3) - 1);
				if (vertexIndex >= polyfaceMesh.Vertices.Count)
				{
					this.RepairMissingPolyfaceVertex(context, polyfaceMesh, faceVertex.VertexIndex3);
					return;
				}

				face.Corners.Add(new DxfMeshFace.Corner(vertexIndex, faceVertex.VertexIndex3 > 0));
			}

			if (faceVertex.VertexIndex4 != 0)
			{
				short vertexIndex = (short)(Math.Abs((int)faceVertex.VertexIndex4) - 1);
				if (vertexIndex >= polyfaceMesh.Vertices.Count)
				{
					this.RepairMissingPolyfaceVertex(context, polyfaceMesh, faceVertex.VertexIndex4);
					return;
				}

				face.Corners.Add(new DxfMeshFace.Corner(vertexIndex, faceVertex.VertexIndex4 > 0));
			}

			// Reached only when no corner failed the range check; a face with all four indices
			// zero is still added, with no corners.
			polyfaceMesh.Faces.Add(face);
		}
	}

	/// <summary>
	/// Handles a missing polyface vertex: the mesh is excluded from its block,
	/// this builder is unflagged and an error is reported.
	/// </summary>
	/// <param name="context">Read context.</param>
	/// <param name="polyfaceMesh">The polyface mesh to which the vertex index is not valid.</param>
	/// <param name="missingVertexIndex">Signed 1-based vertex index.</param>
	private void RepairMissingPolyfaceVertex(DxfReaderBase context, DxfPolyfaceMesh polyfaceMesh, int missingVertexIndex)
	{
		// Only an owner that is a block is handled; that block's content builder is looked up by
		// the block handle, cast without a type test, and told to exclude the mesh.
		DxfBlock block = polyfaceMesh.OwnerObjectSoftReference as DxfBlock;
		if (block != null)
		{
			BlockContentBuilder blockContentBuilder = (BlockContentBuilder)context.FindBuilderByHandle(block.Handle);
			blockContentBuilder.ExcludeEntity(polyfaceMesh);
		}

		// Cleared on each call, whether or not the mesh had a block owner.
		this.IsFlagged = false;
		// The message carries the signed 1-based index as stored, not the converted zero-based
		// one.
		DxfMessage message = new DxfMessage(DxfStatus.InvalidMeshFaceVertexIndex, Severity.Error, nameof(DxfPolyfaceMesh) + " contains wrong vertex indices", polyfaceMesh);
		message.Parameters.Add(DxfMessage.k_VertexIndexStr, missingVertexIndex);
		context.Messages.Add(message);
	}

	/// <summary>
	/// For each handle field below, zero means not set; the tests in ResolveReferences rely on
	/// that.
	/// </summary>
	private ulong firstVertexHandle;
	private ulong lastVertexHandle;
	private List<ulong> vertexHandles;
	private ulong sequenceEndHandle;
}

/// <summary>Resolves the references of polygon meshes, see DxfPolygonMesh and DxfPolygonSplineMesh.</summary>
internal class PolygonMeshLinks : EntityBuilder
{
	/// <inheritdoc/>
	public PolygonMeshLinks(DxfPolygonMeshBase result)
		: base(result)
	{
	}

	/// <summary>Number of vertices or control points in m direction.</summary>
	public ushort MCount
	{
		get => this.mCount;
		set => this.mCount = value;
	}

	/// <summary>Number of vertices or control points in n direction.</summary>
	public ushort NCount
	{
		get => this.nCount;
		set => this.nCount = value;
	}

	/// <summary>Smooth surface density in m direction.</summary>
	public ushort MDensity
	{
		get => this.mDensity;
		set => this.mDensity = value;
	}

	/// <summary>Smooth surface density in n direction.</summary>
	public ushort NDensity
	{
		get => this.nDensity;
		set => this.nDensity = value;
	}

	/// <summary>
	/// Handle of the first vertex belonging to the entity. This is <b>0</b> if
	/// <see cref="VertexHandles"/> is filled.
	/// </summary>
	public ulong FirstVertexHandle
	{
		// Wraps a field named vertexStartHandle; a nonzero value here makes ResolveReferences
		// ignore VertexHandles.
		get => this.vertexStartHandle;
		set => this.vertexStartHandle = value;
	}

	/// <summary>Handle of the last vertex belonging to the entity.</summary>
	public ulong LastVertexHandle
	{
		get => this.vertexEndHandle;
		set => this.vertexEndHandle = value;
	}

	/// <summary>
	/// Vertex object handles, used if <see cref="FirstVertexHandle"/> is <b>0</b>.
	/// </summary>
	public List<ulong> VertexHandles
	{
		// Lazily created like the other builders' lists, so the null test in ResolveReferences
		// means the list was never requested.
		get => this.vertexHandles ??= [];
	}

	/// <summary>Handle of terminating Sequence-End.</summary>
	public ulong SequenceEndHandle
	{
		get => this.sequenceEndHandle;
		set => this.sequenceEndHandle = value;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		base.ResolveReferences(context);
		DxfPolygonMeshBase entity = (DxfPolygonMeshBase)Entity;
		// The entity must be either a DxfPolygonSplineMesh or, through the cast in the else
		// branch, a DxfPolygonMesh; any other type fails that cast.
		DxfPolygonSplineMesh splineMesh = entity as DxfPolygonSplineMesh;
		if (splineMesh != null)
		{
			// Counts and densities are copied from the builder as read, before any vertex is
			// attached; densities are applied only to the spline mesh.
			splineMesh.MControlPointCount = mCount;
			splineMesh.NControlPointCount = nCount;
			splineMesh.SmoothSurfaceMDensity = mDensity;
			splineMesh.SmoothSurfaceNDensity = nDensity;
			// Running tallies passed by reference to AddVertex; they track the split between
			// control points and approximation points.
			int controlPointCount = 0;
			int bezierAproxPointCount = 0;
			// Same precedence as the other builders: the sequence walk when a first handle is set,
			// otherwise the handle list. There is a single pass here, since no faces depend on the
			// vertex count.
			if (vertexStartHandle != 0)
			{
				EntityBuilder vertex = context.FindReferenceBuilder(vertexStartHandle);
				while (vertex != null)
				{
					AddVertex(splineMesh, vertex, ref controlPointCount, ref bezierAproxPointCount);
					// Compared after adding, so the end vertex is included in the mesh.
					if (vertex.HandledObject.Handle == vertexEndHandle)
						break;
					vertex = context.FindNextReferenceBuilder(vertex);
				}
			}
			else if (vertexHandles != null)
			{
				// Unresolved handles yield null builders, which AddVertex skips through its type
				// test.
				for (int i = 0; i < vertexHandles.Count; i++)
				{
					ulong vertexHandle = vertexHandles[i];
					AddVertex(splineMesh, context.FindReferenceBuilder(vertexHandle), ref controlPointCount, ref bezierAproxPointCount);
				}
			}
		}
		else
		{
			DxfPolygonMesh polygonMesh = (DxfPolygonMesh)entity;
			polygonMesh.MVertexCount = mCount;
			polygonMesh.NVertexCount = nCount;
			int vertexCount = 0;
			if (vertexStartHandle != 0)
			{
				EntityBuilder vertex = context.FindReferenceBuilder(vertexStartHandle);
				while (vertex != null)
				{
					AddVertex(polygonMesh, vertex, ref vertexCount);
					if (vertex.HandledObject.Handle == vertexEndHandle)
						break;
					vertex = context.FindNextReferenceBuilder(vertex);
				}
			}
			else if (vertexHandles != null)
			{
				for (int i = 0; i < vertexHandles.Count; i++)
				{
					ulong vertexHandle = vertexHandles[i];
					EntityBuilder vertex = context.FindReferenceBuilder(vertexHandle);
					AddVertex(polygonMesh, vertex, ref vertexCount);
				}
			}
		}
	}

	/// <summary>
	/// A null builder, or a builder that is not a VertexBuilder, is skipped.
	/// The returned count equals the running tally.
	/// </summary>
	private int AddVertex(DxfPolygonMesh mesh, EntityBuilder builder, ref int meshVertexCount)
	{
		// Example: with meshVertexCount at 2 and a VertexBuilder, the vertex is appended and 3 is
		// returned; with null, nothing changes and 2 is returned.
		VertexBuilder vertex = builder as VertexBuilder;
		if (vertex != null)
		{
			mesh.Vertices.Add((DxfVertex3D)vertex.Entity);
			meshVertexCount++;
		}

		return meshVertexCount;
	}

	/// <summary>
	/// Each vertex goes into ControlPoints or ApproximationPoints according to its builder's
	/// IsSplineControlPoint flag, and the matching tally is incremented; null and non-vertex
	/// builders change nothing.
	/// </summary>
	private void AddVertex(DxfPolygonSplineMesh mesh, EntityBuilder builder, ref int controlPointCount, ref int approximationPointCount)
	{
		VertexBuilder vertex = builder as VertexBuilder;
		if (vertex != null)
		{
			if (vertex.IsSplineControlPoint)
			{
				mesh.ControlPoints.Add((DxfVertex3D)vertex.Entity);
				controlPointCount++;
			}
			else
			{
				mesh.ApproximationPoints.Add((DxfVertex3D)vertex.Entity);
				approximationPointCount++;
			}
		}
	}

	private ushort mCount;
	private ushort nCount;
	private ushort mDensity;
	private ushort nDensity;
	private ulong vertexStartHandle;
	private ulong vertexEndHandle;
	private List<ulong> vertexHandles;
	private ulong sequenceEndHandle;
}

/// <summary>Polygon mesh entity with flag tests.</summary>
internal class PolygonMeshEntity : QUAVIRA.Cad.Model.Entities.DxfPolygonMeshBase
{
	/// <summary>Whether the linetype generation (plinegen) flag is set.</summary>
	public bool IsPlinegen
	{
		// Each test uses Enum.HasFlag, which is true only when every bit of the named flag is set
		// in Flags.
		get => this.Flags.HasFlag(PolylineFlags.Plinegen);
	}

	/// <summary>Whether the 3D polyline flag is set.</summary>
	public bool Is3DPolyline
	{
		get => this.Flags.HasFlag(PolylineFlags.Is3DPolyline);
	}

	/// <summary>Whether the 3D polygon mesh flag is set.</summary>
	public bool Is3DPolygonMesh
	{
		get => this.Flags.HasFlag(PolylineFlags.Is3DPolygonMesh);
	}

	/// <summary>Whether the polyface mesh flag is set.</summary>
	public bool IsPolyfaceMesh
	{
		get => this.Flags.HasFlag(PolylineFlags.IsPolyfaceMesh);
	}

	/// <summary>Whether any of the 3D polyline, 3D polygon mesh or polyface mesh flags is set.</summary>
	public bool IsAnyMeshKind
	{
		// Masks three flag bits at once. Example: Flags holding only IsPolyfaceMesh leaves a
		// nonzero result after the AND, so this returns true, while Flags holding only Plinegen
		// gives zero and false.
		get => (this.Flags & (PolylineFlags.Is3DPolyline | PolylineFlags.Is3DPolygonMesh | PolylineFlags.IsPolyfaceMesh)) != 0;
	}

	/// <summary>Whether the spline-fit vertices flag is set.</summary>
	public bool HasSplineFit
	{
		get => this.Flags.HasFlag(PolylineFlags.HasSplineFitVertices);
	}

	/// <inheritdoc/>
	public override string EntityType
	{
		// PolylineEntity returns the same record name; AcClass is what distinguishes the two.
		get => "POLYLINE";
	}

	/// <inheritdoc/>
	public override string AcClass
	{
		get => "AcDbPolygonMesh";
	}

	/// <inheritdoc/>
	public override void DrawInternal(QUAVIRA.Cad.Drawing.DrawContext.Wireframe context, QUAVIRA.Cad.Drawing.IWireframeGraphicsFactory graphics)
	{
		throw new Exception("not implemented");
	}

	/// <inheritdoc/>
	public override void Accept(QUAVIRA.Cad.Model.Entities.IEntityVisitor visitor)
	{
		throw new Exception("not implemented");
	}

	/// <inheritdoc/>
	public override IGraphCloneable Clone(CloneContext cloneContext)
	{
		throw new Exception("not implemented");
	}
}

/// <summary>Resolves the references of 2D polylines.</summary>
internal class Polyline2DLinks : EntityBuilder
{
	/// <inheritdoc/>
	public Polyline2DLinks(DxfPolylineBase result)
		: base(result)
	{
	}

	/// <summary>Handle of first vertex in the entity sequence.</summary>
	public ulong FirstVertexHandle
	{
		get => this.firstVertexHandle;
		set => this.firstVertexHandle = value;
	}

	/// <summary>Handle of last vertex in the entity sequence.</summary>
	public ulong LastVertexHandle
	{
		get => this.lastVertexHandle;
		set => this.lastVertexHandle = value;
	}

	/// <summary>Vertex handles.</summary>
	public List<ulong> VertexHandles
	{
		// Lazily created; ResolveReferences tests the field so an untouched list counts as absent.
		get => this.vertexHandles ??= [];
	}

	/// <summary>Handle of SequenceEnd entity.</summary>
	public ulong SequenceEndHandle
	{
		get => this.sequenceEndHandle;
		set => this.sequenceEndHandle = value;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		base.ResolveReferences(context);
		// Entity must be a DxfPolyline2DBase or this cast fails. Spline and plain 2D polylines
		// take separate branches, and any other subtype gets no vertices but can still receive its
		// sequence end.
		DxfPolyline2DBase poly2DBase = (DxfPolyline2DBase)Entity;
		DxfPolyline2DSpline poly2DSpline = poly2DBase as DxfPolyline2DSpline;
		if (poly2DSpline != null)
		{
			// Sequence walk when a first handle is set, otherwise the explicit list; a zero first
			// handle together with a never-read list adds nothing.
			if (firstVertexHandle != 0)
			{
				ulong lastVertexHandle = this.lastVertexHandle;
				EntityBuilder vertex = context.FindReferenceBuilder(firstVertexHandle);
				// The vertex is added before the handle comparison ends the walk, so the last
				// vertex is included.
				while (vertex != null)
				{
					AddSplineVertex(context, poly2DSpline, vertex);
					if (vertex.HandledObject.Handle == lastVertexHandle)
					{
						break;
					}

					vertex = context.FindNextReferenceBuilder(vertex);
				}
			}
			else if (vertexHandles != null)
			{
				// Each listed handle is looked up on its own; null results are skipped inside
				// AddSplineVertex.
				for (int i = 0; i < vertexHandles.Count; i++)
				{
					ulong vertexHandle = vertexHandles[i];
					AddSplineVertex(context, poly2DSpline, context.FindReferenceBuilder(vertexHandle));
				}
			}
		}
		else
		{
			DxfPolyline2D poly2D = poly2DBase as DxfPolyline2D;
			if (poly2D != null)
			{
				if (firstVertexHandle != 0)
				{
					ulong lastVertexHandle = this.lastVertexHandle;
					EntityBuilder vertex = context.FindReferenceBuilder(firstVertexHandle);
					while (vertex != null)
					{
						AddVertex(context, poly2D, vertex);
						if (vertex.HandledObject.Handle == lastVertexHandle)
						{
							break;
						}

						vertex = context.FindNextReferenceBuilder(vertex);
					}
				}
				else if (vertexHandles != null)
				{
					for (int i = 0; i < vertexHandles.Count; i++)
					{
						ulong vertexHandle = vertexHandles[i];
						AddVertex(context, poly2D, context.FindReferenceBuilder(vertexHandle));
					}
				}
			}
		}

		// Linked for both spline and plain 2D polylines; an unresolved or wrongly typed handle
		// leaves SeqEnd unchanged.
		if (sequenceEndHandle != 0)
		{
			DxfSequenceEnd seqEnd = context.GetHandledObject<DxfSequenceEnd>(sequenceEndHandle);
			if (seqEnd != null)
				poly2DBase.SeqEnd = seqEnd;
		}
	}

	/// <summary>
	/// A builder qualifies when its handled object is a DxfVertex2D, whatever the builder type. A
	/// non-vertex object here is only a warning: the polyline is not excluded from its block, and
	/// later vertices are still added.
	/// </summary>
	private static void AddVertex(DxfReaderBase context, DxfPolyline2D poly2D, EntityBuilder vEntity)
	{
		// Objects of the wrong type produce a warning and are dropped, and the polyline is kept.
		// A null builder is skipped.
		DxfVertex2D vertex = vEntity?.HandledObject as DxfVertex2D;
		if (vertex != null)
		{
			poly2D.Vertices.Add(vertex);
		}
		else if (vEntity?.HandledObject != null)
		{
			DxfMessage message2 = new DxfMessage(DxfStatus.WrongType, Severity.Warning);
			message2.Parameters.Add(DxfMessage.k_expectedStr, "Assumes each element is " + nameof(DxfVertex2D) + ".");
			message2.Parameters.Add(DxfMessage.k_ownerStr, poly2D.EntityType);
			message2.Parameters.Add(DxfMessage.k_actualStr, vEntity.HandledObject.EntityType);
			context.Messages.Add(message2);
		}
	}

	/// <summary>
	/// Casts without a check, so callers must ensure the handled object is a DxfVertex2D, as
	/// AddSplineVertex does. The vertex's own IsSplineControlPoint decides the target list.
	/// </summary>
	private static void AddVertex(DxfPolyline2DSpline poly2DSpline, EntityBuilder vEntity)
	{
		DxfVertex2D vertex = (DxfVertex2D)vEntity.HandledObject;
		if (vertex.IsSplineControlPoint)
		{
			poly2DSpline.ControlPoints.Add(vertex);
		}
		else
		{
			poly2DSpline.ApproximationPoints.Add(vertex);
		}
	}

	/// <summary>
	/// Tests the handled object's type before delegating, because the delegate casts directly.
	/// </summary>
	private static void AddSplineVertex(DxfReaderBase context, DxfPolyline2DSpline poly2DSpline, EntityBuilder vEntity)
	{
		// Null builders are skipped, and objects of the wrong type produce a warning and are dropped.
		if (vEntity?.HandledObject is DxfVertex2D)
		{
			AddVertex(poly2DSpline, vEntity);
		}
		else if (vEntity?.HandledObject != null)
		{
			DxfMessage message2 = new DxfMessage(DxfStatus.WrongType, Severity.Warning);
			message2.Parameters.Add(DxfMessage.k_expectedStr, "Assumes each element is " + nameof(DxfVertex2D) + ".");
			message2.Parameters.Add(DxfMessage.k_ownerStr, poly2DSpline.EntityType);
			message2.Parameters.Add(DxfMessage.k_actualStr, vEntity.HandledObject.EntityType);
			context.Messages.Add(message2);
		}
	}

	private ulong firstVertexHandle;
	private ulong lastVertexHandle;
	private List<ulong> vertexHandles;
	private ulong sequenceEndHandle;
}

/// <summary>Resolves the references of 3D polylines.</summary>
internal class Polyline3DLinks : EntityBuilder
{
	/// <inheritdoc/>
	public Polyline3DLinks(DxfPolylineBase result)
		: base(result)
	{
	}

	/// <summary>Handle of first vertex in the entity sequence.</summary>
	public ulong FirstVertexHandle
	{
		get => this.firstVertexHandle;
		set => this.firstVertexHandle = value;
	}

	/// <summary>Handle of last vertex in the entity sequence.</summary>
	public ulong LastVertexHandle
	{
		get => this.lastVertexHandle;
		set => this.lastVertexHandle = value;
	}

	/// <summary>Vertex handles, if none of First-/LastVertexHandle are defined.</summary>
	public List<ulong> VertexHandles
	{
		get => this.vertexHandles ??= [];
	}

	/// <summary>Handle of SequenceEnd entity.</summary>
	public ulong SequenceEndHandle
	{
		get => this.sequenceEndHandle;
		set => this.sequenceEndHandle = value;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		base.ResolveReferences(context);
		// Entity must be a DxfPolyline3DBase or this cast fails; spline and plain 3D polylines are
		// handled in separate branches below.
		DxfPolyline3DBase poly3DBase = (DxfPolyline3DBase)Entity;
		DxfPolyline3DSpline poly3DSpline = poly3DBase as DxfPolyline3DSpline;
		if (poly3DSpline != null)
		{
			// Walk stops right after the vertex whose handle equals the last handle, or when no
			// next builder exists.
			if (firstVertexHandle != 0)
			{
				ulong lastVertexHandle = this.lastVertexHandle;
				EntityBuilder vertex = context.FindReferenceBuilder(firstVertexHandle);
				while (vertex != null)
				{
					AddVertex(context, poly3DSpline, vertex);
					if (vertex.HandledObject.Handle == lastVertexHandle)
						break;
					vertex = context.FindNextReferenceBuilder(vertex);
				}
			}
			else if (vertexHandles != null)
			{
				for (int i = 0; i < vertexHandles.Count; i++)
				{
					ulong vertexHandle = vertexHandles[i];
					AddVertex(context, poly3DSpline, context.FindReferenceBuilder(vertexHandle));
				}
			}
		}
		else
		{
			DxfPolyline3D poly3D = poly3DBase as DxfPolyline3D;
			if (poly3D != null)
			{
				if (firstVertexHandle != 0)
				{
					ulong lastVertexHandle = this.lastVertexHandle;
					EntityBuilder vertex = context.FindReferenceBuilder(firstVertexHandle);
					while (vertex != null)
					{
						AddVertex(context, poly3D, vertex);
						if (vertex.HandledObject.Handle == lastVertexHandle)
							break;
						vertex = context.FindNextReferenceBuilder(vertex);
					}
				}
				else if (vertexHandles != null)
				{
					for (int i = 0; i < vertexHandles.Count; i++)
					{
						ulong vertexHandle = vertexHandles[i];
						AddVertex(context, poly3D, context.FindReferenceBuilder(vertexHandle));
					}
				}
			}
		}

		if (sequenceEndHandle != 0)
		{
			DxfSequenceEnd seqEnd = context.GetHandledObject<DxfSequenceEnd>(sequenceEndHandle);
			if (seqEnd != null)
				poly3DBase.SeqEnd = seqEnd;
		}
	}

	/// <summary>
	/// Qualifies a builder by being a VertexBuilder, not by its object's type, then casts the
	/// handled object to DxfVertex3D. A null builder is skipped silently. Any other builder
	/// triggers WarnWrongVertexType, and only that element is dropped while the walk continues.
	/// </summary>
	private void AddVertex(DxfReaderBase context, DxfPolyline3D poly3D, EntityBuilder vEntity)
	{
		if (vEntity != null)
		{
			VertexBuilder vertex = vEntity as VertexBuilder;
			if (vertex == null)
			{
				WarnWrongVertexType(context, poly3D, vEntity);
				return;
			}

			poly3D.Vertices.Add((DxfVertex3D)vertex.HandledObject);
		}
	}

	private void AddVertex(DxfReaderBase context, DxfPolyline3DSpline poly3DSpline, EntityBuilder vEntity)
	{
		if (vEntity != null)
		{
			VertexBuilder vertex = vEntity as VertexBuilder;
			if (vertex == null)
			{
				WarnWrongVertexType(context, poly3DSpline, vEntity);
				return;
			}

			// Control point versus approximation point is chosen by the VertexBuilder's
			// IsSplineControlPoint flag, not by a property of the vertex object.
			DxfVertex3D v3 = (DxfVertex3D)vertex.HandledObject;
			if (vertex.IsSplineControlPoint)
			{
				poly3DSpline.ControlPoints.Add(v3);
			}
			else
			{
				poly3DSpline.ApproximationPoints.Add(v3);
			}
		}
	}

	/// <summary>
	/// Reports an error naming the expected and actual types and clears this builder's flag. When
	/// the polyline is owned by a block, it asks that block's content builder to exclude it. This
	/// runs once per offending element.
	/// </summary>
	private void WarnWrongVertexType(DxfReaderBase context, DxfPolyline3DBase poly3DBase, EntityBuilder vEntity)
	{
		// Falls back to the text null when the builder has no entity, so GetType is not called on
		// null.
		DxfMessage message = new DxfMessage(DxfStatus.InvalidPolylineVertexEntityType, Severity.Error, "Ignored polyline vertex", vEntity.Entity == null ? "null" : vEntity.Entity.GetType().Name);
		message.Parameters.Add(DxfMessage.k_expectedStr, nameof(DxfVertex3D));
		message.Parameters.Add(DxfMessage.k_ownerStr, poly3DBase);
		message.Parameters.Add(DxfMessage.k_actualStr, vEntity.Entity);
		context.Messages.Add(message);
		DxfBlock block = poly3DBase.OwnerObjectSoftReference as DxfBlock;
		this.IsFlagged = false;
		if (block != null)
		{
			BlockContentBuilder blockContentBuilder = (BlockContentBuilder)context.FindBuilderByHandle(block.Handle);
			blockContentBuilder.ExcludeEntity(poly3DBase);
		}
	}

	private ulong firstVertexHandle;
	private ulong lastVertexHandle;
	private List<ulong> vertexHandles;
	private ulong sequenceEndHandle;
}

/// <summary>Polyline entity with flag tests.</summary>
internal class PolylineEntity : QUAVIRA.Cad.Model.Entities.DxfPolylineBase
{
	/// <summary>Whether the linetype generation (plinegen) flag is set.</summary>
	public bool IsPlinegen
	{
		get => this.Flags.HasFlag(PolylineFlags.Plinegen);
	}

	/// <summary>Whether the polygon mesh is closed in the N direction.</summary>
	public bool IsClosedInN
	{
		get => this.Flags.HasFlag(PolylineFlags.PolygonMeshClosedInNDirection);
	}

	/// <summary>Whether the 3D polyline flag is set.</summary>
	public bool Is3DPolyline
	{
		get => this.Flags.HasFlag(PolylineFlags.Is3DPolyline);
	}

	/// <summary>Whether the 3D polygon mesh flag is set.</summary>
	public bool Is3DPolygonMesh
	{
		get => this.Flags.HasFlag(PolylineFlags.Is3DPolygonMesh);
	}

	/// <summary>Whether the polyface mesh flag is set.</summary>
	public bool IsPolyfaceMesh
	{
		get => this.Flags.HasFlag(PolylineFlags.IsPolyfaceMesh);
	}

	/// <summary>Whether any of the 3D polyline, 3D polygon mesh or polyface mesh flags is set.</summary>
	public bool IsAnyMeshKind
	{
		// Same three-bit mask as in PolygonMeshEntity; true when at least one of the three bits is
		// set.
		get => (this.Flags & (PolylineFlags.Is3DPolyline | PolylineFlags.Is3DPolygonMesh | PolylineFlags.IsPolyfaceMesh)) != 0;
	}

	/// <summary>Whether the spline-fit vertices flag is set.</summary>
	public bool HasSplineFit
	{
		get => this.Flags.HasFlag(PolylineFlags.HasSplineFitVertices);
	}

	/// <inheritdoc/>
	public override string EntityType
	{
		get => "POLYLINE";
	}

	/// <inheritdoc/>
	public override string AcClass
	{
		// Differs from PolygonMeshEntity in this class name and the extra IsClosedInN test.
		get => "AcDbPolyline";
	}

	/// <inheritdoc/>
	public override void DrawInternal(QUAVIRA.Cad.Drawing.DrawContext.Wireframe context, QUAVIRA.Cad.Drawing.IWireframeGraphicsFactory graphics)
	{
		throw new Exception("not implemented");
	}

	/// <inheritdoc/>
	public override void Accept(QUAVIRA.Cad.Model.Entities.IEntityVisitor visitor)
	{
		throw new Exception("not implemented");
	}

	/// <inheritdoc/>
	public override IGraphCloneable Clone(CloneContext cloneContext)
	{
		throw new Exception("not implemented");
	}
}

/// <summary>Resolves the text style of shapes.</summary>
internal class ShapeLinks : EntityBuilder
{
	/// <inheritdoc/>
	public ShapeLinks(DxfShape result)
		: base(result)
	{
	}

	/// <summary>Handle of TextStyle entity.</summary>
	public ulong TextStyleHandle
	{
		get => this.styleHandle;
		set => this.styleHandle = value;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		base.ResolveReferences(context);
		// HandledObject is cast to DxfShape, so this builder must wrap a shape.
		DxfShape shape = (DxfShape)HandledObject;
		// An explicit style handle wins, and the search over model styles runs only when it is
		// zero. A handle that resolves to no text style leaves the shape unchanged and does not
		// fall back to the search.
		if (this.styleHandle != 0)
		{
			DxfTextStyle style = context.GetHandledObject<DxfTextStyle>(this.styleHandle);
			if (style != null)
				shape.SetStyle(context.Model, style, true);
		}
		else
		{
			// With no shape index and no nonempty name there is nothing to match, so the shape
			// keeps its current style.
			if (shape.ShapeIndex != null || (shape.Name != null && shape.Name.Length > 0))
			{
				// Three search modes, most specific first: index and name together, index alone,
				// name alone. Each scans the model's text styles in order, considers only shape
				// styles whose SHX file is obtained, and stops at the first file that contains a
				// match.
				if (shape.ShapeIndex != null && shape.Name != null && shape.Name.Length > 0)
				{
					foreach (DxfTextStyle style in context.Model.TextStyles)
					{
						if (style.IsShape)
						{
							// A style whose SHX file comes back null is skipped without a message.
							ShxFile shxFile = context.Model.GetShxFile(style.FontFilename, null);
							if (shxFile != null)
							{
								// The null-forgiving operator is backed by the enclosing test; the
								// index is narrowed to ushort for the lookup.
								if (shxFile.GetShapeByIndexAndDescription((ushort)shape.ShapeIndex!, shape.Name) != null)
								{
									shape.SetStyle(style);
									return;
								}
							}
						}
					}
				}
				else if (shape.ShapeIndex != null)
				{
					foreach (DxfTextStyle style in context.Model.TextStyles)
					{
						if (style.IsShape)
						{
							ShxFile shxFile = context.Model.GetShxFile(style.FontFilename, null);
							if (shxFile != null)
							{
								if (shxFile.GetShapeByIndex((ushort)shape.ShapeIndex!) != null)
								{
									shape.SetStyle(style);
									return;
								}
							}
						}
					}
				}
				else
				{
					foreach (DxfTextStyle style in context.Model.TextStyles)
					{
						if (style.IsShape)
						{
							ShxFile shxFile = context.Model.GetShxFile(style.FontFilename, null);
							if (shxFile != null)
							{
								// Name-only mode also fills in the index found in the file, so
								// after a match the shape has both a style and an index.
								ushort? shapeIndex = shxFile.GetShapeIndexByDescription(shape.Name);
								if (shapeIndex != null)
								{
									shape.SetStyle(style);
									shape.SetShapeIndex(shapeIndex.Value);
									return;
								}
							}
						}
					}
				}
			}
		}
	}

	private ulong styleHandle;
}

/// <summary>Adds text styles to the model.</summary>
internal class TextStyleLinks : HandledObjectBuilder
{
	/// <inheritdoc/>
	public TextStyleLinks(DxfHandledObject result)
		: base(result)
	{
	}

	/// <summary>Handles of text style instances.</summary>
	public List<ulong> TextStyleHandles
	{
		// Handed out directly so the parser can append handles.
		get => textStyleHandles;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		base.ResolveReferences(context);
		// Position in the handle list, counted for every handle including those that resolve to
		// nothing; reported with wrong-type errors.
		int index = 0;
		foreach (ulong textStyleHandle in textStyleHandles)
		{
			AddTextStyle(context, textStyleHandle, index);
			index++;
		}
	}

	private void AddTextStyle(DxfReaderBase context, ulong textStyleHandle, int textStyleIndex)
	{
		DxfModel model = context.Model;
		// A handle with no object yields neither an addition nor a message, since neither branch
		// below matches.
		DxfHandledObject textStyleObject = context.FindObjectByHandle(textStyleHandle);
		DxfTextStyle textStyle = textStyleObject as DxfTextStyle;
		if (textStyle != null)
		{
			// Styles with a null or empty name are added without any name check.
			if (string.IsNullOrEmpty(textStyle.Name) || !model.TextStyles.Contains(textStyle.Name))
			{
				// Name unknown -> add
				model.TextStyles.Add(textStyle);
			}
			else
			{
				// There's a text style with the same name already.
				if (model.TextStyles.Contains(textStyle))
				{
					// The same object is already in the table, which means its handle was listed
					// more than once; it is reported and not added again.
					DxfMessage message = new DxfMessage(DxfStatus.DuplicateTableRecordHandle, Severity.Warning);
					message.Parameters.Add(DxfMessage.k_tableNameStr, model.TextStyles.TypeName);
					message.Parameters.Add(DxfMessage.k_handleStr, textStyle.Handle);
					message.Parameters.Add(DxfMessage.k_valueStr, textStyle);
					context.Messages.Add(message);
				}
				else
				{
					// Not a duplicate handle, but a duplicate name -> rename text style.
					string oldName = textStyle.Name;
					// Each attempt draws a fresh identifier from the context, so the loop ends at
					// the first generated name not in the table. Example: if NextIdentifier yields
					// 7 and that name is free, the style becomes _$WW_7_.
					do
					{
						textStyle.Name = string.Format("_$WW_{0}_", context.NextIdentifier());
					} while (model.TextStyles.Contains(textStyle.Name));
					// Added only after the rename, so at that moment its name is not yet used in
					// the table.
					model.TextStyles.Add(textStyle);
					// The warning records both the old and the corrected name, so the rename can
					// be traced.
					DxfMessage message = new DxfMessage(DxfStatus.AuditRepairedDuplicateName, Severity.Warning);
					message.Parameters.Add(DxfMessage.k_tableNameStr, model.TextStyles.TypeName);
					message.Parameters.Add(DxfMessage.k_nameStr, oldName);
					message.Parameters.Add(DxfMessage.k_correctedNameStr, textStyle.Name);
					context.Messages.Add(message);
				}
			}
		}
		else if (textStyleObject != null)
		{
			// A handle that points to an object of another type is an error, reported with the
			// handle and its position in the list.
			DxfMessage message = new DxfMessage(DxfStatus.WrongType, Severity.Error);
			message.Parameters.Add(DxfMessage.k_handleStr, textStyleHandle);
			message.Parameters.Add(DxfMessage.k_actualStr, textStyleObject.GetType());
			message.Parameters.Add(DxfMessage.k_expectedStr, typeof(DxfAppId));
			message.Parameters.Add(DxfMessage.k_itemIndexStr, textStyleIndex);
			context.Messages.Add(message);
		}
	}

	/// <summary>
	/// Readonly and created with the builder, so TextStyleHandles never returns null and the loop
	/// in ResolveReferences needs no null test.
	/// </summary>
	private readonly List<ulong> textStyleHandles = [];
}

/// <summary>Resolves the references of a sort-entities object.</summary>
internal class SortEntsTableLinks : ObjectBuilder
{
	/// <inheritdoc/>
	public SortEntsTableLinks(DxfSortEntsTable result, DxfMessageCollection messageContainer)
		: base(result)
	{
		// Messages go to this collection, passed at construction, rather than to the context's
		// collection used by the other builders.
		this.messageCollection = messageContainer;
	}

	/// <summary>The handle of the owner-block.</summary>
	public ulong OwnerBlockHandle
	{
		get => this.ownerBlockHandle;
		set => this.ownerBlockHandle = value;
	}

	/// <summary>Entity handle - sort handle pairs.</summary>
	public List<Pair<ulong>> EntityHandlePairs
	{
		// Each pair holds an entity handle in First and its sort handle in Second; the parser
		// fills the list through this getter.
		get => this.sortHandles;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		base.ResolveReferences(context);
		DxfSortEntsTable ents = (DxfSortEntsTable)HandledObject;
		// A zero owner handle leaves OwnerBlock untouched. Otherwise a non-block object or a
		// missing object produces a warning, and the owner stays unset.
		if (this.ownerBlockHandle != 0)
		{
			DxfHandledObject block = context.FindObjectByHandle(this.ownerBlockHandle);
			DxfBlock ownerBlock = block as DxfBlock;
			if (ownerBlock != null)
			{
				ents.OwnerBlock = ownerBlock;
			}
			else if (block != null)
			{
				DxfMessage message = new DxfMessage(DxfStatus.WrongType, Severity.Warning, "Assuming object to be DxfBlockReference", typeof(DxfBlock));
				message.Parameters.Add(DxfMessage.k_actualStr, block.GetType());
				message.Parameters.Add(DxfMessage.k_valueStr, block);
				this.messageCollection.Add(message);
			}
			else
			{
				DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Warning, "Ignored reference to owner block entity.", ownerBlockHandle);
				this.messageCollection.Add(message);
			}
		}

		// Pairs are applied in list order. Each pair whose first handle resolves to an entity is
		// added with its sort handle; the rest only produce warnings, so one bad pair does not
		// stop the others.
		foreach (Pair<ulong> handles in sortHandles)
		{
			DxfHandledObject entity = context.FindObjectByHandle(handles.First);
			DxfEntity ent = entity as DxfEntity;
			if (ent != null)
			{
				ents.Add(ent, handles.Second);
			}
			else if (entity != null)
			{
				DxfMessage message = new DxfMessage(DxfStatus.WrongType, Severity.Warning, "Assuming object to be DxfBlockReference", typeof(DxfEntity));
				message.Parameters.Add(DxfMessage.k_actualStr, entity.GetType());
				message.Parameters.Add(DxfMessage.k_valueStr, entity);
				this.messageCollection.Add(message);
			}
			else
			{
				DxfMessage message = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Warning, "Ignored reference to owner block entity.", ownerBlockHandle);
				this.messageCollection.Add(message);
			}
		}
	}

	private ulong ownerBlockHandle;
	private readonly DxfMessageCollection messageCollection;
	private readonly List<Pair<ulong>> sortHandles = [];
}

/// <summary>Resolves the references of table entities.</summary>
internal class TableLinks : InsertBuilder
{
	/// <inheritdoc/>
	public TableLinks(DxfTable table)
		: base(table)
	{
		// Kept as a typed field so the start block can be assigned without casting the base's
		// result.
		this.table = table;
	}

	/// <summary>Handle of the object assigned to the table's start block.</summary>
	public ulong OwnerHandle3
	{
		// The property name differs from the field it wraps; the value is the start block handle.
		get => this.startBlockHandle;
		set => this.startBlockHandle = value;
	}

	/// <summary>Builders of the child records.</summary>
	public List<BuilderBase> Records
	{
		get => this.cellBuilders;
	}

	/// <inheritdoc/>
	public override void ResolveReferences(DxfReaderBase context)
	{
		// Order: first the base insert resolution, then each child record builder in list order,
		// then the start block.
		base.ResolveReferences(context);
		foreach (BuilderBase cellBuilder in cellBuilders)
		{
			// Child builders are resolved here, inside this builder's own ResolveReferences call,
			// rather than on their own.
			cellBuilder.ResolveReferences(context);
		}

		if (this.startBlockHandle != 0)
		{
			// The lookup result is assigned as it is, with no type check and no message.
			this.table.StartBlock = context.FindObjectByHandle(this.startBlockHandle);
		}
	}

	private DxfTable table;
	private ulong startBlockHandle;
	private List<BuilderBase> cellBuilders = [];
}
