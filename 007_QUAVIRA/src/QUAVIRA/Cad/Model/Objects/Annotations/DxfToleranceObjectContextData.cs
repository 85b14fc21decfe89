/*
 * Stores the insertion point and x-axis direction of a tolerance for one annotation scale, on top
 * of the base scale context data. The values are taken from a DxfTolerance at construction or from
 * another instance through CopyFrom. They are written and read in DWG and DXF form after the base
 * fields, and each reader mirrors its writer's order and group codes.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.Annotations
{
    /// <summary>
    /// Tolerance object context data.
    /// </summary>
    public class DxfToleranceObjectContextData : DxfAnnotationScaleObjectContextData
    {
        /// <summary>Insertion point of the tolerance.</summary>
        public Point3D InsertionPoint { get { return m_insertionPoint; } set { m_insertionPoint = value; } }
        private Point3D m_insertionPoint;

        /// <summary>X-axis direction of the tolerance.</summary>
        public Vector3D XAxis { get { return m_xAxis; } set { m_xAxis = value; } }
        /// <summary>
        /// An instance made with the default constructor starts with the unit X axis, which it
        /// keeps if a DXF record supplies none of codes 11, 21 and 31.
        /// </summary>
        private Vector3D m_xAxis = Vector3D.XAxis;

        /// <summary>Default constructor.</summary>
        public DxfToleranceObjectContextData() {}

        /// <summary>Constructor.</summary>
        /// <param name="tolerance"></param>
        /// <param name="scale"></param>
        public DxfToleranceObjectContextData(DxfTolerance tolerance, DxfScale scale)
            : base(scale)
        {
            // Seeds this scale's data from the tolerance's insertion point and x-axis at the time
            // of construction.
            InsertionPoint = tolerance.InsertionPoint;
            XAxis = tolerance.XAxis;
        }

        /// <summary>Accepts visitor.</summary>
        /// <param name="visitor"></param>
        public override void Accept(IObjectVisitor visitor)
        {
            visitor.Visit(this);
        }

        #region IDxfObject implementation

        /// <summary>Returns 'AcDbToleranceObjectContextData'.</summary>
        public override string AcClass
        {
            get { return "AcDbToleranceObjectContextData"; }
        }

        /// <summary>Returns 'TOLERANCEOBJECTCONTEXTDATA'.</summary>
        public override string ObjectType
        {
            get { return "TOLERANCEOBJECTCONTEXTDATA"; }
        }

        #endregion

        #region IGraphCloneable Members

        /// <summary>
        /// Copies state of <paramref name="from"/> to this DxfToleranceObjectContextData.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="cloneContext"></param>
        public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
        {
            base.CopyFrom(from, cloneContext);
            DxfToleranceObjectContextData fromShape = (DxfToleranceObjectContextData)from;
            InsertionPoint = fromShape.InsertionPoint;
            XAxis = fromShape.XAxis;
        }

        /// <summary>
        /// Clones this DxfToleranceObjectContextData.
        /// </summary>
        /// <param name="cloneContext"></param>
        /// <returns></returns>
        public override IGraphCloneable Clone(CloneContext cloneContext)
        {
            // A clone already registered in this context is returned as is, so each source object
            // yields one copy per clone operation.
            DxfToleranceObjectContextData clone = (DxfToleranceObjectContextData)cloneContext.GetExistingClone(this);
            if (clone == null)
            {
                clone = new DxfToleranceObjectContextData();
                // Registered before CopyFrom so references back to this object during copying
                // resolve to this clone.
                cloneContext.RegisterClone(this, clone);
                clone.CopyFrom(this, cloneContext);
            }
            return clone;
        }

        #endregion

        #region DxfObject Members

        internal override DxfClass GetDxfClass(DxfModel model)
        {
            // Ensures the model has a class entry for this object type; the second argument comes
            // from the string lookup table.
            return model.Classes.EnsureClassExists("ACDB_TOLERANCEOBJECTCONTEXTDATA_CLASS", StringLookup.GetString(48698));
        }

        // --- DWG ---

        internal override void WriteDwgFields(DwgEntityWriter writer, bool mustBeCloned)
        {
            base.WriteDwgFields(writer, mustBeCloned);
            DwgBitWriter stream = writer.RecordWriter;
            // Written after the base fields, point first then vector; ReadDwgFields reads them in
            // the same order, so both methods must change together.
            stream.WriteBitPoint3D(m_insertionPoint);
            stream.WriteVector3D(m_xAxis);
        }

        internal override void ReadDwgFields(DwgEntityReader reader, HandledObjectBuilder state)
        {
            base.ReadDwgFields(reader, state);
            DwgBitReader bitStream = reader.CurrentStream;
            InsertionPoint = bitStream.ReadPoint3D();
            XAxis = bitStream.ReadVector3D();
        }

        // --- DXF ---

        internal override void WriteDxfFields(DxfWriter writer)
        {
            base.WriteDxfFields(writer);
            writer.WritePoint3D(10, InsertionPoint);
            writer.WriteVector3D(11, XAxis);
        }

        internal override void ReadDxfFields(DxfReader reader, HandledObjectBuilder state)
        {
            base.ReadDxfFields(reader, state);
            // Consumes tokens until the reader matches the AcClass string; each token must carry
            // one coordinate of the insertion point (10, 20, 30) or of the x-axis (11, 21, 31),
            // matching what WriteDxfFields emits under codes 10 and 11.
            while (!reader.TryMatchString(AcClass))
            {
                switch (reader.CurrentToken.GroupCode)
                {
                    case 10:
                        // The cast requires the token value to hold a boxed double.
                        m_insertionPoint.X = (double)reader.CurrentToken.Value;
                        break;
                    case 20:
                        m_insertionPoint.Y = (double)reader.CurrentToken.Value;
                        break;
                    case 30:
                        m_insertionPoint.Z = (double)reader.CurrentToken.Value;
                        break;
                    case 11:
                        m_xAxis.X = (double)reader.CurrentToken.Value;
                        break;
                    case 21:
                        m_xAxis.Y = (double)reader.CurrentToken.Value;
                        break;
                    case 31:
                        m_xAxis.Z = (double)reader.CurrentToken.Value;
                        break;
                    default:
                        // Any other group code ends reading with an exception, even for codes a
                        // writer might add.
                        throw new DxfException("ToleranceObjectContextData.InsertionPoint expected.");
                }
                // Advances after every handled code so the loop condition tests the following
                // token.
                reader.AdvanceToken();
            }
        }
        #endregion
    }
}
