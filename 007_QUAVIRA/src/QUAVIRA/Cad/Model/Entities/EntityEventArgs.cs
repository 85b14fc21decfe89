using System;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// Entity event data.
    /// </summary>
    public class EntityEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new event argument holding an entity object.
        /// </summary>
        /// <param name="entity">The entity that is the event data.</param>
        public EntityEventArgs(DxfEntity entity)
        {
            _entity = entity;
        }

        /// <summary>
        /// The entity belonging to the event.
        ///</summary>
        public DxfEntity Entity
        {
            get
            {
                return _entity;
            }
        }

        /// <summary>
        /// Readonly and set only in the constructor, so every handler sees the same entity for the
        /// whole event; a null entity is kept as passed.
        /// </summary>
        private readonly DxfEntity _entity;
    }
}
