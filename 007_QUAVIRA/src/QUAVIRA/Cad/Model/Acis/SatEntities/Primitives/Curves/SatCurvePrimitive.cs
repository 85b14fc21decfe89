using System;
using System.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubCurves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves
{
	/// <summary>
	/// A base class for curve primitives. Curve primitives are part of
	/// curve entities.
	/// </summary>
    public abstract class SatCurvePrimitive : IApproximatableCurve, ISatEntity, ITagged
	{
        private BasicSatInterval interval = new BasicSatInterval(double.NegativeInfinity, double.PositiveInfinity);

		/// <summary>
		/// Gets the curve's tag.
		/// </summary>
		/// <param name="version">The ACIS version used for tag composition.</param>
		/// <returns>The curve's tag.</returns>
		public abstract string GetTag(int version);

        /// <summary>
        /// Factory signature for the tag lookup; each entry returns an empty primitive that
        /// ReadData then fills.
        /// </summary>
        private delegate SatCurvePrimitive CurvePrimitiveCreator();

        private static readonly Dictionary<string, CurvePrimitiveCreator> constructors;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so two primitives sharing a TagName make type
        /// initialization fail.
        /// </summary>
        static SatCurvePrimitive()
        {
            constructors = new Dictionary<string, CurvePrimitiveCreator>();
            constructors.Add(SatEllipsePrimitive.TagName, delegate() { return new SatEllipsePrimitive(); });
            constructors.Add(SatIntCurPrimitive.TagName, delegate() { return new SatIntCurPrimitive(); });
            constructors.Add(SatStraightPrimitive.TagName, delegate() { return new SatStraightPrimitive(); });
            constructors.Add(SatDegeneratePrimitive.TagName, delegate() { return new SatDegeneratePrimitive(); });
            constructors.Add(SatNullCurvePrimitive.TagName, delegate() { return new SatNullCurvePrimitive(); });
        }

        /// <summary>
        /// Reads the subtype tag, creates the matching primitive and lets it read its own data.
        /// Only the five tags registered above are accepted; any other tag throws
        /// SatFormatException before any curve data is consumed.
        /// </summary>
        internal static SatCurvePrimitive ReadCurve(SatReaderBase reader)
        {
            string tag = reader.ReadIdentifier();
            CurvePrimitiveCreator constructor;
            if (!constructors.TryGetValue(tag, out constructor))
            {
                throw new SatFormatException("Unknown curve primitive: " + tag);
            }
            SatCurvePrimitive curve = constructor();
            curve.ReadData(reader);
            return curve;
        }

        internal static void WriteCurve(SatWriterBase writer, SatCurvePrimitive curve)
        {
            // The tag may depend on the target version, so it is taken from the writer.
            string tag = curve.GetTag(writer.Version);
            writer.WriteIdentifier(tag);
            curve.WriteData(writer);
        }

        /// <summary>
        /// Unlike ReadCurve, no tag is read here; the reader must already stand at the curve data.
        /// </summary>
        void ISatEntity.ReadFrom(SatReaderBase reader)
        {
            ReadData(reader);
        }

        void ISatEntity.WriteTo(SatWriterBase writer)
        {
            WriteData(writer);
        }

        /// <summary>
        /// Subclass fields come first, then the interval, which exists only from version 1.6 gate
        /// 16 on. WriteData must keep the same order and the same version gate.
        /// </summary>
        internal virtual void ReadData(SatReaderBase reader)
        {
            ReadFields(reader);
            if (reader.Version >= AcisFormat.AcisVersion1_6_Gate16)
            {
                interval = new BasicSatInterval(reader);
            }
        }

        internal virtual void WriteData(SatWriterBase writer)
        {
            WriteFields(writer);
            if (writer.Version >= AcisFormat.AcisVersion1_6_Gate16)
            {
                interval.WriteInterval(writer);
            }
        }

        /// <summary>
        /// Hook for subclass fields; empty here, so overrides may call it before or after their own
        /// fields.
        /// </summary>
        internal virtual void ReadFields(SatReaderBase reader)
        {
        }

        internal virtual void WriteFields(SatWriterBase writer)
        {
        }

        /// <summary>
        /// Gets the interval in which the curve is defined.
        /// </summary>
        /// <value>The interval of the curve.</value>
        public virtual IInterval Interval { get { return interval; } }

        /// <summary>
        /// Adds (approximated) points of the curve to the approximation.
        /// </summary>
        /// <param name="loop">The loop the coedge is part of.</param>
        /// <param name="curve">The curve.</param>
        /// <param name="coedge">The coedge.</param>
        /// <param name="approximation">The approximation.</param>
        /// <param name="accuracy">The required approximation accuracy.</param>
        public virtual void AddToApproxmation(SatLoop loop, SatCurve curve, SatCoedge coedge, ApproximatedCurve approximation, Accuracy accuracy)
        {
        }
	}
}
