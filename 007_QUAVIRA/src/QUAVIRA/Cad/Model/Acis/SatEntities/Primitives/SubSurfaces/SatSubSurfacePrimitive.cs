/*
 * Reads and writes sub-surface records of a SAT model, where each record is either a pointer to a
 * sub entity already registered with the reader or writer, or a full definition. ReadSubEntity
 * maps the tag it reads to a concrete subclass through sCreatorDict, registers the new object, and
 * then reads its index, content and flags in that order. WriteSubEntity emits the same parts in
 * the same order, or only a pointer when the writer already knows the object. The shared content
 * is the approximation block: its level picks which fields are present, and the stream version
 * decides which optional fields and enum tokens are read or written.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
	/// <summary>
	/// Base class for sub surface primitives.
	/// </summary>
	public abstract class SatSubSurfacePrimitive : SatSubEntity
	{
		/// <summary>
		/// Approximation level enum values.
		/// </summary>
		public enum ApproximationLevel
		{
			/// <summary>
			/// Full represetation - there is a nested spline (comparable to nurbs).
			/// </summary>
			Full = 0,
			/// <summary>
			/// Summary representation may allow detection of design.
			/// </summary>
			Summary = 1,
			/// <summary>
			/// No represetation - ignored when rendering, designation not possible.
			/// </summary>
			None = 2,
			/// <summary>
			/// Historical representation, ArcLength and Light Weight.
			/// </summary>
			Historical = 3,
			/// <summary>
			/// Optimal representation.
			/// </summary>
			Optimal = 4,
		}
		/// <summary>
		/// Creates a sub surface.
		/// </summary>
		/// <param name="reader">Reader to take content from.</param>
		/// <returns>The sub surface.</returns>
		internal static SatSubSurfacePrimitive ReadSubEntity(SatReaderBase reader)
		{
			// Each sub-surface record is bracketed by ReadSubtypeStart and ReadSubtypeEnd, whether
			// it is a pointer or a full definition.
			reader.ReadSubtypeStart();

			SatSubSurfacePrimitive subSurface;

			string type = reader.ReadIdentifier();
			// A pointer token is followed by an integer index into the reader's sub entities
			// registered so far, so the same sub-surface can be shared without being stored twice.
			if (type == SatTokenConstants.Pointer)
			{
				int index = reader.ReadInt();
				// The cast throws InvalidCastException if the entity at that index is not a
				// sub-surface; the null check below only covers an empty slot.
				subSurface = (SatSubSurfacePrimitive)reader.SubEntity(index);
				if (subSurface == null)
				{
					throw new SatFormatException("No sub surface found at: " + index);
				}
			}
			else
			{
				PrimitiveCreator createSatSurface;
				// The tag read above is the dictionary key, so both current and old tag names
				// resolve to the same subclass.
				if (sCreatorDict.TryGetValue(type, out createSatSurface) == false)
				{
					throw new SatFormatException("Unknown sub surface type: " + type);
				}
				subSurface = createSatSurface();
				// We need to register it before reading the sub entity fields, because
				// some of those may reference the sub entity.
				reader.RegisterNextSubEntity(subSurface);
				// The order index, content, binary flags must match WriteSubEntity's index,
				// content, flag order, or the fields of a round-tripped file would shift.
				subSurface.ReadIndex(reader);
				subSurface.ReadContent(reader);
				subSurface.ReadContentBinaryFormat(reader);
			}

			// Reached by both branches, so the closing bracket is consumed for a pointer as well
			// as for a full definition.
			reader.ReadSubtypeEnd();
			return subSurface;
		}
		/// <summary>
		/// Writes a sub surface to a sat writer.
		/// </summary>
		/// <param name="writer">Writer to write to.</param>
		/// <param name="subSurface">Sub surfacet o write.</param>
		internal static void WriteSubEntity(SatWriterBase writer, SatSubSurfacePrimitive subSurface)
		{
			writer.WriteTrue();

			// An index of -1 means the writer has not seen this object yet; otherwise a pointer is
			// written, so an object shared by several owners is written out once.
			int index = writer.SubEntityIndex(subSurface);
			if (index == -1)
			{
				// Registering before writing the body gives this object the next index, which is
				// the index a reader will assign when it registers the definition in the same
				// order.
				writer.RegisterNextSubEntity(subSurface);
				string tag = subSurface.GetTag(writer.Version);
				writer.WriteIdentifier(tag);
				subSurface.WriteIndex(writer);
				subSurface.WriteContent(writer);
				subSurface.WriteFlag(writer);
			}
			else
			{
				writer.WriteIdentifier(SatTokenConstants.Pointer);
				writer.WriteInt(index);
			}

			writer.WriteFalse();
		}

		/// <summary>
		/// Subclasses override ReadContent and WriteContent; the base content is only the
		/// approximation block.
		/// </summary>
		internal override void ReadContent(SatReaderBase reader)
		{
			ReadApproximation(reader);
		}
		internal override void WriteContent(SatWriterBase writer)
		{
			WriteApproximation(writer);
		}
		/// <summary>
		/// Used by ReadIndex only for streams older than TypeIndexVersion; subclasses that can
		/// appear in such files must override it, since the base throws.
		/// </summary>
		internal virtual int ReadSpecialIndex(SatReaderBase reader)
		{
			throw new SatFormatException("Not implemented");
		}
		/// <summary>
		/// The level decides which fields follow. For example, a file older than
		/// AcisVersion5_0_Gate48 stores no level, so Full is assumed and a nested spline is read
		/// directly.
		/// </summary>
		internal void ReadApproximation(SatReaderBase reader)
		{
            if (reader.Version >= AcisFormat.AcisVersion5_0_Gate48)
			{
				// ReadEnum returns the position of the token in ApproximationLevelEnumValues, and
				// the enum values 0 to 4 are declared in the same order as that array, so the cast
				// maps directly.
				approximationLevel = (ApproximationLevel)reader.ReadEnum(ApproximationLevelEnumValues);
			}
			else
			{
				approximationLevel = ApproximationLevel.Full;
			}

			if (approximationLevel == ApproximationLevel.Full)
			{
				nestedSpline = new SatSplineSurface3DPrimitive();
				nestedSpline.ReadData(reader);
				// Streams before AcisVersion1_3_Gate06 carry no fit tolerance, so it is set to 0
				// here.
				if (reader.Version >= AcisFormat.AcisVersion1_3_Gate06)
				{
					fitTolerance = reader.ReadDouble();
				}
				else
				{
					fitTolerance = 0;
				}
			}
            else if (approximationLevel == ApproximationLevel.Summary)
            {
                // U values come before V values, each as a count followed by that many doubles.
                summaryUValues = ReadSummaryValues(reader);
                summaryVValues = ReadSummaryValues(reader);
                fitTolerance = reader.ReadDouble();
                // The open states and singularities are stored as positions in their token arrays,
                // not as enum values.
                surfaceOpenStateInUDirection = reader.ReadEnum(CurveOpenStateEnumValues);
                surfaceOpenStateInVDirection = reader.ReadEnum(CurveOpenStateEnumValues);
                singularityInUDirection = reader.ReadEnum(SingularityStateEnumValues);
                singularityInVDirection = reader.ReadEnum(SingularityStateEnumValues);
            }
            else if (approximationLevel == ApproximationLevel.None)
            {
                intervalInUDirection = new BasicSatInterval(reader);
                intervalInVDirection = new BasicSatInterval(reader);
                surfaceOpenStateInUDirection = reader.ReadEnum(CurveOpenStateEnumValues);
                surfaceOpenStateInVDirection = reader.ReadEnum(CurveOpenStateEnumValues);
                singularityInUDirection = reader.ReadEnum(SingularityStateEnumValues);
                singularityInVDirection = reader.ReadEnum(SingularityStateEnumValues);
            }

			// Discontinuity data is read for every level once the version reaches
			// AcisVersion3_0_Gate36, after the level-specific fields.
			if (reader.Version >= AcisFormat.AcisVersion3_0_Gate36)
			{
				discontinuityInfoU = new SatDiscontinuity(reader);
				discontinuityInfoV = new SatDiscontinuity(reader);
			}
		}
		/// <summary>
		/// Returns an empty array for a count of 0. For example, a count of 3 reads three doubles
		/// and returns an array of length 3. A negative count is rejected as a format error.
		/// </summary>
		private static double[] ReadSummaryValues(SatReaderBase reader)
		{
			int count = reader.ReadInt();
			if (count < 0)
			{
				throw new SatFormatException("Invalid summary value count: " + count);
			}
			List<double> values = new List<double>();
			for (int i = 0; i < count; i++)
			{
				values.Add(reader.ReadDouble());
			}
			return values.ToArray();
		}
		/// <summary>
		/// Mirrors ReadApproximation field for field, plus a new line after each level block; the
		/// level and fit tolerance are only written for the versions that read them back.
		/// </summary>
		internal void WriteApproximation(SatWriterBase writer)
		{
            if (writer.Version >= AcisFormat.AcisVersion5_0_Gate48)
			{
				writer.WriteIdentifier(ApproximationLevelEnumValues, (int)approximationLevel);
			}

			// The Full branch needs nestedSpline, which is set only when the object was read as
			// Full.
			if (approximationLevel == ApproximationLevel.Full)
			{
				nestedSpline.WriteData(writer);
				if (writer.Version >= AcisFormat.AcisVersion1_3_Gate06)
				{
					writer.WriteDouble(fitTolerance);
				}
				writer.WriteNewLine();
			}
            else if (approximationLevel == ApproximationLevel.Summary)
            {
                // The Summary branch needs summaryUValues and summaryVValues, which are set only
                // by reading a Summary block.
                int count = summaryUValues.Length;
                writer.WriteInt(count);
                for (int i = 0; i < count; i++)
                {
                    writer.WriteDouble(summaryUValues[i]);
                }
                count = summaryVValues.Length;
                writer.WriteInt(count);
                for (int i = 0; i < count; i++)
                {
                    writer.WriteDouble(summaryVValues[i]);
                }
                writer.WriteDouble(fitTolerance);
                writer.WriteIdentifier(CurveOpenStateEnumValues, surfaceOpenStateInUDirection);
                writer.WriteIdentifier(CurveOpenStateEnumValues, surfaceOpenStateInVDirection);
                writer.WriteIdentifier(SingularityStateEnumValues, singularityInUDirection);
                writer.WriteIdentifier(SingularityStateEnumValues, singularityInVDirection);
                writer.WriteNewLine();
            }
            else if (approximationLevel == ApproximationLevel.None)
            {
                // The None branch needs both intervals, which are set only by reading a None
                // block.
                intervalInUDirection.WriteInterval(writer);
                intervalInVDirection.WriteInterval(writer);
                writer.WriteIdentifier(CurveOpenStateEnumValues, surfaceOpenStateInUDirection);
                writer.WriteIdentifier(CurveOpenStateEnumValues, surfaceOpenStateInVDirection);
                writer.WriteIdentifier(SingularityStateEnumValues, singularityInUDirection);
                writer.WriteIdentifier(SingularityStateEnumValues, singularityInVDirection);
                writer.WriteNewLine();
            }

			// The discontinuity fields start as empty SatDiscontinuity objects, so this step has
			// data even if they were never read.
			if (writer.Version >= AcisFormat.AcisVersion3_0_Gate36)
			{
				discontinuityInfoU.WriteValues(writer);
				discontinuityInfoV.WriteValues(writer);
			}
		}
		/// <summary>
		/// From TypeIndexVersion on, the index is a plain integer in the stream; older streams
		/// delegate to the subclass through ReadSpecialIndex.
		/// </summary>
		internal void ReadIndex(SatReaderBase reader)
		{
            if (reader.Version >= AcisFormat.TypeIndexVersion)
			{
				typeIndex = reader.ReadInt();
				return;
			}

			typeIndex = ReadSpecialIndex(reader);
		}
		/// <summary>
		/// The flags exist only from AcisVersion215_0_Gate71 on; for older versions the field keeps
		/// its default.
		/// </summary>
		internal virtual void ReadContentBinaryFormat(SatReaderBase reader)
		{
            if (reader.Version >= AcisFormat.AcisVersion215_0_Gate71)
			{
				flags = new ToggleOptions.ToggleOption01(reader);
			}
		}
		/// <summary>
		/// Below TypeIndexVersion nothing is written here.
		/// </summary>
		internal virtual void WriteIndex(SatWriterBase writer)
		{
			if (writer.Version >= AcisFormat.TypeIndexVersion)
			{
                writer.WriteInt(typeIndex);
			}
		}
		/// <summary>
		/// Writes the flags read by ReadContentBinaryFormat, for the same version range.
		/// </summary>
		internal virtual void WriteFlag(SatWriterBase writer)
		{
			if (writer.Version >= AcisFormat.AcisVersion215_0_Gate71)
			{
				writer.WriteSymbol(flags);
			}
		}

		/// <summary>
		/// Approximation levels.
		/// </summary>
		public static readonly string[] ApproximationLevelEnumValues =
			new string[]
					{
							Tokens.ExactToken,
							Tokens.SummaryToken,
							Tokens.NoneToken,
							Tokens.HistoricalToken,
							Tokens.OptimalToken,
					};

		/// <summary>
		/// Read write open state enum.
		/// </summary>
		public static readonly string[] CurveOpenStateEnumValues =
			new string[]
					{
							Tokens.OpenToken,
							Tokens.ClosedToken,
							Tokens.OpenV0Token,
							Tokens.OpenVnToken,
					};
		/// <summary>
		/// Read write singularity enum.
		/// </summary>
		public static readonly string[] SingularityStateEnumValues =
			new string[]
					{
							Tokens.NoneToken,
							Tokens.OpenToken,
							Tokens.SmoothToken,
							Tokens.StripToken,
							Tokens.ClosedToken,
					};

		/// <summary>
		/// Factory type for the tag lookup in ReadSubEntity; each entry returns a new, empty
		/// instance for the reader to fill.
		/// </summary>
		private delegate SatSubSurfacePrimitive PrimitiveCreator();
		/// <summary>
		/// Several tags point to the same subclass, so tags from different format versions produce
		/// one type. An unknown tag makes ReadSubEntity throw.
		/// </summary>
		private static readonly Dictionary<string, PrimitiveCreator> sCreatorDict =
			new Dictionary<string, PrimitiveCreator>()
			{
				{ SatExactSplineSurfacePrimitive.TagName, () => { return new SatExactSplineSurfacePrimitive(); } },
				{ SatExactSplineSurfacePrimitive.OldTagName, () => { return new SatExactSplineSurfacePrimitive(); } },
				{ SatSweepSplineSurfacePrimitive.TagName, () => { return new SatSweepSplineSurfacePrimitive(); } },
				{ SatSweepSplineSurfacePrimitive.OldTagName, () => { return new SatSweepSplineSurfacePrimitive(); } },
				{ SatSweepSurfacePrimitive.TagName, () => { return new SatSweepSurfacePrimitive(); } },
				{ SatRotationSplineSurfacePrimitive.TagName, () => { return new SatRotationSplineSurfacePrimitive(); } },
				{ SatRotationSplineSurfacePrimitive.OldTagName, () => { return new SatRotationSplineSurfacePrimitive(); } },
				{ SatSummarySplineSurfacePrimitive.TagName, () => { return new SatSummarySplineSurfacePrimitive(); } },
				{ SatSummarySplineSurfacePrimitive.OldTagName, () => { return new SatSummarySplineSurfacePrimitive(); } },
				{ SatRbBlendSplineSurfacePrimitive.TagName, () => { return new SatRbBlendSplineSurfacePrimitive(); } },
				{ SatRbBlendSplineSurfacePrimitive.OldTagName, () => { return new SatRbBlendSplineSurfacePrimitive(); } },
				{ SatOffsetSplineSurfacePrimitive.TagName, () => { return new SatOffsetSplineSurfacePrimitive(); } },
				{ SatOffsetSplineSurfacePrimitive.OldTagName, () => { return new SatOffsetSplineSurfacePrimitive(); } },
				{ SatLoftSplineSurfacePrimitive.TagName, () => { return new SatLoftSplineSurfacePrimitive(); } },
				{ SatClLoftSplineSurfacePrimitive.TagName, () => { return new SatClLoftSplineSurfacePrimitive(); } },
				{ SatNetSplineSurfacePrimitive.TagName, () => { return new SatNetSplineSurfacePrimitive(); } },
				{ SatNetSplineSurfacePrimitive.OldTagName, () => { return new SatNetSplineSurfacePrimitive(); } },
				{ SatSkinSplineSurfacePrimitive.TagName, () => { return new SatSkinSplineSurfacePrimitive(); } },
				{ SatSkinSplineSurfacePrimitive.OldTagName, () => { return new SatSkinSplineSurfacePrimitive(); } },
				{ SatLawSplineSurfacePrimitive.TagName, () => { return new SatLawSplineSurfacePrimitive(); } },
				{ SatLawSplineSurfacePrimitive.OldTagName, () => { return new SatLawSplineSurfacePrimitive(); } },
				{ SatHelixSplineSurfacePrimitive.TagName, () => { return new SatHelixSplineSurfacePrimitive(); } },
				{ SatSubSplineSurfacePrimitive.TagName, () => { return new SatSubSplineSurfacePrimitive(); } },
				{ SatSubSplineSurfacePrimitive.OldTagName, () => { return new SatSubSplineSurfacePrimitive(); } },
				{ SatTubeSplineSurfacePrimitive.OldTagName, () => { return new SatTubeSplineSurfacePrimitive(); } },
				{ SatPipeSplineSurfacePrimitive.TagName, () => { return new SatPipeSplineSurfacePrimitive(); } },
				{ SatPipeSplineSurfacePrimitive.OldTagName, () => { return new SatPipeSplineSurfacePrimitive(); } },
				{ SatVertexBlendSplineSurfacePrimitive.TagName, () => { return new SatVertexBlendSplineSurfacePrimitive(); } },
				{ SatVertexBlendSplineSurfacePrimitive.OldTagName, () => { return new SatVertexBlendSplineSurfacePrimitive(); } },
				{ SatVarBlendSplineSurfacePrimitive.OldTagName, () => { return new SatVarBlendSplineSurfacePrimitive(); } },
				{ SatSurfaceSurfaceVarBlendSplineSurfacePrimitive.TagName, () => { return new SatSurfaceSurfaceVarBlendSplineSurfacePrimitive(); } },
				{ SatSurfaceSurfaceVarBlendSplineSurfacePrimitive.OldTagName, () => { return new SatSurfaceSurfaceVarBlendSplineSurfacePrimitive(); } },
				{ SatTaperSplineSurfacePrimitive.OrthoTagName, () => { return new SatTaperSplineSurfacePrimitive(); } },
				{ SatTaperSplineSurfacePrimitive.OldTagName, () => { return new SatTaperSplineSurfacePrimitive(); } },
				{ SatTaperSplineSurfacePrimitive.OldOrthoTagName, () => { return new SatTaperSplineSurfacePrimitive(); } },
				{ SatRuledTaperSplineSurfacePrimitive.TagName, () => { return new SatRuledTaperSplineSurfacePrimitive(); } },
				{ SatSweptTaperSplineSurfacePrimitive.TagName, () => { return new SatSweptTaperSplineSurfacePrimitive(); } },
				{ SatRuledTaperSplineSurfacePrimitive.OldTagName, () => { return new SatRuledTaperSplineSurfacePrimitive(); } },
				{ SatSweptTaperSplineSurfacePrimitive.OldTagName, () => { return new SatSweptTaperSplineSurfacePrimitive(); } },
				{ SatCylindricalSplineSurfacePrimitive.TagName, () => { return new SatCylindricalSplineSurfacePrimitive(); } },
				{ SatCylindricalSplineSurfacePrimitive.OldTagName, () => { return new SatCylindricalSplineSurfacePrimitive(); } },
			};

		/// <summary>
		/// Defaults to Full, enum value 0, until ReadApproximation sets it.
		/// </summary>
		private ApproximationLevel approximationLevel;
		/// <summary>
		/// Nested spline surface.
		/// </summary>
		private SatSplineSurface3DPrimitive nestedSpline;
		/// <summary>
		/// Cusp information in the U direction.
		/// </summary>
		protected SatDiscontinuity discontinuityInfoU = new SatDiscontinuity();
		/// <summary>
		/// Set to 0 for Full records from streams older than AcisVersion1_3_Gate06.
		/// </summary>
		private double fitTolerance;
		/// <summary>
		/// Cusp information in the V direction.
		/// </summary>
		protected SatDiscontinuity discontinuityInfoV = new SatDiscontinuity();
		/// <summary>
		/// Surface bounds in the U direction.
		/// </summary>
		protected BasicSatInterval intervalInUDirection;
		/// <summary>
		/// Surface bounds in the V direction.
		/// </summary>
		protected BasicSatInterval intervalInVDirection;
		/// <summary>
		/// Open state in the U direction.
		/// </summary>
		protected int surfaceOpenStateInUDirection;
		/// <summary>
		/// Open state in the V direction.
		/// </summary>
		protected int surfaceOpenStateInVDirection;
		/// <summary>
		/// Used only at the Summary level.
		/// </summary>
		private double[] summaryUValues;
		private double[] summaryVValues;
		/// <summary>
		/// Degenerate point state in the U direction.
		/// </summary>
		protected int singularityInUDirection;
		/// <summary>
		/// Degenerate point state in the V direction.
		/// </summary>
		protected int singularityInVDirection;

		/// <summary>
		/// Written only for versions from TypeIndexVersion on.
		/// </summary>
		private int typeIndex;
		/// <summary>
		/// Null until read from a stream of version AcisVersion215_0_Gate71 or later.
		/// </summary>
		private ToggleOptions.ToggleOption01 flags;
	}
}
