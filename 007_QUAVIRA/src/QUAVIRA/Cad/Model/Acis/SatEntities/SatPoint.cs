using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis;
using QUAVIRA.Math;
using Point3D = QUAVIRA.Math.Point3D;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>Represents a SatPoint object.</summary>
    public class SatPoint : SatGraphicalEntity
    {
        private Point3D _location;

        /// <summary>The tag of this entity.</summary>
        public const string TagName = "point";

        /// <see cref="SatEntity.GetTag" />
        public override string GetTag(int version)
        {
            return StringLookup.GetString(49201);
        }

        internal override void ReadFields(SatReaderBase reader)
        {
            base.ReadFields(reader);
            // The location follows the base and pattern fields, matching the order in WriteFields.
            _location = reader.ReadPoint();
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            base.WriteFields(writer);
            writer.WritePosition(_location);
        }

        /// <summary>
        /// Adds the wireframe for this point.
        /// </summary>
        /// <param name="wires">The wireframe collection.</param>
        public override void CollectWireframes(IndexedWireframeCollection wires)
        {
            // A point becomes a wire that starts and ends at the same index, for example (5, 5).
            int index = wires.AddPoint(this);
            wires.AddWire(index, index);
        }

        /// <summary>Gets or sets the location.</summary>
        public Point3D Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Gets the location of this SatPoint object transformed by <paramref name="transformation" />.
        /// </summary>
        /// <param name="transformation">The transformation to apply.</param>
        /// <returns>The transformed location.</returns>
        public Point3D GetTransformedLocation(Matrix4D transformation)
        {
            // Returns the transformed position and does not assign it to Location.
            return transformation.Transform(_location);
        }

        /// <summary>
        /// Creates a new instance of a <see cref="SatPoint" />.
        /// </summary>
        public SatPoint()
        {
        }
    }
}
