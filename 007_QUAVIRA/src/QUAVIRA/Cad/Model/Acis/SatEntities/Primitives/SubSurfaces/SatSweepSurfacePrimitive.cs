/*
 * Reads and writes the body of a sweep surface record, tagged "sweep_sur" for every version, as a
 * fixed sequence of toggles, integers, doubles, points, vectors, curves and intervals. ReadContent
 * consumes the tokens in stream order, and WriteContent emits them in the same order. The two
 * methods must therefore change together, or a written file will no longer read back. Two blocks
 * depend on the format version and one on a stored toggle. The data shared by the base class comes
 * after all sweep fields, in both directions.
 */
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;


namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    public class SatSweepSurfacePrimitive : SatSubSurfacePrimitive
    {
        public const string TagName = "sweep_sur";


        public override string GetTag(int version)
        {
            return TagName;
        }


        /// <summary>
        /// Each call takes the next token from the reader, so the order of these lines is the
        /// record layout. The sweep point and axis are present only when the sweep option toggle
        /// read just before them is enabled. The reference frame and the first inter position are
        /// present only from AcisVersion215_0_Gate71 on. Fields that are skipped keep their default
        /// values.
        /// </summary>
        internal override void ReadContent(SatReaderBase reader)
        {
            m_SweepType = new ToggleOptions.ToggleOption13(reader);
            m_SweepDirection = reader.ReadInt();
            m_SweepPath = SatCurvePrimitive.ReadCurve(reader);
            m_PathRange = new BasicSatInterval(reader);
            m_SweepOption = new ToggleOptions.ToggleOption14(reader);
            if (m_SweepOption.IsEnabled)
            {
                m_SweepPoint = reader.ReadPoint();
                m_SweepAxis = reader.ReadVector();
            }
            if (reader.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                m_SweepRefCentre = reader.ReadPoint();
                m_SweepRefX = reader.ReadVector();
                m_SweepRefY = reader.ReadVector();
                m_SweepRefZ = reader.ReadVector();
            }
            m_SweepProfileAlignment = reader.ReadInt();
            m_SweepProfile = new ToggleOptions.ToggleOption15(reader);
            m_ChamRadiusCurve = SatCurvePrimitive.ReadCurve(reader);
            m_ChamRadiusEdge = new BasicSatInterval(reader);
            m_ChamSurfaceRelativity = reader.ReadDouble();
            m_ChamLaw = new ToggleOptions.ToggleOption16(reader);
            m_ProjectCurveView = new ToggleOptions.ToggleOption19(reader);
            m_SecondProfileCurve = SatCurvePrimitive.ReadCurve(reader);
            m_SecondProfileEdge = new BasicSatInterval(reader);
            m_SecondProfileStart = reader.ReadInt();
            m_SecondProfileFinish = reader.ReadInt();
            m_SecondRadiusStart = reader.ReadDouble();
            m_SecondRadiusFinish = reader.ReadDouble();
            m_SecondProfileStartOffset = reader.ReadDouble();
            m_SecondProfileFinishOffset = reader.ReadDouble();
            m_SecondProfileStartAngle = reader.ReadDouble();
            m_SecondProfileFinishAngle = reader.ReadDouble();
            if (reader.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                m_FirstInterPosition = new ToggleOptions.ToggleOption20(reader);
            }
            m_FirstInterGeometry = new ToggleOptions.ToggleOption17(reader);
            m_SecondInterGeometry = new ToggleOptions.ToggleOption18(reader);
            
            // The shared sub-surface data follows the sweep fields in the stream, so the base call
            // has to come last.
            base.ReadContent(reader);
        }


        /// <summary>
        /// Mirrors ReadContent token for token. The version checks use the writer's version, not
        /// the version the record was read at. The point and axis are emitted only while
        /// m_SweepOption is enabled.
        /// </summary>
        internal override void WriteContent(SatWriterBase writer)
        {
            writer.WriteSymbol(m_SweepType);
            writer.WriteInt(m_SweepDirection);
            SatCurvePrimitive.WriteCurve(writer, m_SweepPath);
            m_PathRange.WriteInterval(writer);
            writer.WriteSymbol(m_SweepOption);
            if (m_SweepOption.IsEnabled)
            {
                writer.WritePosition(m_SweepPoint);
                writer.WriteVector(m_SweepAxis);
            }
            if (writer.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                writer.WritePosition(m_SweepRefCentre);
                writer.WriteVector(m_SweepRefX);
                writer.WriteVector(m_SweepRefY);
                writer.WriteVector(m_SweepRefZ);
            }
            writer.WriteInt(m_SweepProfileAlignment);
            writer.WriteSymbol(m_SweepProfile);
            SatCurvePrimitive.WriteCurve(writer, m_ChamRadiusCurve);
            m_ChamRadiusEdge.WriteInterval(writer);
            writer.WriteDouble(m_ChamSurfaceRelativity);
            writer.WriteSymbol(m_ChamLaw);
            writer.WriteSymbol(m_ProjectCurveView);
            SatCurvePrimitive.WriteCurve(writer, m_SecondProfileCurve);
            m_SecondProfileEdge.WriteInterval(writer);
            writer.WriteInt(m_SecondProfileStart);
            writer.WriteInt(m_SecondProfileFinish);
            writer.WriteDouble(m_SecondRadiusStart);
            writer.WriteDouble(m_SecondRadiusFinish);
            writer.WriteDouble(m_SecondProfileStartOffset);
            writer.WriteDouble(m_SecondProfileFinishOffset);
            writer.WriteDouble(m_SecondProfileStartAngle);
            writer.WriteDouble(m_SecondProfileFinishAngle);
            if (writer.Version >= AcisFormat.AcisVersion215_0_Gate71)
            {
                writer.WriteSymbol(m_FirstInterPosition);
            }
            writer.WriteSymbol(m_FirstInterGeometry);
            writer.WriteSymbol(m_SecondInterGeometry);
            base.WriteContent(writer);
        }


        /// <summary>
        /// Returns the fixed value 21201 without reading anything from the reader.
        /// </summary>
        internal override int ReadSpecialIndex(SatReaderBase reader)
        {
            return 21201;
        }




        /// <summary>
        /// State filled by ReadContent and written back unchanged by WriteContent; nothing else in
        /// this class reads or changes it.
        /// </summary>
        private ToggleOptions.ToggleOption13 m_SweepType;
        private int m_SweepDirection;
        private SatCurvePrimitive m_SweepPath;
        private BasicSatInterval m_PathRange;
        private ToggleOptions.ToggleOption14 m_SweepOption;
        private int m_SweepProfileAlignment;

        /// <summary>
        /// Meaningful only when m_SweepOption is enabled, since only then are these two values read
        /// and written.
        /// </summary>
        private Point3D m_SweepPoint;
        private Vector3D m_SweepAxis;

        /// <summary>
        /// Reference frame, read and written only from AcisVersion215_0_Gate71 on.
        /// </summary>
        private Point3D m_SweepRefCentre;
        private Vector3D m_SweepRefX;
        private Vector3D m_SweepRefY;
        private Vector3D m_SweepRefZ;

        private ToggleOptions.ToggleOption15 m_SweepProfile;
        private SatCurvePrimitive m_ChamRadiusCurve;
        private BasicSatInterval m_ChamRadiusEdge;
        private double m_ChamSurfaceRelativity;
        private ToggleOptions.ToggleOption16 m_ChamLaw;
        private ToggleOptions.ToggleOption19 m_ProjectCurveView;
        private SatCurvePrimitive m_SecondProfileCurve;
        private BasicSatInterval m_SecondProfileEdge;
        private int m_SecondProfileStart;
        private int m_SecondProfileFinish;

        private double m_SecondRadiusStart;
        private double m_SecondRadiusFinish;
        private double m_SecondProfileStartOffset;
        private double m_SecondProfileFinishOffset;
        private double m_SecondProfileStartAngle;
        private double m_SecondProfileFinishAngle;
        /// <summary>
        /// Read and written only from AcisVersion215_0_Gate71 on, between the second profile angles
        /// and the two inter geometry toggles.
        /// </summary>
        private ToggleOptions.ToggleOption20 m_FirstInterPosition;
        private ToggleOptions.ToggleOption17 m_FirstInterGeometry;
        private ToggleOptions.ToggleOption18 m_SecondInterGeometry;
    }
}
