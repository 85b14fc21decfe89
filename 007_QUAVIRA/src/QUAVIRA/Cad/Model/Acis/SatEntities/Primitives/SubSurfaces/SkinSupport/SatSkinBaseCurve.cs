/*
 * Reads and writes the shared body of a skin curve. The body holds a list of sub-sections, a
 * curve, a counted list of 3D splines and, from AcisVersion215_0_Gate71 on, an integer sense.
 * ReadBody appends to the lists, so each instance is meant to be read once. Write emits the same
 * layout for the writer's version.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces.SkinSupport
{
    public class SatSkinBaseCurve : ISatEntity
    {
        void ISatEntity.ReadFrom(SatReaderBase reader)
        {
            ReadBody(reader);
        }


        void ISatEntity.WriteTo(SatWriterBase writer)
        {
            Write(writer);
        }


        internal virtual void ReadBody(SatReaderBase reader)
        {
            // Files before AcisVersion210_0_Gate68 store no count and always hold exactly one
            // sub-section.
            int subSectionCount = 1;
            if (reader.Version >= AcisFormat.AcisVersion210_0_Gate68)
            {
                subSectionCount = reader.ReadInt();
            }
            for (int i = 0; i < subSectionCount; i++)
            {
                SatSkinSubSection skinSubSection = new SatSkinSubSection();
                skinSubSection.Read(reader);
                subSections.Add(skinSubSection);
            }
            curve = SatCurvePrimitive.ReadCurve(reader);
            // A zero or negative count reads no splines.
            int interpSubSectionCount = reader.ReadInt();
            for (int i = 0; i < interpSubSectionCount; i++)
            {
                Curves.SatSpline3DPrimitive curve3D = new SatSpline3DPrimitive();
                curve3D.ReadData(reader);
                curves3D.Add(curve3D);
            }
            if (reader.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                sense = reader.ReadInt();
            }
        }


        internal virtual void Write(SatWriterBase writer)
        {
            if (writer.Version >= AcisFormat.AcisVersion210_0_Gate68)
            {
                writer.WriteInt(subSections.Count);
            }
            else if (subSections.Count != 1)
            {
                throw new Exception("Encountered curve with more than 1 subsection while writing < R14");
            }
            foreach (SatSkinSubSection skinSection in subSections)
            {
                skinSection.Write(writer);
            }
            SatCurvePrimitive.WriteCurve(writer, curve);
            writer.WriteInt(curves3D.Count);
            foreach (Curves.SatSpline3DPrimitive curve3D in curves3D)
            {
                curve3D.WriteData(writer);
            }
            if (writer.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                writer.WriteInt(sense);
            }
        }




        /// <summary>
        /// Filled by ReadBody; the sub-section and spline lists grow with every read and are not
        /// cleared in this class.
        /// </summary>
        List<SatSkinSubSection> subSections = new List<SatSkinSubSection>();
        SatCurvePrimitive curve;
        Curves.SatSpline2DPrimitive curve2D = new SatSpline2DPrimitive();
        List<Curves.SatSpline3DPrimitive> curves3D = new List<SatSpline3DPrimitive>();
        int sense;
        /// <summary>
        /// Neither read nor written by this class; SatNetSplineVCurve fills and writes it.
        /// </summary>
        protected SatSurfacePrimitive underlyingSurface;
    }
}
