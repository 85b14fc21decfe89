#region Using directives

using System.Collections.Generic;
using QUAVIRA.Cad.IO;

#endregion

namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// Represents a list of 2D vertices that are not necessarily of the same type (i.e. some may be <see cref="Vertex2D"/>
    /// and others <see cref="PolyfaceVertex"/>).
    /// </summary>
    public class Vertex2DList : List<IVertex2D>, IVertex2DCollection
    {
        #region Construction

        /// <summary>
        /// Constructs an empty instance.
        /// </summary>
        public Vertex2DList()
        {
        }

        /// <summary>
        /// Constructs an empty instance with the specified initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        public Vertex2DList(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Constructs an instance with the specified elements.
        /// </summary>
        /// <param name="collection">Elements to initialize list with.</param>
        public Vertex2DList(IEnumerable<IVertex2D> collection)
            : base(collection)
        {
        }

        #endregion
        #region Methods

        #region Indexer

        /// <summary>
        /// Gets the <see cref="IVertex2D"/> at the specified index.
        /// </summary>
        /// <value>The <see cref="IVertex2D"/> at the specified index.</value>
        /// <param name="index">The index into this collection.</param>
        /// <returns>The <see cref="IVertex2D"/> at the specified index.</returns>
        public IVertex2D GetIVertex2D(int index)
        {
            return this[index];
        }

        #endregion

        #endregion
    }
}
