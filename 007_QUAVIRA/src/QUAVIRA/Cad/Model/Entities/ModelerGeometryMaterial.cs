using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// A material id as a handle and dependent object reference.
    /// </summary>
    public class ModelerGeometryMaterial
    {
        /// <summary>
        /// The low 32-bits of the material id.
        /// </summary>
        public int MaterialIdLow
        {
            get
            {
                return _materialIdLow;
            }
            set
            {
                _materialIdLow = value;
            }
        }

        /// <summary>
        /// The high 32-bits of the material id.
        /// </summary>
        public int MaterialIdHigh
        {
            get
            {
                return _materialIdHigh;
            }
            set
            {
                _materialIdHigh = value;
            }
        }

        /// <summary>
        /// The material DXF object (probably either a Material or Dictionary object).
        /// </summary>
        public DxfHandledObject Material
        {
            get
            {
                // The explicit cast throws InvalidCastException if the reference holds an object
                // that is not a DxfHandledObject.
                return (DxfHandledObject)_material.Value;
            }
            set
            {
                _material = DxfObjectReference.GetReference(value);
            }
        }

        private int _materialIdLow;
        private int _materialIdHigh;
        /// <summary>
        /// Starts as the shared null reference rather than null, so reading Material before any
        /// assignment does not dereference a null field.
        /// </summary>
        private DxfObjectReference _material = DxfObjectReference.Null;
    }
}
