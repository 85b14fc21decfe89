/*
 * Holds the overrides for one graphics marker of a subdivision mesh: an optional color, material
 * and transparency. The material is kept as an object reference rather than the object itself.
 * CountSetOverrides reports how many of those three are set, and Clone copies the values, passing
 * the material through the caller's clone context.
 */
namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// A subdivision mesh override.
    /// </summary>
    public class MeshOverride
    {
        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeshOverride()
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Graphics marker.
        /// </summary>
        public int GraphicsMarker
        {
            get { return graphicsMarker; }
            set { graphicsMarker = value; }
        }
        private int graphicsMarker;

        /// <summary>
        /// Color.
        /// </summary>
        public Color? Color
        {
            get { return color; }
            set { color = value; }
        }
        private Color? color;

        /// <summary>
        /// Material.
        /// </summary>
        public Objects.DxfMaterial Material
        {
            get { return (Objects.DxfMaterial)material.Value; }
            set { material = DxfObjectReference.GetReference(value); }
        }
        /// <summary>
        /// Starts as DxfObjectReference.Null, so the getter can read Value before any material is
        /// assigned; CountSetOverrides treats a null Value as unset.
        /// </summary>
        private DxfObjectReference material = DxfObjectReference.Null;

        /// <summary>
        /// Transparency.
        /// </summary>
        public Transparency? Transparency
        {
            get { return transparency; }
            set { transparency = value; }
        }
        private Transparency? transparency;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the count of set overrides.
        /// </summary>
        /// <returns>Count.</returns>
        internal int CountSetOverrides()
        {
            // Only color, material and transparency are counted, never the graphics marker, so the
            // result ranges from 0 to 3; for example, color and transparency set with no material
            // gives 2.
            int count = 0;
            if (color != null)
            {
                count++;
            }
            if (material.Value != null)
            {
                count++;
            }
            if (transparency != null)
            {
                count++;
            }
            return count;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a copy of this <see cref="MeshOverride">mesh override</see>.
        /// </summary>
        /// <param name="cloneContext">The clone context.</param>
        /// <returns>The clone.</returns>
        public MeshOverride Clone(CloneContext cloneContext)
        {
            MeshOverride clone = new MeshOverride();
            clone.graphicsMarker = graphicsMarker;
            clone.color = color;
            // The material goes through the clone context and then the setter, which rebuilds the
            // reference, while the other fields are copied directly.
            clone.Material = (Objects.DxfMaterial)cloneContext.Clone(Material);
            clone.transparency = transparency;
            return clone;
        }
        #endregion

        internal enum OverrideSlot
        {
            Slot0 = 0,
            Slot1 = 1,
            Slot2 = 2,
            Slot3 = 3,
        }
    }
}
