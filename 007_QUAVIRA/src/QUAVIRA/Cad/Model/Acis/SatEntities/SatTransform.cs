using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatTransform.
    /// </summary>
    public class SatTransform : ISatEntity
    {
        #region ISatEntity Members

        /// <summary>
        /// Reads and writes only the fields, with no tag or terminator of its own.
        /// </summary>
        void ISatEntity.ReadFrom(SatReaderBase r)
        {
            ReadFields(r);
        }

        void ISatEntity.WriteTo(SatWriterBase w)
        {
            WriteFields(w);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order: the rotate, shear, scale and translate vectors, a double, then three flags.
        /// WriteFields must keep the same order.
        /// </summary>
        internal void ReadFields(SatReaderBase r)
        {
            m_Rotate = r.ReadVector();
            m_Shear = r.ReadVector();
            m_Scale = r.ReadVector();
            m_Translate = r.ReadVector();
            m_Extra = r.ReadDouble();
            m_HasRotation = new ToggleOptions.ToggleOption05(r);
            m_HasReflection = new ToggleOptions.ToggleOption06(r);
            m_HasShear = new ToggleOptions.ToggleOption07(r);
        }

        internal void WriteFields(SatWriterBase w)
        {
            w.WriteVector(m_Rotate);
            w.WriteVector(m_Shear);
            w.WriteVector(m_Scale);
            w.WriteVector(m_Translate);
            w.WriteDouble(m_Extra);
            w.WriteSymbol(m_HasRotation);
            w.WriteSymbol(m_HasReflection);
            w.WriteSymbol(m_HasShear);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the transformation.
        /// </summary>
        /// <value>The transformation.</value>
        public Matrix4D Transformation
        {
            get
            {
                // The three vectors form the columns of the 3x3 part, and m_Extra multiplies the
                // whole 3x3 part. The defaults (X, Y and Z axes, m_Extra 1) give the identity;
                // m_Extra 2 gives a diagonal of 2, 2, 2.
                return new Matrix4D(
                    m_Rotate.X * m_Extra, m_Shear.X * m_Extra, m_Scale.X * m_Extra, m_Translate.X,
                    m_Rotate.Y * m_Extra, m_Shear.Y * m_Extra, m_Scale.Y * m_Extra, m_Translate.Y,
                    m_Rotate.Z * m_Extra, m_Shear.Z * m_Extra, m_Scale.Z * m_Extra, m_Translate.Z,
                    0, 0, 0, 1);
            }
            set
            {
                // m_Extra is taken from the incoming matrix. It becomes the square root of the
                // largest squared length of its first three columns; for example, a first column
                // of (2,0,0) gives 2.
                m_Extra = value.M00 * value.M00 + value.M10 * value.M10 + value.M20 * value.M20;
                double shear = value.M01 * value.M01 + value.M11 * value.M11 + value.M21 * value.M21;
                if (m_Extra < shear)
                {
                    m_Extra = shear;
                }
                double scale = value.M02 * value.M02 + value.M12 * value.M12 + value.M22 * value.M22;
                if (m_Extra < scale)
                {
                    m_Extra = scale;
                }
                m_Extra = System.Math.Sqrt(m_Extra);
                if (m_Extra == 0.0)
                {
                    m_Extra = 1.0;
                }
                Matrix4D m = value;
                // The incoming matrix is multiplied by a uniform scaling of 1 / m_Extra, and the
                // columns below are taken from that product.
                m *= Transformation4D.Scaling(1.0 / m_Extra, 1.0 / m_Extra, 1.0 / m_Extra);
                m_Rotate[0] = m.M00;
                m_Rotate[1] = m.M10;
                m_Rotate[2] = m.M20;
                m_Shear[0] = m.M01;
                m_Shear[1] = m.M11;
                m_Shear[2] = m.M21;
                m_Scale[0] = m.M02;
                m_Scale[1] = m.M12;
                m_Scale[2] = m.M22;
                m_Translate = m.GetTranslation();
                // Only the reflection flag is derived from the new matrix, from the sign of its
                // determinant. m_HasRotation and m_HasShear keep their values.
                m_HasReflection.IsEnabled = m.GetDeterminant() < 0.0;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// These defaults make the Transformation getter return the identity matrix.
        /// </summary>
        private Vector3D m_Rotate = Vector3D.XAxis;
        private Vector3D m_Translate;
        private Vector3D m_Shear = Vector3D.YAxis;
        private Vector3D m_Scale = Vector3D.ZAxis;
        private double m_Extra = 1;
        private ToggleOptions.ToggleOption05 m_HasRotation = new ToggleOptions.ToggleOption05(false);
        private ToggleOptions.ToggleOption06 m_HasReflection = new ToggleOptions.ToggleOption06(false);
        private ToggleOptions.ToggleOption07 m_HasShear = new ToggleOptions.ToggleOption07(false);

        #endregion
    }
}
