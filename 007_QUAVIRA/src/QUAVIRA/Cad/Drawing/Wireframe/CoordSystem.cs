using QUAVIRA.Cad.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
    /// <summary>
    /// Represents information about the coordinate system as used by the drawing engine.
    /// </summary>
    public class CoordSystem
    {
        private int depth;
        private Matrix4D ocsToDcs;
        private ITransform4D ocsToWcs;
        private ITransform4D ocsToLcs;
        private ITransform4D ocsToViewClipCs;
        private Matrix4D toParentCs;
        private ILineTypeScaler lineTypeScaler;
        private CoordSystemContext.State csContextState;

        /// <summary>
        /// Constructs new coordinate system info object.
        /// </summary>
        public CoordSystem()
        {
        }

        /// <summary>
        /// Constructs new coordinate system info for drawable containing a transform.
        /// </summary>
        public CoordSystem(CoordSystemContext.State coordSystemContextState)
        {
            csContextState = coordSystemContextState;
        }

        /// <summary>
        /// Gets and sets the coordinate system depth. A depth of 0 denotes the model coordinate system.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Entity coordinate systems, i.e. coordinate systems of entities, such as the OCS (object coordinate system),
        /// that were used in an insertion have a depth of 1 plus the depth of the block in which it was inserted.
        /// </para>
        /// </remarks>
        public int Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        /// <summary>
        /// Gets and sets the transform that can be used to transform object-layer coordinates
        /// to device coordinates.
        /// </summary>
        public Matrix4D OcsToDcs
        {
            get { return ocsToDcs; }
            set { ocsToDcs = value; }
        }

        /// <summary>
        /// Gets and sets the transform object that can be used to transform object-local coordinates
        /// to world coordinates.
        /// </summary>
        public ITransform4D OcsToWcs
        {
            get { return ocsToWcs; }
            set { ocsToWcs = value; }
        }

        /// <summary>
        /// Gets and sets the transform object that can be used to transform object-local coordinates
        /// to extended coordinates.
        /// </summary>
        public ITransform4D OcsToLcs
        {
            get { return ocsToLcs; }
            set { ocsToLcs = value; }
        }

        /// <summary>
        /// Gets and sets the transform object that can be used to transform object-local coordinates
        /// to view-clipping coordinates.
        /// </summary>
        public ITransform4D OcsToViewClipCs
        {
            get { return ocsToViewClipCs; }
            set { ocsToViewClipCs = value; }
        }

        /// <summary>
        /// Gets and sets the transform that transforms coordinates of this coordinate system
        /// to the coordinate system that this coordinate's parent is in, e.g. as with block-insertions.
        /// </summary>
        public Matrix4D ToParentCs
        {
            get { return toParentCs; }
            set { toParentCs = value; }
        }

        /// <summary>
        /// Gets the line type scaler to apply for this coordinate system.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Intended for line type element calculation.
        /// </para>
        /// <para>
        /// The instance is created on first access from <see cref="OcsToWcs"/>.
        /// </para>
        /// </remarks>
        public ILineTypeScaler LineTypeScaler
        {
            get
            {
                // Built on first access from OcsToWcs and then cached. OcsToWcs must be set before
                // that first access, and later changes to it are not reflected in the scaler.
                if (lineTypeScaler == null)
                {
                    Matrix3D ipTransform = ocsToWcs.Matrix.ToMatrix3D();
                    lineTypeScaler = LineTypeScalerFactory.CreateLineTypeScaler(ipTransform);
                }
                return lineTypeScaler;
            }
        }

        /// <summary>
        /// Creates child coordinate system information with an additional preceding transform
        /// on this coordinate info.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <see cref="ToParentCs"/> will be set to <paramref name="preTransform"/>. 
        /// </para>
        /// </remarks>
        public CoordSystem CreateChild(in Matrix4D preTransform, bool isIdentity)
        {
            // For an identity the parent's transform objects are shared instead of composed. In
            // both branches the child gets neither the line type scaler nor the context state, so
            // the child builds its own scaler when first asked.
            if (isIdentity)
            {
                // Do nothing but update the depth and ToParentCs.
                return new CoordSystem
                {
                    depth = depth + 1,
                    ocsToDcs = ocsToDcs,
                    ocsToWcs = ocsToWcs,
                    ocsToLcs = ocsToLcs,
                    ocsToViewClipCs = ocsToViewClipCs,
                    toParentCs = preTransform
                };
            }
            // The device matrix is multiplied right away. The other transforms are composed
            // lazily, so they cost nothing until they are used.
            return new CoordSystem
            {
                depth = depth + 1,
                ocsToDcs = ocsToDcs * preTransform,
                ocsToWcs = new LazyTransform(new ComposedTransform(ocsToWcs, in preTransform)),
                ocsToLcs = new LazyTransform(new ComposedTransform(ocsToLcs, in preTransform)),
                ocsToViewClipCs = new LazyTransform(new ComposedTransform(ocsToViewClipCs, in preTransform)),
                toParentCs = preTransform
            };
        }

        /// <summary>
        /// Gets and sets the coordinate system context that is used for e.g. clipping.
        /// </summary>
        public CoordSystemContext.State CoordSystemContextState
        {
            get { return csContextState; }
            set { csContextState = value; }
        }

        /// <summary>
        /// Restores any changes that were applied to the draw context.
        /// </summary>
        public void Restore(DrawableDrawContext drawContext)
        {
            // Only a coordinate system that captured a state changes the clip context. Restoring
            // pops an entry from that context's list, so call this once per coordinate system, and
            // only while ContextState is set.
            if (csContextState != null)
            {
                csContextState.RestoreState(drawContext.ContextState);
            }
        }
    }
}
