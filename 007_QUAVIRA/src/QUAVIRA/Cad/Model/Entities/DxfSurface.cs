/*
 * Holds the surface entities: a base surface with U and V isoline counts, and planar, revolved,
 * extruded, swept and lofted variants that add the sub-entities, transforms and options each kind
 * needs. Each type reads and writes itself in two forms: a DXF group-code token stream and a DWG
 * bit stream. ReadDxf walks tokens until the next group code 0 and dispatches on subclass markers
 * (group 100) to the modeler-geometry reader, the shared isoline subsection, the variant's own
 * subsection or the sub-entity reader. During a DXF read, the builder from CreateBuilder carries
 * state across tokens: the previous group code, the sub-entity receiving binary chunks, and matrix
 * cell counters. Every override calls its base first, and each DWG reader must consume fields in
 * exactly the order its writer emits them.
 */
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Acis;

namespace QUAVIRA.Cad.Model.Entities;

/// <summary>Surface entity.</summary>
public class DxfSurface : DxfModelerGeometry
{
	/// <summary>
	/// Stored unsigned but written and read as a signed short, so large counts survive a round trip
	/// through the casts: 40000 is written as -25536 and read back as (ushort)(short)-25536 =
	/// 40000.
	/// </summary>
	private ushort isolineCountU;

	private ushort isolineCountV;

	/// <summary>
	/// Number of isolines in U direction.
	/// </summary>
	public ushort IsolineCountU
	{
		get
		{
			return isolineCountU;
		}
		set
		{
			isolineCountU = value;
		}
	}

	/// <summary>
	/// Number of isolines in V direction.
	/// </summary>
	public ushort IsolineCountV
	{
		get
		{
			return isolineCountV;
		}
		set
		{
			isolineCountV = value;
		}
	}

	/// <summary>
	/// Resolved through StringLookup on every access rather than held in a field.
	/// </summary>
	public override string EntityType => StringLookup.GetString(47427);

	public override string AcClass => StringLookup.GetString(47405);

	/// <summary>
	/// Double dispatch: each variant overrides this so the visitor receives the most-derived
	/// overload.
	/// </summary>
	public override void Accept(IEntityVisitor visitor)
	{
		visitor.Visit(this);
	}

	/// <summary>
	/// Surfaces add no wireframe geometry for either factory interface.
	/// </summary>
	public override void DrawInternal(DrawContext.Wireframe context, IWireframeGraphicsFactory graphicsFactory)
	{
	}

	public override void DrawInternal(DrawContext.Wireframe context, IWireframeGraphicsFactory2 graphicsFactory)
	{
	}

	/// <summary>
	/// The existing-clone lookup makes every reference to this object within one clone operation
	/// map to a single copy. Registering before CopyFrom lets any path that leads back to this
	/// object during copying find the new instance instead of cloning again.
	/// </summary>
	public override IGraphCloneable Clone(CloneContext cloneContext)
	{
		DxfSurface surface = (DxfSurface)cloneContext.GetExistingClone(this);
		if (surface == null)
		{
			surface = new DxfSurface();
			cloneContext.RegisterClone(this, surface);
			surface.CopyFrom(this, cloneContext);
		}
		return surface;
	}

	/// <summary>
	/// The base call copies the modeler-geometry state first. The cast throws InvalidCastException
	/// if from is not a DxfSurface.
	/// </summary>
	public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
	{
		base.CopyFrom(from, cloneContext);
		DxfSurface surface = (DxfSurface)from;
		isolineCountU = surface.isolineCountU;
		isolineCountV = surface.isolineCountV;
	}

	/// <summary>
	/// Looks the class up by its DXF name and adds it only when absent, so repeated calls against
	/// one model reuse a single class entry.
	/// </summary>
	internal override DxfClass GetDxfClass(DxfModel model)
	{
		return model.Classes.GetClassWithDxfName(StringLookup.GetString(47827)) ?? model.Classes.AddClass(StringLookup.GetString(47790), StringLookup.GetString(47827), DwgVersion.Dwg1021Beta, 0, ProxyFlags.AllOperationsAllowed);
	}

	/// <summary>
	/// The loop stops at the next group code 0, which starts the following entity. Every branch
	/// must move the reader forward, or the loop would not end. Unknown subclass markers are
	/// skipped one token at a time. When ReadCommonGroup reports false, the token is skipped here.
	/// Modeler-geometry text from the subsection accumulates in satText; the 65536 is only an
	/// initial capacity.
	/// </summary>
	internal override void ReadDxf(DxfReader reader, HandledObjectBuilder builder)
	{
		StringBuilder satText = new StringBuilder(65536);
		while (reader.CurrentToken.GroupCode != 0)
		{
			if (reader.CurrentToken.GroupCode == 100)
			{
				string subclassMarker = (string)reader.CurrentToken.Value;
				if (subclassMarker == StringLookup.GetString(47762))
				{
					reader.ReadModelerGeometry((EntityBuilder)builder, this, satText);
				}
				else if (subclassMarker == StringLookup.GetString(47758))
				{
					ReadSubsection(reader, builder);
				}
				else if (subclassMarker == StringLookup.GetString(47730))
				{
					reader.ReadSubEntity((EntityBuilder)builder);
				}
				else
				{
					reader.AdvanceToken();
				}
			}
			else if (!ReadCommonGroup(reader, builder))
			{
				reader.AdvanceToken();
			}
		}
		// Assigned once after the loop, so SatText holds everything collected from all
		// modeler-geometry subsections in this entity.
		SatText = satText.ToString();
	}

	/// <summary>
	/// Expects an opening string token, steps past it, and then reads groups until TryMatchString
	/// sees the same string again. Internal so every variant's ReadDxf can reuse it for the isoline
	/// counts.
	/// </summary>
	internal void ReadSubsection(DxfReader reader, HandledObjectBuilder builder)
	{
		reader.ExpectString(StringLookup.GetString(47719));
		reader.AdvanceToken();
		while (!reader.TryMatchString(StringLookup.GetString(47719)))
		{
			if (!ReadSubsectionGroup(reader, builder))
			{
				reader.AdvanceToken();
			}
		}
	}

	/// <summary>
	/// Returns true when it consumed the token itself. Other codes go to ReadCommonGroup, and its
	/// result tells the subsection loop whether to skip the token.
	/// </summary>
	private bool ReadSubsectionGroup(DxfReader reader, HandledObjectBuilder builder)
	{
		switch (reader.CurrentToken.GroupCode)
		{
		case 71:
			// The token value is a boxed short. Unboxing must use the exact type, so it goes to
			// short first and is then reinterpreted as ushort; a direct (ushort) unbox would
			// throw.
			isolineCountU = (ushort)(short)reader.CurrentToken.Value;
			break;
		case 72:
			isolineCountV = (ushort)(short)reader.CurrentToken.Value;
			break;
		default:
			return ReadCommonGroup(reader, builder);
		}
		// Reached only by the handled cases. The default branch returns before this, so an
		// unhandled code is not advanced twice.
		reader.AdvanceToken();
		return true;
	}

	internal override void WriteDxf(DxfWriter writer)
	{
		// Headers that do not support surfaces get no output at all, only a tally of the skipped
		// entity type. Subclasses call this first and then skip their own sections in that
		// case as well.
		if (!writer.Model.Header.SupportsSurfaces)
		{
			writer.CountUnsupportedObject(EntityType);
			return;
		}
		// Order of output: common entity data, the modeler geometry, then this subclass marker
		// with the two isoline counts. Variants append their own subclass after this.
		writer.WriteEntityCommon(this);
		writer.WriteModelerGeometry(this);
		writer.WriteValue(100, StringLookup.GetString(47723));
		// The short casts mirror the (ushort)(short) reads, so the bit pattern of any ushort is
		// preserved.
		writer.WriteValue(71, (short)isolineCountU);
		writer.WriteValue(72, (short)isolineCountV);
	}

	/// <summary>
	/// The base reads the modeler geometry first. The two isoline counts follow as bit shorts, in
	/// the same order WriteDwg writes them.
	/// </summary>
	internal override void ReadDwg(DwgEntityReader reader, HandledObjectBuilder builder)
	{
		base.ReadDwg(reader, builder);
		DwgBitReader streamReader = reader.CurrentStream;
		isolineCountU = (ushort)streamReader.ReadBitShort();
		isolineCountV = (ushort)streamReader.ReadBitShort();
	}

	internal override void WriteDwg(DwgEntityWriter writer, bool writeHasStrings)
	{
		base.WriteDwg(writer, writeHasStrings);
		DwgBitWriter streamWriter = writer.RecordWriter;
		streamWriter.WriteBitShort((short)isolineCountU);
		streamWriter.WriteBitShort((short)isolineCountV);
	}

	/// <summary>Planar surface entity.</summary>
	public class Plane : DxfSurface
	{
		/// <summary>
		/// Adds no fields of its own; it inherits DxfSurface's DXF and DWG reading and writing.
		/// </summary>
		public override string EntityType => "SURFACE";

		public override string AcClass => "AcDbSurface";

		public override void Accept(IEntityVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			Plane plane = (Plane)cloneContext.GetExistingClone(this);
			if (plane == null)
			{
				plane = new Plane();
				cloneContext.RegisterClone(this, plane);
				plane.CopyFrom(this, cloneContext);
			}
			return plane;
		}

		/// <summary>
		/// No state beyond the base is copied. The cast only checks that from is a Plane and throws
		/// otherwise.
		/// </summary>
		public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			Plane that = (Plane)from;
		}

		internal override DxfClass GetDxfClass(DxfModel model)
		{
			// Registered with Dwg0 and ProxyFlags.AllOperationsAllowed, unlike the other variants
			// here, which use Dwg1021Beta and ProxyFlags.None.
			return model.Classes.GetClassWithDxfName(StringLookup.GetString(34470)) ?? model.Classes.AddClass("ObjectDBX Classes", StringLookup.GetString(34470), DwgVersion.Dwg0, 0, ProxyFlags.AllOperationsAllowed);
		}

		/// <summary>
		/// Supplies a SurfaceBuilder, so the EntityBuilder casts in the inherited ReadDxf succeed.
		/// </summary>
		internal override HandledObjectBuilder CreateBuilder(FileFormat fileFormat)
		{
			return new PlaneBuilder(this);
		}

		internal class PlaneBuilder : SurfaceBuilder
		{
			public PlaneBuilder(Plane surfacePatch)
				: base(surfacePatch)
			{
			}
		}
	}

	/// <summary>Revolved surface entity.</summary>
	public class Revolved : DxfSurface
	{
		/// <summary>
		/// Owned by this surface: CopyFrom stores a clone rather than the source's reference, and
		/// ReadDwg replaces it with a fresh instance.
		/// </summary>
		private AcisSubEntity revolveEntity;

		private QUAVIRA.Math.Point3D axisPoint;

		private QUAVIRA.Math.Vector3D axisVector;

		private double revolveAngle;

		private double startAngle;

		private QUAVIRA.Math.Matrix4D revolveEntityTransform;

		/// <summary>
		/// The ACIS entity to be revolved.
		/// </summary>
		public AcisSubEntity RevolveEntity
		{
			get
			{
				return revolveEntity;
			}
			set
			{
				revolveEntity = value;
			}
		}

		/// <summary>
		/// A point through which the revolution axis passes.
		/// </summary>
		public QUAVIRA.Math.Point3D AxisPoint
		{
			get
			{
				return axisPoint;
			}
			set
			{
				axisPoint = value;
			}
		}

		/// <summary>
		/// Revolution axis direction vector.
		/// </summary>
		public QUAVIRA.Math.Vector3D AxisVector
		{
			get
			{
				return axisVector;
			}
			set
			{
				axisVector = value;
			}
		}

		/// <summary>
		/// Angle to revolve the entity around the revolution axis.
		/// </summary>
		public double RevolveAngle
		{
			get
			{
				return revolveAngle;
			}
			set
			{
				revolveAngle = value;
			}
		}

		/// <summary>
		/// Angle in which to start the revolution.
		/// </summary>
		public double StartAngle
		{
			get
			{
				return startAngle;
			}
			set
			{
				startAngle = value;
			}
		}

		/// <summary>
		/// Revolve options.
		/// </summary>
		public RevolveOptions RevolveOptions => revolveOptions;

		/// <summary>
		/// Transformation for revolve enity.
		/// </summary>
		public QUAVIRA.Math.Matrix4D RevolveEntityTransform
		{
			get
			{
				return revolveEntityTransform;
			}
			set
			{
				revolveEntityTransform = value;
			}
		}

		public override string EntityType => "SURFACE";

		public override string AcClass => "AcDbRevolvedSurface";

		/// <summary>
		/// Created with the object and never reassigned here. CopyFrom and ReadDwg fill it in
		/// place, so a reference obtained from RevolveOptions stays attached to this entity.
		/// </summary>
		private RevolveOptions revolveOptions = new RevolveOptions();

		public override void Accept(IEntityVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			Revolved revolved = (Revolved)cloneContext.GetExistingClone(this);
			if (revolved == null)
			{
				revolved = new Revolved();
				cloneContext.RegisterClone(this, revolved);
				revolved.CopyFrom(this, cloneContext);
			}
			return revolved;
		}

		/// <summary>
		/// The sub-entity is cloned so the copy does not share it with the source; a null source
		/// stays null. The point, vector, angles and transform are assigned directly, while the
		/// options are copied into the existing options object.
		/// </summary>
		public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			Revolved revolved = (Revolved)from;
			if (revolved.revolveEntity == null)
			{
				revolveEntity = null;
			}
			else
			{
				revolveEntity = revolved.revolveEntity.Clone();
			}
			axisPoint = revolved.axisPoint;
			axisVector = revolved.axisVector;
			revolveAngle = revolved.revolveAngle;
			startAngle = revolved.startAngle;
			revolveOptions.CopyFrom(revolved.revolveOptions);
			revolveEntityTransform = revolved.revolveEntityTransform;
		}

		internal override DxfClass GetDxfClass(DxfModel model)
		{
			return model.Classes.GetClassWithDxfName(StringLookup.GetString(34413)) ?? model.Classes.AddClass("ObjectDBX Classes", StringLookup.GetString(34413), DwgVersion.Dwg1021Beta, 0, ProxyFlags.None);
		}

		internal override HandledObjectBuilder CreateBuilder(FileFormat fileFormat)
		{
			return new RevolvedBuilder(this);
		}

		/// <summary>
		/// Same dispatch as DxfSurface.ReadDxf, with one more marker branch that reads the
		/// revolved-specific subsection through a RevolvedBuilder.
		/// </summary>
		internal override void ReadDxf(DxfReader reader, HandledObjectBuilder builder)
		{
			StringBuilder satText = new StringBuilder(65536);
			while (reader.CurrentToken.GroupCode != 0)
			{
				if (reader.CurrentToken.GroupCode == 100)
				{
					string subclassMarker = (string)reader.CurrentToken.Value;
					if (subclassMarker == StringLookup.GetString(34377))
					{
						reader.ReadModelerGeometry((EntityBuilder)builder, this, satText);
					}
					else if (subclassMarker == StringLookup.GetString(34327))
					{
						ReadSubsection(reader, builder);
					}
					else if (subclassMarker == StringLookup.GetString(34331))
					{
						ReadRevolvedSubsection(reader, (RevolvedBuilder)builder);
					}
					else if (subclassMarker == StringLookup.GetString(34807))
					{
						reader.ReadSubEntity((EntityBuilder)builder);
					}
					else
					{
						reader.AdvanceToken();
					}
				}
				else if (!ReadCommonGroup(reader, builder))
				{
					reader.AdvanceToken();
				}
			}
			SatText = satText.ToString();
		}

		/// <summary>
		/// After each token the group code is stored in builder.lastGroupCode, whether or not it
		/// was handled. This lets ReadRevolvedGroup see which code came before the current one.
		/// </summary>
		private void ReadRevolvedSubsection(DxfReader reader, RevolvedBuilder builder)
		{
			reader.ExpectString(StringLookup.GetString(34812));
			reader.AdvanceToken();
			while (!reader.TryMatchString(StringLookup.GetString(34812)))
			{
				int dxfCode = reader.CurrentToken.GroupCode;
				bool handled = ReadRevolvedGroup(reader, builder);
				builder.lastGroupCode = dxfCode;
				if (!handled)
				{
					reader.AdvanceToken();
				}
			}
		}

		private bool ReadRevolvedGroup(DxfReader reader, RevolvedBuilder builder)
		{
			switch (reader.CurrentToken.GroupCode)
			{
			case 90:
				// A 90 that directly follows another 90 is the bit size of the sub-entity just
				// started, not a new one. For example, tokens 90:A, 90:B create a sub-entity with
				// DwgObjectType A and then set its DataSizeInBits to B. The 310 chunks that follow
				// are appended to that sub-entity.
				if (builder.lastGroupCode == 90)
				{
					builder.currentSubEntity.DataSizeInBits = (int)reader.CurrentToken.Value;
					break;
				}
				AcisSubEntity acisSubEntity = (builder.currentSubEntity = new AcisSubEntity
				{
					DwgObjectType = (int)reader.CurrentToken.Value
				});
				revolveEntity = acisSubEntity;
				break;
			case 310:
				// Binary data goes to whichever sub-entity the most recent starting 90 created.
				builder.currentSubEntity.AppendBinaryData((byte[])reader.CurrentToken.Value);
				break;
			case 10:
				// Coordinates arrive as separate groups 10, 20 and 30. Each one rebuilds the point
				// with only its own component replaced, so the order does not matter and a missing
				// component keeps its prior value.
				axisPoint = new QUAVIRA.Math.Point3D((double)reader.CurrentToken.Value, axisPoint.Y, axisPoint.Z);
				break;
			case 20:
				axisPoint = new QUAVIRA.Math.Point3D(axisPoint.X, (double)reader.CurrentToken.Value, axisPoint.Z);
				break;
			case 30:
				axisPoint = new QUAVIRA.Math.Point3D(axisPoint.X, axisPoint.Y, (double)reader.CurrentToken.Value);
				break;
			case 11:
				axisVector = new QUAVIRA.Math.Vector3D((double)reader.CurrentToken.Value, axisVector.Y, axisVector.Z);
				break;
			case 21:
				axisVector = new QUAVIRA.Math.Vector3D(axisVector.X, (double)reader.CurrentToken.Value, axisVector.Z);
				break;
			case 31:
				axisVector = new QUAVIRA.Math.Vector3D(axisVector.X, axisVector.Y, (double)reader.CurrentToken.Value);
				break;
			case 40:
				revolveAngle = (double)reader.CurrentToken.Value;
				break;
			case 41:
				startAngle = (double)reader.CurrentToken.Value;
				break;
			case 42:
			{
				// Code-42 values fill the 4×4 transform in row-major order. The nth value
				// (counting from 0) goes to row n/4, column n%4; for n = 6 that is row 1, column
				// 2. Values past the sixteenth are counted but not stored. The counter lives in
				// the per-read builder, so each read starts at cell 0.
				int row = builder.matrixCellCount / 4;
				int column = builder.matrixCellCount % 4;
				if (row < 4)
				{
					revolveEntityTransform[row, column] = (double)reader.CurrentToken.Value;
				}
				builder.matrixCellCount++;
				break;
			}
			default:
				// Codes not claimed above are offered to the revolve options first and then to the
				// common groups. An options hit falls through to the shared AdvanceToken below.
				if (!revolveOptions.TryReadDxfValue(reader, builder))
				{
					return ReadCommonGroup(reader, builder);
				}
				break;
			}
			reader.AdvanceToken();
			return true;
		}

		/// <summary>
		/// The base writes the common data and isolines, or only tallies the type when surfaces are
		/// unsupported. The same header check here stops the revolved section from being appended
		/// in that case. DXF order: marker, sub-entity under 90, axis point 10, axis vector 11,
		/// angles 40 and 41, transform under 42, options.
		/// </summary>
		internal override void WriteDxf(DxfWriter writer)
		{
			base.WriteDxf(writer);
			if (!writer.Model.Header.SupportsSurfaces)
			{
				return;
			}
			writer.WriteValue(100, "AcDbRevolvedSurface");
			revolveEntity.WriteToDxf(writer, 90);
			writer.WritePoint3D(10, axisPoint);
			writer.WriteVector3D(11, axisVector);
			writer.WriteValue(40, revolveAngle);
			writer.WriteValue(41, startAngle);
			writer.WriteMatrix4D(42, revolveEntityTransform);
			revolveOptions.WriteDxf(writer);
		}

		/// <summary>
		/// DWG order: base data, options, axis point, axis vector, transform, revolve angle, start
		/// angle, sub-entity. This differs from the DXF order and must match WriteDwg exactly, or
		/// every later field is misread.
		/// </summary>
		internal override void ReadDwg(DwgEntityReader reader, HandledObjectBuilder buildContext)
		{
			base.ReadDwg(reader, buildContext);
			DwgBitReader streamReader = reader.CurrentStream;
			revolveOptions.ReadDwg(reader, buildContext);
			axisPoint = streamReader.ReadPoint3D();
			axisVector = streamReader.ReadVector3D();
			revolveEntityTransform = DwgPrimitiveCodec.ReadMatrix4D(streamReader);
			revolveAngle = streamReader.ReadBitDouble();
			startAngle = streamReader.ReadBitDouble();
			// A new sub-entity is created on each read and replaces any previous one.
			revolveEntity = new AcisSubEntity();
			revolveEntity.ReadFromDwg(streamReader);
		}

		internal override void WriteDwg(DwgEntityWriter writer, bool writeHasStrings)
		{
			base.WriteDwg(writer, writeHasStrings);
			DwgBitWriter streamWriter = writer.RecordWriter;
			revolveOptions.WriteDwg(writer);
			streamWriter.WriteBitPoint3D(axisPoint);
			streamWriter.WriteBitVector3D(axisVector);
			DwgPrimitiveCodec.WriteMatrix4D(streamWriter, revolveEntityTransform);
			streamWriter.WriteBitDouble(revolveAngle);
			streamWriter.WriteBitDouble(startAngle);
			revolveEntity.WriteToDwg(streamWriter);
		}

		/// <summary>
		/// Adds the cell counter for the code-42 transform. Sub-entity tracking comes from
		/// SurfaceBuilder.
		/// </summary>
		internal class RevolvedBuilder : SurfaceBuilder
		{
			public int matrixCellCount;

			public RevolvedBuilder(Revolved surfacePatch)
				: base(surfacePatch)
			{
			}
		}
	}

	/// <summary>Extruded surface entity.</summary>
	public class Extruded : DxfSurface
	{
		/// <summary>
		/// The sweep options object is created once with the entity and filled in place by CopyFrom
		/// and ReadDwg.
		/// </summary>
		private QUAVIRA.Math.Vector3D sweepVector;
		private SweepOptions sweepOptions = new SweepOptions();
		private AcisSubEntity extrudedEntity;
		private QUAVIRA.Math.Matrix4D extrudedEntityTransform;

		/// <summary>
		/// The extruded ACIS entity.
		/// </summary>
		public AcisSubEntity ExtrudedEntity
		{
			get
			{
				return extrudedEntity;
			}
			set
			{
				extrudedEntity = value;
			}
		}

		/// <summary>
		/// The transformation applied to the extruded entity.
		/// </summary>
		public QUAVIRA.Math.Matrix4D ExtrudedEntityTransform
		{
			get
			{
				return extrudedEntityTransform;
			}
			set
			{
				extrudedEntityTransform = value;
			}
		}

		/// <summary>
		/// The sweep direction.
		/// </summary>
		public QUAVIRA.Math.Vector3D SweepVector
		{
			get
			{
				return sweepVector;
			}
			set
			{
				sweepVector = value;
			}
		}

		/// <summary>
		/// The sweep options.
		/// </summary>
		public SweepOptions SweepOptions => sweepOptions;

		public override string EntityType => "SURFACE";

		public override string AcClass => "AcDbExtrudedSurface";

		public override void Accept(IEntityVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			Extruded extruded = (Extruded)cloneContext.GetExistingClone(this);
			if (extruded == null)
			{
				extruded = new Extruded();
				cloneContext.RegisterClone(this, extruded);
				extruded.CopyFrom(this, cloneContext);
			}
			return extruded;
		}

		/// <summary>
		/// Copies the vector and transform directly, copies the options into the existing object,
		/// and clones the extruded sub-entity so the two entities stay independent; a null source
		/// stays null.
		/// </summary>
		public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			Extruded extruded = (Extruded)from;
			sweepVector = extruded.sweepVector;
			sweepOptions.CopyFrom(extruded.sweepOptions);
			if (extruded.extrudedEntity == null)
			{
				extrudedEntity = null;
			}
			else
			{
				extrudedEntity = extruded.extrudedEntity.Clone();
			}
			extrudedEntityTransform = extruded.extrudedEntityTransform;
		}

		internal override DxfClass GetDxfClass(DxfModel model)
		{
			return model.Classes.GetClassWithDxfName(StringLookup.GetString(47675)) ?? model.Classes.AddClass("ObjectDBX Classes", StringLookup.GetString(47675), DwgVersion.Dwg1021Beta, 0, ProxyFlags.None);
		}

		internal override HandledObjectBuilder CreateBuilder(FileFormat fileFormat)
		{
			return new ExtrudedBuilder(this);
		}

		/// <summary>
		/// Same dispatch as the base ReadDxf, adding the extruded-specific subsection read through
		/// an ExtrudedBuilder.
		/// </summary>
		internal override void ReadDxf(DxfReader reader, HandledObjectBuilder builder)
		{
			StringBuilder satText = new StringBuilder(65536);
			while (reader.CurrentToken.GroupCode != 0)
			{
				if (reader.CurrentToken.GroupCode == 100)
				{
					string subclassMarker = (string)reader.CurrentToken.Value;
					if (subclassMarker == StringLookup.GetString(47623))
					{
						reader.ReadModelerGeometry((EntityBuilder)builder, this, satText);
					}
					else if (subclassMarker == StringLookup.GetString(48115))
					{
						ReadSubsection(reader, builder);
					}
					else if (subclassMarker == StringLookup.GetString(48103))
					{
						ReadExtrudedSubsection(reader, (ExtrudedBuilder)builder);
					}
					else if (subclassMarker == StringLookup.GetString(48083))
					{
						reader.ReadSubEntity((EntityBuilder)builder);
					}
					else
					{
						reader.AdvanceToken();
					}
				}
				else if (!ReadCommonGroup(reader, builder))
				{
					reader.AdvanceToken();
				}
			}
			SatText = satText.ToString();
		}

		/// <summary>
		/// Records each processed group code in builder.lastGroupCode, which ReadExtrudedGroup uses
		/// to tell an object-type 90 from a size 90.
		/// </summary>
		private void ReadExtrudedSubsection(DxfReader reader, ExtrudedBuilder builder)
		{
			reader.ExpectString(StringLookup.GetString(48039));
			reader.AdvanceToken();
			while (!reader.TryMatchString(StringLookup.GetString(48039)))
			{
				int dxfCode = reader.CurrentToken.GroupCode;
				bool handled = ReadExtrudedGroup(reader, builder);
				builder.lastGroupCode = dxfCode;
				if (!handled)
				{
					reader.AdvanceToken();
				}
			}
		}

		private bool ReadExtrudedGroup(DxfReader reader, ExtrudedBuilder builder)
		{
			switch (reader.CurrentToken.GroupCode)
			{
			// Same rule as the revolved reader: the first 90 starts the extruded sub-entity with
			// its object type, and an immediately following 90 sets that sub-entity's bit size.
			case 90:
				if (builder.lastGroupCode == 90)
				{
					builder.currentSubEntity.DataSizeInBits = (int)reader.CurrentToken.Value;
					break;
				}
				AcisSubEntity acisSubEntity = (builder.currentSubEntity = new AcisSubEntity
				{
					DwgObjectType = (int)reader.CurrentToken.Value
				});
				extrudedEntity = acisSubEntity;
				break;
			case 310:
				builder.currentSubEntity.AppendBinaryData((byte[])reader.CurrentToken.Value);
				break;
			// Here groups 10/20/30 carry the sweep vector, and each replaces one component while
			// keeping the other two.
			case 10:
				sweepVector = new QUAVIRA.Math.Vector3D((double)reader.CurrentToken.Value, sweepVector.Y, sweepVector.Z);
				break;
			case 20:
				sweepVector = new QUAVIRA.Math.Vector3D(sweepVector.X, (double)reader.CurrentToken.Value, sweepVector.Z);
				break;
			case 30:
				sweepVector = new QUAVIRA.Math.Vector3D(sweepVector.X, sweepVector.Y, (double)reader.CurrentToken.Value);
				break;
			// In this subsection code 40 holds transform cells, filled in row-major order by the
			// builder's counter; cells past the sixteenth are ignored.
			case 40:
			{
				int row = builder.matrixCellCount / 4;
				int column = builder.matrixCellCount % 4;
				if (row < 4)
				{
					extrudedEntityTransform[row, column] = (double)reader.CurrentToken.Value;
				}
				builder.matrixCellCount++;
				break;
			}
			default:
				// The sweep options get the builder's sweepState, which persists across calls and
				// lets the options track their own multi-token values through the whole
				// subsection.
				if (!sweepOptions.ReadDxfGroup(reader, builder, builder.sweepState))
				{
					return ReadCommonGroup(reader, builder);
				}
				break;
			}
			reader.AdvanceToken();
			return true;
		}

		/// <summary>
		/// DXF order after the base: marker, sub-entity under 90, sweep vector 10, transform under
		/// 40, options. Nothing is appended when the header does not support surfaces.
		/// </summary>
		internal override void WriteDxf(DxfWriter writer)
		{
			base.WriteDxf(writer);
			if (!writer.Model.Header.SupportsSurfaces)
			{
				return;
			}
			writer.WriteValue(100, "AcDbExtrudedSurface");
			extrudedEntity.WriteToDxf(writer, 90);
			writer.WriteVector3D(10, sweepVector);
			writer.WriteMatrix4D(40, extrudedEntityTransform);
			sweepOptions.WriteDxf(writer);
		}

		/// <summary>
		/// DWG order: base data, options, sweep vector, transform, then a freshly created
		/// sub-entity. WriteDwg emits the same sequence.
		/// </summary>
		internal override void ReadDwg(DwgEntityReader reader, HandledObjectBuilder buildContext)
		{
			base.ReadDwg(reader, buildContext);
			DwgBitReader streamReader = reader.CurrentStream;
			sweepOptions.ReadDwg(reader, buildContext);
			sweepVector = streamReader.ReadVector3D();
			extrudedEntityTransform = DwgPrimitiveCodec.ReadMatrix4D(streamReader);
			extrudedEntity = new AcisSubEntity();
			extrudedEntity.ReadFromDwg(streamReader);
		}

		internal override void WriteDwg(DwgEntityWriter writer, bool writeHasStrings)
		{
			base.WriteDwg(writer, writeHasStrings);
			DwgBitWriter streamWriter = writer.RecordWriter;
			sweepOptions.WriteDwg(writer);
			streamWriter.WriteBitVector3D(sweepVector);
			DwgPrimitiveCodec.WriteMatrix4D(streamWriter, extrudedEntityTransform);
			extrudedEntity.WriteToDwg(streamWriter);
		}

		/// <summary>
		/// Holds the per-read transform counter and the sweep options' read state. Both start fresh
		/// because CreateBuilder makes a new builder for each read.
		/// </summary>
		internal class ExtrudedBuilder : SurfaceBuilder
		{
			public int matrixCellCount;

			public SweepOptions.MatrixCursor sweepState = new SweepOptions.MatrixCursor();

			public ExtrudedBuilder(Extruded surfacePatch)
				: base(surfacePatch)
			{
			}
		}
	}

	/// <summary>Swept surface entity.</summary>
	public class Swept : DxfSurface
	{
		/// <summary>
		/// Both sub-entities are owned: CopyFrom clones each one, and ReadDwg creates new
		/// instances.
		/// </summary>
		private AcisSubEntity sweepEntity;
		private QUAVIRA.Math.Matrix4D sweepEntityTransform;
		private AcisSubEntity pathEntity;
		private QUAVIRA.Math.Matrix4D pathEntityTransform;
		private SweepOptions sweepOptions = new SweepOptions();

		/// <summary>
		/// The ACIS entity to sweep.
		/// </summary>
		public AcisSubEntity SweepEntity
		{
			get
			{
				return sweepEntity;
			}
			set
			{
				sweepEntity = value;
			}
		}

		/// <summary>
		/// Transformation for the sweep enity.
		/// </summary>
		public QUAVIRA.Math.Matrix4D SweepEntityTransform
		{
			get
			{
				return sweepEntityTransform;
			}
			set
			{
				sweepEntityTransform = value;
			}
		}

		/// <summary>
		/// The path entity to sweep along.
		/// </summary>
		public AcisSubEntity PathEntity
		{
			get
			{
				return pathEntity;
			}
			set
			{
				pathEntity = value;
			}
		}

		/// <summary>
		/// Transformation for the path enity.
		/// </summary>
		public QUAVIRA.Math.Matrix4D PathEntityTransform
		{
			get
			{
				return pathEntityTransform;
			}
			set
			{
				pathEntityTransform = value;
			}
		}

		/// <summary>
		/// Sweep options.
		/// </summary>
		public SweepOptions SweepOptions => sweepOptions;

		public override string EntityType => "SURFACE";

		public override string AcClass => "AcDbSweptSurface";

		public override void Accept(IEntityVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			Swept swept = (Swept)cloneContext.GetExistingClone(this);
			if (swept == null)
			{
				swept = new Swept();
				cloneContext.RegisterClone(this, swept);
				swept.CopyFrom(this, cloneContext);
			}
			return swept;
		}

		/// <summary>
		/// Each sub-entity is cloned independently, with null preserved. The transforms are
		/// assigned and the options copied into the existing object.
		/// </summary>
		public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			Swept swept = (Swept)from;
			if (swept.sweepEntity == null)
			{
				sweepEntity = null;
			}
			else
			{
				sweepEntity = swept.sweepEntity.Clone();
			}
			sweepEntityTransform = swept.sweepEntityTransform;
			if (swept.pathEntity == null)
			{
				pathEntity = null;
			}
			else
			{
				pathEntity = swept.pathEntity.Clone();
			}
			pathEntityTransform = swept.pathEntityTransform;
			sweepOptions.CopyFrom(swept.sweepOptions);
		}

		internal override DxfClass GetDxfClass(DxfModel model)
		{
			return model.Classes.GetClassWithDxfName(StringLookup.GetString(34623)) ?? model.Classes.AddClass("ObjectDBX Classes", StringLookup.GetString(34623), DwgVersion.Dwg1021Beta, 0, ProxyFlags.None);
		}

		internal override HandledObjectBuilder CreateBuilder(FileFormat fileFormat)
		{
			return new SweptBuilder(this);
		}

		/// <summary>
		/// Same dispatch as the base ReadDxf, adding the swept-specific subsection read through a
		/// SweptBuilder.
		/// </summary>
		internal override void ReadDxf(DxfReader reader, HandledObjectBuilder builder)
		{
			StringBuilder satText = new StringBuilder(65536);
			while (reader.CurrentToken.GroupCode != 0)
			{
				if (reader.CurrentToken.GroupCode == 100)
				{
					string subclassMarker = (string)reader.CurrentToken.Value;
					if (subclassMarker == StringLookup.GetString(34577))
					{
						reader.ReadModelerGeometry((EntityBuilder)builder, this, satText);
					}
					else if (subclassMarker == StringLookup.GetString(47338))
					{
						ReadSubsection(reader, builder);
					}
					else if (subclassMarker == StringLookup.GetString(47326))
					{
						ReadSweptSubsection(reader, (SweptBuilder)builder);
					}
					else if (subclassMarker == StringLookup.GetString(47309))
					{
						reader.ReadSubEntity((EntityBuilder)builder);
					}
					else
					{
						reader.AdvanceToken();
					}
				}
				else if (!ReadCommonGroup(reader, builder))
				{
					reader.AdvanceToken();
				}
			}
			SatText = satText.ToString();
		}

		/// <summary>
		/// Stores each processed group code so ReadSweptGroup can tell which sub-entity a following
		/// 90 belongs to.
		/// </summary>
		private void ReadSweptSubsection(DxfReader reader, SweptBuilder builder)
		{
			reader.ExpectString(StringLookup.GetString(47282));
			reader.AdvanceToken();
			while (!reader.TryMatchString(StringLookup.GetString(47282)))
			{
				int dxfCode = reader.CurrentToken.GroupCode;
				bool handled = ReadSweptGroup(reader, builder);
				builder.lastGroupCode = dxfCode;
				if (!handled)
				{
					reader.AdvanceToken();
				}
			}
		}

		private bool ReadSweptGroup(DxfReader reader, SweptBuilder builder)
		{
			switch (reader.CurrentToken.GroupCode)
			{
			case 90:
				// A 90 after a 90 or a 91 is a bit size for the current sub-entity; otherwise it
				// starts the sweep entity. For example, 90:A, 90:B, 310…, 91:C, 90:D gives the
				// sweep entity type A and size B, and gives the path entity type C and size D.
				// This works because currentSubEntity is the path when D arrives.
				if (builder.lastGroupCode == 90 || builder.lastGroupCode == 91)
				{
					builder.currentSubEntity.DataSizeInBits = (int)reader.CurrentToken.Value;
				}
				else
				{
					AcisSubEntity acisSubEntity = (builder.currentSubEntity = new AcisSubEntity
					{
						DwgObjectType = (int)reader.CurrentToken.Value
					});
					sweepEntity = acisSubEntity;
				}
				break;
			// A 91 always starts the path sub-entity and makes it the target for the following
			// size and binary data.
			case 91:
			{
				AcisSubEntity acisSubEntity2 = (builder.currentSubEntity = new AcisSubEntity
				{
					DwgObjectType = (int)reader.CurrentToken.Value
				});
				pathEntity = acisSubEntity2;
				break;
			}
			case 310:
				builder.currentSubEntity.AppendBinaryData((byte[])reader.CurrentToken.Value);
				break;
			case 40:
			{
				// Codes 40 and 41 fill two separate matrices, each with its own row-major counter,
				// so their values may be interleaved without disturbing each other.
				int row = builder.sweepCellCount / 4;
				int column = builder.sweepCellCount % 4;
				if (row < 4)
				{
					sweepEntityTransform[row, column] = (double)reader.CurrentToken.Value;
				}
				builder.sweepCellCount++;
				break;
			}
			case 41:
			{
				int row = builder.pathCellCount / 4;
				int column = builder.pathCellCount % 4;
				if (row < 4)
				{
					pathEntityTransform[row, column] = (double)reader.CurrentToken.Value;
				}
				builder.pathCellCount++;
				break;
			}
			default:
				if (!sweepOptions.ReadDxfGroup(reader, builder, builder.sweepState))
				{
					return ReadCommonGroup(reader, builder);
				}
				break;
			}
			reader.AdvanceToken();
			return true;
		}

		/// <summary>
		/// DXF order after the base: marker, sweep sub-entity under 90, path sub-entity under 91,
		/// sweep transform 40, path transform 41, options.
		/// </summary>
		internal override void WriteDxf(DxfWriter writer)
		{
			base.WriteDxf(writer);
			if (!writer.Model.Header.SupportsSurfaces)
			{
				return;
			}
			writer.WriteValue(100, "AcDbSweptSurface");
			sweepEntity.WriteToDxf(writer, 90);
			pathEntity.WriteToDxf(writer, 91);
			writer.WriteMatrix4D(40, sweepEntityTransform);
			writer.WriteMatrix4D(41, pathEntityTransform);
			sweepOptions.WriteDxf(writer);
		}

		/// <summary>
		/// DWG order is options, both transforms, then both sub-entities. Both sub-entities come
		/// after both matrices, unlike the DXF layout, and this must match WriteDwg.
		/// </summary>
		internal override void ReadDwg(DwgEntityReader reader, HandledObjectBuilder buildContext)
		{
			base.ReadDwg(reader, buildContext);
			DwgBitReader streamReader = reader.CurrentStream;
			sweepOptions.ReadDwg(reader, buildContext);
			sweepEntityTransform = DwgPrimitiveCodec.ReadMatrix4D(streamReader);
			pathEntityTransform = DwgPrimitiveCodec.ReadMatrix4D(streamReader);
			sweepEntity = new AcisSubEntity();
			sweepEntity.ReadFromDwg(streamReader);
			pathEntity = new AcisSubEntity();
			pathEntity.ReadFromDwg(streamReader);
		}

		internal override void WriteDwg(DwgEntityWriter writer, bool writeHasStrings)
		{
			base.WriteDwg(writer, writeHasStrings);
			DwgBitWriter streamWriter = writer.RecordWriter;
			sweepOptions.WriteDwg(writer);
			DwgPrimitiveCodec.WriteMatrix4D(streamWriter, sweepEntityTransform);
			DwgPrimitiveCodec.WriteMatrix4D(streamWriter, pathEntityTransform);
			sweepEntity.WriteToDwg(streamWriter);
			pathEntity.WriteToDwg(streamWriter);
		}

		/// <summary>
		/// Separate cell counters for the sweep (40) and path (41) transforms, plus the sweep
		/// options' read state.
		/// </summary>
		internal class SweptBuilder : SurfaceBuilder
		{
			public int sweepCellCount;

			public int pathCellCount;

			public SweepOptions.MatrixCursor sweepState = new SweepOptions.MatrixCursor();

			public SweptBuilder(Swept surfacePatch)
				: base(surfacePatch)
			{
			}
		}
	}

	/// <summary>
	/// Context used to build new DxfSurface objects during building.
	/// </summary>
	internal class SurfaceBuilder : EntityBuilder
	{
		/// <summary>
		/// Starts at 0, so the first 90 in a subsection is always treated as the start of a new
		/// sub-entity rather than a size.
		/// </summary>
		public int lastGroupCode;

		/// <summary>
		/// The target for size values and 310 binary chunks until the next starting code replaces
		/// it.
		/// </summary>
		public AcisSubEntity currentSubEntity;

		public SurfaceBuilder(DxfSurface surfacePatch)
			: base(surfacePatch)
		{
		}
	}

	/// <summary>Lofted surface entity.</summary>
	public class Lofted : DxfSurface
	{
		private QUAVIRA.Math.Matrix4D loftEntityTransform;
		private LoftOptions loftOptions = new LoftOptions();
		/// <summary>
		/// The lists are created with the entity. CopyFrom clears them and refills them with
		/// clones; ReadDwg appends to them.
		/// </summary>
		private List<AcisSubEntity> crossSectionEntities = new List<AcisSubEntity>();
		private List<AcisSubEntity> guideEntities = new List<AcisSubEntity>();
		private AcisSubEntity pathEntity;

		/// <summary>
		/// The loft options.
		/// </summary>
		public LoftOptions LoftOptions => loftOptions;

		/// <summary>
		/// Transformation for the loft enity.
		/// </summary>
		public QUAVIRA.Math.Matrix4D LoftEntityTransform
		{
			get
			{
				return loftEntityTransform;
			}
			set
			{
				loftEntityTransform = value;
			}
		}

		/// <summary>
		/// The cross section enties.
		/// </summary>
		public List<AcisSubEntity> CrossSectionEntities => crossSectionEntities;

		/// <summary>
		/// The guide section entities.
		/// </summary>
		public List<AcisSubEntity> GuideEntities => guideEntities;

		/// <summary>
		/// Path line to fit cross sections through.
		/// </summary>
		public AcisSubEntity PathEntity
		{
			get
			{
				return pathEntity;
			}
			set
			{
				pathEntity = value;
			}
		}

		public override string EntityType => "SURFACE";

		public override string AcClass => "AcDbLoftedSurface";

		public override void Accept(IEntityVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			Lofted lofted = (Lofted)cloneContext.GetExistingClone(this);
			if (lofted == null)
			{
				lofted = new Lofted();
				cloneContext.RegisterClone(this, lofted);
				lofted.CopyFrom(this, cloneContext);
			}
			return lofted;
		}

		public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			Lofted lofted = (Lofted)from;
			loftOptions.CopyFrom(lofted.loftOptions);
			loftEntityTransform = lofted.loftEntityTransform;
			// Cleared first because the target's lists exist from construction and may already
			// hold sub-entities.
			crossSectionEntities.Clear();
			foreach (AcisSubEntity item in lofted.crossSectionEntities)
			{
				crossSectionEntities.Add(item.Clone());
			}
			guideEntities.Clear();
			foreach (AcisSubEntity item2 in lofted.guideEntities)
			{
				guideEntities.Add(item2.Clone());
			}
			if (lofted.pathEntity == null)
			{
				pathEntity = null;
			}
			else
			{
				pathEntity = lofted.pathEntity.Clone();
			}
		}

		internal override DxfClass GetDxfClass(DxfModel model)
		{
			return model.Classes.GetClassWithDxfName(StringLookup.GetString(47957)) ?? model.Classes.AddClass("ObjectDBX Classes", StringLookup.GetString(47957), DwgVersion.Dwg1021Beta, 0, ProxyFlags.None);
		}

		internal override HandledObjectBuilder CreateBuilder(FileFormat fileFormat)
		{
			return new LoftedBuilder(this);
		}

		internal override void ReadDxf(DxfReader reader, HandledObjectBuilder builder)
		{
			StringBuilder satText = new StringBuilder(65536);
			while (reader.CurrentToken.GroupCode != 0)
			{
				if (reader.CurrentToken.GroupCode == 100)
				{
					string subclassMarker = (string)reader.CurrentToken.Value;
					if (subclassMarker == StringLookup.GetString(47925))
					{
						reader.ReadModelerGeometry((EntityBuilder)builder, this, satText);
					}
					else if (subclassMarker == StringLookup.GetString(47905))
					{
						ReadSubsection(reader, builder);
					}
					else if (subclassMarker == StringLookup.GetString(47893))
					{
						ReadLoftedSubsection(reader, (LoftedBuilder)builder);
					}
					else if (subclassMarker == StringLookup.GetString(47875))
					{
						reader.ReadSubEntity((EntityBuilder)builder);
					}
					else
					{
						reader.AdvanceToken();
					}
				}
				else if (!ReadCommonGroup(reader, builder))
				{
					reader.AdvanceToken();
				}
			}
			SatText = satText.ToString();
		}

		private void ReadLoftedSubsection(DxfReader reader, LoftedBuilder builder)
		{
			reader.ExpectString(StringLookup.GetString(47880));
			reader.AdvanceToken();
			while (!reader.TryMatchString(StringLookup.GetString(47880)))
			{
				int dxfCode = reader.CurrentToken.GroupCode;
				bool handled = ReadLoftedGroup(reader, builder);
				builder.lastGroupCode = dxfCode;
				if (!handled)
				{
					reader.AdvanceToken();
				}
			}
		}

		private bool ReadLoftedGroup(DxfReader reader, LoftedBuilder builder)
		{
			switch (reader.CurrentToken.GroupCode)
			{
			// Loft transform cells arrive as code 40 in row-major order, and values past the
			// sixteenth are counted but dropped.
			case 40:
			{
				int row = builder.matrixCellCount / 4;
				int column = builder.matrixCellCount % 4;
				if (row < 4)
				{
					loftEntityTransform[row, column] = (double)reader.CurrentToken.Value;
				}
				builder.matrixCellCount++;
				break;
			}
			case 90:
				// A 90 after a 90, 91 or 92 sets the bit size of the sub-entity just started; any
				// other 90 adds a new cross section. For example, 90:A, 90:B, 310…, 90:C, 90:D
				// yields two cross sections, because the 310 in between resets the previous code.
				switch (builder.lastGroupCode)
				{
				case 90:
				case 91:
				case 92:
					builder.currentSubEntity.DataSizeInBits = (int)reader.CurrentToken.Value;
					break;
				default:
				{
					AcisSubEntity acisSubEntity = new AcisSubEntity
					{
						DwgObjectType = (int)reader.CurrentToken.Value
					};
					builder.currentSubEntity = acisSubEntity;
					crossSectionEntities.Add(builder.currentSubEntity);
					break;
				}
				}
				break;
			// Each 91 appends another guide entity, so there can be any number of guides.
			case 91:
				builder.currentSubEntity = new AcisSubEntity
				{
					DwgObjectType = (int)reader.CurrentToken.Value
				};
				guideEntities.Add(builder.currentSubEntity);
				break;
			// A 92 sets the single path entity and replaces any earlier one.
			case 92:
			{
				AcisSubEntity acisSubEntity2 = (builder.currentSubEntity = new AcisSubEntity
				{
					DwgObjectType = (int)reader.CurrentToken.Value
				});
				pathEntity = acisSubEntity2;
				break;
			}
			case 310:
				builder.currentSubEntity.AppendBinaryData((byte[])reader.CurrentToken.Value);
				break;
			default:
				// The loft options take no extra cursor state. Unclaimed codes fall to the common
				// groups.
				if (!loftOptions.ReadDxfGroup(reader, builder))
				{
					return ReadCommonGroup(reader, builder);
				}
				break;
			}
			reader.AdvanceToken();
			return true;
		}

		/// <summary>
		/// DXF order after the base: marker, transform under 40, every cross section under 90,
		/// every guide under 91, the optional path under 92, then options. The reader accepts the
		/// 40 cells anywhere in the subsection.
		/// </summary>
		internal override void WriteDxf(DxfWriter writer)
		{
			base.WriteDxf(writer);
			if (!writer.Model.Header.SupportsSurfaces)
			{
				return;
			}
			writer.WriteValue(100, "AcDbLoftedSurface");
			writer.WriteMatrix4D(40, loftEntityTransform);
			foreach (AcisSubEntity item in crossSectionEntities)
			{
				item.WriteToDxf(writer, 90);
			}
			foreach (AcisSubEntity item2 in guideEntities)
			{
				item2.WriteToDxf(writer, 91);
			}
			// The path is optional. When it is absent on read, no 92 appears and pathEntity stays
			// as it was.
			if (pathEntity != null)
			{
				pathEntity.WriteToDxf(writer, 92);
			}
			loftOptions.WriteDxf(writer);
		}

		/// <summary>
		/// DWG order: base data, transform, cross-section count, guide count, a path-present bit,
		/// options, then the cross sections, the guides and the optional path. The counts and bit
		/// must come before the options, because the sub-entity loops run after the options are
		/// read.
		/// </summary>
		internal override void ReadDwg(DwgEntityReader reader, HandledObjectBuilder buildContext)
		{
			base.ReadDwg(reader, buildContext);
			DwgBitReader streamReader = reader.CurrentStream;
			loftEntityTransform = DwgPrimitiveCodec.ReadMatrix4D(streamReader);
			int crossSectionCount = streamReader.ReadBitShort();
			int guideCount = streamReader.ReadBitShort();
			bool hasPath = streamReader.ReadBit();
			loftOptions.ReadDwg(reader, buildContext);
			for (int i = 0; i < crossSectionCount; i++)
			{
				AcisSubEntity acisSubEntity = new AcisSubEntity();
				acisSubEntity.ReadFromDwg(streamReader);
				crossSectionEntities.Add(acisSubEntity);
			}
			for (int j = 0; j < guideCount; j++)
			{
				AcisSubEntity acisSubEntity2 = new AcisSubEntity();
				acisSubEntity2.ReadFromDwg(streamReader);
				guideEntities.Add(acisSubEntity2);
			}
			if (hasPath)
			{
				pathEntity = new AcisSubEntity();
				pathEntity.ReadFromDwg(streamReader);
			}
		}

		internal override void WriteDwg(DwgEntityWriter writer, bool writeHasStrings)
		{
			base.WriteDwg(writer, writeHasStrings);
			DwgBitWriter streamWriter = writer.RecordWriter;
			DwgPrimitiveCodec.WriteMatrix4D(streamWriter, loftEntityTransform);
			// The counts and the path bit are written before the options and the sub-entities,
			// mirroring the order in which ReadDwg reads them.
			streamWriter.WriteBitShort((short)crossSectionEntities.Count);
			streamWriter.WriteBitShort((short)guideEntities.Count);
			streamWriter.WriteBit(pathEntity != null);
			loftOptions.WriteDwg(writer);
			foreach (AcisSubEntity item in crossSectionEntities)
			{
				item.WriteToDwg(streamWriter);
			}
			foreach (AcisSubEntity item2 in guideEntities)
			{
				item2.WriteToDwg(streamWriter);
			}
			if (pathEntity != null)
			{
				pathEntity.WriteToDwg(streamWriter);
			}
		}

		/// <summary>
		/// Adds only the loft transform's cell counter. The sub-entity tracking it relies on comes
		/// from SurfaceBuilder.
		/// </summary>
		internal class LoftedBuilder : SurfaceBuilder
		{
			public int matrixCellCount;

			public LoftedBuilder(Lofted surfacePatch)
				: base(surfacePatch)
			{
			}
		}
	}
}
