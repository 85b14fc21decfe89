/*
 * Reads and writes the shared body of the tagged sub curve types and dispatches on the tag to the
 * matching subclass. ReadSubEntity and WriteSubEntity are the entry points: they bracket each sub
 * curve and either resolve a back-reference by index or create and register a new instance and
 * call its virtual ReadFrom or WriteTo. The shown subclasses call base first and then add their
 * own fields. Which fields appear depends on the stream version and on the approximation level,
 * and read and write keep the same order and version gates so that a round trip stays aligned.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Support;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.ParameterSpaceCurves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves
{
    /// <summary>
    /// Base class for sub curve primitives.
    /// </summary>
    public abstract class SatSubCurvePrimitive : SatSubEntity
    {
        /// <summary>
        /// Chooses which of three layouts follows: a spline plus tolerance for Full, an interval
        /// plus open state for None, or knots, tolerance and open state for the other three levels.
        /// </summary>
        private ApproximationLevel approximationLevel;
        /// <summary>
        /// Set only when ReadFrom takes the Full branch.
        /// </summary>
        private SatCurvePrimitive approximation;
        protected SatSurfacePrimitive firstSurface;
        protected SatSurfacePrimitive secondSurface;
        /// <summary>
        /// Unbounded and without discontinuities until read, so a sub curve read from a file older
        /// than either field can be written to a newer one.
        /// </summary>
        private BasicSatInterval interval = new BasicSatInterval(double.NegativeInfinity, double.PositiveInfinity);
        private SatDiscontinuity discontinuity = new SatDiscontinuity();
        /// <summary>
        /// Filled only by the branch for Summary, Historical and Optimal.
        /// </summary>
        private double[] knots;
        /// <summary>
        /// Used by the Full branch and the knot branch, but not by None.
        /// </summary>
        private double tolerance;
        /// <summary>
        /// Filled only by the None branch.
        /// </summary>
        private BasicSatInterval approximationInterval;
        protected int curveOpenState = 4;
        /// <summary>
        /// Reset to 0 on every read and overwritten only when the stream is new enough to carry it.
        /// </summary>
        private int version = 0;
        /// <summary>
        /// Taken from the stream when the stream carries it, otherwise from
        /// GetDefaultDataStreamVersion. WriteDataStreamVersion writes it back unchanged.
        /// </summary>
        private int dataStreamVersion;
        /// <summary>
        /// Created at construction because ReadData fills an existing instance rather than
        /// returning a new one.
        /// </summary>
        protected SatSpline2DPrimitive firstParamCurve2d = new SatSpline2DPrimitive();
        protected SatSpline2DPrimitive secondParamCurve2d = new SatSpline2DPrimitive();

        private static readonly Dictionary<string, CurveFactory> primitives;

        /// <summary>
        /// Indexed by the enum's numeric value. ReadEnum's result is cast straight to
        /// ApproximationLevel, so this array's order must match the enum's member order.
        /// </summary>
        public static readonly string[] ApproximationLevelEnumValues;
        public static readonly string[] CurveOpenStateEnumValues;

        public const string NoSurface = "null_surface";
        public const string NoCurve = "nullbs";

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every tag registered below must be distinct.
        /// Otherwise the type fails to initialize on first use.
        /// </summary>
        static SatSubCurvePrimitive()
        {
            primitives = new Dictionary<string, CurveFactory>();
            ApproximationLevelEnumValues = new string[] {
                StringLookup.GetString(64066),
                StringLookup.GetString(64077),
                StringLookup.GetString(64053),
                StringLookup.GetString(64048),
                StringLookup.GetString(64037),
            };
            CurveOpenStateEnumValues = new string[] {
                StringLookup.GetString(64045),
                StringLookup.GetString(64040),
                StringLookup.GetString(64017),
                StringLookup.GetString(64024),
            };
            // Each type is registered under both its current and its older tag, so either can be
            // read. The shown subclasses' GetTag returns only the current tag, so a sub curve read
            // under an older tag is written back under the current one.
            primitives.Add(SatExactIntCurPrimitive.TagName, delegate () { return new SatExactIntCurPrimitive(); });
            primitives.Add(SatExactIntCurPrimitive.OldTagName, delegate () { return new SatExactIntCurPrimitive(); });
            primitives.Add(SatBlendIntCurPrimitive.TagName, delegate () { return new SatBlendIntCurPrimitive(); });
            primitives.Add(SatBlendIntCurPrimitive.OldTagName, delegate () { return new SatBlendIntCurPrimitive(); });
            primitives.Add(SatOffIntCurPrimitive.TagName, delegate () { return new SatOffIntCurPrimitive(); });
            primitives.Add(SatOffIntCurPrimitive.OldTagName, delegate () { return new SatOffIntCurPrimitive(); });
            primitives.Add(SatOffsetIntCurPrimitive.TagName, delegate () { return new SatOffsetIntCurPrimitive(); });
            primitives.Add(SatOffsetIntCurPrimitive.OldTagName, delegate () { return new SatOffsetIntCurPrimitive(); });
            primitives.Add(SatIntIntCurPrimitive.TagName, delegate () { return new SatIntIntCurPrimitive(); });
            primitives.Add(SatIntIntCurPrimitive.OldTagName, delegate () { return new SatIntIntCurPrimitive(); });
            primitives.Add(SatParIntCurPrimitive.TagName, delegate () { return new SatParIntCurPrimitive(); });
            primitives.Add(SatParIntCurPrimitive.OldTagName, delegate () { return new SatParIntCurPrimitive(); });
            primitives.Add(SatSpringIntCurPrimitive.TagName, delegate () { return new SatSpringIntCurPrimitive(); });
            primitives.Add(SatSpringIntCurPrimitive.OldTagName, delegate () { return new SatSpringIntCurPrimitive(); });
            primitives.Add(SatProjectionIntCurPrimitive.TagName, delegate () { return new SatProjectionIntCurPrimitive(); });
            primitives.Add(SatProjectionIntCurPrimitive.OldTagName, delegate () { return new SatProjectionIntCurPrimitive(); });
            primitives.Add(SatOffsetSurfaceIntCurPrimitive.TagName, delegate () { return new SatOffsetSurfaceIntCurPrimitive(); });
            primitives.Add(SatOffsetSurfaceIntCurPrimitive.OldTagName, delegate () { return new SatOffsetSurfaceIntCurPrimitive(); });
            primitives.Add(SatLawIntCurPrimitive.TagName, delegate () { return new SatLawIntCurPrimitive(); });
            primitives.Add(SatLawIntCurPrimitive.OldTagName, delegate () { return new SatLawIntCurPrimitive(); });
            primitives.Add(SatHelixIntCurPrimitive.TagName, delegate () { return new SatHelixIntCurPrimitive(); });
            primitives.Add(SatHelixIntCurPrimitive.OldTagName, delegate () { return new SatHelixIntCurPrimitive(); });
            primitives.Add(SatSubsetIntCurPrimitive.TagName, delegate () { return new SatSubsetIntCurPrimitive(); });
            primitives.Add(SatSubsetIntCurPrimitive.OldTagName, delegate () { return new SatSubsetIntCurPrimitive(); });
            primitives.Add(SatSurfIntCurPrimitive.TagName, delegate () { return new SatSurfIntCurPrimitive(); });
            primitives.Add(SatSurfIntCurPrimitive.OldTagName, delegate () { return new SatSurfIntCurPrimitive(); });
        }

        /// <summary>
        /// Order: data stream version, approximation level, the level-specific block, two surfaces,
        /// two 2D parameter curves, then the interval, discontinuity and version, each only if the
        /// stream version allows it. WriteTo must keep exactly this order.
        /// </summary>
        internal virtual void ReadFrom(SatReaderBase reader)
        {
            ReadDataStreamVersion(reader);
            // A stream older than this gate carries no level. For example, a file below 5.0 gate
            // 48 goes straight to the Full branch and reads a spline and a tolerance.
            if (reader.Version >= AcisFormat.AcisVersion5_0_Gate48)
            {
                approximationLevel = (ApproximationLevel)reader.ReadEnum(ApproximationLevelEnumValues);
            }
            else
            {
                approximationLevel = ApproximationLevel.Full;
            }
            if (approximationLevel == ApproximationLevel.Full)
            {
                approximation = new SatSpline3DPrimitive();
                approximation.ReadData(reader);
                tolerance = reader.ReadDouble();
            }
            else if (approximationLevel == ApproximationLevel.None)
            {
                approximationInterval = new BasicSatInterval(reader);
                curveOpenState = reader.ReadEnum(CurveOpenStateEnumValues);
            }
            else
            {
                // For example, a count of 3 reads three doubles, then the tolerance, then the open
                // state. A count of 0 gives an empty array. A negative count throws before
                // anything is allocated.
                int count = reader.ReadInt();
                if (count < 0)
                {
                    throw new SatFormatException($"Invalid knot count: {count}");
                }
                List<double> knotList = new List<double>();
                for (int i = 0; i < count; i++)
                {
                    knotList.Add(reader.ReadDouble());
                }
                knots = knotList.ToArray();
                tolerance = reader.ReadDouble();
                curveOpenState = reader.ReadEnum(CurveOpenStateEnumValues);
            }
            // Every level, including None, reads both surfaces and both 2D curves.
            firstSurface = SatSurfacePrimitive.ReadSurface(reader);
            secondSurface = SatSurfacePrimitive.ReadSurface(reader);
            firstParamCurve2d.ReadData(reader);
            secondParamCurve2d.ReadData(reader);
            if (reader.Version >= AcisFormat.AcisVersion1_7_Gate23)
            {
                interval = new BasicSatInterval(reader);
            }
            if (reader.Version >= AcisFormat.AcisVersion3_0_Gate36)
            {
                discontinuity = new SatDiscontinuity(reader);
            }
            // Reset so that a stream older than the versioned gate leaves 0 and not a value from
            // an earlier read.
            version = 0;
            if (reader.Version >= AcisFormat.AcisVersionSubCurveVersioned)
            {
                version = reader.ReadInt();
            }
        }

        /// <summary>
        /// Relies on the fields filled by the read branch for the current level. For example, a
        /// Full level needs approximation set, and that happens only in ReadFrom.
        /// </summary>
        internal virtual void WriteTo(SatWriterBase writer)
        {
            WriteDataStreamVersion(writer);
            // Older targets get no level written and read the block that follows as Full, so any
            // other level can't be written to them.
            if (writer.Version >= AcisFormat.AcisVersion5_0_Gate48)
            {
                writer.WriteIdentifier(ApproximationLevelEnumValues, (int)approximationLevel);
            }
            else if (approximationLevel != ApproximationLevel.Full)
            {
                throw new SatFormatException($"Approximation level {approximationLevel} can't be written at version {writer.Version}");
            }
            if (approximationLevel == ApproximationLevel.Full)
            {
                approximation.WriteData(writer);
                writer.WriteDouble(tolerance);
                writer.WriteNewLine();
            }
            else if (approximationLevel == ApproximationLevel.None)
            {
                approximationInterval.WriteInterval(writer);
                writer.WriteIdentifier(CurveOpenStateEnumValues, curveOpenState);
                writer.WriteNewLine();
            }
            else
            {
                // The count goes first, followed by that many doubles on one line. This matches
                // the count-then-loop order in ReadFrom.
                int count = knots.Length;
                writer.WriteInt(count);
                writer.WriteNewLine();
                for (int i = 0; i < count; i++)
                {
                    writer.WriteDouble(knots[i]);
                }
                writer.WriteNewLine();
                writer.WriteDouble(tolerance);
                writer.WriteIdentifier(CurveOpenStateEnumValues, curveOpenState);
                writer.WriteNewLine();
            }
            SatSurfacePrimitive.WriteSurface(writer, firstSurface);
            writer.WriteNewLine();
            SatSurfacePrimitive.WriteSurface(writer, secondSurface);
            writer.WriteNewLine();
            firstParamCurve2d.WriteData(writer);
            writer.WriteNewLine();
            secondParamCurve2d.WriteData(writer);
            writer.WriteNewLine();
            if (writer.Version >= AcisFormat.AcisVersion1_7_Gate23)
            {
                interval.WriteInterval(writer);
                writer.WriteNewLine();
            }
            // The discontinuity is followed by a newline only when a version int comes after it.
            // Otherwise the block ends without one.
            if (writer.Version >= AcisFormat.AcisVersion3_0_Gate36)
            {
                discontinuity.WriteValues(writer);
                if (writer.Version >= AcisFormat.AcisVersionSubCurveVersioned)
                {
                    writer.WriteNewLine();
                }
            }
            if (writer.Version >= AcisFormat.AcisVersionSubCurveVersioned)
            {
                writer.WriteInt(version);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can supply its own value for streams that carry no data stream
        /// version.
        /// </summary>
        protected virtual int GetDefaultDataStreamVersion()
        {
            return 21500;
        }

        /// <summary>
        /// Must be the first read of the body, because the stream puts this int before the
        /// approximation level.
        /// </summary>
        internal void ReadDataStreamVersion(SatReaderBase reader)
        {
            if (reader.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                dataStreamVersion = reader.ReadInt();
            }
            else
            {
                dataStreamVersion = GetDefaultDataStreamVersion();
            }
        }

        /// <summary>
        /// Nothing is written below the gate, so a value taken from a newer file is dropped when
        /// writing to an older one.
        /// </summary>
        internal void WriteDataStreamVersion(SatWriterBase writer)
        {
            if (writer.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                writer.WriteInt(dataStreamVersion);
            }
        }

        #region Type definitions

        /// <summary>
        /// Member order sets the numeric values that index ApproximationLevelEnumValues. Reordering
        /// the members would change which string each level reads and writes as.
        /// </summary>
        public enum ApproximationLevel
        {
            Full,
            Summary,
            None,
            Historical,
            Optimal,
        }

        private delegate SatSubCurvePrimitive CurveFactory();

        #endregion

        #region Public properties

        /// <summary>
        /// Null unless the read took the Full branch.
        /// </summary>
        public SatCurvePrimitive Approximation
        {
            get { return approximation; }
        }

        #endregion

        #region Internals

        /// <summary>
        /// The read is bracketed by subtype start and end. Inside, the tag "nobs" plus an index
        /// refers to a sub curve already read in this stream, and any other tag starts a new one.
        /// </summary>
        internal static SatSubCurvePrimitive ReadSubEntity(SatReaderBase reader)
        {
            reader.ReadSubtypeStart();
            SatSubCurvePrimitive subCurve;
            string tag = reader.ReadString();
            if ("nobs" == tag)
            {
                int index = reader.ReadInt();
                // An index that resolves to null throws a format error. One that resolves to an
                // entity of another type fails at the cast.
                subCurve = (SatSubCurvePrimitive)reader.SubEntity(index);
                if (subCurve == null)
                {
                    throw new SatFormatException($"Invalid sub curve reference: {index}");
                }
            }
            else
            {
                CurveFactory createSubCurve;
                if (!primitives.TryGetValue(tag, out createSubCurve))
                {
                    throw new SatFormatException("Expected sub curve type, actual: " + tag);
                }
                subCurve = createSubCurve();
                // The sub curve is registered before its body is read, which gives it the same
                // index the writer assigned when it registered before writing. Later "nobs"
                // references to it then resolve correctly.
                reader.RegisterNextSubEntity(subCurve);
                subCurve.ReadFrom(reader);
            }
            reader.ReadSubtypeEnd();
            return subCurve;
        }

        internal static void WriteSubEntity(SatWriterBase writer, SatSubCurvePrimitive subCurve)
        {
            // WriteTrue and WriteFalse sit where ReadSubEntity expects the subtype start and end.
            writer.WriteTrue();
            int index = writer.SubEntityIndex(subCurve);
            // An index of -1 means the writer hasn't emitted this object yet. For example, the
            // first occurrence is written in full under its tag, and a later occurrence becomes
            // "nobs" followed by the index from that first registration.
            if (index == -1)
            {
                writer.RegisterNextSubEntity(subCurve);
                string tag = subCurve.GetTag(writer.Version);
                writer.WriteString(tag);
                subCurve.WriteTo(writer);
            }
            else
            {
                writer.WriteString("nobs");
                writer.WriteInt(index);
            }
            writer.WriteFalse();
        }

        #endregion
    }
}
