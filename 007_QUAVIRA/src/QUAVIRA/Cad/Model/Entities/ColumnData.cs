namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// A MultilineText column definition.
    /// </summary>
    public class ColumnData : IGraphCloneable
    {
        private double height;
        private double actualWidth;
        private double actualHeight;
        private DxfObjectReference childReference = DxfObjectReference.Null;
        /// <summary>
        /// Starts empty rather than null, so a new column has no MTEXT content.
        /// </summary>
        private string childContent = string.Empty;

        /// <summary>
        /// Initializes a new ColumnData.
        /// </summary>
        public ColumnData()
        {
        }

        /// <summary>
        /// Initializes a new ColumnData with the specified height.
        /// </summary>
        public ColumnData(double height)
        {
            this.height = height;
        }

        /// <summary>
        /// The height of the column.
        /// </summary>
        public double Height
        {
            get { return height ; }
            set { height = value ; }
        }

        /// <summary>
        /// The actual width of the column.
        /// </summary>
        public double ActualWidth
        {
            get { return actualWidth ; }
            set { actualWidth = value ; }
        }

        /// <summary>
        /// The actual height of the column.
        /// </summary>
        public double ActualHeight
        {
            get { return actualHeight ; }
            set { actualHeight = value ; }
        }

        /// <summary>
        /// The (styled) text in the column. This may be null.
        /// </summary>
        public DxfHandledObject Child
        {
            // The cast assumes the reference only ever holds a DxfHandledObject, which the setter
            // enforces.
            get { return (DxfHandledObject) childReference.Value ; }
            set { childReference = DxfObjectReference.GetReference(value) ; }
        }

        /// <summary>
        /// The MTEXT content of the column.
        /// </summary>
        public string ChildContent
        {
            get { return childContent ; }
            set { childContent = value ; }
        }

        /// <summary>
        /// Creates a deep copy of this instance, using the specified <see cref="CloneContext"/> to record the correspondence 
        /// between original objects and their copies (helps preserving referential integrity in the clone, as well as improving 
        /// cloning performance).
        /// </summary>
        /// <param name="context">Context that records correspondences between entities and their clones.</param>
        public IGraphCloneable Clone(CloneContext context)
        {
            // A clone already registered for this instance in the context is reused, so an object
            // reached twice in one graph copy yields a single copy and cycles terminate.
            var clone = (ColumnData) context.GetExistingClone(this) ;
            if (clone == null)
            {
                clone = new ColumnData() ;
                // Registration must come before OnClone so that any path leading back to this
                // instance while cloning Child finds this clone instead of recursing.
                context.RegisterClone(this, clone) ;
                clone.OnClone(context, this) ;
            }
            return clone ;
        }

        private void OnClone(CloneContext context, ColumnData original)
        {
            OnBaseCloneShallow(original) ;
            // Child is cloned through the same context, so a child shared with other cloned
            // objects maps to one shared copy.
            Child = (DxfHandledObject) context.Clone(original.Child) ;
        }

        /// <summary>
        /// Creates a shallow copy of this instance, where only cloned references this instance directly
        /// references.
        /// </summary>
        /// <returns>A shallow copy.</returns>
        public ColumnData CloneShallow()
        {
            var clone = new ColumnData() ;
            clone.OnCloneShallow(this) ;
            return clone ;
        }

        private void OnCloneShallow(ColumnData original)
        {
            OnBaseCloneShallow(original) ;
            // Unlike the deep clone, the copy points at the same Child object as the original.
            Child = original.Child ;
        }

        /// <summary>
        /// Copies only the value fields and the content string; the Child reference is set by each
        /// caller in its own way.
        /// </summary>
        private void OnBaseCloneShallow(ColumnData original)
        {
            height = original.height ;
            actualWidth = original.actualWidth ;
            actualHeight = original.actualHeight ;
            childContent = original.childContent ;
        }
    }
}
