using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Collections.Generic;
using QUAVIRA.IO;
namespace QUAVIRA.Cad.Model
{
    /// <summary>
    /// Describes the context of an execution.
    /// </summary>
    public class ExecutionContext
    {
        private bool isEmbeddedObject;
        private HashSet<DxfHandledObject> handledObjects = new HashSet<DxfHandledObject>();
        /// <summary>
        /// Constructs a new ExecutionContext.
        /// </summary>
        public ExecutionContext()
        {
        }
        /// <summary>
        /// Constructs a new ExecutionContext (copy constructor).
        /// </summary>
        /// <param name="from">The instance to copy from.</param>
        /// <param name="isEmbeddedObject">Whether the new context is that of an embedded object.</param>
        internal ExecutionContext(ExecutionContext from, bool isEmbeddedObject)
        {
            // The set is shared, not copied: objects marked handled in an embedded context are
            // also seen as handled by the parent and its other children.
            handledObjects = from.handledObjects;
            this.isEmbeddedObject = isEmbeddedObject;
        }
        /// <summary>
        /// The handled objects, shared with contexts created from this one.
        /// </summary>
        internal HashSet<DxfHandledObject> HandledObjects
        {
            get { return handledObjects; }
            set { handledObjects = value; }
        }
        /// <summary>
        /// Is this the context of an embedded object?
        /// </summary>
        public bool IsEmbeddedObject => isEmbeddedObject;
        /// <summary>
        /// The new context only takes its embedded flag from the argument, so passing false yields
        /// a non-embedded context that still shares this handled set.
        /// </summary>
        internal ExecutionContext CreateEmbedded(bool isEmbeddedObject)
        {
            return new ExecutionContext(this, isEmbeddedObject);
        }
    }
}
