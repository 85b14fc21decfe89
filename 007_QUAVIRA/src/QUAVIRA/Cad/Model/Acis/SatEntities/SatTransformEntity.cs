using QUAVIRA.Math;
using System.Text;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>
    /// Class SatTransformEntity.
    /// </summary>
    public class SatTransformEntity : SatEntity
    {
        #region Properties

        /// <summary>
        /// Gets the sat tag name.
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Sat tag name.</returns>
        public override string GetTag(int version)
        {
            return StringLookup.GetString(49553);
        }

        #endregion

        #region Methods

        internal override void ReadFields(SatReaderBase r)
        {
            // Base fields come first, then the transform. WriteFields uses the same order.
            base.ReadFields(r);
            m_Transform.ReadFields(r);
        }

        internal override void WriteFields(SatWriterBase w)
        {
            base.WriteFields(w);
            m_Transform.WriteFields(w);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the transformation.
        /// </summary>
        /// <value>The transformation.</value>
        public Matrix4D Transformation
        {
            // Delegates to the owned SatTransform. The setter's changes are what WriteFields later
            // writes out.
            get { return m_Transform.Transformation; }
            set { m_Transform.Transformation = value; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// SAT identifier of this entity type.
        /// </summary>
        public const string TagName = "transform";

        #endregion

        #region Fields

        /// <summary>
        /// Each entity has its own instance, so ReadFields can fill it without first checking for
        /// null.
        /// </summary>
        private SatTransform m_Transform = new SatTransform();

        #endregion
    }
}
